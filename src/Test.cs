/*
 * Offers the test pattern, a timed vibration and stop as instance methods that pass straight to
 * VibrateTool.
 */
using UnityEngine;

public class Test : MonoBehaviour
{


    public void Vibrate()
    {
        VibrateTool.PlayTest();
    }

    public void Vibrate(int time)
    {
        VibrateTool.Play(time);
    }

    public void StopVibrate()
    {
        VibrateTool.Stop();
    }
}
