/*
 * Shows the items from the last chest opening. Each entry in Game's BoxOpen_res becomes a list row
 * showing the item's icon, looked up in the item table by cfgid, and its count. Clicking the
 * window closes it through MainMenuStatus and then runs Game's BoxOpen_CallBack if one is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestOpenWindow : UIWindowBase
{
    /// <summary>
    /// Rows created on the previous open are kept here so they can be destroyed before the list is
    /// rebuilt; otherwise reopening would stack the old rows under the new ones.
    /// </summary>
    private List<UIBase> hls = new List<UIBase>();

    public override void OnOpen()
    {
        AddOnClickListener("chest_open", new InputEventHandle<InputUIOnClickEvent>(Return), null);
        InitChestOpen();
    }


    private void InitChestOpen() {

        //清空列表
        if (hls.Count > 0) {
            for (int i = 0; i < hls.Count; i++) {
                DestroyItem(hls[i]);
            }
            hls = new List<UIBase>();
        }

        //创建道具列表
        for (int i = 0; i < Game.GetInstence().BoxOpen_res.Count; i++) {
            Debug.Log("获得物品A  " + Game.GetInstence().BoxOpen_res[i].cfgid + " " + Game.GetInstence().BoxOpen_res[i].num);
            SingleData singleData = PlayerModel.GetInstence().ItemData().GetLineFromKey(Game.GetInstence().BoxOpen_res[i].cfgid + "");
            UIBase item = CreateItem("OneChestItem", "chest_open_list");
            item.GetImage("OneChesticon").sprite = ResourceManager.Load<Sprite>(singleData.GetString("icon"));
            item.GetText("OneChestnum").text = Game.GetInstence().BoxOpen_res[i].num.ToString();
            hls.Add(item);
        }
    }
    

    public override void OnRefresh()
    {
    }

    

    private void Return(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseChestOpenWindowWindow();
        if (Game.GetInstence().BoxOpen_CallBack!=null) {
            Game.GetInstence().BoxOpen_CallBack();
        }
        
    }
}
