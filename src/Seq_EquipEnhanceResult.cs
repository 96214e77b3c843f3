/*
 * Shows the outcome of an enhancement or an evolution. Init or InitEvol is called right after
 * switching to this sequence; each changes the item data itself, fills before-and-after labels,
 * and saves. Start fades in from white and clears the EquipBox selection. OkButton sends two
 * user-data update commands in a chain and, after both succeed, returns to the enhancement or
 * evolution screen chosen by from_evol; either failure sends the player to MyRoom.
 */
using UnityEngine;

public class Seq_EquipEnhanceResult : SeqBase
{
	private EquipIcon icon;
	// アイテム名.
	public UILabel	itemName;
	public UILabel	level;
	public UILabel atk;
	public UILabel	def;
	public UILabel	weight;
	public UILabel	special;

	public Animator successAnim;

	public Transform statusTF;

	private ItemManager.EquipStatusBuf oldStatus;
	private ItemManager.EquipStatusBuf newStatus;

	/// <summary>
	/// Picks OkButton's return screen; set by whichever Init ran.
	/// </summary>
	private bool from_evol = false;

	protected override void Awake()
	{
		base.Awake();

		// The icon is created once here and reused by both Init methods.
		icon = EquipIcon.Generate(statusTF, new Vector3(0,230,0), 370, false);
    }

	public void Init( ItemManager.ItemRow target, int addExp, bool isGreat )
	{
		from_evol = false;
		// Status is read before and after addExp so the labels show the change; an item going from
		// level 3 to 5 shows Lv.3→Lv.5.
		oldStatus = target.getNowStatusBuf();

		target.addExp( addExp );

		newStatus = target.getNowStatusBuf();

		icon.Init(null, null, false);
		icon.ShowManagedItem( target, false );
		itemName.text = target.getEquipData().item_name;
		// レベル.
		level.text = string.Format("Lv.{0}→Lv.{1}", oldStatus.level, newStatus.level );
		// 攻撃力.
		atk.text = string.Format("{0}→{1}", oldStatus.atk, newStatus.atk );
		// 防御力.
		def.text = string.Format("{0}→{1}", oldStatus.def, newStatus.def );
		// 重さ.
		weight.text = string.Format("{0}→{1}", oldStatus.weight, newStatus.weight );
		// スペシャル.
		special.text = string.Format("{0}", "なし" );

		if ( isGreat == false )
		{
			if (null != successAnim)
				successAnim.Play( "Normal" );
		}
		else
		{
			if (null != successAnim)
				successAnim.Play( "Great" );

			SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle001);
		}

		// Saved at once, before OkButton sends the update commands.
		SaveDataManager.saveStatus();
    }
	public void InitEvol( ItemManager.ItemRow target )
	{
		from_evol = true;

		// Logged before the removal, while target still refers to the old item.
		GameLog.AddLog(GameLogType.EvolutionA, target.item_id, target.EvolNextItem().item_id);

		// Equip state and old status are read before the old item is removed; the new item is
		// equipped again only if the old one was.
		bool isEquip = target.IsEquipping();
		oldStatus = target.getNowStatusBuf();
		ItemManager.removeItem( target );
		// From here target is the newly added item; the block below logs it only when its rarity
		// is R or higher.
		target = ItemManager.addItem( target.EvolNextItem().item_id );
        {
            ItemData.Row	item_data	= target.getItemData();
            if( item_data.GetRarity() >= ItemData.Row.Rarity.R )
            {
                GameLog.AddLog( GameLogType.AddEquipItem, target.item_id, 1, string.Empty );
            }
        }

		newStatus = target.getNowStatusBuf();
		if (isEquip)	ItemManager.setEquippingItem(target);

		icon.Init(null, null, false);
		icon.ShowManagedItem( target, false );
		itemName.text = target.getEquipData().item_name;
		// レベル.
		level.text = string.Format("Lv.{0}→Lv.{1}", oldStatus.level, newStatus.level );
		// 攻撃力.
		atk.text = string.Format("{0}→{1}", oldStatus.atk, newStatus.atk );
		// 防御力.
		def.text = string.Format("{0}→{1}", oldStatus.def, newStatus.def );
		// 重さ.
		weight.text = string.Format("{0}→{1}", oldStatus.weight, newStatus.weight );
		// スペシャル.
		special.text = string.Format("{0}", "なし" );

		SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle002);

		// Hands the new item to the evolution screen, which OkButton returns to.
		Seq_EquipEvolution.ChangeTarget(target);

		SaveDataManager.saveStatus();
	}

    protected override void Start()
    {
		base.Start();

		FadeManager.Instance.Fade(FadeManager.FadeType.FADE_IN_WHITE,null, 1.0f);
		main.Instance.ShowTopStatus(false, "合成結果");
		main.Instance.HideBackGropund();
		// Clears the material selection so the enhancement screen reopens empty.
		Seq_EquipBox.Func_SetPrevCheckItems(new int[0]);
    }

	public void OkButton()
	{
		// P2 is created and sent only inside P1's success callback, so the two updates run in
		// order and P2 never starts after a P1 failure.
		NwCmdUserDataUpdateV2P1 cmd_P1 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
		cmd_P1.SetCallBack(
			() => {
				NwCmdUserDataUpdateV2P2 cmd_P2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
				cmd_P2.SetCallBack(
					() => {
						if (from_evol)	SequenceManager.Instance.CurSeq.ChangeSequence("EquipEvolution");
						else	SequenceManager.Instance.CurSeq.ChangeSequence("EquipEnhance");
					},
					(err) => {
						WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nマイルームに戻ります", 0, true, (error) =>
						{
							SequenceManager.Instance.ChangeSequence("MyRoom", false);
						}, false);
					}
				);
				cmd_P2.ExecCmd(false, true );
			},
			(err) => {
				WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nマイルームに戻ります", 0, true, (error) =>
				{
					SequenceManager.Instance.ChangeSequence("MyRoom", false);
				}, false);
			}
		);
		cmd_P1.ExecCmd( false, true );
	}
}
