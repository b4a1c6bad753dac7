/*
 * Win-condition state: StartGame picks StageWintype and copies the per-ID counters that
 * WinCheckDecColl and WinCheckDecBox count down.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    public enum WinType
    {
        Monster
        ,
        Condition
        ,
        Boxdienum
    }
    public WinType StageWintype;
    public Dictionary<string, int> victorycondition;
    public Dictionary<string, int> boxdienumwin;

    public List<string> p_key;
}
