/*
 * Singleton scene manager for a grid-based level. Build resets every registry, reads the level
 * info, places the player on a random birth point, rings the map with wall tiles and fills the
 * back and box layers from the level grids. CreateBox is the single factory: it picks a config row
 * by layer, spawns a pooled prefab, attaches the matching component and collider, assigns a fresh
 * id and registers the object in allobject and allids, clearing the cached lists. Other methods
 * look objects up by id and forward move, skill, hit and death commands to Monster, Box, Player or
 * SkillObject. Damage popups and super notices play one at a time from queues drained by delayed
 * callbacks. Long-lived effects are kept in moutefx so DestroyWorld can release them with the
 * objects, head infos, map style and mask.
 */
using UnityEngine;
using System.Collections.Generic;
using static Game;

/// <summary>
/// One shared instance is reached through GetInstence; Build replaces the per-level collections on
/// that same instance rather than creating a new manager.
/// </summary>
public class LorvaLor
{

    /// <summary>
    /// Next id handed out by OutObjectID. Build resets it to 100, so ids restart each level. The
    /// cell-effect PlayEff overload draws from the same counter, so object ids and those effect
    /// keys never collide.
    /// </summary>
    public int ids=100;
    /// <summary>
    /// Grid width in cells, copied from LevelInfo in Build; GetPos and GetLogicPos use it to center
    /// the grid on the world origin.
    /// </summary>
    private int mapw;
    /// <summary>
    /// Grid height in cells, used the same way as mapw along the world Z axis.
    /// </summary>
    private int maph;


    /// <summary>
    /// Cached result of GetAllScObjects. It is set to null whenever an object is created or
    /// deleted, so the next read rebuilds it.
    /// </summary>
    public List<SceneObject> allscobjs;
    /// <summary>
    /// Ids in creation order, kept paired with the keys of allobject. GetListWithType and
    /// DestroyWorld index allobject through this list, so both collections must hold the same ids.
    /// </summary>
    public List<int> allids;
    private CameraMove cm;
    /// <summary>
    /// Cached result of GetAllCheck, cleared at the same points as allscobjs.
    /// </summary>
    public List<SceneObject> allcheckhits;

    /// <summary>
    /// Id-to-object registry; GetObjectID reads it, CreateBox adds to it and DeleteObjectID removes
    /// from it.
    /// </summary>
    private Dictionary<int, SceneObject> allobject = new Dictionary<int, SceneObject>();

    /// <summary>
    /// Head info per object id. Only monsters and players get an entry, created in CreateBox.
    /// </summary>
    private Dictionary<int, HeadInfo> allheadinfo = new Dictionary<int, HeadInfo>();

    /// <summary>
    /// Queue of pending popups. Index 0 is the entry currently playing. Build sets it to null and
    /// PopBlood recreates it on demand.
    /// </summary>
    private List<Popblood> bloodls; // 伤害飘字

    /// <summary>
    /// Queue of pending super notices, handled like bloodls with index 0 playing.
    /// </summary>
    private List<Super_info> spinfo; // 超级显示区

    public Player player;

    private List<GameObject> mapstyle = new List<GameObject>(); // 地图资源
    /// <summary>
    /// Keys are an object id for body effects (plus 9999 when the isdubol flag is set) or an id
    /// from OutObjectID for cell effects. DelEff sets the field back to null once it empties.
    /// </summary>
    private Dictionary<int,GameObject> moutefx; // 丢失的剩余特效

    public GameObject mainmask; // 迷雾
    //格子大小
    private float boxwh = 1f;

    /// <summary>
    /// Horizontal hit radius used by CheckABHit. It is compared squared, so 0.8 gives a threshold
    /// of 0.64.
    /// </summary>
    public float HITDIS = 0.8f;

    /// <summary>
    /// Predicate that GetListWithType and FindWay apply to each non-wall object.
    /// </summary>
    public delegate bool FilterFun(SceneObject obj);

    /// <summary>
    /// Created eagerly when the class is first used; there is no reset path, only Build and
    /// DestroyWorld.
    /// </summary>
    private static readonly LorvaLor _inst = new LorvaLor();

    /// <summary>
    /// Of these events, only hit is dispatched in this class, from CheckHit with a HitData payload.
    /// </summary>
    public enum Event4Game
    {
        hit = 0,
        hitmove,
        Clock,
        monsterdie,
        PlayerGrowUp,
        AddScore,
        flydie,
        AdClose,
    }

    /// <summary>
    /// Also stored on each object as SceneObject.type. CreateBox picks the config table, component
    /// and collider from it, and the dispatch methods below branch on it.
    /// </summary>
    public enum Layer
    {
        back = 0,//后背墙
        box,//障碍
        monster,//怪物
        player,
        wall,//墙
        skill,
        skillobject,
        drop,
        All,
    }

    /// <summary>
    /// Returns the single eagerly created instance.
    /// </summary>
    public static LorvaLor GetInstence()
    {
        return _inst;
    }

