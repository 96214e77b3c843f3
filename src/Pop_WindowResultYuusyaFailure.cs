/*
 * Failure result popup: wires the confirm button to the caller's action and hides the enemy count,
 * enemy and floor elements, leaving the quest name as the shown text.
 */
using System;
using UnityEngine;

public class Pop_WindowResultYuusyaFailure : SeqPopup
{
	protected override void Start () 
	{
		base.Start();
	}

	protected override void Update () 
	{
		base.Update();
	}

	public void Init(System.Action on_confirm)
	{
		var window = Util.Find(gameObject, "Window");

		// The handler clears itself before running, so on_confirm and Close run at most once per
		// Init.
		UI_Utils.SetButton(window, "button_confirm", ()=>{
			UI_Utils.SetButton(window, "button_confirm", null);
			if (on_confirm != null)
				on_confirm();
			Close();
		});

		Util.Find(window, "label_enemy_count1").SetActive(false);
		Util.Find(window, "label_enemy_count2").SetActive(false);
		Util.Find(window, "label_enemy_count3").SetActive(false);
		Util.Find(window, "Enemys").SetActive(false);
		Util.Find(window, "EnemysBase").SetActive(false);
		Util.Find(window, "label_floor").SetActive(false);
		Util.Find(window, "text02ReachedFloor").SetActive(false);
		Util.Find(window, "text05KilledEnemy").SetActive(false);
        var hero_state = TowerData.heroState;            
		QuestData.Row quest = QuestData.getRowData(hero_state.quest_id);
		// The name is the text prefix followed by quest_id; for example, quest_id 12 shows that
		// prefix with 12 appended.
		UI_Utils.SetLabel(window, "label_name", string.Format("{0}", "クエスト"+quest.quest_id));
	}
}
