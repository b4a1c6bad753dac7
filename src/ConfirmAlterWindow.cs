/*
 * Confirmation dialog for a shop purchase. SetContent must be called after opening: it stores both
 * callbacks and fills the dialog from the shop row given by shopid. That row's item_id supplies
 * the main icon and name, and its pay item supplies the price icon. Either button runs its stored
 * callback, if any, and then closes the window.
 */
using UnityEngine;

public class ConfirmAlterWindow : UIWindowBase
{

    private AlterManager.Al_0_fun _cancel;
    private AlterManager.Al_0_fun _ok;

    public override void OnOpen()
    {
        AddOnClickListener("btn_cancel", new InputEventHandle<InputUIOnClickEvent>(Btn_cancel), null);
        AddOnClickListener("btn_ok", new InputEventHandle<InputUIOnClickEvent>(Btn_ok), null);
    }

    private void Btn_ok(InputUIOnClickEvent inputEvent)
    {
        if (_ok != null)
            _ok();
        UIManager.CloseUIWindow(this, true, null);
    }

    private void Btn_cancel(InputUIOnClickEvent inputEvent)
    {
        if (_cancel != null)
            _cancel();
        UIManager.CloseUIWindow(this, true, null);
    }

    internal void SetContent(string content, string shopid, AlterManager.Al_0_fun ok, AlterManager.Al_0_fun cancel)
    {
        _cancel = cancel;
        _ok = ok;

        //更新内容

        SingleData shopdata = PlayerModel.GetInstence().ShopData().GetLineFromKey(shopid);
        SingleData itemdata = PlayerModel.GetInstence().ItemData().GetLineFromKey(shopdata.GetString("item_id"));
        SingleData paydata = PlayerModel.GetInstence().ItemData().GetLineFromKey(shopdata.GetString("pay"));

        string paysic = paydata.GetString("icon");
        UGUITool.set_icon(GetImage("img_ok_icon"), paysic);

        string icon = itemdata.GetString("icon");
        UGUITool.set_icon(GetImage("img_icon"), icon);

        float cost = shopdata.GetFloat("cost");
        SetText("txt_num", cost.ToString());

        string info = CfgData.GetLanString(itemdata.GetString("language_name"));
        // A non-null content replaces the localized item name. Literal backslash-n sequences in
        // either text are then turned into real line breaks.
        if (content != null)
            info = content;
        info = info.Replace("\\n", "\n");
        SetText("txt_dec", info);



        GameObject goo = GetGameObject("lay_al");        
        // Slides the panel up from 120 units below into place with an overshoot, while fading it
        // in from 0.1 alpha.
        AnimSystem.Move(goo, Vector3.down*120, Vector3.zero, 0, 0.2f, true, InterpType.OutBack, true);
        AnimSystem.UguiAlpha(goo,0.1f,1,0.1f, 0, InterpType.Default, true, true);
    }
}
