/*
 * Doit places a sprite 20 units in front of the main camera, facing the way the camera faces, and
 * sets its image from img. It fades the sprite in while moving it up 1.5 units, waits waittime,
 * fades it out and moves it again, and returns it to the pool. The return value is the delay
 * before release, 1.0 s with these timings. With no camera it only schedules the release after
 * that same delay and returns 0.7.
 */
using UnityEngine;

public class Super_info : UIBase
{
    internal int id;
    internal string str;
    internal string img;
    internal Vector3 pos;
    float waittime = 0.7f;
    float showtime = 0.3f;
    float hidetime = 0.3f;
    public float Doit()
    {
        AnimSystem.StopAnim(gameObject);
        CameraMove cm = LorvaLor.GetInstence().GetCameras();
        if (cm == null)
        {
            GameObjectManager.DestroyGameObjectByPool(gameObject, hidetime + waittime);
            return 0.7f;
        }
        Camera mc = cm.MainCamer;

        transform.position = mc.transform.position + mc.transform.forward * 20f;
        transform.forward = mc.transform.forward;
        UGUITool.set_SpriteRender(GetGameObject("spr_img"), img);
        transform.gameObject.SetActive(true);

        AnimSystem.AlphaTo(gameObject, 0f, 1f, showtime - 0.1f);

        AnimSystem.Move(gameObject, null, transform.position + Vector3.up * 1.5f, 0f, showtime, true, InterpType.InOutBack);
        AnimSystem.AlphaTo(gameObject, 1f, 0f, showtime - 0.1f, waittime);
        AnimSystem.Move(gameObject, null, transform.position + Vector3.up * 1.5f, waittime, hidetime, true, InterpType.InOutBack);
        GameObjectManager.DestroyGameObjectByPool(gameObject, hidetime + waittime);
        return hidetime + waittime;
    }
}
