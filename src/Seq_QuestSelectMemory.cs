/*
 * Shows one quest's details on a panel and lets the player start it or go back. Start builds the
 * two models at the scene transforms, loads quest "E0001" as the first quest shown, records how
 * the tag sprite looks in the scene, and then fills the panel. ChangeMemory swaps in another quest
 * and refreshes the panel. OKButton records the quest as played and opens the tower for it, and
 * CancelButton returns to "MyRoom".
 */
using UnityEngine;
using System.Collections.Generic;

public class Seq_QuestSelectMemory : SeqBase
{
	/// <summary>
	/// Quest the panel and OKButton act on. ChangeMemory replaces it.
	/// </summary>
	private QuestData.Row nowQuest;

	public Transform yuusyaTF;
	public Transform sinanTF;
	private ModelManager yuusya;
	private ModelManager sinan;

	public UILabel questTitle;
	public UIGrid starGrid;
	public UILabel questParams;
	public UIGrid itemGrid;

	public UISprite playFlg;
	private string defaultFlgSprite;
	private bool defaultFlgActive;

	protected override void Start()
	{
		base.Start();
		main.Instance.ShowTopStatus(true, null);

		yuusya = ModelManager.Generate("H002", yuusyaTF, true, false);
		sinan = ModelManager.Generate("H001", sinanTF, true, false);

		InitModel(yuusya);
		InitModel(sinan);

		nowQuest = QuestData.getRowData ("E0001");

		// Read before InitPanel runs, because InitPanel can overwrite spriteName with the clear
		// tag. A new quest shown later is then set back to these values.
		defaultFlgSprite = playFlg.spriteName;
		defaultFlgActive = playFlg.gameObject.activeSelf;

		InitPanel ();
	}
	
	private void InitModel(ModelManager model){
		model.slope = Quaternion.AngleAxis(-5f,Vector3.left);
		model.scale = new Vector3(65f,65f,65f);
		model.slope = Quaternion.AngleAxis(180f,Vector3.up);
	}

	private void InitPanel(){

		List<UISprite> starlist = new List<UISprite> ();
		foreach (Transform item in starGrid.GetChildList()) {
			starlist.Add(item.GetComponent<UISprite> ());
		}
		questTitle.text = nowQuest.quest_name;
		// Example: distance 120 and monster_num 5 give "\n120M\n5体". The leading newline is part
		// of the text.
		questParams.text = string.Format ("\n{0}M\n{1}体", nowQuest.distance, nowQuest.monster_num);
		
		
		// A cleared quest shows the clear tag. A new quest shows the tag as first set up in the
		// scene, and any other quest hides the tag.
		if(FlagManager.Quest.IsClear(nowQuest)){
			playFlg.gameObject.SetActive(true);
			playFlg.spriteName = "tag_crear_DZ";
		}else if( FlagManager.Quest.IsNew(nowQuest)){
			//Newタグはまだ出ません
			playFlg.gameObject.SetActive(defaultFlgActive);
			playFlg.spriteName = defaultFlgSprite;
		}else{
			playFlg.gameObject.SetActive(false);
		}
		
	}

	public void OKButton(){
		// The play record and the tower jump run only once the 0.15 second wait ends.
		StartCoroutine(IEnums.WaitTime(0.15f,() =>{
			FlagManager.Quest.QuestPlay(nowQuest);
			main.Instance.GotoTower(nowQuest.quest_id.rawString,false, false);
		},true));
	}

	public void CancelButton(){
		ChangeSequence ("MyRoom");
	}


	public void ChangeMemory(string quest_id){
		QuestData.Row qr = QuestData.getRowData (quest_id);
		// An unknown id leaves the current quest and the panel unchanged.
		if (qr != null) {
			nowQuest = qr;
			InitPanel ();
		}
	}
}
