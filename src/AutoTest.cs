/*
 * Plays a vibration whose length is the number typed into the input text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoTest : MonoBehaviour
{
    public Text input;

    public void Play()
    {
        int time;
        if (input == null || !int.TryParse(input.text, out time) || time < 1) return;
        VibrateTool.Play(time);
    }
}
