/*
 * Starts a game at a typed level. OnOpen fills the inp_test input with 100000, and the button
 * parses the text of txt_test_level, ignoring empty or non-numeric text, before calling StartGame
 * with that level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TestWindow : UIWindowBase
{
    public override void OnClose()
    {
       
    }
    public override void OnOpen()
    {
        Int32 str_index = 100000;
        SetInputText("inp_test", str_index.ToString());
        AddOnClickListener("btn_test", Btn_test);
    }

    void Btn_test(InputUIOnClickEvent e)
    {
        string idx = GetText("txt_test_level").text;
        Int32 level;
        if (string.IsNullOrEmpty(idx) || !Int32.TryParse(idx, out level))
        {
            return;
        }
        Debug.Log(string.Format("==>{0}", level));
        ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGame(level);

    }
}
