/*
 * Keeps the "go" image hidden for 1 s, then shows it and scales the window from 0.01 to 1.2 over
 * 0.4 s and back to 1 over 0.3 s. It then asks MainMenuStatus to close the window, about 1.7 s
 * after OnOpen. Nested timers chain the steps, so each one starts when the one before it ends.
 * EnterAnim fades the window in over 0.5 s and runs the base enter animation only when that fade
 * completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageGoWindow : UIWindowBase
{

    float time_0to120 = 0.4f;
    float time_120to100 = 0.3f;
    public override void OnOpen()
    {
        GetGameObject("go_img").SetActive(false);
        Timer.DelayCallBack(1.0f, delegate (object[] d) {

            GetGameObject("go_img").SetActive(true);
            AnimSystem.Scale(gameObject, new Vector3(0.01f, 0.01f, 0.01f)
                , new Vector3(1.2f, 1.2f, 1.2f), time_0to120, InterpType.OutQuad);
            Timer.DelayCallBack(time_0to120, delegate (object[] a) {

                AnimSystem.Scale(gameObject, new Vector3(1.2f, 1.2f, 1.2f)
                    , new Vector3(1f, 1f, 1f), time_120to100, InterpType.OutQuad);
                Timer.DelayCallBack(time_120to100, delegate (object[] b) {
                   
                    ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseStageGoWindow();
                });
            });
        });
    }
    public override void OnRefresh()
    {

    }

    public override System.Collections.IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
        AnimSystem.UguiAlpha(gameObject, 0f, 1f, 0.5f, animComplete: delegate (object[] obj) {
            StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
        });
        yield return new WaitForEndOfFrame();
    }
}
