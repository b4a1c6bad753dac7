/*
 * Base for grid-placed actors. It holds the cell, movement, facing and action state that
 * subclasses read, plays animator states named after Actions members, and spawns skill effects.
 * PlayAction with a time implements a lock: the caller sets oldaction to doskill, PlayAction
 * promotes it to skilling and ignores later calls, and a Timer callback returns oldaction to none.
 * Die cancels that timer, resets the fields and sends the object back to the pool.
 */
using UnityEngine;

public class SceneObject : MonoBehaviour
{
    public int id;
    public LorvaLor.Layer type;
    public string cfg_id;
    public bool iswin;
    public int hp;
    public float _speed = 2f;
    public float speed
    {
        get { return _speed; }
        set { _speed = value; }
    }
    public int _x;
    public int x
    {
        get { return _x; }
        set { _x = value; }
    }
    public int _y;
    public int y
    {
        get { return _y; }
        set { _y = value; }
    }
    public Vector3 dir;
    public bool isgoing = false;
    public bool is_onwall = false;
    public bool isjumpup;
    public bool isjumpdown;
    public bool isholdup;
    public bool isdie;
    public Collider COD;
    public Animator A;
    public Animator HeadAnimator;
    public SceneObject totag;
    public Actions curraction = Actions.ide;
    public Actions oldaction = Actions.none;
    private TimerEvent te;
    /// <summary>
    /// Returns a pooled object to its defaults. type, hp and totag are left as they are, and speed
    /// becomes 0, so a reused object needs its speed set again.
    /// </summary>
    public virtual void R2Def()
    {
        id = 0;
        cfg_id = string.Empty;
        iswin = false;
        speed = 0;
        x = 0;
        y = 0;
        dir = Vector3.zero;
        isgoing = false;
        is_onwall = false;
        isjumpup = false;
        isjumpdown = false;
        isholdup = false;
        isdie = false;
        A = null;
        HeadAnimator = null;
        COD = null;
        curraction = Actions.ide;
        oldaction = Actions.none;
    }
    public override string ToString()
    {
        return string.Format("id:{0} ,layer:{1} ,x:{2} y:{3} is_onwall:{4} ,pos: {5} isgoing:{6} insID:{7}", id, type, x, y, is_onwall, transform.position, isgoing, GetInstanceID());
    }

    public virtual void Stop()
    {
        isgoing = false;
    }

    public virtual void Die()
    {
        if (te != null)
        {
            Timer.DestroyTimer(te);
            te = null;
        }
        R2Def();
        AnimSystem.StopAnim(transform.gameObject);
        transform.forward = Vector3.forward;
        GameObjectManager.DestroyGameObjectByPool(transform.gameObject, true);
    }

    /// <summary>
    /// The id parameter hides the id field, so the projectile receives the argument; with the
    /// default -1 it never moves. FX, isflyskill and effecttime are read at call time, while the ID
    /// string is read when FXdelay elapses.
    /// </summary>
    public virtual void PlaySkill(SingleData sd, int id = -1)
    {
        string sfx = sd.GetString("FX");
        bool isflyskill = sd.GetBool("isflyskill");
        float effecttime = sd.GetFloat("effecttime");
        Timer.DelayCallBack(sd.GetFloat("FXdelay"), (object[] c) =>
        {
            if (isflyskill)
            {
                // Projectiles spawn unparented, half a unit above the caster and with its facing,
                // so they keep flying after the caster moves.
                GameObject obj = GameObjectManager.CreateGameObjectByPool(sfx, null, true);
                obj.transform.position = transform.position + Vector3.up * 0.5f;
                obj.transform.forward = transform.forward;
                Fly f = obj.GetComponent<Fly>();
                if (f == null)
                {
                    f = obj.AddComponent<Fly>();
                }
                f.id = id;
                f.cfgid = sd.GetString("ID");
                f.totag = totag;
                f.Doit(sd);
                Game.GetInstence().SaveFlyObjSkill(id, sd.GetString("ID"));
            }
            else
            {
                GameObject obj = GameObjectManager.CreateGameObjectByPool(sfx, transform.gameObject, true);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localEulerAngles = Vector3.zero;
                GameObjectManager.DestroyGameObjectByPool(obj, effecttime);
            }
        });

    }

    /// <summary>
    /// Members from ide_00 onward are passed by name to CrossFade and Play, so renaming one breaks
    /// the animator state lookup. The first four only mark the lock state held in oldaction.
    /// </summary>
    public enum Actions
    {
        /// <summary>
        /// 不空闲状态
        /// </summary>
        doskill,
        /// <summary>
        /// 放技能中
        /// </summary>
        skilling,
        /// <summary>
        /// 可以移动可以放技能
        /// </summary>
        canskillcanmove,
        /// <summary>
        /// 空闲
        /// </summary>
        none,

        ide_00,
        ide_01,
        ide_02,
        walk_00,
        jump_00,
        attack_00,
        yeah_00,
        ide,

        skill_0,
        skill_1,
        behit,
        shanxian,
        move,
        anger,
        look,
        hurt_00,
        hurt_01,
        hurt_02,

        skill_lift_up,
        skill_lift_down,
        skill_lift_idle,
        skill_lift_move,
    }

    /// <summary>
    /// 播放动作 并检测结束 恢复动作
    /// </summary>
    public virtual void PlayAction(Actions name, float time = 0)
    {
        if (oldaction == Actions.skilling)
        {
            return;
        }
        PlayAction(name);
        if (oldaction == Actions.doskill)
        {
            oldaction = Actions.skilling;
        }
        if (time <= 0)
        {
            return;
        }
        // A time of 9999 is treated like zero: no timer is set, so a skilling lock stays until
        // something else, such as Die, resets oldaction.
        if (time == 9999f)
            return;
        if (te != null)
        {
            Timer.DestroyTimer(te);
            te = null;
        }
        // Each object keeps a single timer, and a new timed action replaces the old one. Example:
        // PlayerPush sets doskill and plays attack_00 with 0.3, so oldaction returns to none 0.3
        // seconds later.
        te = Timer.DelayCallBack(time, (object[] a) =>
        {
            te = null;
            oldaction = Actions.none;
        });
    }

    public void PlayAction(Actions name)
    {
        if (A != null && curraction != name)
        {
            curraction = name;
            if (name == Actions.walk_00 || name == Actions.move)
            {
                // Walk animation speed follows movement speed: a speed of 3 gives an animator
                // speed of 2.
                A.speed = speed / 1.5f;
            }
            else
            {
                A.speed = 1f;
            }
            A.CrossFade(name.ToString(), 0.2f, 0, 0);
            if(HeadAnimator == null)
            {
                // The head animator is looked up lazily on a child named tou, and the lookup
                // repeats on each action change until one is found.
                var tmp = transform.Find("tou");
                if(tmp != null)
                {
                    HeadAnimator = tmp.GetComponent<Animator>();
                }
            }
            if (HeadAnimator != null)
            {
                HeadAnimator.Play(name.ToString(), 0, 0);
            }                   
        }
    }
}
