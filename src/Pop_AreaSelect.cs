/*
 * Runs a four-stage picker over the quest map. Quest-type buttons slide in. Choosing a type
 * replaces them with a scrolling list of areas. Picking an area squeezes the list around that row
 * and opens a QuestSelect child. Choosing a quest slides the window away while the parent map
 * camera moves to it. The private status field gates the type, area and back handlers: each
 * coroutine first sets Wait and only sets the next stage when its animation ends, so clicks during
 * a transition are ignored. BackButton undoes one stage at a time, and the parent screen holds the
 * current area and quest that every stage reads and writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Inspector entry for one type button; type is a property, so it is assigned in Start from the
/// entry's index rather than serialized.
/// </summary>
[Serializable]
public class AreaTypeButton
{
	public QuestType type { get; set; }
	public UIButton typeButton;
	public UISprite bgSprite;
	public UILabel useMeat;
}

/// <summary>
/// エリア選択画面
/// </summary>
public class Pop_AreaSelect : SeqPopup
{
	/// <summary>
	/// Wait matches no case in any handler, so it blocks all input while an animation runs.
	/// </summary>
	private enum Status {
		TypeSelect,
		MapSelect,
		QuestSelect,
		DispDetail,
		Wait
	}
	private Status status		= Status.TypeSelect;
	public Seq_QuestMap	parent { get; set; }	//元画面
	public Transform	window;		//画面操作用アンカー
	public Transform	selectTF;	//エリア選択処理アンカー
	public ScrollListLight scrollList { get; private set; }	//スクロールビュー
	public List<AreaTypeButton> typeButtons;
	/// <summary>
	/// Parsed again on every read from parent.nowQuest, so nowQuest must be set before any use.
	/// </summary>
	public MapPosition questPos {
		get {
			return MasterConverter.StrToMapPosition(parent.nowQuest.position);
		}
	}
	private QuestSelect child;

	/// <summary>
	/// エリア別のクエストを取得する
	/// </summary>
	/// <returns>エリアIDごとのクエスト一覧</returns>
	private Dictionary<int, List<QuestData.Row>> GetDic()
	{
		String[] ct_ids = QuestData.getIds();
		List<QuestData.Row> ct_list = new List<QuestData.Row>();
		foreach ( string ct_id in ct_ids ) {
			ct_list.Add(QuestData.getRowData( ct_id ));
		}
		Dictionary<int, List<QuestData.Row>> d = new Dictionary<int, List<QuestData.Row>>();
		foreach(QuestData.Row category in ct_list) {
			if(!d.ContainsKey(category.area_id)) {
				d.Add(category.area_id, new List<QuestData.Row>());
			}
			d[category.area_id].Add(category);
		}
		return d;
	}
	
	/// <summary>
	/// Keeps only buttons whose QuestType (the list index cast to the enum) has at least one area,
	/// and destroys the rest.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		List<AreaTypeButton> addButtons = new List<AreaTypeButton>();
		// Strips the brackets and splits on commas, so "[1,2]" gives "1" and "2"; it is indexed by
		// button index, so it needs an entry for every kept type.
		string[] bgIds = HeroData.gameConfig.quest_category_bg.Trim(new char[] { '[', ']' }).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < typeButtons.Count; i++) {
			QuestType type = (QuestType)i;
			bool addFlg = AreaData.getIds(type, true).Length >= 1;
			if(addFlg) {
				if(i != 0) {
					// The y value uses the kept count before this button is added: with indexes 0,
					// 1 and 2 kept, button 1 gets y 0 and button 2 gets y -105; index 0 keeps its
					// scene position.
					typeButtons[i].typeButton.transform.localPosition = new Vector3(0f, (addButtons.Count - 1) * -105);
				}
				AreaTypeButton btn = typeButtons[i];
				QuestData.RowBgMaster bgDat = QuestData.getBgMasterRowData(int.Parse(bgIds[i]));
				btn.type = type;
				// Pads to two digits, so data 7 gives "m07_DZ".
				btn.bgSprite.spriteName = string.Format("m{0:D2}_DZ", bgDat.data);
				// The lambda captures the per-iteration btn rather than i, which every iteration
				// shares, so each button reports its own type.
				EventDelegate.Set(typeButtons[i].typeButton.onClick, () => {
					TypeButtonEvent(btn);
				});
				addButtons.Add(typeButtons[i]);
			}
			else {
				Destroy(typeButtons[i].typeButton.gameObject);
			}
		}
		// Later slide animations only iterate the surviving buttons.
		typeButtons = addButtons;
		StartCoroutine(InitTypeSelect());
	}

	/// <summary>
	/// Offsets every button 640 to the right, then slides them back one after another, because each
	/// move is awaited before the next starts.
	/// </summary>
	private IEnumerator InitTypeSelect() {
		status = Status.Wait;
		foreach(AreaTypeButton button in typeButtons) {
			button.typeButton.transform.localPosition += new Vector3(640f, 0f, 0f);
		}
		foreach(AreaTypeButton button in typeButtons) {
			Transform tf = button.typeButton.transform;
			yield return StartCoroutine(IEnums.MovePosition(tf, tf.localPosition + new Vector3(-640f, 0f, 0f), 10));
		}
		status = Status.TypeSelect;
	}

	/// <summary>
	/// タイプ選択ボタン
	/// </summary>
	/// <param name="btn">タイプ選択ボタン</param>
	private void TypeButtonEvent(AreaTypeButton btn){
		if (status == Status.TypeSelect){
			StartCoroutine(TypeSelectCoroutine(btn.type));
		}
	}
	/// <summary>
	/// エリア選択用スクロールビュー生成
	/// </summary>
	private void InitAreaSelect(QuestType type) {
		//本体生成
		status = Status.Wait;
		scrollList = ScrollListGenerator.Generate(
			window.gameObject,
			new Vector2(600f, 480f),
			new Vector2(0f, -90f),
			1f,
			ResizeAnchor.Center);
		List<int> areaIds = new List<int>(AreaData.getIds(type,true));
		areaIds.Reverse();
		scrollList.Init(
			areaIds.Count, "AreaItem",
			(index, obj) => {
				AreaData.Row area = AreaData.getRowData(type, areaIds[index],true);
				AreaItem script = obj.GetComponent<AreaItem>();
				script.Set(area);
				EventDelegate.Set(script.button.onClick, () => {
					// Sets the area before ButtonEvent, so AreaSelectCoroutine and the cancel
					// paths read the clicked area.
					parent.nowArea = area;
					ButtonEvent(index);
				});
			},
			() => { StartCoroutine(InitAreaAnimation()); });
		scrollList.bar.gameObject.SetActive(false);
	}
	/// <summary>
	/// エリア設定時の演出
	/// </summary>
	private IEnumerator InitAreaAnimation() {
		// Waits one frame after list creation before taking the items out with ListBreak, then
		// plays each item's InitAnim in turn.
		yield return null;
		Dictionary<int, GameObject> items = scrollList.ListBreak(selectTF, true);
		List<AreaItem> scripts = new List<AreaItem>();
		foreach(var pair in items) {
			AreaItem item = pair.Value.GetComponent<AreaItem>();
			scripts.Add(item);
			yield return item.StartCoroutine("InitAnim");
		}
		// Hands the items back to the list before area clicks are allowed.
		scrollList.ListContinue();
		status = Status.MapSelect;
	}
	/// <summary>
	/// エリア設定解除時の演出
	/// </summary>
	private IEnumerator RemoveAreaAnimation() {
		Dictionary<int, GameObject> items = scrollList.ListBreak(scrollList.transform, false);
		List<AreaItem> scripts = new List<AreaItem>();
		foreach(var pair in items) {
			AreaItem item = pair.Value.GetComponent<AreaItem>();
			scripts.Add(item);
			yield return item.StartCoroutine("RemoveAnim");
		}
		// selectTF is reattached to window before the list object is destroyed, which keeps it out
		// of the destroyed hierarchy for the next area selection.
		selectTF.parent = window;
		Destroy(scrollList.gameObject);
	}

	/// <summary>
	/// 戻るボタン(下層画面時のみ・最上位画面時はpopを閉じメインロビーに戻る)
	/// </summary>
	public void BackButton() {
		switch(status) {
		case Status.TypeSelect:
			Close();
			main.Instance.ToMyRoom();
			break;
		case Status.MapSelect:
			StartCoroutine(TypeCancelCoroutine());
			break;
		case Status.QuestSelect:
			StartCoroutine(AreaCancelCoroutine());
			break;
		case Status.DispDetail:
			StartCoroutine(QuestCancelCoroutine());
			break;
		}
	}
	/// <summary>
	/// エリア選択処理
	/// </summary>
	/// <param name="index">選択したエリア</param>
	private void ButtonEvent(int index) {
		switch(status) {
		case Status.TypeSelect:
			break;
		case Status.MapSelect:
			StartCoroutine(AreaSelectCoroutine(index));
			break;
		case Status.QuestSelect:
			StartCoroutine(AreaCancelCoroutine());
			break;
		case Status.DispDetail:
			break;
		}
	}
	/// <summary>
	/// クエスト決定
	/// </summary>
	/// <param name="quest"></param>
	public void ChoiceQuest(QuestData.Row quest) {
		// Must be set before the transition, because questPos reads parent.nowQuest.
		parent.nowQuest = quest;
		StartCoroutine(QuestSelectCoroutine());
	}

	/// <summary>
	/// Closes first, then after 0.15 s raises the return-to-room flag, records the play and loads
	/// the tower for the current quest's id.
	/// </summary>
	public void GotoQuest() {
		Close();
		StartCoroutine(IEnums.WaitTime(0.15f, () => {
			FlagManager.SetOtherFlag(OtherFlagList.QuestReturnRoom, true);
			FlagManager.Quest.QuestPlay(parent.nowQuest);
			main.Instance.GotoTower(parent.nowQuest.quest_id.rawString, false, false);
		}, true));
	}

	private IEnumerator TypeSelectCoroutine(QuestType type) {
		status = Status.Wait;
		foreach(AreaTypeButton button in typeButtons) {
			Transform tf = button.typeButton.transform;
			yield return StartCoroutine(IEnums.MovePosition(tf, tf.localPosition + new Vector3(-640f, 0f, 0f), 10));
		}
		// Builds the list only after the last button has left the screen.
		InitAreaSelect(type);
	}

	/// <summary>
	/// Reverses TypeSelectCoroutine: the list items animate out and are destroyed, then the buttons
	/// slide back 640 one after another.
	/// </summary>
	private IEnumerator TypeCancelCoroutine() {
		status = Status.Wait;
		yield return StartCoroutine(RemoveAreaAnimation());
		foreach(AreaTypeButton button in typeButtons) {
			Transform tf = button.typeButton.transform;
			yield return StartCoroutine(IEnums.MovePosition(tf, tf.localPosition + new Vector3(640f, 0f, 0f), 10));
		}
		status = Status.TypeSelect;
	}

	/// <summary>
	/// クエスト選択時の遷移
	/// </summary>
	private IEnumerator QuestSelectCoroutine() {
		status = Status.Wait;
		yield return StartCoroutine(IEnums.MovePosition(window, new Vector3(-640f, 0f, 0f), 15));
		bool skipFlg = parent.IsPlayerMoving;
		parent.MovePosition(questPos.pos, questPos.pos, questPos.scale);
		if(skipFlg) { parent.SkipPlayerPosition(); }
		yield return new WaitForSeconds(.1f);
		yield return StartCoroutine(IEnums.MovePosition(window, new Vector3(-1280f, 0f, 0f), 15));
		status = Status.DispDetail;
	}
	/// <summary>
	/// クエスト選択中止時の遷移
	/// </summary>
	private IEnumerator QuestCancelCoroutine() {
		status = Status.Wait;
		yield return StartCoroutine(IEnums.MovePosition(window, new Vector3(-640f, 0f, 0f), 15));
		parent.MovePosition(questPos.pos, parent.nowArea.position, parent.nowArea.camera_scale);
		yield return new WaitForSeconds(.1f);
		yield return StartCoroutine(IEnums.MovePosition(window, new Vector3(0f, 0f, 0f), 15));
		status = Status.QuestSelect;
	}

	/// <summary>
	/// エリア選択処理
	/// </summary>
	/// <param name="index">選択したエリア</param>
	/// <returns></returns>
	private IEnumerator AreaSelectCoroutine(int index) {
		status = Status.Wait;
		Dictionary<int, GameObject> scrollItems = scrollList.ListBreak(selectTF, true);
		float scrollArea = scrollList.GetViewHeight(false);
		Transform upper = Util.Find(selectTF.gameObject, "upper", true).transform;
		Transform downner = Util.Find(selectTF.gameObject, "downner", true).transform;
		upper.localPosition = Vector3.zero;
		downner.localPosition = Vector3.zero;
		float upperPos = AspectLayout.NormalizedHeight;
		float downnerPos = 0f;
		foreach(var item in scrollItems) {
			Transform tf = item.Value.transform;
			if (item.Key <= index) {
				tf.parent = upper;
				upperPos = upperPos > tf.localPosition.y ? tf.localPosition.y : upperPos;
			} else {
				tf.parent = downner;
				downnerPos = downnerPos < tf.localPosition.y ? tf.localPosition.y : downnerPos;
			}
		}
		upperPos = scrollArea / 2 - upperPos - 52.5f - 25f;
		downnerPos = -scrollArea / 2 - downnerPos - 52.5f;
		IEnumerator col1 = IEnums.MovePosition(upper, new Vector3(0f, upperPos, 0f), 15);
		IEnumerator col2 = IEnums.MovePosition(downner, new Vector3(0f, downnerPos, 0f), 15);
		// Steps both move enumerators by hand in one loop, so the two groups animate together
		// instead of one after the other.
		while(col1 != null || col2 != null) {
			if(col1 != null) {
				if(!col1.MoveNext()) { col1 = null; }
			}
			if(col2 != null) {
				if(!col2.MoveNext()) { col2 = null; }
			}
			yield return null;
		}
		foreach(var item in scrollItems) {
			if(item.Key != index) {
				// Only the selected row remains visible while the quest list is open.
				item.Value.SetActive(false);
			}
		}
		if (parent.nowQuest == null || parent.nowQuest.area_id != parent.nowArea.area_id) {
			// Falls back to the area's first quest when none is selected or the selected quest
			// belongs to another area, so quest_ids must not be empty.
			parent.nowQuest = QuestData.getRowData(parent.nowArea.quest_ids [0].rawString);
		}
		parent.MovePosition(questPos.pos, parent.nowArea.position, parent.nowArea.camera_scale);
		yield return new WaitForSeconds(0.1f);
		// The child is created under window with its transform reset, then given this popup
		// through Init.
		child = Util.ResourceInstantiate<GameObject>("prefabs/UI_Popup/QuestSelect").GetComponent<QuestSelect>();
		Transform ctf = child.transform;
		ctf.parent = window;
		ctf.localPosition = Vector3.zero;
		ctf.localScale = Vector3.one;
		ctf.localRotation = Quaternion.identity;
		child.Init(this);
		status = Status.QuestSelect;
	}

	/// <summary>
	/// エリア選択中止処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator AreaCancelCoroutine() {
		status = Status.Wait;
		Transform upper = Util.Find(selectTF.gameObject, "upper", true).transform;
		Transform downner = Util.Find(selectTF.gameObject, "downner", true).transform;
		child.Dispose();
		while(child) { yield return null; }
		parent.MoveStartPosition();
		yield return new WaitForSeconds(.1f);
		foreach(var item in scrollList.GetItemObjects()) {
			item.Value.SetActive(true);
		}
		IEnumerator col1 = IEnums.MovePosition(upper, new Vector3(0f, 0f, 0f), 15);
		IEnumerator col2 = IEnums.MovePosition(downner, new Vector3(0f, 0f, 0f), 15);
		while(col1 != null || col2 != null) {
			if(col1 != null) {
				if(!col1.MoveNext()) { col1 = null; }
			}
			if(col2 != null) {
				if(!col2.MoveNext()) { col2 = null; }
			}
			yield return null;
		}
		scrollList.ListContinue();
		status = Status.MapSelect;
	}
}
