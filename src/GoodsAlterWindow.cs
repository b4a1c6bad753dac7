/*
 * Reward popup. SetContent clears earlier rows, plays a pooled effect for one second, and fades
 * and slides the panel in. It then adds one row per id, with the icon from the item table and the
 * matching entry of nums as text. ids and nums are parallel arrays, so nums must be at least as
 * long as ids. Clicking the background closes the window, and closing clears the rows.
 */
using UnityEngine;

public class GoodsAlterWindow : UIWindowBase
{

    public override void OnClose()
    {
        CleanItem();
    }

    public override void OnOpen()
    {
        AddOnClickListener("btn_img_bg", new InputEventHandle<InputUIOnClickEvent>(Btn_cancel), null);
    }

    private void Btn_cancel(InputUIOnClickEvent inputEvent)
    {
        UIManager.CloseUIWindow(this, true, null);
    }

    internal void SetContent(string[] ids,string[] nums)
    {
        //清除之前物品
        CleanItem();


        GameObject effxgo = GameObjectManager.CreateGameObjectByPool("EFX_res_hezi",GetGameObject("ani_efx"));
        // Toggling the effect off and then on restarts it, even if the pooled object was already
        // active.
        effxgo.SetActive(false);
        effxgo.SetActive(true);
        effxgo.transform.localPosition = Vector3.zero;
        effxgo.transform.localScale = Vector3.one;
        GameObjectManager.DestroyGameObjectByPool(effxgo, 1f);

        //更新内容
        GameObject bggo = GetGameObject("btn_img_bg");

        GameObject laygo = GetGameObject("lay_al");
        
        AnimSystem.UguiAlpha(bggo, 0.1f, 1, 0.3f);

        AnimSystem.Move(laygo, Vector3.up*150, Vector3.zero, 0, 0.2f, true);
        AnimSystem.UguiAlpha(laygo, 0.1f, 1, 0.1f);

        DataTable dataTable = PlayerModel.GetInstence().ItemData();

        int num = ids.Length;
        for (int i = 0; i < num; i++)
        {
            string id = ids[i];
            SingleData data = dataTable.GetLineFromKey(id);
            UIBase goo = CreateItem("item_goods","lay_items");
            goo.SetPosition("item_goods", 0, 0, 0);
            goo.SetText("txt_num", nums[i]);
            UGUITool.set_icon(goo.GetImage("img_icon"), data.GetString("icon"));

            AnimSystem.Move(goo.GetGameObject("lay_ani"), Vector3.down*150, Vector3.zero, 0, 0.5f, true);
            AnimSystem.UguiAlpha(goo.GetGameObject("lay_ani"), 0.1f, 1, 0.1f);
        }
    }
}
