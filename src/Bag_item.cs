/*
 * Fills one scroll row of the bag with up to 12 slots from BagWindow.items in key order; row index
 * 2 covers keys 24 to 35.
 */
using UnityEngine;
using System.Collections.Generic;
public class Bag_item : ReusingScrollItemBase
{
	public override void SetContent (int index, Dictionary<string, object> data)
	{
		var item_temp = BagWindow.items; //item表
		var key_list = new List<string>(item_temp.Keys); //表的key
		int data_length = key_list.Count; //实际数据的大小
		const int line_max = 12;

		int begin = index * line_max; //开始index
		//因为可能不是整数倍
		for (int i = begin; i < begin + line_max; i++) {
			int new_i = i - begin;
			// Slots past the end of the data are hidden, which handles a last row that is only
			// partly filled.
			if (new_i >= data_length || i >= data_length) {

				//无 显示线，不影响UI的话
				if (new_i < line_max) {
					SetActive ("item_0" + (i - begin), false);
				}
			} else {
				SetActive ("item_0" + new_i, true);

				var item = PlayerModel.GetInstence ().ItemData ().GetLineFromKey (key_list [i]);

				if (item == null) {
					continue;
				}

				// The item key travels with the click as its parameter, and ItemClick forwards it
				// through the bagclick event.
				AddOnClickListener ("item_0" + new_i, ItemClick, key_list [i]);

				//添加图片和数量
				UGUITool.set_icon (GetImage ("icon_0" + new_i), item.GetString ("icon"), false);
				SetText ("txt_item_num_0" + new_i, item_temp [key_list [i]].ToString ());

			}
		}
	}

	void ItemClick (InputUIOnClickEvent e)
	{
		var id = e.m_pram;
		GlobalEvent.DispatchEvent (MainMenuStatus.Event4UI.bagclick, id);
	}
}
