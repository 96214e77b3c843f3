/*
 * Drives the equipment enhancement screen. Init stores the target item and the screen to return to
 * in static fields, and the material selection lives in Seq_EquipBox.prevCheckedItemList, so both
 * outlive this sequence object while the player is in EquipBox. Start rebuilds a twelve-slot
 * material grid from that list, sums the experience and orb cost, and picks the advisor message.
 * Tapping the target or an empty slot opens EquipBox, whose callbacks write back through
 * ChangeTarget or the checked list. CompositionButton spends orbs, removes the materials and fades
 * into EquipEnhanceResult with the experience to add; BackButton leaves for the screen named by
 * backSequence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Seq_EquipEnhance : SeqBase
{
	public UIGrid itemGrid;
	public EquipDetailStatus targetItemStatus;

	public UILabel haveOrbLabel;
	public UILabel useOrbLabel;
	public UILabel addExpLabel;

	public UIButton backButton;
	public UILabel backLabel;
	public UIButton okButton;

	/// <summary>
	/// Experience the materials will give the target, summed in Start; composition may scale it by
	/// 1.5 before passing it to the result screen.
	/// </summary>
	private int addExp;
	/// <summary>
	/// Orb cost, taken from targetItem.nowEnhanceCost for the material count; DebugButton can set
	/// it to zero.
	/// </summary>
	private int useOrb;
	/// <summary>
	/// Set when any material is rarity R or higher; CompositionButton then asks for confirmation
	/// instead of enhancing at once.
	/// </summary>
	private bool isRare;
	/// <summary>
	/// Material rows in grid order; their get_timing values are passed to EquipBox as the
	/// preselection, and these rows are removed on composition.
	/// </summary>
	private List<ItemManager.ItemRow> itemList;

	public enum BACK_SEQ
	{
		EQUIP_CHANGE,
        EQUIP_UPGRADE,
		EQUIP_BOX,
	};
	/// <summary>
	/// Static so the value from Init survives the trip through EquipBox; BackButton branches on it.
	/// </summary>
	private static BACK_SEQ backSequence = BACK_SEQ.EQUIP_CHANGE;

	private static ItemManager.ItemRow targetItem;

	public void Init(BACK_SEQ backSequence, ItemManager.ItemRow targetItem)
	{
		// Clears any material selection left from an earlier visit, so Start opens with an empty
		// grid.
		Seq_EquipBox.Func_SetPrevCheckItems(new int[0]);
		Seq_EquipEnhance.targetItem = targetItem;
		Seq_EquipEnhance.backSequence = backSequence;
	}
	/// <summary>
	/// Used by the EquipBox pick callback in TouchTarget; it swaps the target without resetting the
	/// back destination or the material selection.
	/// </summary>
	public static void ChangeTarget(ItemManager.ItemRow targetItem)
	{
		Seq_EquipEnhance.targetItem = targetItem;
	}

	// debug button.
	public GameObject[] go_debug_buttons;

	/// <summary>
	/// Counts Start calls during the DO_ENHANCE tutorial: phases 0 and 1 also disable the main back
	/// button, the first slot stays tappable until phase 2, and from phase 2 with no materials the
	/// message tells the player to go back.
	/// </summary>
	public static int enhance_tutorial_phase;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// デバッグ用ボタンの取得.
		if( true	== NwConfig.is_debug_mode )
		{
			foreach( GameObject obj in go_debug_buttons )
			{
				if(	null	!= obj )
					obj.SetActive( true );
			}
		}
	}
	protected override void Start()
	{
		base.Start();

		// Copied into a new list; each entry is a get_timing value that is matched against the
		// owned equipment below.
		List<int>	items		= new List<int>( Seq_EquipBox.prevCheckedItemList );
		List<ItemManager.ItemRow> items_all	= ItemManager.getEquipList();
		itemList	= new List<ItemManager.ItemRow>();

		Transform tf = itemGrid.transform;
		// Twelve slots, the same limit TouchIcon gives InitCheckBoxMode; selected materials fill
		// the first slots and the rest show a question mark.
		for (int i = 0; i < 12; ++i)
		{
			if ( items.Count > i )
			{
				ItemManager.ItemRow row = items_all.Find(obj => obj.get_timing == items[i]);
				EquipIcon icon = EquipIcon.Generate(tf, Vector3.zero, 82, false);
				// During the tutorial filled slots get no tap or detail actions.
				if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE)
				{
					icon.Init(null, null, true);
				}
				else
				{
					icon.Init(() => { TouchIcon(); }, () => {
						Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { row });
					}, false);
				}
				icon.ShowManagedItem(row, row.IsNew());

				itemList.Add(row);

				// A material of a different kind than the target gives 80%: nowGiveExp 250 adds
				// (int)200, of the same kind it adds 250; truncation happens per material.
				addExp += (int)(row.nowGiveExp() * ((row.getKindType() != targetItem.getKindType()) ? 0.8f : 1f));
				isRare |= (row.getItemData().GetRarity() >= ItemData.Row.Rarity.R);
			}
			else
			{
				EquipIcon icon = EquipIcon.Generate(tf, Vector3.zero, 82, false);
				if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE)
				{
					// Slot 0 is empty only when nothing is selected, so in the tutorial the first
					// pick is possible until phase 2 and every other slot is locked.
					if (i == 0 && enhance_tutorial_phase != 2)	icon.Init(TouchIcon, null, false);
					else icon.Init(null, null, true);
				}
				else
				{
					icon.Init(TouchIcon, null, false);
				}
				icon.ShowQuestion(-1, true);
			}
		}

		// The cost depends only on how many materials were found, not on which.
		useOrb += targetItem.nowEnhanceCost(itemList.Count);

		targetItemStatus.IconGenerate(new Vector3(-285, -5, 0), 160);
		targetItemStatus.Init(targetItem, false);
		Action action = null;
		// During the tutorial the target cannot be changed, but its detail popup still opens.
		if (TutorialManager.GetSequence != TutorialManager.SEQUENCE.DO_ENHANCE)
		{
			action = () => { TouchTarget(); };
		}
		targetItemStatus.icon.Init(action, () => {
			Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { targetItem });
		}, false);

		haveOrbLabel.text = string.Format("{0:#,0}", HeroData.userData.orb);
		useOrbLabel.text = string.Format("{0:#,0}", useOrb);
		addExpLabel.text = string.Format("{0:#,0}", addExp);

		string mes = string.Empty;
		if (items.Count == 0)
		{
			if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE && enhance_tutorial_phase >= 2)
				mes = "戻るボタンを\n押しなはれ！";
			else
				mes = "重ねる装備を\n選びなはれ！";
			// With no materials the OK button is disabled and the message asks for a pick.
			okButton.isEnabled = false;
		}
		else if (HeroData.userData.orb >= useOrb)
		{
			// Orbs suffice; a rare material only adds a warning line here, and the confirmation
			// happens in CompositionButton.
			mes = "これでええんやな！";
			if (isRare)		mes += "\n[ffff00]レア以上のアイテムが\n入っとるでぇ？";
		}
		else	mes = "オーブが\n足りんがな！";

		main.Instance.ShowTopStatus(false, "装備合成");
		main.Instance.ShowBackGround(true, mes, "H014");

		if ( TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE )
		{
			if (enhance_tutorial_phase == 0 || enhance_tutorial_phase == 1)
			{
				main.Instance.BackButtonEnable(false);
			}
			backButton.isEnabled = false;
			if (null != backLabel)
			{
				backLabel.color = new Color(0.5568628f, 0.5568628f, 0.5568628f, 1);
			}
			// Advanced on each Start in the tutorial, so returning from EquipBox moves to the next
			// phase.
			enhance_tutorial_phase++;
		}
		else
		{
			backButton.isEnabled = true;
			if (null != backLabel)
			{
				backLabel.color = Color.white;
			}
		}
    }

	public void TouchTarget()
	{
		if (TutorialManager.GetSequence != TutorialManager.SEQUENCE.DO_ENHANCE)
		{
			// Opens EquipBox in single-pick mode; the picked item becomes the target and is
			// dropped from the material selection, so the same item is not both target and
			// material.
			ChangeSequence( "EquipBox" );

			Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
			script.InitSceneTitle("装備合成");
			script.InitTabs(true, true, true, true, targetItem.getKindType());
			script.InitIconButton((Seq_EquipBox.IconData icon) => {
				ChangeTarget(icon.data);
				if (Seq_EquipBox.prevCheckedItemList.Contains(icon.data.get_timing))
					Seq_EquipBox.prevCheckedItemList.Remove(icon.data.get_timing);
				script.BackButton();
			}, (Seq_EquipBox.IconData icon) => {
				Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { icon.data });
			});

			// Max-level items are passed as grey items.
			List<ItemManager.ItemRow> grays = new List<ItemManager.ItemRow>();
			foreach (ItemManager.ItemRow row in ItemManager.getEquipList())
			{
				if (row.IsMaxLevel())	grays.Add(row);
			}
			script.InitGrayItemList(grays);
		}
	}
	public void TouchIcon()
	{
		ChangeSequence( "EquipBox" );

		Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
		script.InitSceneTitle("強化素材選択");
		script.InitTabs(true, true, true, true, targetItem.getKindType());
		if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE)
		{
			script.SetTabsEnable(true, false, false, false);
		}
		// Multi-select of up to 12, preselected with the current materials; the callback only
		// returns, and Start reads the new selection back from Seq_EquipBox.prevCheckedItemList.
		script.InitCheckBoxMode(12, (HashSet<int> hash) => { script.BackButton(); }, itemList.ConvertAll<int>(item => item.get_timing).ToArray());
		// The target is hidden so it cannot be chosen as its own material.
		script.InitHideItemList(new int[] { targetItem.get_timing });

		List<ItemManager.ItemRow> grays = new List<ItemManager.ItemRow>();
		foreach (ItemManager.ItemRow row in ItemManager.getEquipList())
		{
			if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE)
			{
				// In the tutorial every item except item_id 10057 is greyed.
				if(row.item_id != 10057)	grays.Add(row);
			}
			else
			{
				// Outside the tutorial, items whose nowSellMoney is negative are greyed.
				if (row.nowSellMoney() < 0)	grays.Add(row);
			}
		}
		// Equipped items are greyed as well, even if already added above.
		grays.AddRange(ItemManager.getEquippingItems());
		script.InitGrayItemList(grays);
	}

	public void CompositionButton()
	{
		// Enhances directly only when orbs suffice and no rare material is included; every other
		// case goes through the MoneyCheck dialog.
		if (HeroData.userData.orb >= useOrb && isRare == false)
		{
			bool isGreat = false;
			// Random.Range with ints excludes 255, so a great success has enhance_great_per in 255
			// chance; with 32 that is about 12.5%, and addExp 1000 becomes 1500.
			if (UnityEngine.Random.Range(0,255) < HeroData.gameConfig.enhance_great_per)
			{
				isGreat = true;
				addExp = (int)(addExp * 1.5f);
			}

			// ここでお金や素材を場から消すだけ
			HeroData.addOrb(-useOrb);
			// Materials are logged and removed here; the experience itself is added later by
			// Seq_EquipEnhanceResult.Init.
			foreach (ItemManager.ItemRow row in itemList)
			{
				GameLog.AddLog(GameLogType.Composition, row.item_id, targetItem.item_id, true);
				ItemManager.removeItem(row);
			}
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se123,false);
			// The sequence change waits for the one-second white fade-out.
			FadeManager.Instance.Fade(FadeManager.FadeType.FADE_OUT_WHITE, () =>
			{
				ChangeSequence("EquipEnhanceResult");
				Seq_EquipEnhanceResult result = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipEnhanceResult>();
				result.Init(targetItem, addExp, isGreat);
			}, 1.0f);
		}
		else
		{
			// ここでアラートを出す
			ChangeSequence("MoneyCheck");
			Seq_MoneyCheck script = SequenceManager.Instance.CurSeq as Seq_MoneyCheck;
			// Orb shortage is tested first, so with a rare material and too few orbs only the
			// shortage message appears, offering the sell screen.
			if (HeroData.userData.orb < useOrb)
			{
				script.Message( "オーブが\n足りんがな！" );
				script.AddButton(Seq_MoneyCheck.ButtonType.Yes, "装備を売る", () => {
					SequenceManager.Instance.CurSeq.ChangeSequence("EquipSell");
					Seq_EquipBox.Func_SetPrevCheckItems(new int[0]);
				});
			}
			else
			{
				script.Message("レア以上のアイテムが\nはいっとるけど\nええんか？");
				// Repeats the direct enhancement steps above after the player confirms the rare
				// materials; both copies must be kept in step.
				script.AddButton(Seq_MoneyCheck.ButtonType.Yes, "強化する", () =>
				{
					bool isGreat = false;
					if (UnityEngine.Random.Range(0, 255) < HeroData.gameConfig.enhance_great_per)
					{
						isGreat = true;
						addExp = (int)(addExp * 1.5f);
					}

					// ここでお金や素材を場から消すだけ
					HeroData.addOrb(-useOrb);
					foreach (ItemManager.ItemRow row in itemList)
					{
						GameLog.AddLog(GameLogType.Composition, row.item_id, targetItem.item_id, true);
						ItemManager.removeItem(row);
					}
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se123,false);
					FadeManager.Instance.Fade(FadeManager.FadeType.FADE_OUT_WHITE, () =>
					{
						ChangeSequence("EquipEnhanceResult");
						Seq_EquipEnhanceResult result = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipEnhanceResult>();
						result.Init(targetItem, addExp, isGreat);
					}, 1.0f);
				});
			}
			// Both dialog variants get a No button that returns from the dialog.
			script.AddButton(Seq_MoneyCheck.ButtonType.No, "失礼しました", script.BackSeq);
		}
    }
	public override void BackButton()
	{
		// Sets up the destination for the stored backSequence, then force-pops two sequences; any
		// other backSequence value only pops.
		if ( backSequence == BACK_SEQ.EQUIP_UPGRADE )
		{
			Seq_EquipUpgradeMenu.EquipEnhance( targetItem.getKindType() );
		}
		else if( backSequence == BACK_SEQ.EQUIP_CHANGE )
		{
			Seq_KoARoom.EquipChange();
		}
		else if( backSequence == BACK_SEQ.EQUIP_BOX ){

			Seq_KoARoom.EquipBox();
		}
		SequenceManager.Instance.ForcePopSequence(); // KoA部屋分.
		SequenceManager.Instance.ForcePopSequence(); // もとの画面分.
	}

	// ==============================
	// デバッグ用メソッド
	// ==============================
	/// <summary>
	/// デバッグボタンを押した際の処理.
	/// レベルアップに必要なオーブと経験値を超強化し、レベルアップを可能にする.
	/// </summary>
	public void	DebugButton()
	{
		// Only the fields and their labels change; okButton and the advisor message keep the state
		// Start gave them.
		useOrb		= 0;
		addExp		+= 10000;

		// ラベルを変更して終了する.
		useOrbLabel.text	= string.Format( "{0:#,0}", useOrb );
		addExpLabel.text	= string.Format( "{0:#,0}", addExp );
	}
}
