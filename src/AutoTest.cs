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
        if (input == null || int.Parse(input.text) < 1) return;
        VibrateTool.Play(int.Parse(input.text));
    }
}
