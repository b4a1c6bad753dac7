/*
 * Loading screen that loads a list of prefabs through the pool, one after another. SetResLoad
 * stores the callback, delay and close flag and starts the chain. Each loaded object is kept
 * hidden and counted, and the next load starts until all are in. Every step updates the slider and
 * the percentage text. On the last step the loaded objects are handed back to the pool, then the
 * window closes if requested and the callback runs, either at once or after the delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingWindow : UIWindowBase
{
    private Slider progress;

    private string _dec = "Loading";

    private bool _isclose = true;

    private float time;

    private LoadManager.Resfun _rescallback;
    private List<GameObject> gols = new List<GameObject>();

    public override void OnClose()
    {
        base.OnClose();
    }

    public override void OnOpen()
    {
        UGUITool.set_icon(GetImage("img_logo"), "UI_logo", true);


        time = 0;
        progress = GetSlider("progressbar");
        if (progress != null)
        {
            progress.value = 0;
        }
    }

    /// <summary>
    /// Callback exceptions are caught and logged, so a failing callback does not escape into the
    /// loading chain.
    /// </summary>
    private void Progressing(LoadState loadState)
    {
        float curr = loadState.progress;
        if (loadState.isDone)
        {

            for (int i = gols.Count,idx = 0; idx < i; idx++) {
                if (gols[idx] == null) {
                    continue;
                }
                GameObjectManager.DestroyGameObjectByPool(gols[idx], false);
                gols[idx].SetActive(true);
            }

            //关闭加载界面
            if (time == 0)
            {
                // With a delay of 0 the window closes and the callback runs immediately; any other
                // value waits that many seconds through Timer.
                if (_isclose)
                {
                    LoadManager.GetInstance().CloseLoadingWindow();
                }
                try
                {
                    if (_rescallback != null)
                        _rescallback();
                }
                catch (System.Exception _e)
                {
                    Debug.LogError("===>loading"+_e.ToString());
                }
            }
            else {
                Timer.DelayCallBack(time, (a) => {
                    if (_isclose) {
                        LoadManager.GetInstance().CloseLoadingWindow();
                    }
                    try
                    {
                        if (_rescallback != null)
                            _rescallback();
                    }
                    catch (System.Exception _e)
                    {
                        Debug.LogError(_e.ToString());
                    }
                });
            }
            
        }
        if (progress != null)
        {

            progress.value = curr;

        }
        // The progress is formatted as a whole percentage after the localized label; for example
        // 0.75 shows as 75%.
        SetText("txt_loading", CfgData.GetLanString("14") + curr.ToString("p0"));

        SetText("txt_version", "Version:"+SystemInfoTool.GetSysInfo(SystemInfoTool.SystemInfoNames.version));
    }

    internal void SetResLoad(List<string> res, LoadManager.Resfun rescallback, float delaytime,string dec = "Loading",bool isclose = true)
    {
        
        _rescallback = rescallback;

        time = delaytime;

        _dec = dec;

        _isclose = isclose;
        // Resets the step counter and the loaded list, so one window can run several loads in
        // turn.
        p = 0;
        lsres = res;
        reslen = res == null ? 0 : res.Count;
        gols = new List<GameObject>();
        if (reslen > 0) {
            doloading(res[p]);
        } else {
            Progressing(new LoadState { progress = 1, isDone = true });
        }
	}
    int p;
    int reslen;
    List<string> lsres;

    /// <summary>
    /// Loads run strictly one at a time: the next starts only inside the previous load's callback.
    /// Example: with 4 resources the progress goes 0.25, 0.5, 0.75 and then 1, which marks the load
    /// done.
    /// </summary>
    private void doloading(string res) {
        GameObjectManager.CreateGameObjectByPoolAsync(res, (a) => {
            a.SetActive(false);
            gols.Add(a);
            p++;
            LoadState loadState = new LoadState();
            loadState.progress = ((float)p / (float)reslen);
             if (loadState.progress >= 1) {
                loadState.isDone = true;
            } else {
                doloading(lsres[p]);
            }
            Progressing(loadState);
        },null);
    }
}