    /// <summary>
    /// Walks a snapshot of the keys and compares each HeadInfo's own id field, skipping null
    /// entries. It returns null when nothing matches, so every caller checks for null or relies on
    /// the id having a head info.
    /// </summary>
    public HeadInfo GetHeadInfo(int id)
    {
        HeadInfo info = null;

        List<int> tmpkeyids = new List<int>(allheadinfo.Keys);
        int cnt = allheadinfo.Count;
        for (int i = 0; i < cnt; i++)
        {
            info = allheadinfo[tmpkeyids[i]];
            if (info == null)
            {
                continue;
            }
            if (info.id == id)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// Doubles as a setter: a non-null argument replaces the stored CameraMove, and a null call
    /// only returns what was stored before.
    /// </summary>
    internal CameraMove GetCameras(CameraMove _cm = null)
    {
        if (_cm != null)
        {
            cm = _cm;
        }
        return cm;
    }

    /// <summary>
    /// Does nothing when the id has no head info, for example walls, boxes or already deleted
    /// objects.
    /// </summary>
    internal void SetHeadInfo(int id, string name, string info)
    {
        HeadInfo hi = GetHeadInfo(id);
        if (hi != null)
        {
            hi.SetHeadInfo(name, info);
        }
    }

    /// <summary>
    /// Same silent no-op as SetHeadInfo when the id has no head info.
    /// </summary>
    internal void SetInfo1(int id, string str)
    {
        HeadInfo hi = GetHeadInfo(id);
        if (hi != null)
        {
            hi.SetInfo1(str);
        }
    }

    /// <summary>
    /// Same silent no-op as SetHeadInfo when the id has no head info.
    /// </summary>
    internal void SetInfo2(int id, string str)
    {
        HeadInfo hi = GetHeadInfo(id);
        if (hi != null)
        {
            hi.SetInfo2(str);
        }
    }

    /// <summary>
    /// Spawns a pooled Head_Info and registers it under id. If the id is already registered, the
    /// existing entry stays, and the new object is still returned but is neither initialised nor
    /// tracked.
    /// </summary>
    public HeadInfo CreateHeadInfo(int id)
    {
        GameObject go = GameObjectManager.CreateGameObjectByPool("Head_Info", null, true);
        HeadInfo hi = go.GetComponent<HeadInfo>();
        if (hi != null)
        {
            if (!allheadinfo.ContainsKey(id))
            {
                hi.id = id;
                hi.Init(id);
                allheadinfo.Add(id, hi);
            }
        }
        return hi;
    }

    /// <summary>
    /// Text is cleared before the object goes back to the pool, so a reused instance starts blank.
    /// </summary>
    public void RemoveHeadInfo(int id)
    {

        HeadInfo hi = GetHeadInfo(id);
        if (hi != null)
        {
            hi.SetHeadInfo(string.Empty, string.Empty);
            allheadinfo.Remove(id);
            GameObjectManager.DestroyGameObjectByPool(hi.gameObject, true);
        }
    }

    /// <summary>
    /// Queues a popup at the emitter's current position. The loop is only started when this entry
    /// is the sole item (count 1); otherwise the chain already running will reach it.
    /// </summary>
    public void PopBlood(int id, string str, string color = "#FF800000")
    {
        if (bloodls == null)
        {
            bloodls = new List<Popblood>();
        }
        GameObject go = GameObjectManager.CreateGameObjectByPool("Popblood", null, false);
        Popblood ph = go.GetComponent<Popblood>();
        if (ph != null)
        {
            ph.id = id;//标记谁发出的
            ph.Init(id);
            ph.str = str;
            ph.color = color;
            ph.pos = GetObjectID(id).transform.position;
            bloodls.Add(ph);
        }

        if (bloodls.Count == 1)
        {
            LoopPopBlood();
        }
    }

    /// <summary>
    /// Plays the head entry; Doit returns its duration. After duration + 0.2 s the head is removed
    /// and the next entry starts, so with Doit returning 1.0 the next popup starts 1.2 s later. The
    /// list reference is captured so that a callback arriving after Build replaced bloodls stops
    /// instead of removing from the new queue.
    /// </summary>
    public void LoopPopBlood()
    {
        if (bloodls.Count < 1)
        {
            return;
        }
        Popblood ph = bloodls[0];

        float time = ph.Doit();
        List<Popblood> ls = bloodls;
        Timer.DelayCallBack(time + 0.2f, (_ob) =>
        {
            if (ls != bloodls)
            {
                return;
            }
            bloodls.RemoveAt(0);
            LoopPopBlood();
        });
    }

    /// <summary>
    /// Queues a super notice. The image name gets the language code appended after an underscore.
    /// The object is deactivated on creation and waits in the queue; the time parameter is not read
    /// here.
    /// </summary>
    public void PopSp(int id, string img = "", float time = 0.5f)
    {
        if (spinfo == null)
        {
            spinfo = new List<Super_info>();
        }
        GameObject go = GameObjectManager.CreateGameObjectByPool("Super_info", null, false);
        go.SetActive(false);
        Super_info si = go.GetComponent<Super_info>();
        if (si != null)
        {
            si.id = id;//标记谁发出的
            si.Init(id);
            si.img = img+"_"+CfgData.GetLan();
            spinfo.Add(si);
        }

        if (spinfo.Count == 1)
        {
            LoopPopSp();
        }
    }

    /// <summary>
    /// Same drain pattern as LoopPopBlood: Doit's duration + 0.2 s, then remove the head and
    /// recurse, stopping if spinfo was replaced meanwhile.
    /// </summary>
    public void LoopPopSp()
    {
        if (spinfo.Count < 1)
        {
            return;
        }
        Super_info si = spinfo[0];

        float time = si.Doit();
        List<Super_info> ls = spinfo;
        Timer.DelayCallBack(time + 0.2f, (_ob) =>
        {
            if (ls != spinfo)
            {
                return;
            }
            spinfo.RemoveAt(0);
            LoopPopSp();
        });
    }

    /// <summary>
    /// Copies the hero's config id and hp into a Boxdata and builds it on the player layer. The new
    /// scene id is then written back to hero.id, so other code can address the player by that id.
    /// </summary>
    public void CreatePlayer(int x, int y)
    {

        Hero h = PlayerModel.GetInstence().hero;
        if (h == null)
        {
            Debug.LogError("Not have Hero information");

            return;
        }
        Boxdata boxd = new Boxdata();
        boxd.cfgid = (h != null) ? PlayerModel.GetInstence().hero.cfgid : "1";
        boxd.X = x;
        boxd.Y = y;
        boxd.ATTR_hp = (h != null) ? PlayerModel.GetInstence().hero.ATTR_hp : 1;
        this.player = CreateBox(boxd, Layer.player) as Player;
        h.id = this.player.id;
    }

    /// <summary>
    /// Post-increment: the first call after Build returns 100, the next 101.
    /// </summary>
    public int OutObjectID()
    {
        return ids++;
    }

    public void ChangePlayerSpeed(float speed)
    {
        player.speed = speed;
    }

    /// <summary>
    /// Has no null check, unlike PlayerStop, so it needs a player to exist.
    /// </summary>
    public void PlayerMove(Vector3 dir)
    {
        player.Move(dir);
    }

    public void PlayerStop()
    {
        if (player != null)
        {
            player.Stop();
        }
    }

    /// <summary>
    /// Needs a player to exist; there is no null guard.
    /// </summary>
    public Vector3 GetPlayerPos()
    {

        return player.transform.position;
    }

    public Player GetPlayer()
    {
        return this.player;
    }

    /// <summary>
    /// Goes through the same removal path as monsters, which also frees the player's head info.
    /// </summary>
    public void PlayerDie()
    {
        this.DeleteObjectID(GetPlayer().id);
    }

    public List<int> GetAllObjectID()
    {
        return this.allids;
    }

    /// <summary>
    /// Returns null for unknown or deleted ids.
    /// </summary>
    public SceneObject GetObjectID(int id)
    {
        SceneObject obj = null;
        this.allobject.TryGetValue(id, out obj);
        return obj;
    }

    /// <summary>
    /// Clears both caches first, then removes the id from allids and allobject, calls Die, and
    /// frees the head info. Each step is guarded, so an unknown id only clears the caches.
    /// </summary>
    public void DeleteObjectID(int id)
    {
        allscobjs = null;
        allcheckhits = null;
        if (this.allids != null)
        {
            this.allids.Remove(id);
        }
        if (this.allobject.ContainsKey(id))
        {
            SceneObject obj = this.allobject[id];
            this.allobject.Remove(id);
            obj.Die();
        }
        if (this.allheadinfo.ContainsKey(id))
        {
            RemoveHeadInfo(id);
        }

    }

    /// <summary>
    /// Walks allids in creation order for allobject.Count entries and looks each one up in
    /// allobject. Nulls and walls are skipped before the filter runs, so wall tiles never appear in
    /// any list built here, including GetAllScObjects, GetSceneObjectByXY, FindWay and
    /// MonsterTriggerCollider.
    /// </summary>
    public List<SceneObject> GetListWithType(FilterFun F)
    {
        List<SceneObject> ls = new List<SceneObject>();
        List<int> tmpids = this.allids;
        int count = allobject.Count;
        for (int i = 0; i < count; i++)
        {
            SceneObject sc_obj = this.allobject[tmpids[i]];
            if (sc_obj == null)
            {
                continue;
            }
            if (sc_obj.type == Layer.wall)
            {
                continue;
            }
            if (F(sc_obj))
            {
                ls.Add(sc_obj);
            }
        }
        return ls;
    }

    /// <summary>
    /// Memoised list of all non-wall objects. It is rebuilt only after CreateBox or DeleteObjectID
    /// has cleared the cache.
    /// </summary>
    public List<SceneObject> GetAllScObjects()
    {
        return allscobjs = this.allscobjs ?? GetListWithType((obj) => true);
    }

    /// <summary>
    /// Memoised subset used for hit tests: player, monster, box, drop and skill objects. Back tiles
    /// and walls are excluded.
    /// </summary>
    public List<SceneObject> GetAllCheck()
    {
        return allcheckhits = this.allcheckhits ?? GetListWithType((obj) =>
        {
            return obj.type == Layer.player ||
            obj.type == Layer.monster ||
            obj.type == Layer.box ||
            obj.type == Layer.drop ||
            obj.type == Layer.skillobject;
        });
    }

    /// <summary>
    /// Converts a cell to the world position of its center, with the grid centered on the origin.
    /// For mapw 10 and boxwh 1, corner.x is -5 + 0.5 = -4.5, so cell 0 maps to -4.5, cell 9 to 4.5,
    /// and the border wall at -1 to -5.5.
    /// </summary>
    public Vector3 GetPos(int x, int y)
    {
        Vector3 corner = new Vector3(-mapw * boxwh * 0.5f + boxwh * 0.5f, 0, -maph * boxwh * 0.5f + boxwh * 0.5f);
        return new Vector3(x * boxwh, 0, y * boxwh) + corner;
    }

    /// <summary>
    /// Inverse of GetPos, rounding to the nearest cell by adding 0.5 and truncating. For mapw 10,
    /// world x -4.2 gives an offset of 0.3, then 0.8, so the result is cell 0.
    /// </summary>
    public Vector2Int GetLogicPos(Vector3 fpos)
    {
        Vector3 corner = new Vector3(-mapw * boxwh * 0.5f + boxwh * 0.5f, 0, -maph * boxwh * 0.5f + boxwh * 0.5f);
        Vector3 fcpos = fpos - corner;
        Vector3 fcdpos = fcpos / boxwh;
        return new Vector2Int((int)(fcdpos.x+.5f),(int)(fcdpos.z+.5f));
    }

    /// <summary>
    /// Same as GetLogicPos on X, but Z is truncated without the +0.5. An offset of 2.7 gives row 2
    /// here, where GetLogicPos would give 3.
    /// </summary>
    public Vector2Int GetLogicPos_click(Vector3 fpos)
    {
        Vector3 corner = new Vector3(-mapw * boxwh * 0.5f + boxwh * 0.5f, 0, -maph * boxwh * 0.5f + boxwh * 0.5f);
        Vector3 fcpos = fpos - corner;
        Vector3 fcdpos = fcpos / boxwh;
        return new Vector2Int((int)(fcdpos.x + .5f), (int)(fcdpos.z));
    }

     /// <summary>
     /// Factory for every scene object. An empty cfgid or "0" yields null and registers nothing.
     /// Otherwise the layer selects the config table (walls use a fixed prefab), the pooled prefab
     /// gets its component and collider, and the common block below assigns a new id, cell, world
     /// position and head info.
     /// </summary>
     public SceneObject CreateBox(Boxdata item, Layer layer)
     {
        allscobjs = null;
        allcheckhits = null;

        string cfgid = item.cfgid;
        SceneObject obj = null;
        Collider co = null;
        float fspeed = 0;
        float frotate = 0;


        SingleData curr_node = null;
        // An empty cfgid or "0" means the cell is empty, so the method falls through to return
        // null.
        if (!string.IsNullOrEmpty(cfgid) && cfgid != "0")
        {
            string path = string.Empty;
            switch (layer)
            {
                case Layer.back:
                case Layer.box:
                    {
                        curr_node = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(cfgid);
                        frotate = curr_node.GetFloat("rotate");
                    }
                    break;
                case Layer.skillobject:
                    {
                        curr_node = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(cfgid);
                        frotate = curr_node.GetFloat("rotate");
                    }
                    break;
                case Layer.monster:
                    {
                        curr_node = PlayerModel.GetInstence().MonsterData().GetLineFromKey(cfgid);
                    }
                    break;
                case Layer.player:
                    {
                        curr_node = PlayerModel.GetInstence().RoelData().GetLineFromKey(cfgid);
                    }
                    break;
                // Walls need no config row; any non-empty cfgid other than "0" gives this fixed
                // prefab, and their speed stays 0.
                case Layer.wall:
                    {
                        path = "MOD_around_00";
                    }
                    break;
                case Layer.drop:
                        curr_node = PlayerModel.GetInstence().ItemData().GetLineFromKey(cfgid);

                    break;
            }

            // The config row's prefab path and speed apply to every layer except wall, which has
            // no row.
            if (curr_node != null)
            {
                path = curr_node.GetString("prefab"); //模型的位置
                fspeed = curr_node.GetFloat("speed");
            }
            if (!string.IsNullOrEmpty(path))
            {
                GameObject g = GameObjectManager.CreateGameObjectByPool(path, null, true);

                // Back tiles only get a unit box collider, raised half a cell, when the config's
                // AddBox flag is set; otherwise co stays null.
                if (layer == Layer.back)
                {
                    bool bl = curr_node.GetBool("AddBox");
                    obj = g.GetComponent<SceneObject>();
                    if (obj == null)
                    {
                        obj = g.AddComponent<SceneObject>();
                    }
                    if (bl)
                    {
                        BoxCollider bcd = g.GetComponent<BoxCollider>();
                        if (bcd == null)
                        {
                            bcd = g.AddComponent<BoxCollider>();
                        }
                        bcd.center = new Vector3(0, 0.5f, 0);
                        bcd.size = Vector3.one;
                        co = bcd;
                    }
                }
                // Boxes take hp from the boxhp column. The collider is raised half a cell, but its
                // size is left as the prefab has it, unlike back tiles.
                if (layer == Layer.box)
                {
                    obj = g.GetComponent<Box>();
                    if (obj == null)
                    {
                        obj = g.AddComponent<Box>();
                    }
                    obj.hp = curr_node.GetInt("boxhp");
                    BoxCollider bcd = g.GetComponent<BoxCollider>();
                    if (bcd == null)
                    {
                        bcd = g.AddComponent<BoxCollider>();
                    }
                    bcd.center = new Vector3(0, 0.5f, 0);
                    co = bcd;
                }
                if (layer == Layer.skillobject)
                {
                    obj = g.GetComponent<SkillObject>();
                    if (obj == null)
                    {
                        obj = g.AddComponent<SkillObject>();
                    }
                }
                if (layer == Layer.wall)
                {
                    obj = g.GetComponent<SceneObject>();
                    if (obj == null)
                    {
                        obj = g.AddComponent<SceneObject>();
                    }
                }
                // Monsters get a sphere of radius 0.25 centered 0.25 above their base.
                if (layer == Layer.monster)
                {
                    obj = g.GetComponent<Monster>();
                    if (obj == null)
                    {
                        obj = g.AddComponent<Monster>();
                    }
                    SphereCollider spco = g.GetComponent<SphereCollider>();
                    if (spco == null)
                    {
                        spco = g.AddComponent<SphereCollider>();
                    }
                    spco.center = new Vector3(0, 0.25f, 0);
                    spco.radius = 0.25f;
                    co = spco;
                }
                // The player gets a slightly larger sphere (0.31), a HitEff and a Rigidbody.
                // Frozen X/Z position and rotation, no gravity and a drag of 20 mean physics
                // cannot push or spin it horizontally.
                if (layer == Layer.player)
                {
                    Player pc = g.GetComponent<Player>();
                    if (pc == null)
                    {
                        pc = g.AddComponent<Player>();
                    }
                    SphereCollider spco = g.GetComponent<SphereCollider>();
                    if (spco == null)
                    {
                        spco = g.AddComponent<SphereCollider>();
                    }
                    spco.center = new Vector3(0, 0.25f, 0);
                    spco.radius = 0.31f;

                    HitEff he = g.GetComponent<HitEff>();
                    if (he == null)
                    {
                        he = g.AddComponent<HitEff>();
                    }
                    pc.HE = he;

                    Rigidbody rg = g.GetComponent<Rigidbody>();
                    if (rg == null)
                    {
                        rg = g.AddComponent<Rigidbody>();
                    }
                    rg.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
                    rg.useGravity = false;
                    rg.drag = 20;
                    pc.R = rg;

                    // Transform is reset here; the common block below then places the player at
                    // its cell.
                    g.transform.localPosition = Vector3.zero;
                    g.transform.eulerAngles = Vector3.zero;
                    g.transform.localScale = new Vector3(1, 1, 1);


                    co = spco;
                    obj = pc;
                }
                if (layer == Layer.drop)
                {
                    obj = g.GetComponent<SceneObject>();
                    if (obj == null)
                    {
                        obj = g.AddComponent<SceneObject>();
                    }
                }

            }
        }
        // R2Def runs first so a reused pooled component starts from defaults before it gets its
        // new id, cell and speed.
        if (obj != null)
        {
            obj.R2Def();//角色状态归零

            obj.id = OutObjectID();
            obj.type = layer;
            obj.cfg_id = item.cfgid;
            obj.x = item.X;
            obj.y = item.Y;
            obj.speed = fspeed;
            obj.enabled = true;
            obj.transform.position = GetPos(item.X, item.Y);

            //方块不能重叠
            SceneObject box = GetSceneObjectByXY(item.X, item.Y, Layer.box);
            // A box in the same cell lifts any non-drop object 1.1 units onto the box and flags it
            // as on the wall. The object is not registered yet, so it cannot find itself; one box
            // per cell keeps boxes off each other.
            if (box != null && obj.type != Layer.drop)
            {
                obj.transform.position = obj.transform.position + Vector3.up * 1.1f;
                obj.is_onwall = true;
                obj.isjumpup = true;
            }

            // Drops are always lifted only 0.1, even when a box is in the cell.
            if(obj.type== Layer.drop)
            {
                obj.transform.position = obj.transform.position + Vector3.up * 0.1f;
            }

            // Config rotation is in degrees around Y and is applied only when non-zero; it is read
            // only for back, box and skill objects.
            if (frotate != 0)
            {
                obj.transform.localEulerAngles = Vector3.zero;
                obj.transform.localEulerAngles = Vector3.up * frotate;
            }


            //保存SceneObject
            obj.A = obj.transform.GetComponent<Animator>();
            // The collider chosen above is kept so MonsterTriggerCollider can toggle it later; it
            // is null for layers that got none.
            obj.COD = co;
            allobject.Add(obj.id, obj);

            allids.Add(obj.id);
            // Cleared again because the box lookup above may have rebuilt the caches before this
            // object was registered.
            allscobjs = null;
            allcheckhits = null;
            //导入状态的属性
            if (obj.type == Layer.monster || obj.type == Layer.player)
            {
                //模型缩放
                obj.transform.localScale = Vector3.one * curr_node.GetFloat("scaling");

                // Only monsters and players get a head info, with the mask hidden, the owner
                // linked, and hp shown from the spawn data.
                HeadInfo hi = CreateHeadInfo(obj.id);
                hi.HideMask();
                hi.owner = obj;
                hi.SetLive(item.ATTR_hp);
            }
            //地面特效
            if(obj.type== Layer.monster)
            {
                // A foot effect is played on the body with the 9999 duration, which PlayEff treats
                // as persistent. The isdubol flag stores it under id + 9999 in moutefx, so object
                // 105's foot effect is keyed 10104.
                string fx = curr_node.GetString("footFX");
                if (!string.IsNullOrEmpty(fx))
                {
                    PlayEff(obj.id, fx, 9999f, true, true); // 一直存在
                }
            }

        }

        return obj;

     }

    /// <summary>
    /// Batch form; cells that yield null are simply skipped.
    /// </summary>
    public void CreateBox(List<Boxdata> gbd, Layer layer)
    {
        foreach (Boxdata item in gbd)
        {
            CreateBox(item, layer);
        }
    }

    /// <summary>
    /// Linear scan that ignores null entries; it returns true if any birth point, chosen or not, is
    /// at (x, y).
    /// </summary>
    public bool IsbornPoint(List<BirthPoint> bp,int x,int y)
    {
        bool f = false;
        for (int i = 0, c = bp.Count; i < c; i++)
        {
            BirthPoint bbp = bp[i];
            if (bbp == null)
            {
                continue;
            }
            if (bbp.x == x && bbp.y == y)
            {
                f = true;
                break;
            }
        }

        return f;
    }
    /// <summary>
    /// Starts the style's looping background music at its configured volume and spawns the style
    /// prefab at the origin. The prefab is kept in mapstyle so DestroyWorld can release it.
    /// </summary>
    public void CreateMapStyle(LevelInfo info)
    {
        SingleData curr_node = PlayerModel.GetInstence().StyleData().GetLineFromKey(info.environmentID);
        if (curr_node != null)
        {
            AudioManager.PlayMusic2D(curr_node.GetString("bgm"), true, curr_node.GetFloat("volume"));
            string path = curr_node.GetString("prefabs");
            GameObject g = GameObjectManager.CreateGameObjectByPool(path, null, true);
            g.transform.position = Vector3.zero;
            mapstyle.Add(g);
        }
        else
        {
            Debug.Log("没有MapStyle");
        }
    }
    /// <summary>
    /// Resets the id counter, queues and registries, then builds the level in order: player, border
    /// walls, map style, then the back and box layers. The player is the first object built, so
    /// when it is created it receives id 100.
    /// </summary>
    public void Build(int lv)
    {

        ids = 100;

        allscobjs = null;
        allcheckhits = null;

        bloodls = null;

        spinfo = null;

        allids = new List<int>();

        allheadinfo = new Dictionary<int, HeadInfo>() { };

        allobject = new Dictionary<int, SceneObject>() { };

        mapstyle = new List<GameObject>() { };

        LevelInfo info = LevelInfo.GetInstence().GetMapInfo(lv);

        mapw = info.m_x_pos;
        maph = info.m_y_pos;

        List<BirthPoint> bp = info.birthPoint;
        if (bp != null && bp.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Count - 1 can be picked.
            BirthPoint p = bp[UnityEngine.Random.Range(0, bp.Count)];
            CreatePlayer(p.x, p.y);
        }
        else
        {
            Debug.Log("地图没有出生点");
        }
        //边界墙
        for (int i = -1; i <= mapw; i++)
        {
            Boxdata gd = new Boxdata();
            gd.cfgid = "MOD_around_00";
            gd.X = i;
            gd.Y = maph;
            CreateBox(gd, Layer.wall);
            gd = new Boxdata();
            gd.cfgid = "MOD_around_00";
            gd.X = i;
            gd.Y = -1;
            CreateBox(gd, Layer.wall);
        }
        for (int i = 0; i < maph; i++)
        {
            Boxdata gd = new Boxdata();
            gd.cfgid = "MOD_around_00";
            gd.X = mapw;
            gd.Y = i;
            CreateBox(gd, Layer.wall);
            gd = new Boxdata();
            gd.cfgid = "MOD_around_00";
            gd.X = -1;
            gd.Y = i;
            CreateBox(gd, Layer.wall);
        }

        //地图风格
        CreateMapStyle(info);

        string cfgid = string.Empty;
        Boxdata gbd;
        // Each cell can yield a back tile and a box. Cells holding "2000" or "3000" are skipped on
        // both layers, and no box is placed on any birth point cell.
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph; j++)
            {
                cfgid = info.all_back_data[i,j];
                gbd = null;
                if (cfgid != "2000" && cfgid!= "3000")
                {
                    gbd = new Boxdata();
                    gbd.cfgid = cfgid;
                    gbd.X = i;
                    gbd.Y = j;
                    CreateBox(gbd, Layer.back);
                }


                cfgid = info.all_box_data[i,j];
                if (cfgid != "2000" && cfgid != "3000" && !IsbornPoint(bp, i, j))
                {
                    gbd = new Boxdata();
                    gbd.cfgid = cfgid;
                    gbd.X = i;
                    gbd.Y = j;
                    CreateBox(gbd, Layer.box);
                }
            }
        }
    }

