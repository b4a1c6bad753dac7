/*
 * A pushed box stops any running slide, takes its target tile in LorvaLor at once, tweens there at
 * the given speed and on arrival dispatches hitmove with its id; while it slides, each Update runs
 * the hit check.
 */
using UnityEngine;

/// <summary>
/// 箱子：被推时滑到目标格，滑动中检测碰撞，停下时发 hitmove
/// </summary>
public class Box : SceneObject
{
    private void Update()
    {
        if (isgoing)
        {
            LorvaLor.GetInstence().CheckHit(gameObject, id, LorvaLor.Layer.box);
        }
    }

    public void Move(Game.Boxdata gb, LorvaLor.AcFun moveok = null, LorvaLor.AcFun jumpok = null)
    {
        Stop();
        speed = gb.ATTR_speed;
        isgoing = true;
        LorvaLor.GetInstence().ResetMonsterPos(id, gb.to_X, gb.to_Y);
        Vector3 to = LorvaLor.GetInstence().GetPos(gb.to_X, gb.to_Y);
        float d = Vector3.Distance(transform.position, to);
        // A zero distance becomes 0.4 so the tween still gets a nonzero time of d / speed.
        d = d == 0 ? 0.4f : d;
        AnimSystem.Move(gameObject, null, to, 0, d / speed, true, InterpType.Default
            , false, RepeatType.Once, -1, null, new AnimCallBack(delegate (object[] a)
            {
                isgoing = false;
                GlobalEvent.DispatchEvent(LorvaLor.Event4Game.hitmove, id);
                if (moveok != null) { moveok(); }
            }), null);
    }

    //被撞开，同 Move
    public void HitMove(Game.Boxdata gb = null)
    {
        Move(gb);
    }

    public override void Stop()
    {
        base.Stop();
        AnimSystem.StopAnim(gameObject, false);
    }
}
