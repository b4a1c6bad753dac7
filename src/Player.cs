/*
 * Controls the player character on top of SceneObject's grid fields and action lock. Update runs
 * hit checks while the player moves, falls back to an idle animation when standing, and copies the
 * grid cell from LorvaLor unless a jump is in flight. FixedUpdate moves the player along dir at
 * speed. While oldaction is skilling, both loops return early, so timed actions such as jump and
 * push freeze movement until PlayAction's timer resets oldaction. Carrying parents a box to the
 * player, and throwing animates it to a cell that LorvaLor has already been given.
 */
using UnityEngine;

public class Player : SceneObject
{
    public Rigidbody R;
    public CharacterController C;
    public HitEff HE;
    public bool isjumping = false;
    private AnimData jumpdata;
    void Update()
    {
        if (isgoing)
        {
            LorvaLor.GetInstence().CheckHit(gameObject, id, type);
        }
        if (oldaction == Actions.skilling)
        {
            return;
        }
        if (!isgoing && !iswin)
        {
            if (Game.GetInstence().skill503)
            {
                PlayAction(Actions.skill_lift_idle);
            }
            else
            {
                PlayAction(Actions.ide);
            }
        }

        if (isjumping)
            return;
        // Skipped while jumping, so x and y keep their values until the jump tween finishes.
        var tmp = LorvaLor.GetInstence().GetLogicPos(LorvaLor.GetInstence().GetPlayerPos());

        this.x = tmp.x;
        this.y = tmp.y;
    }

    void FixedUpdate()
    {
        if (oldaction == Actions.skilling)
        {
            return;
        }
        if (iswin)
        {
            return;
        }
        if (isjumping)
            return;
        if (isgoing || oldaction == Actions.canskillcanmove)
        {
            // Up and down inputs are remapped to forward and back, so movement stays on the
            // horizontal plane.
            if (dir == Vector3.up)
            {
                dir = Vector3.forward;
            }
            if (dir == Vector3.down)
            {
                dir = Vector3.back;
            }
            transform.forward = dir;
            transform.position += dir * Time.deltaTime * speed;
        }
    }

    public void Move(Vector3 _dir)
    {
        if (Game.GetInstence().skill503)
        {
            PlayAction(Actions.skill_lift_move, 0f);
        }
        else
        {
            PlayAction(Actions.walk_00, 0f);
        }
        isgoing = true;
        dir = _dir;
    }


    public void Jump(Game.Boxdata gb, LorvaLor.AcFun jumpok = null)
    {
        if (jumpdata != null)
        {
            AnimSystem.StopAnim(jumpdata);
            jumpdata = null;
        }
        isjumping = true;
        AnimSystem.StopAnim(gameObject);
        LorvaLor.GetInstence().ResetMonsterPos(id, gb.to_X, gb.to_Y);
        var from = transform.position;
        var to = LorvaLor.GetInstence().GetPos(gb.to_X, gb.to_Y);
        var newto = new Vector3(to.x, 0, to.z);
        var dis = Vector3.Distance(from, to);

        // A zero distance becomes 0.4 so the tween still has a length. With dis 2 and speed 2, the
        // jump animation and the move both last 2 / 2 / 2 = 0.5 seconds.
        dis = dis == 0 ? 0.4f : dis;
        // Setting doskill first makes PlayAction promote it to skilling. That locks Update and
        // FixedUpdate until the timer clears the lock after the same duration.
        oldaction = Actions.doskill;
        PlayAction(Actions.jump_00, dis / speed / 2);
        jumpdata = AnimSystem.Move(gameObject, from, newto, 0, (dis / speed / 2), true, InterpType.InOutExpo, false, RepeatType.Once, -1, null, (object[] obj) =>
        {
            jumpdata = null;
            isjumping = false;
            Stop();
            if (jumpok != null)
            {
                jumpok();
            }
        });
    }

    public void SetInfo1(string str)
    {
        LorvaLor.GetInstence().SetInfo1(id, str);
    }

    public void SetInfo2(string str)
    {
        LorvaLor.GetInstence().SetInfo2(id, str);
    }

    public void SetHeadInfo(string name, string info)
    {
        LorvaLor.GetInstence().SetHeadInfo(id, name, info);
    }
    public void PlayerPush()
    {
        if (isjumping)
            return;
        oldaction = Actions.doskill;
        PlayAction(Actions.attack_00, 0.3f);
    }
    public void HoldUpBox(int boxid)
    {
        var sceneob = LorvaLor.GetInstence().GetObjectID(boxid);
        var play = LorvaLor.GetInstence().GetPlayer();

        sceneob.isholdup = true;
        sceneob.transform.parent = play.transform;
        // The box sits 1.8 units above the player's origin and moves with the player until
        // ThrowBox clears the parent.
        sceneob.transform.localPosition = Vector3.up * 1.8f;
    }

    AnimData ad;
    public void ThrowBox(int boxid, int tox, int toy, LorvaLor.AcFun acfun = null)
    {
        var sceneob = LorvaLor.GetInstence().GetObjectID(boxid);

        sceneob.transform.parent = null;
        var from = sceneob.transform.position;
        var to = LorvaLor.GetInstence().GetPos(tox, toy);
        LorvaLor.GetInstence().ResetMonsterPos(boxid, tox, toy);
        sceneob.transform.forward = Vector3.forward;
        sceneob.isholdup = false;
        // A new throw stops the tween of the previous throw, which shares this field.
        if (ad != null)
        {
            AnimSystem.StopAnim(ad);
            ad = null;
        }
        ad = AnimSystem.Move(sceneob.gameObject, from, to, 0, 0.2f, true, InterpType.Default, false, RepeatType.Once, -1, null, (object[] e) =>
        {
            if (acfun != null)
            {
                acfun();
            }
            ad = null;

        });
    }

    public void BeHitEff()
    {
        float times = PlayerModel.GetInstence().hero.player_sd.GetFloat("invincible");
        // Splits the invincibility time into 12 flashes. With invincible 2.4, each flash gets 0.2
        // seconds, so each colour phase lasts 0.1 seconds.
        var ftimes = 12;
        HE.SetHitTimes(new Vector4(1f, 0.3f, 0, 1f), times / ftimes, ftimes, true);
    }


    public override void Stop()
    {
        isgoing = false;
    }

    public override void Die()
    {
        base.Die();
        isjumping = false;
        oldaction = Actions.none;
    }
}
