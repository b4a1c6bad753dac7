/*
 * Loss reason, and the box count whose reaching zero loses the stage.
 */
using UnityEngine;

public partial class Game
{
    private int BoxKillerIndex;

    public FaildType StageFaildType;
    public enum FaildType
    {
        TIME
        ,LIFE
        ,BOX
    }
    private int box_count = 0;
}