    /// <summary>
    /// Drops go through the normal factory, so they get a new id, a 0.1 lift and a place in the
    /// hit-check list.
    /// </summary>
    public SceneObject DropSceneObjcet(Boxdata gb)
    {
        return CreateBox(gb, Layer.drop);
    }

    /// <summary>
    /// Returns the first object of the layer at the cell, skipping any with isholdup set. Walls are
    /// never found because the cached list excludes them.
    /// </summary>
    public SceneObject GetSceneObjectByXY(int x, int y, Layer layer)
    {
        SceneObject sc_obj = null;
        List<SceneObject> allsc = GetAllScObjects();
        for (int i = 0,c = allsc.Count; i < c; i++)
        {

            SceneObject obj = allsc[i];
            if (obj == null)
            {
                continue;
            }
            if (obj.type != layer)
            {
                continue;
            }
            if (obj.x == x && obj.y == y && !obj.isholdup)
            {
                sc_obj = obj;
                break;
            }
        }
        return sc_obj;
    }

    /// <summary>
    /// Kills every object through allids order, then frees head infos, map style, effects and the
    /// mask, and finally cleans the pool. Key snapshots are taken first because RemoveHeadInfo and
    /// DelEff change the dictionaries they are read from. allids and ids are left as they are for
    /// Build to reset.
    /// </summary>
    public void DestroyWorld()
    {
        //物件销毁
        int count = this.allobject.Count;
        List<int> tmpids = this.allids;
        for (int i = 0; i < count; i++)
        {
            var tp2 = this.allobject[tmpids[i]];
            if (tp2 != null)
            {
                this.allobject.Remove(tp2.id);
                tp2.Die();
            }
        }
        count = allheadinfo.Count;
        tmpids = new List<int>(allheadinfo.Keys);
        for (int i = 0; i < count; i++)
        {
            //血条销毁
            RemoveHeadInfo(tmpids[i]);
        }

        for (int i = 0, c = mapstyle.Count; i < c; i++)
        {
            GameObject g = mapstyle[i];
            if (g != null)
            {
                mapstyle.Remove(g);
                GameObjectManager.DestroyGameObjectByPool(g, true);
            }
        }

        if (moutefx != null) {
            // Snapshot needed because DelEff removes keys and sets moutefx to null when it
            // empties.
            List<int> tmpfxids = new List<int>(moutefx.Keys);
            count = tmpfxids.Count;
            for (int i =0;i<count;i++)
            {
                DelEff(tmpfxids[i]);
            }
        }

        if (mainmask!= null) 
        {
            GameObjectManager.DestroyGameObjectByPool(mainmask, true);
            mainmask = null;
        }
        GameObjectManager.CleanPool();
        Debug.Log("==Destory World!==");
    }

