/*
 * Main-menu screen. Start game reads a level from txt_lv: empty means 1 and non-numeric aborts.
 * The test button opens the level window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuWindow : UIWindowBase
{
    int lv = 1;

    public override void OnOpen()
    {
        AddOnClickListener("btn_start_game", StartGame);
        AddOnClickListener("btn_tst", btn_tst);
    }

    void btn_tst(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenLevelWindow();
    }

    void StartGame(InputUIOnClickEvent inputEvent)
    {
        string text = GetText("txt_lv").text;

        if (string.IsNullOrEmpty(text))
        {
            lv = 1;
        }
        else if (!int.TryParse(text, out lv))
        {
            return;
        }

        ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGame(lv);
        
    }
}
