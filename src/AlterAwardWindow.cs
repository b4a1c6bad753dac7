/*
 * Reward popup. SetContent adds one item per id/number pair, animates the panel in and starts two
 * sounds, one of them looping. It can also arm a timer that closes the window by itself. A
 * background tap or that timer runs the cancel callback and closes the window; OnClose stops the
 * looping sound and clears listeners and items.
 */
using UnityEngine;

public class AlterAwardWindow : UIWindowBase
{
	AlterManager.Al_0_fun _cancel;

	TimerEvent te;

	public override void OnClose ()
	{
		AudioManager.StopSound2D ("Snd_0026");
		RemoveAllListener ();
		CleanItem ();
	}

	public override void OnOpen ()
	{
		AddOnClickListener ("btn_img_bg", Btn_cancel);
	}

	void Btn_cancel (InputUIOnClickEvent inputEvent)
	{
		if (te != null) {
			Timer.DestroyTimer (te);
		}
		if (_cancel != null) {
			_cancel ();
		}
		UIManager.CloseUIWindow (this);
	}

	internal void SetContent (float time, AlterManager.Al_0_fun cancel, string[] ids, string[] nums)
	{
		_cancel = cancel;
		// A time of zero means no auto-close. te is cleared inside the callback so Btn_cancel does
		// not destroy a timer that has already fired.
		if (time != 0) {
			te = Timer.DelayCallBack (time, (a) => {
				
				te = null;
				Btn_cancel (null);
			});
		}
		// nums is indexed up to the length of ids, so it needs at least as many entries.
		for (int i = 0, j = ids.Length; i < j; i++) {
			var item = CreateItem ("item_award_goods", "lay_goods");
			var item_data = PlayerModel.GetInstence ().ItemData ().GetLineFromKey (ids [i]);
			var num = nums [i];
			UGUITool.set_icon (item.GetImage ("img_icon"), item_data.GetString ("icon"), false);
			item.SetText ("txt_num",num);
		}

		var bg = GetGameObject ("btn_img_bg");
		var alt = GetGameObject ("lay_al");
		AnimSystem.UguiAlpha (bg, 0.1f, 1f, 0.3f);//渐显背景
		AnimSystem.Move (alt, Vector3.down * 120f, Vector3.zero, 0f, 0.2f, true, InterpType.OutBack);//弹动
		AnimSystem.UguiAlpha (alt, 0.1f, 1f, 0.1f);//渐显
		AudioManager.PlaySound2D ("Snd_0021");
		AudioManager.PlaySound2D ("Snd_0026", 1f, true);
	}
}
