/*
 * Relays drag input to the onJoyStick delegate; with no subscriber, both methods do nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// 隐藏的摇杆：拖动时回调 x/z 平面上的方向，松开时回调 Vector3.zero
/// </summary>
public class UGUIJoyStick_hide : MonoBehaviour
{
    /// <summary>
    /// A public field: assigning with = replaces every earlier subscriber.
    /// </summary>
    public Action<Vector3> onJoyStick;

    //dir：x/z 平面上的方向
    public void OnDrag(Vector3 dir)
    {
        if (onJoyStick != null)
        {
            onJoyStick(dir);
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
