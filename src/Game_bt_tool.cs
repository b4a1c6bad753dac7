/*
 * Declares the per-call box and monster id grids that Every100MS_GetSceneInfo rebuilds.
 */
using UnityEngine;

public partial class Game
{
 
    private int[,] AllBox_Save = new int[0, 0];
    private int[,] AllMonster_Save = new int[0, 0];

    public class  skill_obj{
        public int id;
        public int skill_id;
    }
}