    /// <summary>
    /// Updates only the logical cell; the transform is not moved.
    /// </summary>
    public void ResetMonsterPos(int id, int x, int y)
    {
        SceneObject sc = GetObjectID(id);
        if (sc != null)
        {
            sc.x = x;
            sc.y = y;
        }
    }

    /// <summary>
    /// Applies HitMove to each entry in list order.
    /// </summary>
    public void HitMove(List<Boxdata> gbd)
    {
        for (int i = 0, c = gbd.Count; i < c; i++)
        {
            HitMove(gbd[i]);
        }
    }

    /// <summary>
    /// Forwards a hit-move only to monsters and boxes; other layers and unknown ids are ignored.
    /// </summary>
    public void HitMove(Boxdata item)
    {
        SceneObject sc = GetObjectID(item.id);
        if (sc != null)
        {
            if (sc.type == Layer.monster)
            {
                Monster mt = sc as Monster;
                mt.HitMove(item);
            }
            if (sc.type == Layer.box)
            {
                Box bx = sc as Box;
                bx.HitMove(item);
            }

        }
    }

    /// <summary>
    /// Applies MonsterMove to each entry without callbacks.
    /// </summary>
    public void MonsterMove(List<Boxdata> gbd)
    {
        foreach (Boxdata item in gbd)
        {
            MonsterMove(item);
        }
    }

