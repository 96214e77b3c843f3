/*
 * Shows the login bonus popup: one icon per bonus entry in the NwCmdLoginBonus command, with a
 * count label, plus an optional round label. Closing it runs an optional confirm callback.
 */
using UnityEngine;

public class Pop_LoginBonus : SeqPopup {
	public delegate void OnClickConfirm();
	public UIGrid IconGrid;
	public UILabel label_round;

	public OnClickConfirm on_click_confirm;

	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();
	}

	/// <summary>
	/// Reads bonusList and round from the command object held by NwManager, so that command's data
	/// must be filled before Init runs.
	/// </summary>
	public void Init(OnClickConfirm _onclick = null) {
		on_click_confirm = _onclick;
		NwCmdLoginBonus cmd = NwManager.Instance.GetCmd<NwCmdLoginBonus>();
		Transform parent = IconGrid.transform;
		foreach (NwCmdLoginBonus.BonusInfo bonus_info in cmd.bonusList) {
			EquipIcon icon = EquipIcon.Generate(parent, Vector3.zero, 100);
			icon.Init();
			icon.ShowItem(bonus_info.item_id, false, bonus_info.status);
			// Right-pivots each icon's label so the "×count" text lines up on the right.
			icon.label.pivot = UIWidget.Pivot.Right;
			icon.label.text = "×" + bonus_info.count;
		}
		// Repositioned once after all icons are added, so the grid lays them out in a single pass.
		IconGrid.Reposition();
		if (null != label_round) {
			label_round.text = string.Format("{0}周目", cmd.round);
		}
	}

	/// <summary>
	/// The popup closes before the callback runs.
	/// </summary>
	public void OnClickClose() {
		Close();
		if (null != on_click_confirm) {
			on_click_confirm();
		}
	}
}
