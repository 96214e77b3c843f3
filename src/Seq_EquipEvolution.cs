/*
 * Drives the evolution screen for a target stored in a static field by Init or ChangeTarget. Start
 * looks up each material from EvolUseItems among the owned equipment, excluding the target and
 * using each owned item once, and records whether all are present, the orb cost and any rare
 * material. CompositionButton repeats Start's checks in the same order; when all pass it spends
 * orbs, removes the materials and fades into EquipEnhanceResult.InitEvol, which replaces the
 * target with its evolved item. TouchTarget opens EquipBox to choose another target, and
 * BackButton returns to the screen named by backSequence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Seq_EquipEvolution : SeqBase
{
    public UIGrid itemGrid;
	public EquipDetailStatus targetItemStatus;

	public UILabel haveOrbLabel;
	public UILabel useOrbLabel;
	public UILabel addExpLabel;

	public UIButton okButton;

	/// <summary>
	/// False when any required material is not owned; composition is then refused.
	/// </summary>
	private bool isPossible;
	private int useOrb;
	private bool isRare;
	private List<ItemManager.ItemRow> itemList;

	public enum BACK_SEQ
	{
        EQUIP_CHANGE,
        EQUIP_UPGRADE,
		EQUIP_BOX,
	};
	private static BACK_SEQ backSequence = BACK_SEQ.EQUIP_CHANGE;

	private static ItemManager.ItemRow targetItem;

	public void Init(BACK_SEQ backSequence, ItemManager.ItemRow targetItem)
	{
		Seq_EquipBox.Func_SetPrevCheckItems(new int[0]);
		Seq_EquipEvolution.targetItem = targetItem;
		Seq_EquipEvolution.backSequence = backSequence;
	}
	public static void ChangeTarget(ItemManager.ItemRow targetItem)
	{
		Seq_EquipEvolution.targetItem = targetItem;
	}

	// debug button.
	public GameObject[] go_debug_buttons;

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

		// アイテムが無くてはどうしようもない.
		if( null	== targetItem.EvolNextItem() )
		{
			// With no evolution step there is nothing to show, so the screen leaves through
			// BackButton at once.
			BackButton();
			return;
		}

		ItemData.Row[] use_items	= targetItem.EvolUseItems();

		// Find below takes the first match in this level-sorted list, so the sort order decides
		// which copy of a material is used.
		List<ItemManager.ItemRow> items = ItemManager.Sort(ItemManager.getEquipList(), ItemSortType.Lv, true);
		// The target is removed so it cannot serve as its own material.
		items.Remove(targetItem);
		itemList = new List<ItemManager.ItemRow> ();

		isPossible = true;

		Transform tf = itemGrid.transform;
		foreach( ItemData.Row use_item in use_items )
		{
			EquipIcon icon = EquipIcon.Generate(tf, Vector3.zero, 82, false);
			// 素材が存在するかどうか.
			ItemManager.ItemRow row = items.Find(obj => obj.item_id == use_item.item_id);
			if (row != null)
			{
				// Removed so a material listed twice needs two owned copies.
				items.Remove(row);
				icon.Init(null, () =>{
					Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus( new ItemManager.ItemRow[] { row } );
				}, false);
				icon.ShowManagedItem(row, row.IsNew());
				itemList.Add(row);
				isRare |= (row.getItemData().GetRarity() >= ItemData.Row.Rarity.R);
			}
			else
			{
				// A missing material shows greyed if known, as a question mark otherwise; either
				// way evolution is blocked.
				if( ItemManager.IsKnownItem( use_item.item_id ) == true)
				{
					icon.ShowItem(use_item.item_id,false);
					icon.Init(null, () => {
						Pop_ItemDetail.PopupFromSeqBase().Init_Library(new ItemData.Row[]{ ItemData.getRowData(use_item.item_id) });
					}, false);
					icon.IsGray	= true;
				}
				else
				{
					icon.ShowQuestion(use_item.item_id,false);
				}
				isPossible = false;
			}
		}

		// The cost is the target's evo_money, independent of the materials.
		useOrb += targetItem.getEquipData().evo_money;

		targetItemStatus.IconGenerate(new Vector3(-285, -5, 0), 160);
		targetItemStatus.Init(targetItem, false);
		targetItemStatus.icon.Init(() => { TouchTarget(); },
							() => { Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { targetItem } ); }, false);

		haveOrbLabel.text = string.Format("{0:#,0}", HeroData.userData.orb);
		useOrbLabel.text = string.Format("{0:#,0}", useOrb);

		string mes = string.Empty;
		// Only the first failing check is shown. The weight check applies only to an equipped
		// target: with max 100 and now 90, 10 is free, so raising weight from nowWeight 12 to
		// weight_min 25 (+13) is refused.
		if (targetItem.IsMaxLevel() == false)		mes = "レベルMAXちゃうで！\nもっと\u3000強化して\n装備品のレベルをあげな！";
		else if (isPossible == false)				mes = "素材が\n足りんがな！";
		else if (HeroData.userData.orb < useOrb)	mes = "オーブが\n足りんがな！";
		else if (targetItem.IsEquipping() && HeroData.getMaxWeight() - HeroData.getNowWeight() < targetItem.EvolNextItem().weight_min - targetItem.nowWeight())
													mes = "持てへんほど重くなるで\n装備から外しとき！";
		else
		{
			mes = "これでええんやな！";
			if (isRare)		mes += "\n[ffff00]レア以上のアイテムが\n入っとるでぇ？";
		}

		main.Instance.ShowTopStatus(false, "進化合成");
		main.Instance.ShowBackGround(true, mes, "H014");
    }
	public void TouchTarget()
	{
		ChangeSequence( "EquipBox" );

		Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
		script.InitSceneTitle("進化合成");
		script.InitTabs(true, true, true, true, targetItem.getKindType());
		script.InitIconButton((Seq_EquipBox.IconData icon) => {
			ChangeTarget(icon.data);
			script.BackButton();
		}, (Seq_EquipBox.IconData icon) => {
				Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[]{ icon.data } );
		});

		List<ItemManager.ItemRow> grays = new List<ItemManager.ItemRow>();
		foreach (ItemManager.ItemRow row in ItemManager.getEquipList())
		{
			// Items with no evolution step are greyed.
			if (row.EvolNextItem() == null)	grays.Add(row);
		}
		script.InitGrayItemList(grays);
	}

	public void CompositionButton()
	{
		string mes = null;
		// Same checks and messages as Start, evaluated again at press time.
		if (targetItem.IsMaxLevel() == false)		mes = "レベルMAXちゃうで！\nもっと\u3000強化して\n装備品のレベルをあげな！";
		else if (isPossible == false)				mes = "素材が\n足りんがな！";
		else if (HeroData.userData.orb < useOrb)	mes = "オーブが\n足りんがな！";
		else if (targetItem.IsEquipping() && HeroData.getMaxWeight() - HeroData.getNowWeight() < targetItem.EvolNextItem().weight_min - targetItem.nowWeight())
													mes = "持てへんほど重くなるで\n装備から外しとき！";

		if (mes == null)
		{
			// ここでお金や素材を場から消すだけ
			HeroData.addOrb(-useOrb);
			// EvolNextItem is read for logging while targetItem is still the old item; InitEvol
			// replaces it later.
			foreach (ItemManager.ItemRow row in itemList)
			{
				ItemManager.removeItem(row);
				GameLog.AddLog(GameLogType.EvolutionB, row.item_id, targetItem.EvolNextItem().item_id);
			}
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se123,false);
			FadeManager.Instance.Fade(FadeManager.FadeType.FADE_OUT_WHITE,() =>
			{
				ChangeSequence("EquipEnhanceResult");
				Seq_EquipEnhanceResult result = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipEnhanceResult>();
				result.InitEvol(targetItem);
			}, 1.0f);
		}
		else if (mes == "オーブが\n足りんがな！")
		{
			// Only the orb shortage offers the sell screen; it is recognised by comparing the
			// message text, so this literal must stay identical to the one above.
			ChangeSequence("MoneyCheck");
			Seq_MoneyCheck script = SequenceManager.Instance.CurSeq as Seq_MoneyCheck;
            script.Message( mes );
            script.AddButton(Seq_MoneyCheck.ButtonType.Yes, "装備を売る", () => {
				SequenceManager.Instance.CurSeq.ChangeSequence("EquipSell");
                Seq_EquipBox.Func_SetPrevCheckItems(new int[0]);
			});
			script.AddButton(Seq_MoneyCheck.ButtonType.No, "失礼しました", script.BackSeq);
		}
		else
		{
			// Any other failure shows its message with a single dismiss button.
			ChangeSequence("MoneyCheck");
			Seq_MoneyCheck script = SequenceManager.Instance.CurSeq as Seq_MoneyCheck;
			script.Message(mes);
			script.AddButton(Seq_MoneyCheck.ButtonType.Yes, "失礼しました", script.BackSeq);
		}
    }
	public override void BackButton()
	{
		// Sets up the destination for the stored backSequence, then force-pops two sequences; any
		// other value only pops.
		if ( backSequence == BACK_SEQ.EQUIP_UPGRADE )
		{
			Seq_EquipUpgradeMenu.EquipEvolution( targetItem.getKindType() );
		}
		else if( backSequence == BACK_SEQ.EQUIP_CHANGE )
		{
			Seq_KoARoom.EquipChange();
		}
		else if( backSequence == BACK_SEQ.EQUIP_BOX )
		{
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
		// Maxes the target, adds orbs and one of each material, saves, then enters EquipBox and
		// calls its BackButton to leave again.
		if( targetItem.IsMaxLevel() == false )
		{
			targetItem.addExp( 999999 );
		}

		// オーブと素材を追加する.
		HeroData.addOrb( 100000 );
		foreach( ItemData.Row use_item in targetItem.EvolUseItems() )
		{
			ItemManager.addItem( use_item.item_id );
		}

		//次画面に進化するためのデータセーブしとく
		SaveDataManager.saveStatus();

		ChangeSequence( "EquipBox" );

		SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>().BackButton();
	}
}
