/*
 * Drives a pooled projectile created by SceneObject.PlaySkill. Doit resets its flags, reads the
 * skill row and subscribes Hit and FiyDie to the global hit and flydie events. Update then moves
 * it forward each frame, turning toward totag when one is set, and asks LorvaLor to test hits on
 * the skill layer. The projectile ends when its effecttime runs out or when an event naming its id
 * arrives. Both paths return the object to the pool, destroy this component and unsubscribe both
 * handlers.
 */
using UnityEngine;

public class Fly : MonoBehaviour
{
    public int id = -1;
    public float speed=-1;
    public string cfgid;
    bool ishit = false;
    float effecttime;//检测时间
    float damagetime;//伤害时间
    int canhittype;
    internal SceneObject totag;
    /// <summary>
    /// Guards ClearEfx so that a second event for the same projectile does not unsubscribe the
    /// handlers or release the pooled object a second time.
    /// </summary>
    bool isclear = false;
    public void Doit(SingleData sd)
    {
        ishit = false;
        isclear = false;
        effecttime = sd.GetFloat("effecttime");
        canhittype = sd.GetInt("target");
        speed = sd.GetFloat("speed");

        damagetime = sd.GetFloat("damagetime");
        GlobalEvent.AddEvent(LorvaLor.Event4Game.hit, Hit);
        GlobalEvent.AddEvent(LorvaLor.Event4Game.flydie, FiyDie);
    }

    void ClearEfx()
    {
        if (isclear)
            return;
        isclear = true;
        ishit = true;
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.hit, Hit);
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.flydie, FiyDie);
        GameObjectManager.DestroyGameObjectByPool(transform.gameObject,true);
        Destroy(this);
    }

    void FiyDie(object[] args)
    {
        int curid = (int)args[0];
        if (id == curid)
        {
            ClearEfx();
        }
    }

    void Hit(object[] args)
    {
        var hitdata = args[0] as LorvaLor.HitData;
        // Only hits that come from the player and are aimed at this projectile's id count, and a
        // target value of 4 keeps the projectile flying through them.
        if (hitdata.fromtype == LorvaLor.Layer.player && hitdata.toid == id)
        {
            if (!ishit)
            {
                if (canhittype != 4)
                {
                    ClearEfx();
                }
            }
        }
    }

    public override string ToString()
    {
        return "id: " + id + " tspeed: " + speed + " effecttime: " + effecttime + " damagetime: " + damagetime+" ishit: "+ishit;
    }

    void Update()
    {
        // While id is still -1, the field default, the projectile neither moves nor counts down
        // its effecttime.
        if (id != -1 && !ishit)
        {
            effecttime -= Time.deltaTime;
            if (effecttime <= 0)
            {
                ishit = true;
                GameObjectManager.DestroyGameObjectByPool(transform.gameObject, true);
                Destroy(this);
                GlobalEvent.RemoveEvent(LorvaLor.Event4Game.hit,Hit);
                GlobalEvent.RemoveEvent(LorvaLor.Event4Game.flydie, FiyDie);
            }
            else
            {
                if (totag != null)
                {
                    transform.LookAt(totag.transform.position);
                }
                transform.position = transform.position + (transform.forward * Time.deltaTime * speed);
                LorvaLor.GetInstence().CheckHit(transform.gameObject, id, LorvaLor.Layer.skill);
            }
        }
    }
}
