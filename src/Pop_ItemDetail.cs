/*
 * Shows item cards in a popup, one page at a time. The pages come either from owned rows
 * (haveList) or from master rows (libList), and the first node of the list is the current page.
 * Changing page rotates the linked list while the card slides off and back on, with the detail
 * panel and illustration reloaded in between. Tapping an equipment card runs CardFlip, which turns
 * the card to 90 degrees, swaps the illustration and detail faces, and turns it back.
 * button_blocker stays set throughout page moves and flips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pop_ItemDetail : SeqPopup {

	public UIButton backGround;
	public EquipCardIllust illust;
	public GameObject arrows;

	private Transform bgTF;

	public EquipDetail detail { get; private set; }

	/// <summary>
	/// Rotated in place so that First is always the shown page. Whenever it has rows, it takes
	/// priority over libList.
	/// </summary>
	private LinkedList<ItemManager.ItemRow> haveList;
	private LinkedList<ItemData.Row> libList;

	private float holdTime;

	public ItemManager.ItemRow nowStatus {
		get {
			if (haveList == null || haveList.Count == 0)
				return null;
			return haveList.First.Value;
		}
	}

	/// <summary>
	/// Gives the master row of the current owned item if there is one, otherwise the first library
	/// row, otherwise null.
	/// </summary>
	public ItemData.Row nowMaster {
		get {
			if (nowStatus != null)
				return nowStatus.getItemData();
			if (libList == null || libList.Count == 0)
				return null;
			return libList.First.Value;
		}
	}

	/// <summary>
	/// True means the illustration face is showing. The setter shows one face, hides the other,
	/// binds a background tap to CardFlip for equipment only, and replays the illustration effect.
	/// </summary>
	private bool isFlip {
		get {
			return illust.gameObject.activeSelf;
		}
		set {
			illust.gameObject.SetActive(value);
			detail.gameObject.SetActive(!value);
			EventDelegate evnt = new EventDelegate(delegate {
				if (ItemData.getEquipData(nowMaster.item_id) != null)
				StartCoroutine(CardFlip());
			});
			EventDelegate.Set(backGround.onClick, evnt);
			illust.Effect();
		}
	}

	/// <summary>
	/// Hides both faces until the illustration finishes loading, then shows the illustration face.
	/// </summary>
	public void Flip() {
		illust.gameObject.SetActive(false);
		detail.gameObject.SetActive(false);
		StartCoroutine(IEnums.WaitFlag(delegate {
			return !illust.IsLoading;
		}, delegate {
			isFlip = true;
		}, false));
	}

	protected override void Awake() {
		base.Awake();
		this.bgTF = backGround.transform;
		// The detail panel is made a child of the background, so it moves and rotates with the
		// card. The popup starts on this face.
		detail = NGUITools.AddChild(backGround.gameObject, Resources.Load<GameObject>("Prefabs/Room/EquipDetail")).GetComponent<EquipDetail>();
		isFlip = false;
	}

	protected override void Update() {
		base.Update();
		if (button_blocker)
			return;
		if (!isFlip) {
			if (ItemData.getEquipData(nowMaster.item_id) != null) {
			}
		}
	}


	/// <summary>
	/// While the background is pressed, tilts the card at 100 degrees per second up to 30 degrees
	/// and starts CardFlip after 0.8 seconds. On release it resets the tilt.
	/// </summary>
	private void HoldFlip() {
		if (backGround.state == UIButtonColor.State.Pressed) {
			holdTime += Time.deltaTime;
			float rot = Mathf.Min(holdTime * 100f, 30f);
			bgTF.localRotation = Quaternion.AngleAxis(rot, Vector3.up);
			if (holdTime > 0.8f) {
				StartCoroutine(CardFlip());
			}
		} else {
			if (holdTime > 0f) {
				bgTF.localRotation = Quaternion.identity;
			}
			holdTime = 0f;
		}
	}

	/// <summary>
	/// Turns 8 degrees per frame. Starting from 0 this gives 8, 16 and so on to 88, then snaps to
	/// 90. It swaps faces only once the illustration has loaded, then goes back down 82, 74 and so
	/// on to 2 before snapping to 0.
	/// </summary>
	private IEnumerator CardFlip() {
		SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se071);
		this.button_blocker = true;
		float rot = bgTF.localRotation.eulerAngles.y + 8;
		while (rot < 90f) {
			bgTF.localRotation = Quaternion.AngleAxis(rot, Vector3.up);
			rot += 8;
			yield return null;
		}
		rot = 90f;
		bgTF.localRotation = Quaternion.AngleAxis(rot, Vector3.up);

		while (illust.IsLoading) {
			yield return null;
		}

		isFlip = !isFlip;

		rot -= 8f;
		while (rot > 0) {
			bgTF.localRotation = Quaternion.AngleAxis(rot, Vector3.up);
			rot -= 8;
			yield return null;
		}
		rot = 0f;
		bgTF.localRotation = Quaternion.AngleAxis(rot, Vector3.up);

		// Input stays blocked until the mouse or touch is released.
		while (Input.GetMouseButton(0)) {
			yield return null;
		}
		this.button_blocker = false;
	}

	/// <summary>
	/// The detail panel shows the owned row if there is one. Otherwise it shows the equipment data,
	/// unless the item was flagged as special equipment, and otherwise the master row.
	/// Non-equipment is forced to the detail face.
	/// </summary>
	public IEnumerator PageReload( bool _is_sp_equip_show_comment = false )
	{
		ItemData.EquipData equip = ItemData.getEquipData(nowMaster.item_id);

		bool _is_sp_equip_item = false;

		if( _is_sp_equip_show_comment == true )
		{
			// 特別装備かどうかを確認する。
			_is_sp_equip_item = ItemData.isSpEquipItem( nowMaster.item_id );
		}

		if (nowStatus != null)
			detail.ChangeItem(nowStatus);
		else if (equip != null && _is_sp_equip_item != true)
			detail.ChangeItem(equip);
		else
			detail.ChangeItem(nowMaster);

		if (equip != null)
			StartCoroutine(illust.Init(this.nowMaster));
		else
			isFlip = false;
		yield break;
	}

	public void NextPage() {
		StartCoroutine(MovePage(true));
	}

	public void PrevPage() {
		StartCoroutine(MovePage(false));
	}

	/// <summary>
	/// Slides the card 640 units left for the next page (right for the previous), jumps it to the
	/// opposite side, rotates the list and reloads, then slides it back to the center.
	/// </summary>
	IEnumerator MovePage(bool isNext) {
		this.button_blocker = true;

		Vector3 leftVec = new Vector3(-640f, 0f, 0f);
		Vector3 rightVec = new Vector3(640f, 0f, 0f);

		yield return StartCoroutine(IEnums.MovePosition(this.bgTF, isNext ? leftVec : rightVec, 8));
		bgTF.localPosition = isNext ? rightVec : leftVec;
		if (isNext) {
			if (nowStatus != null)
				this.ListMoveNext<ItemManager.ItemRow>(this.haveList);
			else
				this.ListMoveNext<ItemData.Row>(this.libList);
		} else {
			if (nowStatus != null)
				this.ListMovePrev<ItemManager.ItemRow>(this.haveList);
			else
				this.ListMovePrev<ItemData.Row>(this.libList);
		}
		yield return StartCoroutine(this.PageReload());
		// On the illustration face, waits for the new image to load before replaying its effect.
		if (isFlip) {
			while (illust.IsLoading) {
				yield return null;
			}
			illust.Effect();
		}
		yield return StartCoroutine(IEnums.MovePosition(this.bgTF, Vector3.zero, 8));
		button_blocker = false;
	}

	/// <summary>
	/// Moves the first node to the end. A one-element list is unchanged.
	/// </summary>
	private void ListMoveNext<T>(LinkedList<T> list) {
		LinkedListNode<T> node = list.First;
		list.RemoveFirst();
		list.AddLast(node);
	}

	private void ListMovePrev<T>(LinkedList<T> list) {
		LinkedListNode<T> node = list.Last;
		list.RemoveLast();
		list.AddFirst(node);
	}


    public static Pop_ItemDetail PopupFromSeqBase() {
        Pop_ItemDetail pop = SequenceManager.Instance.OpenPopupFromSeqBase("ItemDetail", Vector3.zero).GetComponent<Pop_ItemDetail>();
        return pop;
    }

    public static Pop_ItemDetail PopupFromPopup(SeqPopup parent) {
        Pop_ItemDetail pop = SequenceManager.Instance.OpenPopupFromPopup("ItemDetail", Vector3.zero, parent).GetComponent<Pop_ItemDetail>();
        return pop;
    }

    public EquipDetail Init_NowStatus(params ItemManager.ItemRow[] item) {
        return Init_NowStatus(0, item);
    }

    /// <summary>
    /// The overloads differ only in which list they fill and the flavor flag they pass to the
    /// detail panel.
    /// </summary>
    public EquipDetail Init_NowStatus(int firstIndex, params ItemManager.ItemRow[] item) {
        haveList = new LinkedList<ItemManager.ItemRow>(item);
        InitFirstPage(this.haveList, firstIndex, false);
        return detail;
    }

    public EquipDetail Init_NowStatusAndFlavor(params ItemManager.ItemRow[] item) {
        return Init_NowStatusAndFlavor(0, item);
    }

    public EquipDetail Init_NowStatusAndFlavor(int firstIndex, params ItemManager.ItemRow[] item) {
        haveList = new LinkedList<ItemManager.ItemRow>( item );
        InitFirstPage(this.haveList, firstIndex, true );
        return detail;
    }

    public void Init_Library(params ItemData.Row[] item) {
        Init_Library(0, item);
    }

    public void Init_Library(int firstIndex, params ItemData.Row[] item) {
        libList = new LinkedList<ItemData.Row>(item);
        InitFirstPage(this.libList, firstIndex, true );
    }

    public EquipDetail Init_LibraryNonFlavor( bool _is_sp_equip_show_comment = false, params ItemData.Row[] item) {
		return Init_LibraryNonFlavor(0, _is_sp_equip_show_comment, item);
	}

	public EquipDetail Init_LibraryNonFlavor(int firstIndex, bool _is_sp_equip_show_comment = false, params ItemData.Row[] item) {
		libList = new LinkedList<ItemData.Row>(item);
		InitFirstPage(this.libList, firstIndex, false, _is_sp_equip_show_comment);
		return detail;
	}

    public void Init_CheckStatus(params ItemManager.ItemRow[] item) {
        Init_CheckStatus(0, item);
    }

    public void Init_CheckStatus(int firstIndex, params ItemManager.ItemRow[] item) {
        haveList = new LinkedList<ItemManager.ItemRow>(item);
        InitFirstPage(this.haveList, firstIndex, true );
        // Adds a single OK button labeled 確認 with no handler.
        detail.AddButton(EquipDetail.ButtonType.OK, "確認", null, null, SoundUtil.SE.SE_NA);
    }

    /// <summary>
    /// The arrows appear only with two or more pages. Each step of the loop rotates once, so
    /// firstIndex 2 on [A, B, C] gives [C, A, B] and shows C; larger indices wrap around.
    /// </summary>
    private void InitFirstPage<T>(LinkedList<T> list, int firstIndex, bool isFlavor, bool _is_sp_equip_show_comment = false )
    {
        arrows.SetActive(list.Count >= 2);
        while (firstIndex-- > 0) {
            ListMoveNext(list);
        }
        detail.Init(this, isFlavor);
        StartCoroutine(PageReload( _is_sp_equip_show_comment ));
    }
}
