/*
 * Ad-reward panel. On open it wires the exit and bonus buttons, subscribes to the Sign event and
 * draws the current state. On close it unsubscribes from that event. The bonus button only claims
 * through AD when ADCanSign is true.
 */
using UnityEngine;

public class AdWindow : UIWindowBase
{
	public override void OnClose ()
	{
		GlobalEvent.RemoveEvent (PlayerModel.ModelEvents.Sign, UpdateSign);
	}

	public override void OnOpen ()
	{
		AddOnClickListener ("Btn_exit", Return, null);
		AddOnClickListener ("btn_bouns", ADBoxClick, null);
		GlobalEvent.AddEvent (PlayerModel.ModelEvents.Sign, UpdateSign, false);
		UpdateSign ();
		InitLanguage ();
	}

	private void InitLanguage ()
	{
		SetText ("txt_boxname", CfgData.GetLanString ("15"));
		SetText ("title_txt", CfgData.GetLanString ("12"));
		SetText ("txt_gray_bonus", CfgData.GetLanString ("16"));
		SetText ("txt_bonus", CfgData.GetLanString ("16"));

	}

	/// <summary>
	/// Picks one text, one button and one box icon from ADCanSign. The null default for args lets
	/// it serve as both the event handler and a direct call.
	/// </summary>
	private void UpdateSign (object[] args = null)
	{
		var can_sign = AD.GetInstence ().ADCanSign ();
		SetText ("ad_info_txt", can_sign ? CfgData.GetLanString ("10") : CfgData.GetLanString ("11"));
		GetGameObject ("btn_bouns").SetActive (can_sign);
		GetGameObject ("btn_gray_bouns").SetActive (!can_sign);
		if (can_sign) {
			UGUITool.set_icon (GetImage ("ad_box"), "UI_guanggaojiangli", true);
		} else {
			UGUITool.set_icon (GetImage ("ad_box"), "UI_guanggaojiangli01", true);
		}
	}

	private void Return (InputUIOnClickEvent inputEvent)
	{
		ApplicationStatusManager.GetStatus<MainMenuStatus> ().CloseAdWindow (null);
	}

	private void ADBoxClick (InputUIOnClickEvent inputEvent)
	{
		var temp = AD.GetInstence ().ADCanSign ();
		if (!temp) {
			return;
		}
		// Redraws straight after signing instead of waiting for a Sign event.
		AD.GetInstence ().ADSign ();
		UpdateSign ();
	}
}
