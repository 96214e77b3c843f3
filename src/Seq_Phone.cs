/*
 * Plays a phone conversation from a talk script, taken either from the current event or from a
 * phone id passed to InitNonEventPhone before Start. Load registers one handler per command type
 * on the script reader. Talk lines are appended to a growing scroll list, and the reader waits in
 * current until NextButton advances it. If commands show yes/no buttons, whose handlers record the
 * answer and pass the choice back to the reader. When the script ends, the event is finished and
 * EventStart picks up the next event or returns to the room.
 */
using UnityEngine;
using TalkScriptEnums;
using System.Collections;
using System.Collections.Generic;

public class Seq_Phone : SeqBase
{
	public GameObject top;													//自身のプレハブ格納場所
	public GameObject buttons;												//ボタンの親
	public UILabel charname;												//キャラクター名表示
	public UILabel calculator;												//最大Y値を調べるためのオブジェ
	public Transform modelTF;

	private ModelManager		model;

	private TalkScriptReader	current;										//メッセージ待ちのスクリプトリーダー
	private EventData.Row		nowEvent;
	private ScrollListLight		scroll;
	private List<TalkCommand>	itemData;

	/// <summary>
	/// When set, EventStart is bypassed at the beginning and no event is finished at the end.
	/// </summary>
	private string nonEventPhone;

	public void InitNonEventPhone(string phone_id)
	{
		this.nonEventPhone = phone_id;
	}

	protected override void Start()
	{
		base.Start();
		StartCoroutine(Init());
	}

	private IEnumerator Init() {
		charname.text = string.Empty;
		main.Instance.ShowTopStatus(false, null);
		main.Instance.ShowBottomMenu(false,true);
		main.Instance.HideBackGropund();

		buttons.SetActive(false);

		itemData = new List<TalkCommand>();
		scroll = ScrollListGenerator.Generate(top, new Vector2(600, 600), new Vector2(-10, -449), AspectLayout.CompareAspectFromArea(600), ResizeAnchor.Top);
		scroll.InitMutableMode(msgWindowOffset, "PhoneItem", (int i, GameObject obj) => {
			obj.GetComponent<PhoneItem>().Set(itemData[i], NextButton);
		});
		scroll.bar.transform.localPosition += new Vector3(10, 0, 0);

		// 起動待ち用
		yield return new WaitForSeconds(0.4f);

		if( nonEventPhone == null ) {
			EventStart();
		}
		else {
			Load(nonEventPhone);
		}
	}

	private void EventStart() {

		nowEvent		= EventData.nowEvent;

		if( nowEvent == null ) {
			ChangeSequence("MyRoom");
			return;
		}

		// Form values other than Room and Phone leave the screen as it is.
		switch( nowEvent.form_id_seq ) {
		case EventData.FormId_Seq.Room:
			ChangeSequence("MyRoom");
			break;

		case EventData.FormId_Seq.Phone:
			charname.text = string.Empty;
			Load(nowEvent.event_id);
			break;
		}

	}

	private void Load(string id) {
		TalkScriptReader script = TalkScriptManager.GetScriptReader(TalkScriptType.Phone, id);
		// Shared by the Talk and Talk2 handlers, so the first line of either kind takes the setup
		// path.
		bool firstTalk = true;

		CharacterData.Row talk2_chara = script.GetTalk2Chara();

		script.SetDelegate(TalkCommandType.Init, (TalkScriptReader ByteReader, TalkCommand cmd) => {
			// Any earlier model is destroyed so that only one stands in modelTF.
			if( model != null ) {
				GameObject.Destroy(model.gameObject);
				model = null;
			}

			model = ModelManager.Generate(cmd.character.character_id, modelTF, true, false);
			model.StartAnim(ModelAnim.EventPhone);
			model.equipCtrl.AttachPhoneReceiver();
			model.rot = Quaternion.AngleAxis(-127.5f, Vector3.up);

			script.Next();
		});

		script.SetDelegate(TalkCommandType.Talk, (TalkScriptReader reader, TalkCommand cmd) => {
			if( string.IsNullOrEmpty( charname.text ) ) {
				charname.text = cmd.characterName;
			}

			if( firstTalk ) {
				firstTalk = false;

				if( model == null ) {
					// Uses the "H001" character when the script names no Talk2 character; skipped
					// if an Init command already built a model.
					model = ModelManager.Generate(talk2_chara == null ? "H001" : talk2_chara.character_id, modelTF, true, false);
					model.StartAnim(ModelAnim.EventPhone);
					model.equipCtrl.AttachPhoneReceiver();
					model.rot = Quaternion.AngleAxis(-127.5f, Vector3.up);
				}

				// ちょっとやすめて
				StartCoroutine(IEnums.WaitFrame(15, () => {
					scroll.AddScrollPosition(-600 * AspectLayout.CompareAspectFromArea(600));
					// firstTalk is already false here, so any later call of this handler takes the
					// display path below.
					script.Recursion();
				}, true));
				return;
			}

			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se005, false);
			itemData.Add(cmd);
			scroll.AddItem(true, CalcItemSizeY(cmd));

			// When a choice follows, the reader moves on at once so the buttons appear right after
			// the line; otherwise the reader waits in current for NextButton.
			if(reader.nextCommand.type == TalkCommandType.If) {
				reader.Next();
			}
			else {
				//メッセージを送ると次へ
				current = reader;
			}
		});

