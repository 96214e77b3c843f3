/*
 * The hero room hub. Start pushes room objects back by row depth, fills in the next-level exp
 * label, and plays the room talk script, whose completion callback runs Init. Init builds a
 * scrolling menu from a static table of label, letter spacing, static action and optional alert
 * flag. It slides the buttons in from the left and shows the exp panel after two seconds. If the
 * memory-replay flag is set, Init clears it, saves and reopens the memory popup. Each static
 * action switches the current sequence or opens a popup. EquipBox also configures the new box's
 * tabs, title and a detail popup with four actions.
 */
using UnityEngine;
using System.Collections;

public class Seq_KoARoom : SeqBase 
{
	/// <summary>
	/// One menu entry. alert reads FlagManager on every access, so it reflects the flag at the
	/// moment the button is set.
	/// </summary>
	private struct ButtonData
	{
		public string text;
		public int fontSpaceX;
		public System.Action ev;
		private OtherFlagList _alert;
		public bool alert { get { return FlagManager.GetOtherFlag(_alert); } }

		public ButtonData(int spaceX, string text, System.Action action, OtherFlagList alertFlg = OtherFlagList.Dammy)
		{
			this.text = text;
			this.fontSpaceX = spaceX;
			this.ev = action;
			this._alert = alertFlg;
		}
	}

	/// <summary>
	/// Table order is menu order. Index 0 must stay the equip change entry, because the tutorial
	/// check in Init keeps only index 0 enabled.
	/// </summary>
	static readonly ButtonData[] buttonData = new ButtonData[]
	{
		new ButtonData(5, "装備変更", EquipChange),
		new ButtonData(5, "装備BOX", EquipBox, OtherFlagList.NewAlert_EquipBox),
		new ButtonData(2, "アイテムBOX", ItemBox, OtherFlagList.NewAlert_ItemBox),
		new ButtonData(5, "装備図鑑", EquipLibrary),
		new ButtonData(0, "モンスター図鑑", MonsterLibrary),
		new ButtonData(15, "思い出", Memory),
		new ButtonData(5, "装備強化", EquipComposition),
	};

	public RoomTalk talk;
	public GameObject nextExpObj;
	public UILabel nextExp;
	/// <summary>
	/// Y1 to Y7 hold room objects grouped by row. Start only rewrites each object's z from its row.
	/// </summary>
	public Transform[] Y1;
	public Transform[] Y2;
	public Transform[] Y3;
	public Transform[] Y4;
	public Transform[] Y5;
	public Transform[] Y6;
	public Transform[] Y7;
	public Transform buttonBase;

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();

		// カードデータをのるアンロード
		CardDataLoaderManager.Instance.UnloadCardSet();

		// y座標ごとに配列格納
		var yList = new Transform[][]{ Y1, Y2, Y3, Y4, Y5, Y6, Y7 };

		// 各Y座標の配列ごとに処理
		for(var y = 0; y < yList.Length; ++y)
		{
			// その配列の中でも更にアイテムごとに処理
			foreach(var item in yList[y])
			{
				var pos = item.localPosition;

				// y座標ごとのアイテム配列のy軸の位置からアイテム位置を算出
				pos.z = RoomPosition.ModelPositionZ(yList.Length - y - 1);
				item.localPosition = pos;
			}
		}

		talk.gameObject.SetActive(true);

		// 必要な情報を取得
		main.Instance.ShowTopStatus(true, "勇者の部屋");
		main.Instance.ShowBottomMenu(true, false);

		// Next-level data exists only below the max level. The label's existing text is used as a
		// format template, so with 500 exp needed and 420 held, {0} becomes 80.
		if(null != HeroData.getLevelData(HeroData.userData.level + 1))
		{
			// 次のレベルまでの残りの経験値を計算
			var nextValue = HeroData.getLevelData(HeroData.userData.level + 1).exp -
			                HeroData.userData.exp;

			// 次の経験値数値を更新
			nextExp.text = string.Format(nextExp.text, nextValue);
		}
		else
		{
			// At max level the text is replaced outright, and every other label under nextExpObj
			// is hidden.
			nextExp.text = "おめでとう\nアレックス\nレベルは最大だ";
			foreach(var obj in nextExpObj.GetComponentsInChildren<UILabel>())
			{
				if(obj != nextExp)
				{
					obj.gameObject.SetActive(false);
				}
			}
		}

