/*
 * Quest result popup that hides both success sprites, shows the current quest's name, and runs the
 * caller's action once when the get-item button is pressed.
 */
using UnityEngine;
using System;

public class Pop_WindowResultSinanSuccess : SeqPopup
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

	public void Init(System.Action on_get_item)
	{
		var window = Util.Find(gameObject, "Window");

		Util.Find(window, "sprite_greatsuccess").SetActive(false);
		Util.Find(window, "sprite_success").SetActive(false);

        var hero_state = TowerData.heroState;            
		QuestData.Row quest = QuestData.getRowData(hero_state.quest_id);
		UI_Utils.SetLabel(window, "label_name", string.Format("{0}", "クエスト"+quest.quest_id));

		// The handler sets the button's action to null before it runs, so a second tap before the
		// close runs nothing.
		UI_Utils.SetButton(window, "button_GetItem", ()=>{
			UI_Utils.SetButton(window, "button_GetItem", null);
			if (on_get_item != null)
				on_get_item();
			Close();
		});
	}
}
