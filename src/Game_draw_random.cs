/*
 * Holds RoadChose, the backtrack weights that InitRoadChose loads for GetMonsterGOTO.
 */
using UnityEngine;

public partial class Game
{
    public int[] RoadChose = new int[0];//权重
}