		// Kept hidden until Init's two-second timer or NextExpButton shows it.
		nextExpObj.SetActive(false);

		// メニューをすぐ表示しない場合もあるので会話スクリプトから呼んでもらう
		talk.Load(TalkScriptManager.GetKoARoomScriptId(), () =>
		{
			this.Init();
		});

		// シーケンスマネージャの戻り先を始点にする
		SequenceManager.Instance.ResetBackSequence();
	}

	/// <summary>
	/// Runs only from the talk script's completion callback, so the menu appears after the talk
	/// finishes.
	/// </summary>
	private void Init()
	{
		// メニューボタン表示
		main.Instance.ShowBottomMenu();

		// メニューの生成
		var scroll = ScrollListGenerator.Generate(this.gameObject,
		                                          new Vector2(600f, AspectLayout.getRoomLayoutHeight(true, true, true)),
		                                          new Vector2(-150f, AspectLayout.getRoomCenterHeight(true, true, true, AnchorObject.AnchorType.Center)),
		                                          AspectLayout.getRoomCompareAspect(true, true, true),
		                                          ResizeAnchor.Center);
		// スクロールを初期化
		scroll.Init(buttonData.Length,
		            "KoARoomButtonItem",
		            (int index, GameObject obj) =>
		{
			var item = obj.GetComponent<ButtonItem>();
			var data = buttonData[index];

			// The last argument is false only for entries other than index 0 while the tutorial is
			// at DO_EQUIP or DO_ENHANCE. For example, index 3 during DO_EQUIP gets false.
			item.Set(data.text,
			         data.ev,
			         data.alert,
			         null,
			         // 装備チュートリアル中は装備変更以外を false にする
			         !((index != 0) && 
			         (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP ||
			          TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE)));

			item.label.spacingX = data.fontSpaceX;
		},
		             () =>
		{
			// Starts the slide-in only after the scroll list has built all its items.
			StartCoroutine(InitCoroutine(scroll));
		});

		// 次の経験値は２秒後にだす
		base.StartCoroutine(IEnums.WaitTime(2f, () =>
		{
			// Unity's bool conversion is false once the object is destroyed, so leaving the room
			// within two seconds skips showing the panel.
			if(!(bool)this) { return; }
			nextExpObj.gameObject.SetActive(true);
		}, true));

		// The flag is cleared and saved before Memory opens the popup.
		if(FlagManager.GetOtherFlag(OtherFlagList.RememberMemoryNow))
		{
			FlagManager.SetOtherFlag(OtherFlagList.RememberMemoryNow, false);
			SaveDataManager.saveStatus();
			Memory();
		}
	}

	/// <summary>
	/// メニューの経験値ボタンアクション
	/// </summary>
	public void NextExpButton()
	{
		// Toggles the exp panel.
		nextExpObj.SetActive(!nextExpObj.activeSelf);
	}

	/// <summary>
	/// メニューを出す演出
	/// </summary>
	/// <param name="scrollList"></param>
	/// <returns></returns>
	private IEnumerator InitCoroutine(ScrollListLight scrollList)
	{
		// スクロールリストを分解
		var items = scrollList.ListBreak(this.transform);

		// 動かす前のポジションを記録
		var defPos = new Vector3[items.Count];
		int index = 0;

		// 左に動かす
		foreach(var item in items)
		{
			var tf = item.Value.transform;

			// 動かす前のポジションを記録しておく
			defPos[index] = tf.localPosition;

			// 左に吹き飛ばす
			tf.localPosition = defPos[index++] + new Vector3(640f * -1f, 0f, 0f);
		}

		// 動かす前のポジションに戻す
		index = 0;
		foreach(var item in items)
		{
			var tf = item.Value.transform;

			// 元に戻す
			base.StartCoroutine(IEnums.MovePosition(tf, defPos[index++], 15));

			// 少し Wait
			yield return base.StartCoroutine(IEnums.WaitFrame(5));
		}

		// 10フレーム Wait
		yield return base.StartCoroutine(IEnums.WaitFrame(10));

		// スクロールリストを一体化
		scrollList.ListContinue();
		yield break;
	}

	/// <summary>
	/// シーケンス呼び出し用
	/// </summary>
	public static void EquipChange()
	{
		SequenceManager.Instance.CurSeq.ChangeSequence("EquipChange");
	}

	public static void EquipComposition()
	{
		SequenceManager.Instance.CurSeq.ChangeSequence("EquipUpgradeMenu");
	}

	public static void EquipBox()
	{
		// 呼び出し時は通知フラグを下げる
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_EquipBox, false);

		SequenceManager.Instance.CurSeq.ChangeSequence("EquipBox");
		// The cast result is used directly, so this relies on ChangeSequence having made CurSeq
		// the new EquipBox sequence.
		Seq_EquipBox script = SequenceManager.Instance.CurSeq as Seq_EquipBox;
		script.SetBackSequence("KoARoom");
		script.InitSceneTitle("装備BOX");
		script.InitTabs(true, true, true, true);
		// Each detail button gets an action and a second delegate that returns a status text such
		// as 装備中, or null.
		script.InitIconButton((item) =>
		{
			// 装備の詳細を出して頂戴
			EquipDetail detail = Pop_ItemDetail.PopupFromSeqBase().Init_NowStatus(new ItemManager.ItemRow[] {item.data});

			// 装備する
			detail.AddButton(EquipDetail.ButtonType.FOUR_1, "装備する", (icon) =>
			{
				// Equips the item, saves, closes the popup and refreshes the box so the change
				// shows.
				ItemManager.setEquippingItem(icon.nowStatus);

				SaveDataManager.saveStatus();
				detail.Close();
				script.Func_ReloadPage();
			}, (icon) =>
			{
				if(icon.nowStatus.IsEquipping()) { return "装備中"; }
				if(icon.nowStatus.IsCostOver()) { return "重くてムリ"; }

				return null;
			}, SoundUtil.SE.se033);

			// 強化する
			detail.AddButton(EquipDetail.ButtonType.FOUR_2, "強化する", (icon) =>
			{
				SequenceManager.Instance.CurSeq.ChangeSequence("EquipEnhance");
				(SequenceManager.Instance.CurSeq as Seq_EquipEnhance).Init(Seq_EquipEnhance.BACK_SEQ.EQUIP_BOX, icon.nowStatus);
				detail.Close();
			}, (icon) =>
			{
				return icon.nowStatus.IsMaxLevel() ? "強化済み" : null;
			});

			// 進化させる
			detail.AddButton(EquipDetail.ButtonType.FOUR_3, "進化させる", (icon) =>
			{
				SequenceManager.Instance.CurSeq.ChangeSequence("EquipEvolution");
				(SequenceManager.Instance.CurSeq as Seq_EquipEvolution).Init(Seq_EquipEvolution.BACK_SEQ.EQUIP_BOX, icon.nowStatus);
				detail.Close();
			}, (icon) =>
			{
				return null == icon.nowStatus.EvolNextItem() ? "進化先不在" : null;
			});

			// 売却する
			detail.AddButton(EquipDetail.ButtonType.FOUR_4, "売る", (icon) =>
			{
				SequenceManager.Instance.CurSeq.ChangeSequence("EquipSell");

				// Hands the item's get_timing to the sell screen as the item to mark.
				Seq_EquipBox.Func_SetPrevCheckItems(new int[]{ icon.nowStatus.get_timing });
				detail.Close();
			}, (icon) =>
			{
				if(icon.nowStatus.IsEquipping()) { return "装備中"; }
				// A negative sell price returns 売却不可.
				if(0 > icon.nowStatus.nowSellMoney()) { return "売却不可"; }

				return null;
			});
		}, null);
	}

	public static void ItemBox()
	{
		// 呼び出し時は通知フラグを下げる
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_ItemBox, false);
		// Lowers the alert flag before switching, so the button's alert is off next time the menu
		// is built.
		SequenceManager.Instance.CurSeq.ChangeSequence("ItemBox");
	}

	public static void EquipLibrary()
	{
		SequenceManager.Instance.CurSeq.ChangeSequence("EquipLibrary");
	}

	public static void MonsterLibrary()
	{
		SequenceManager.Instance.CurSeq.ChangeSequence("MonsterLibrary");
	}

	public static void Memory()
	{
		SequenceManager.Instance.OpenPopupFromSeqBase("RememberMemory", Vector3.zero);
	}
}
