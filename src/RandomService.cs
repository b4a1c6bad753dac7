/// <summary>
/// 游戏用的随机数，固定种子，每次运行结果相同
/// </summary>
public static class RandomService
{
    /// <summary>
    /// Both methods draw from this one sequence, so an extra draw anywhere shifts every later
    /// result.
    /// </summary>
    private static readonly System.Random rand = new System.Random(1);

    //[min, max)
    public static int GetRand(int min, int max)
    {
        return rand.Next(min, max);
    }

    public static int Range(int min, int max)
    {
        return rand.Next(min, max);
    }
}