    public delegate void AcFun();

    /// <summary>
    /// Forwards the move and its optional completion callbacks to a monster or box; other layers
    /// and unknown ids are ignored.
    /// </summary>
    public void MonsterMove(Boxdata item,AcFun moveok = null,AcFun jumpok=null)
    {
        SceneObject sc = GetObjectID(item.id);
        if (sc != null)
        {
            if (sc.type == Layer.monster)
            {
                Monster mt = sc as Monster;
                mt.Move(item, moveok,jumpok);
            }
            if (sc.type == Layer.box)
            {
                Box bx = sc as Box;
                bx.Move(item, moveok, jumpok);
            }

        }
    }

    /// <summary>
    /// Applies MonsterJump to each entry in list order.
    /// </summary>
    public void MonsterJump(List<Boxdata> gbd)
    {
        foreach (Boxdata item in gbd)
        {
            MonsterJump(item);
        }
    }

    /// <summary>
    /// Only monsters can be made to jump; boxes and other layers are ignored.
    /// </summary>
    public void MonsterJump(Boxdata gbd)
    {
        SceneObject sc = GetObjectID(gbd.id);
        if (sc != null)
        {
            if (sc.type == Layer.monster)
            {
                Monster mt = sc as Monster;
                mt.Jump(gbd, null);
            }
        }
    }

