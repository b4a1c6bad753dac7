/*
 * Walk and box-move flag grids filled by SetCanWalkSpace, plus a joystick reinit flag.
 */
using UnityEngine;

public partial class Game
{
    private bool[,] AllCanWalk = new bool[0, 0];
    private bool[,] AllCanMove = new bool[0, 0];

    public bool joy_need_init = true;
}
