/*
 * Drives device vibration through a static Android plugin class. Every play method returns early
 * when isonvibrate is false. Play(time) and PlayTest both go through Play(pattern, loop), which
 * passes the array and loop count to the plugin.
 */
using UnityEngine;

public class VibrateTool : MonoBehaviour
{
    public static AndroidJavaObject activity;
    public static AndroidJavaClass sjc;
    public static bool isonvibrate = true;
    private static int[] pattern = { 100, 200, 300, 400 };


    private static void Init()
    {
        // Runs on every Play call and creates a new class handle each time. Stop uses whatever
        // handle the last Play created.
        sjc = new AndroidJavaClass("com.telnerix.vibration.SataticVibration");

    }


    /// <summary>
    /// 振动时间pattern形式数组类型，循环振动次数(-1为不循环)
    /// </summary>
    public static void Play(int[] l_pattern, int loop)
    {
        if (!isonvibrate)
        {
            return;
        }
        Init();


        sjc.CallStatic("Play", l_pattern, loop);
    }

    public static void PlayTest()
    {
        if (!isonvibrate)
        {
            return;
        }

        Play(pattern, -1);
    }
    public static void Play(int time)
    {
        if (!isonvibrate)
        {
            return;
        }
        // Builds a two-entry pattern, so 500 becomes {0, 500}, and plays it with loop -1.
        int[] tpattern = { 0, time };
        Play(tpattern, -1);
    }

    /// <summary>
    /// 停止振动
    /// </summary>
    public static void Stop()
    {
        // Also returns when nothing has been played yet, because sjc is still null.
        if (!isonvibrate || sjc == null)
        {
            return;
        }
        sjc.CallStatic("Stop");
    }

}
