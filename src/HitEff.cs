/*
 * Flashes a character's materials toward a tint and back. SaveMaterial, run in Start, stores each
 * renderer's material array, and SetCharacterColor writes the tint into those stored arrays, so
 * renderers added after Start are not tinted until SaveMaterial runs again. SetHitEffect animates
 * from (1,1,1,0) to the tint, then SetRevort animates back to white with full alpha. SetHitTimes
 * chains these through callbacks to repeat the flash.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitEff : MonoBehaviour
{
    public delegate void acfun();
    public List<SkinnedMeshRenderer> renders = new List<SkinnedMeshRenderer>();
    AnimData she0;
    AnimData she1;

    public List<Material[]> oldMaterials = new List<Material[]>();
    public int oldnum=-1;

    void Start()
    {
        SaveMaterial();
    }

    void Update()
    {

    }

    /// <summary>
    /// Each colour phase runs for time - 0.1 seconds. Trace with num 3: the first call stores
    /// oldnum 3, and each finished flash decrements num and recurses with fis false. That gives
    /// flashes at 3, 2 and 1, and the call with 0 stops.
    /// </summary>
    public void SetHitTimes(Vector4 color, float time = 0.2f, int num = 3,bool fis = true)
    {
        if(fis)
            oldnum = num;
        if (num <= 0)
            return;
        SetHitEffect(color, () =>
        {
            if(fis) num = oldnum;
            num--;
            SetHitTimes(color, time, num,false);
        }, time - 0.1f);
    }

    public void SaveMaterial()
    {      
        oldMaterials.Clear();
        for (int i = 0; i < renders.Count; i++)
        {
            oldMaterials.Add(renders[i].materials);
        }
    }

    public void SetHitEffect(Vector4 color, acfun callback=null, float time = 0.2f)
    {
        if (she0 != null)
        {
            AnimSystem.StopAnim(she0);
            she0 = null;
        }
        she0 = AnimSystem.CustomMethodToVector4(SetCharacterColor, new Vector4(1, 1, 1, 0), color, time, 0f, InterpType.Default, false, RepeatType.Once, -1, (object[] obj) =>
        {
            SetRevort(color, callback, time);
        });       
    }

    public void SetRevort(Vector4 color, acfun callback = null, float time = 0.2f)
    {
        if (she1 != null)
        {
            AnimSystem.StopAnim(she1);
            she1 = null;
        }
        she1 = AnimSystem.CustomMethodToVector4(SetCharacterColor, color, new Vector4(1, 1, 1, 1), time, 0f, InterpType.Default, false, RepeatType.Once, -1, (object[] obj) =>
        {
            if (callback != null)
                callback();
        });
    }

    public void SetCharacterColor(Vector4 value)
    {
        for (int i = 0; i < oldMaterials.Count; i++)
        {
            for (int j = 0; j < oldMaterials[i].Length; j++)
            {
                oldMaterials[i][j].color = new Color(value.x, value.y, value.z, value.w);
            }
        }
    }

}