    /// <summary>
    /// Stops each listed id in turn.
    /// </summary>
    public void MonsterStop(List<Boxdata> gbd)
    {
        foreach (Boxdata item in gbd)
        {
            MonsterStop(item.id);
        }
    }

    /// <summary>
    /// Stops a monster or box; other layers and unknown ids are ignored.
    /// </summary>
    public void MonsterStop(int id)
    {
        SceneObject sc = GetObjectID(id);
        if (sc != null)
        {
            if (sc.type == Layer.monster)
            {
                Monster mt = sc as Monster;
                mt.Stop();
            }
            if (sc.type == Layer.box)
            {
                Box bx = sc as Box;
                bx.Stop();
            }

        }
    }

    /// <summary>
    /// A monster also gets MoveCenter after its speed changes; a box only takes the new speed.
    /// </summary>
    public void ChangeMonsterSpeed(int id, float speed)
    {
        SceneObject sc = GetObjectID(id);
        if (sc != null)
        {
            if (sc.type == Layer.monster)
            {
                Monster mt = sc as Monster;
                mt.speed = speed;
                mt.MoveCenter();
            }
            if (sc.type == Layer.box)
            {
                Box bx = sc as Box;
                bx.speed = speed;
            }

        }
    }

    /// <summary>
    /// Removes each listed id in turn.
    /// </summary>
    public void MonsterDie(List<int> ids)
    {
        for (int i = 0, c = ids.Count; i < c; i++)
        {
            MonsterDie(ids[i]);
        }
    }

