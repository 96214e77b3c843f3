/*
 * Success result popup: hides the enemy and floor elements and the great-success sprite, shows the
 * plain success sprite, and fills the experience, gold and quest name labels.
 */
using UnityEngine;
using System;

public class Pop_WindowResultYuusyaSuccess : SeqPopup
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

		// Set before the labels are filled; the handler nulls itself, then runs on_get_item and
		// closes.
		UI_Utils.SetButton(window, "button_GetItem", ()=>{
			UI_Utils.SetButton(window, "button_GetItem", null);
			if (on_get_item != null)
				on_get_item();
			Close();
		});

		Util.Find(window, "label_enemy_count1").SetActive(false);
		Util.Find(window, "label_enemy_count2").SetActive(false);
		Util.Find(window, "label_enemy_count3").SetActive(false);
		Util.Find(window, "Enemys").SetActive(false);
		Util.Find(window, "EnemysBase").SetActive(false);
		Util.Find(window, "sprite_greatsuccess").SetActive(false);
		Util.Find(window, "sprite_success").SetActive(true);
		Util.Find(window, "label_floor").SetActive(false);
		Util.Find(window, "text02ReachedFloor").SetActive(false);
		Util.Find(window, "text05KilledEnemy").SetActive(false);
        var hero_state = TowerData.heroState;            
		QuestData.Row quest = QuestData.getRowData(hero_state.quest_id);

		// The label shows the hero state's exp with an EXP suffix, so 150 becomes "150 EXP"; the
		// gold label gets a fixed value, not a hero value.
		int exp = hero_state.exp;
		UI_Utils.SetLabel(window, "label_exp", string.Format("{0} EXP", exp));
		UI_Utils.SetLabel(window, "label_gold", string.Format("{0} GOLD", 9999));
		UI_Utils.SetLabel(window, "label_name", string.Format("{0}", "クエスト"+quest.quest_id));
	}
}
