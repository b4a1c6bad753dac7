/*
 * Shows the current stage's win target as an icon and a count chosen by the game's win type.
 * Monster stages show a fixed icon and the number of living monsters. Condition and box stages
 * take the first key in p_key, read its required count from the matching dictionary and take the
 * icon from the item table or the scene-object table. isopen makes a repeated OnOpen do nothing
 * until OnClose clears it. The panel fades in over 0.2 s while sliding up from 150 units below.
 */
using System.Collections.Generic;
using UnityEngine;

public class VictoriesRequiredWindow : UIWindowBase
{

    public override void OnOpen()
    {
        if (isopen) { return; }
        isopen = true;
        SingleData sd = null;
        string itemid = string.Empty;
        int walln = 0;
        string pic = string.Empty;
        string num  = string.Empty;

        List<string> victoryconditions = Game.GetInstence().p_key;


        switch (Game.GetInstence().StageWintype)
        {
            case global::Game.WinType.Monster:
                pic = "UI_zhandou_guaiwu";
                 num = "X" + Game.GetInstence().NowLiveMonster.ToString();
                break;
            case global::Game.WinType.Condition:
                itemid = victoryconditions[0];
                // When the dictionary is null, pic and num stay empty and are applied as empty
                // strings.
                if (Game.GetInstence().victorycondition != null)
                {
                    // A missing key leaves walln at 0, so the count reads "X0".
                    Game.GetInstence().victorycondition.TryGetValue(itemid, out walln);
                    sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(itemid);
                    pic = sd.GetString("icon");
                    num = "X" + walln.ToString();
                }
                break;
            case global::Game.WinType.Boxdienum:

                itemid = victoryconditions[0];
                if (Game.GetInstence().boxdienumwin != null)
                {
                    Game.GetInstence().boxdienumwin.TryGetValue(itemid, out walln);
                    sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(itemid);
                    pic = sd.GetString("pic");
                    num = "X" + walln.ToString();
                }
                break;
            default:
                break;
        }
        UGUITool.set_icon(GetImage("img_icon"), pic, false);
        SetText("txt_dec", CfgData.GetLanString("Fight_1"));
        SetText("txt_num", num);

        GameObject lay_ani = GetGameObject("lay_ani");
        AnimSystem.StopAnim(lay_ani, false);
        AnimSystem.UguiAlpha(lay_ani, 0f, 1f, 0.2f);

        AnimSystem.UguiMove(lay_ani, Vector3.down * 150.0f,
            Vector3.zero, 0.3f, 0f, InterpType.OutBack);
    }

    bool isopen = false;

    public override void OnClose()
    {

        isopen = false;

    }

}
