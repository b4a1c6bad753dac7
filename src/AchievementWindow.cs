/*
 * Window whose open and close hooks are both empty.
 */
using UnityEngine;

public class AchievementWindow : UIWindowBase
{
    public override void OnClose()
    {
    }

    public override void OnOpen()
    {
    }
}
