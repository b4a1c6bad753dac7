/*
 * Shows one loading window, reusing the window UIManager already holds if GetUI finds it and
 * opening a new one if not. The window then receives the resource list, callback, time, text and
 * close flag. CloseLoadingWindow closes the window only when it exists. UnLoadRes clears the
 * object pool once for each distinct resource name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadManager
{
    private static readonly LoadManager _inst = new LoadManager();

    public delegate void Resfun();

    public LoadManager()
    {

    }

    public static LoadManager GetInstance()
    {
        return _inst;
    }

    public void ShowLoading(List<string> res = null, Resfun rescallback = null, float time = 0, float progress = -1, string dec = "Loading", bool isclose = true)
    {
       LoadingWindow _loadingWindow;
        _loadingWindow = UIManager.GetUI<LoadingWindow>();
        if (_loadingWindow != null)
        {
            UIManager.ShowUI(_loadingWindow);
        }
        else if (_loadingWindow == null)
        {
            _loadingWindow = UIManager.OpenUIWindow<LoadingWindow>();
        }
        // Checked again because the window from OpenUIWindow is not assumed to be non-null.
        if (_loadingWindow != null)
        {
           _loadingWindow.SetResLoad(res, rescallback, time, dec, isclose);
        }
    }

    public void CloseLoadingWindow()
    {
        LoadingWindow _loadingWindow;
      
        _loadingWindow = UIManager.GetUI<LoadingWindow>();
        if (_loadingWindow != null)
        {
            UIManager.CloseUIWindow<LoadingWindow>();
        }
    }


    public void UnLoadRes(List<string> res)
    {
        // Distinct removes repeated names so each pool is cleaned once. For example, [a, b, a]
        // cleans a and then b. A null list throws here.
        res = res.Distinct().ToList();
        int length = res.Count;
        for (int i = 0; i < length; i++)
        {
            GameObjectManager.CleanPoolByName(res[i]);
        }
    }
}
