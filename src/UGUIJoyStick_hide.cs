using System;
using UnityEngine;

/// <summary>
/// 隐藏的摇杆：拖动时回调 x/z 平面上的方向，松开时回调 Vector3.zero
/// </summary>
public class UGUIJoyStick_hide : MonoBehaviour
{
    public Action<Vector3> onJoyStick;

    //dir：屏幕上的拖动 (x, y) 或平面方向 (x, z)
    public void OnDrag(Vector3 dir)
    {
        if (onJoyStick != null)
        {
            onJoyStick(new Vector3(dir.x, 0, dir.y + dir.z));
        }
    }

    public void OnEndDrag()
    {
        if (onJoyStick != null)
        {
            onJoyStick(Vector3.zero);
        }
    }
}
