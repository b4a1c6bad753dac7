/*
 * Opens popup windows through UIManager and passes each one the content it shows. Each method
 * opens a new window of one type and then calls that window's SetContent with the arguments. All
 * callers share the one instance returned by GetInstence. The Boxdata overload first turns its
 * list into parallel id and count string arrays and then opens the reward popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlterManager
{
    /// <summary>
    /// Created once, when the class is first used, and returned by every GetInstence call.
    /// </summary>
    private static readonly AlterManager _inst = new AlterManager();

    public delegate void Al_0_fun();


    public AlterManager()
    {

    }

    public static AlterManager GetInstence()
    {
        return _inst;
    }

    public void Alter(string content, float time = 2, Al_0_fun cancel = null, float backtime = 0)
    {
        AlterWindow window = UIManager.OpenUIWindow<AlterWindow>();
        window.SetContent(content, time, cancel, backtime);
    }

    public void GoodsAlter(string[] ids, string[] nums)
    {
        GoodsAlterWindow window = UIManager.OpenUIWindow<GoodsAlterWindow>();
        window.SetContent(ids, nums);
    }

    public void ConfirmAlter(string content, string shopid, Al_0_fun ok = null, Al_0_fun cancel = null)
    {
        ConfirmAlterWindow window = UIManager.OpenUIWindow<ConfirmAlterWindow>();
        window.SetContent(content, shopid, ok, cancel);
    }

    public void AwardAlter(float time, Al_0_fun cancel,string[] ids, string[] nums)
    {
        AlterAwardWindow window = UIManager.OpenUIWindow<AlterAwardWindow>();
        window.SetContent(time, cancel, ids, nums);
    }

    /// <summary>
    /// Does the same as the four-argument overload with a time of 0 and no cancel callback.
    /// </summary>
    public void AwardAlter(string[] ids, string[] nums)
    {
        AlterAwardWindow window = UIManager.OpenUIWindow<AlterAwardWindow>();
        window.SetContent(0, null, ids, nums);
    }

    /// <summary>
    /// ids and nums stay aligned by index because entry i of each comes from gb[i]. For example, a
    /// box with cfgid "5" and num 3 gives ids[i]="5" and nums[i]="3". An empty list opens the popup
    /// with empty arrays.
    /// </summary>
    public void AwardAlter(List<Game.Boxdata> gb)
    {
        int length = gb.Count;
        string[] ids = new string[length];
        string[] nums = new string[length];

        for(int i=0;i<length;i++)
        {
            Game.Boxdata da = gb[i];
            ids[i] = da.cfgid;
            nums[i] = da.num.ToString();
        }

        AlterAwardWindow window = UIManager.OpenUIWindow<AlterAwardWindow>();
        window.SetContent(0, null, ids, nums);
    }
}