    /// <summary>
    /// Same removal path as PlayerDie: registry, Die and head info.
    /// </summary>
    public void MonsterDie(int id)
    {
        this.DeleteObjectID(id);
    }

    /// <summary>
    /// Acts only when the id is on the player layer, where it plays the player's hit effect.
    /// </summary>
    public void MonsterHit(int id)
    {
        SceneObject sc = GetObjectID(id);
        if (sc != null)
        {
            if (sc.type == Layer.player)
            {
                Player p = sc as Player;
                p.BeHitEff();
            }
        }
    }

	/// <summary>
	/// Enables or disables the collider kept in COD on every monster; monsters without one are
	/// skipped.
	/// </summary>
	public void MonsterTriggerCollider(bool isopen = true)
    {
        List<SceneObject> allscls = GetListWithType((obj) =>
        {
            if (obj.type == Layer.monster)
            {
                return true;
            }
            else
            {
                return false;
            }
        });

        for (int i = 0, c = allscls.Count; i < c; i++)
        {
            SceneObject obj = allscls[i];
            if (obj == null)
            {
                continue;
            }
            if (obj.COD == null)
            {
                continue;
            }
            obj.COD.enabled = isopen;
        }
    }

    /// <summary>
    /// Payload of the hit event. CheckABHit fills the ids, and CheckHit adds both layers before
    /// dispatching.
    /// </summary>
    public class HitData
    {
        public int fromid;
        public int toid;
        public Layer fromtype;
        public Layer totype;
        public override string ToString()
        {
            return "fromid: " + fromid + " toid: " + toid + " fromtype: " + fromtype + " totype: " + totype;
        }
    }

    /// <summary>
    /// Returns null for the same id or when out of range. Height is ignored, so only X/Z distance
    /// counts. Points (0,0) and (0.5,0.6) give 0.25 + 0.36 = 0.61, which is within 0.64, so they
    /// hit.
    /// </summary>
    public HitData CheckABHit(Vector3 A, int Aid, Vector3 B, int Bid)
    {
        HitData hd = null;
        if (Aid == Bid)
        {
            return hd;
        }

        Vector3 va = A;
        Vector3 vb = B;

        va.y = vb.y = 0;
        if ((va.x - vb.x) * (va.x - vb.x) + (va.z - vb.z) * (va.z - vb.z) <= HITDIS * HITDIS)
        {
            hd = new HitData();
            hd.fromid = Aid;
            hd.toid = Bid;
        }
        return hd;
    }

    /// <summary>
    /// Tests the source position against every checkable object, so one call can dispatch several
    /// hit events. A target on a wall is not hit by non-skill sources; if it is a monster in the
    /// source's own cell, it jumps down instead. The source skips itself through the id check in
    /// CheckABHit.
    /// </summary>
    public void CheckHit(GameObject from, int id, Layer type)
    {

        List<SceneObject> allscc = GetAllCheck();

        for (int i = 0,c = allscc.Count; i < c; i++)
        {
            SceneObject sc_obj = allscc[i];
            if (sc_obj == null)
            {
                continue;
            }
            HitData hd = CheckABHit(from.transform.position, id, sc_obj.transform.position, sc_obj.id);
            if (hd != null)
            {
                if (sc_obj.type != Layer.back)
                {
                    hd.fromtype = type;
                    hd.totype = sc_obj.type;

					// When the source id is not registered, on-wall targets are skipped without
					// any event.
					if (sc_obj.is_onwall && type != Layer.skill) {
						SceneObject ftsc_obj = GetObjectID (id);
                        if (ftsc_obj == null)
                        {
                            continue;
                        }
                        if (sc_obj.x == ftsc_obj.x && sc_obj.y == ftsc_obj.y
                            && sc_obj.type == Layer.monster )
                        {
                            sc_obj.isjumpup = true;
                            Monster mt = sc_obj as Monster;
                            mt.JumpDown(null, null);
						}
					} else {
	                    GlobalEvent.DispatchEvent(Event4Game.hit, hd);
	                    hd = null;
	                    sc_obj = null;
					}
                }
            }
        }
        allscc = null;
    }

    /// <summary>
    /// The skill row is looked up by the id as text. The default target -1 never matches a
    /// registered id (ids start at 100), so totag becomes null. The source id must exist, because
    /// its type is read without a null check.
    /// </summary>
    public void PlaySkill(int id, int skid, int tgid = -1)
    {
        SceneObject sc_obj = GetObjectID(id);
        SingleData skill = PlayerModel.GetInstence().SkillData().GetLineFromKey(skid.ToString()); // SkillData
        if (sc_obj.type == Layer.monster)
        {
            Monster mt = sc_obj as Monster;
            mt.totag = GetObjectID(tgid);
            mt.PlaySkill(skill, id);
        }
        if (sc_obj.type == Layer.player)
        {
            Player p = sc_obj as Player;
            p.totag = GetObjectID(tgid);
            p.PlaySkill(skill, id);
        }
        if (sc_obj.type == Layer.skillobject)
        {
            SkillObject so = sc_obj as SkillObject;
            so.totag = GetObjectID(tgid);
            so.PlaySkill(skill, id);
        }
        if (sc_obj.type == Layer.box)
        {
            Box bx = sc_obj as Box;
            bx.totag = GetObjectID(tgid);
            bx.PlaySkill(skill, id);
        }
    }

    /// <summary>
    /// No-op for unknown keys. The dictionary is dropped once empty and recreated lazily by
    /// PlayEff.
    /// </summary>
    public void DelEff(int id)
    {
        if (moutefx == null)
        {
            return;
        }
        GameObject go = null;
        moutefx.TryGetValue(id, out go);
        if (go != null)
        {
            GameObjectManager.DestroyGameObjectByPool(go, true);
            moutefx.Remove(id);
            if(moutefx.Count <= 0)
            {
                moutefx = null;
            }
        }
    }