		// Same flow as the Talk handler, except that charname is not filled from this command.
		script.SetDelegate(TalkCommandType.Talk2, (TalkScriptReader reader, TalkCommand cmd) => {
			if( firstTalk ) {
				firstTalk = false;

				if( model == null ) {
					model = ModelManager.Generate(talk2_chara == null ? "H001" : talk2_chara.character_id, modelTF, true, false);
					model.StartAnim(ModelAnim.EventPhone);
					model.equipCtrl.AttachPhoneReceiver();
					model.rot = Quaternion.AngleAxis(-127.5f, Vector3.up);
				}

				// ちょっとやすめて
				StartCoroutine(IEnums.WaitFrame(15, () => {
					scroll.AddScrollPosition(-600 * AspectLayout.CompareAspectFromArea(600));
					script.Recursion();
				}, true));
				return;
			}

			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se005, false);
			itemData.Add(cmd);
			scroll.AddItem(true, CalcItemSizeY(cmd));

			if(reader.nextCommand.type == TalkCommandType.If) {
				reader.Next();
			}
			else {
				//メッセージを送ると次へ
				current = reader;
			}
		});

		script.SetDelegate(TalkCommandType.If, (TalkScriptReader reader, TalkCommand cmd) => {
			// The If command is stored without a scroll row; YesButton or NoButton later fills in
			// its text and adds the row, keeping itemData and the list aligned.
			itemData.Add(cmd);
			buttons.SetActive(true);
			scroll.ScrollToLast(0);
			current = reader;
		});

		script.SetDelegate(TalkCommandType.End, (TalkScriptReader reader, TalkCommand cmd) => {
			reader.Finish();
			// For any type but Routine, the event is finished (only for event calls) and the next
			// one is looked up.
			if( reader.ScriptType != TalkScriptType.Routine ) {
				if(nonEventPhone == null) {
					EventData.EventFinish(nowEvent);
				}
				EventStart();
			}
		});

		script.Next();
	}

	//次へ
	public void NextButton() {
		// With no waiting line, or while a choice is open, a tap only scrolls to the end.
		if(current == null || (
			current.nowCommand.type != TalkCommandType.Talk &&
			current.nowCommand.type != TalkCommandType.Talk2
		)) {
			scroll.ScrollToLast();
		}
		else {
			var script = current;
			// Cleared before Next, because Next can run the next handler at once and that handler
			// may store a new reader in current.
			current = null;
			script.Next();
		}
	}

	//選択肢ボタン類
	public void YesButton() {
		buttons.SetActive(false);
		// The last stored item is the If command added by its handler; the answer text is written
		// into it.
		TalkCommand cmd = itemData[itemData.Count - 1];
		cmd.text = "はい";
		if( cmd.character == null ) {
			cmd.character = CharacterData.getRow("H001");
		}
		scroll.AddItem(true, CalcItemSizeY(cmd));
		// Index 0 is the yes branch; NoButton passes 1.
		current.Choice(0);
	}
	public void NoButton() {
		buttons.SetActive(false);
		TalkCommand cmd = itemData[itemData.Count - 1];
		cmd.text = "いいえ";
		if( cmd.character == null ) {
			cmd.character = CharacterData.getRow("H001");
		}
		scroll.AddItem(true, CalcItemSizeY(cmd));
		current.Choice(1);
	}

	//メッセージ要素の大きさを計算
	public const int msgWindowOffset = 10;
	public const int msgItemTopOffset = 42;
	private int CalcItemSizeY(TalkCommand cmd) {
		int messageSizeY = (int)SetPhoneMessage(calculator, cmd).y;
		// Height of the wrapped text plus fixed margins; a 60-pixel message gives 60+10+42+30 =
		// 142.
		return messageSizeY + msgWindowOffset + msgItemTopOffset + 30;
	}

	public static Vector2 SetPhoneMessage(UILabel label, TalkCommand cmd) {
		// The first pass grows the label freely from a 10-pixel width to find the text's natural
		// width, which is capped at 416. The second pass then wraps at that width and grows only
		// the height. Example: text 600 wide ends up 416 wide and taller.
		label.overflowMethod = UILabel.Overflow.ResizeFreely;
		label.width = msgWindowOffset;
		label.text = cmd.convertedText;
		label.MakePixelPerfect();
		if( label.width > 416 ) {
			label.width = 416;
		}
		label.overflowMethod = UILabel.Overflow.ResizeHeight;
		label.MakePixelPerfect();
		return new Vector2(label.width, label.height);
	}
}
