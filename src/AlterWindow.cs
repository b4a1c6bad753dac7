/*
 * Message popup whose text may hold a [time] placeholder filled with an mm:ss countdown.
 * SetContent starts a named one-second repeating timer when backtime is positive, and a one-shot
 * auto-close when time is positive. Either timer ending, or a background tap, runs the cancel
 * callback and closes the window.
 */
using UnityEngine;

public class AlterWindow : UIWindowBase
{
	AlterManager.Al_0_fun _cancel;

	TimerEvent te;
	string _timestr = "AlterTimeClock";
	/// <summary>
	/// 倒计时特有
	/// </summary>
	public float _backtime;

	string _content = string.Empty;

	public override void OnClose ()
	{
		if (Timer.GetIsExistTimer (_timestr)) {
			Timer.DestroyTimer (_timestr);
		}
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

	internal void SetContent (string content, float time, AlterManager.Al_0_fun cancel, float backtime)
	{
		_backtime = backtime;
		_cancel = cancel;
		// Turns literal backslash-n pairs in the text into real line breaks.
		content = content.Replace ("\\n", "\n");
		_content = content;
		SetText ("txt_content", content);
		//启动倒计时.

		if (_backtime > 0f) {

			var min = Mathf.Floor (_backtime / 60);
			// Example: 125 seconds gives min 2 and sec 5, shown as 02:05.
			var sec = _backtime % 60;
			SetText ("txt_content", _content.Replace ("[time]", string.Format ("{0:00}:{1:00}", min, sec)));
			Timer.AddTimer (1, false, -1, _timestr, BackClock);
		}
		if (time > 0f) {
			te = Timer.DelayCallBack (time, (a) => {
				te = null;
				Btn_cancel (null);
			});
		}


		var bg = GetGameObject ("btn_img_bg");
		var alt = GetGameObject ("lay_al");
		AnimSystem.UguiAlpha (bg, 0.1f, 1f, 0.3f);//渐显背景
		AnimSystem.Move (alt, Vector3.down * 120f, Vector3.zero, 0f, 0.2f, true, InterpType.OutBack);//弹动
		AnimSystem.UguiAlpha (alt, 0.1f, 1f, 0.1f);//渐显
		
	}

	/*倒计时功能*/
	void BackClock (params object[] l_objs)
	{
		
		// Runs once per second. At zero it stops its own named timer before closing, so it does
		// not fire again.
		_backtime--;
		if (_backtime <= 0) {
			if (Timer.GetIsExistTimer (_timestr)) {
				Timer.DestroyTimer (_timestr);
			}
			Btn_cancel (null);
			return;
		}
		var min = Mathf.Floor (_backtime / 60);
		var sec = _backtime % 60;

		SetText ("txt_content", _content.Replace ("[time]", string.Format ("{0:00}:{1:00}", min, sec)));
	}
}