    /// <summary>
    /// Body effects are parented to the object with a zeroed local transform; others are placed at
    /// the object's world position. Deactivating then activating makes a pooled instance go through
    /// activation even if it was already active.
    /// </summary>
    public void PlayEff(int id, string cfgid, float time, bool isonbody = true,bool isdubol=false)
    {
        SceneObject sc = GetObjectID(id);
        if (sc != null)
        {
            GameObject effct = null;
            if (isonbody)
            {
                effct = GameObjectManager.CreateGameObjectByPool(cfgid, sc.gameObject, true);
            }
            else
            {
                effct = GameObjectManager.CreateGameObjectByPool(cfgid, null, true);
            }
            if (effct != null)
            {
                effct.SetActive(false);
                effct.SetActive(true);

                if (isonbody)
                {
                    effct.transform.localPosition = Vector3.zero;
                    effct.transform.localEulerAngles = Vector3.zero;
                }
                else
                {
                    effct.transform.position = sc.transform.position;
                }

                // A duration of exactly 9999 marks the effect as persistent and tracked in
                // moutefx. If the key is already taken, the old effect stays tracked and the new
                // one is not.
                if(time == 9999f)
                {
                    if (moutefx == null)
                    {
                        moutefx = new Dictionary<int, GameObject>();
                    }
                    if (isdubol)
                    {
                        id += 9999;
                    }
                    if (!moutefx.ContainsKey(id))
                    {
                        moutefx.Add(id, effct);
                    }

                }
                else
                {
                    // Any other duration hands the effect back to the pool after that many
                    // seconds.
                    GameObjectManager.DestroyGameObjectByPool(effct, time);
                }
            }
        }
    }

    /// <summary>
    /// One-shot effect at a cell. It is lifted by 1.1 onto a box, matching the height CreateBox
    /// gives objects standing on boxes.
    /// </summary>
    public void PlayEff(int x,int y,string effname,float time)
    {
        GameObject effct = GameObjectManager.CreateGameObjectByPool(effname, null, true);
        if (effct != null)
        {
            effct.SetActive(false);
            effct.SetActive(true);

            Vector3 pos  = GetPos(x, y);
            effct.transform.position = pos;
            SceneObject box = GetSceneObjectByXY(x, y, Layer.box);
            if (box != null)
            {
                effct.transform.position = effct.transform.position + Vector3.up * 1.1f;
            }
            GameObjectManager.DestroyGameObjectByPool(effct, time);
        }
    }

    /// <summary>
    /// Persistent cell effect lifted 0.1, like drops. The returned id comes from the object counter
    /// and is the key for DelEff; it is returned even if the effect failed to spawn.
    /// </summary>
    public int PlayEff(int x, int y, string effname)
    {
        int id = OutObjectID();
        GameObject effct = GameObjectManager.CreateGameObjectByPool(effname, null, true);
        if (effct != null)
        {
            effct.SetActive(false);
            effct.SetActive(true);

            Vector3 pos = GetPos(x, y);
            effct.transform.position = pos;
            effct.transform.position = effct.transform.position + Vector3.up * 0.1f;

            if (moutefx == null)
            {
                moutefx = new Dictionary<int, GameObject>();
            }
            if (!moutefx.ContainsKey(id))
            {
                moutefx.Add(id, effct);
            }
        }
        return id;
    }

    /// <summary>
    /// A radius below 1000 turns the mask to face the main camera and shows the player's head-info
    /// mask at that radius. 1000 or more releases the mask and hides it. The mask is created first
    /// in every case, so the second branch always finds it present.
    /// </summary>
    public void Perspective(float r)
    {
        if (mainmask==null)
        {
            mainmask = GameObjectManager.CreateGameObjectByPool("Sprite_mask", null, true);
        }

        HeadInfo on_hi = GetHeadInfo(GetPlayer().id);

        if (r < 1000)
        {
            mainmask.transform.forward = Camera.main.transform.forward;
            on_hi.ShowMask(r);
        } else {
            if(mainmask != null) {
                GameObjectManager.DestroyGameObjectByPool(mainmask, true);
                on_hi.HideMask();
                mainmask = null;
            }
        }
    }

    /// <summary>
    /// Updates the shown hp; ids without a head info are ignored.
    /// </summary>
    public void SetLive(int id,int currhp)
    {
        var hi = GetHeadInfo(id);
        if (hi != null)
        {
            hi.SetLive(currhp);
        }
    }

    /// <summary>
    /// Builds a walkability grid indexed [y, x] from the level's size: every cell starts as 1 and
    /// becomes 0 under each object the filter accepts. A box at x 2, y 3 sets R[3, 2] to 0. Walls
    /// are never tested, since the object list excludes them.
    /// </summary>
    public RoadFind FindWay(FilterFun filter)
    {
        RoadFind rf = new RoadFind();
        rf.x_line = Game.LvInfo.m_x_pos;
        rf.y_line = Game.LvInfo.m_y_pos;
        rf.R = new byte[rf.y_line, rf.x_line];
        for (int i = 0; i < rf.x_line; i++)
        {
            for (int j = 0; j < rf.y_line; j++)
            {
                rf.R[j, i] = 1;
            }
        }

        List<SceneObject> ls = GetAllScObjects();
        for (int i = 0; i < ls.Count; i++)
        {
            SceneObject sc_obj = ls[i];
            if (sc_obj == null)
            {
                continue;
            }
            if (filter(sc_obj))
            {
                rf.R[sc_obj.y, sc_obj.x] = 0;
            }
        }
        return rf;
    }

    /// <summary>
    /// Raycasts from the mouse. A hit on a SceneObject returns its logical cell; any other hit
    /// converts the hit point through GetLogicPos_click. (-1, -1) means nothing was hit.
    /// </summary>
    public Vector2Int GetClickPos()
    {
        Vector2Int pos = Vector2Int.one * -1;
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
            SceneObject sc = hit.transform.GetComponent<SceneObject>();
            if (sc != null)
            {
                pos = new Vector2Int(sc.x, sc.y);
            }
            else
            {
                pos = GetLogicPos_click(hit.point);
            }
        }

        return pos;
    }

}
