/*
 * Stage-wide results shared across parts: level data, end flag, score, stars, progress fraction
 * and deadline.
 */
using UnityEngine;

public partial class Game {

    public static LevelInfo LvInfo;
    public bool GameEnd = false;
    public int Star = 1;
    public int Score;
    public float now_score_per = 0f;
    public float StageEndTime;

}
