/*
 * Drives three boost button groups (sword, bow, magic book), each made of an Animator, child
 * BoostButtonController3 buttons and a top-number label. Init wires every button's click and press
 * callbacks to this manager. Button 0 of a group opens, cancels or reopens that group's count
 * picker, and buttons 1 to 3 pick a count from boost_count_list and report it to
 * BattleBoostMenuManager3. Opening, cancelling and deciding run as coroutines that set the
 * Animator's AnimID, wait for the clip length and then settle the group. Shared flags keep these
 * coroutines from overlapping, and Update copies the count stored on Seq_Adventure onto the
 * matching label each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoostButtonManager3 : MonoBehaviour
{
	/// <summary>
	/// Index of the button in each group that toggles the count picker; the other indexes pick a
	/// count. It is also a case label in OnClickBoostButton.
	/// </summary>
	private const int button0_index						= 0;

	/// <summary>
	/// One Animator per group, driven only through its integer parameter "AnimID" with ANIM_UP_DOWN
	/// values.
	/// </summary>
	private Animator anim_up_down_sword					= null;
	private Animator anim_up_down_bow					= null;
	private Animator anim_up_down_magic_book			= null;
	/// <summary>
	/// Child buttons of each group's "button_boost_Each" node, in GetComponentsInChildren order.
	/// Element button0_index of each array is used as the picker toggle throughout.
	/// </summary>
	private BoostButtonController3[] btn_ctrl_sword		= null;
	private BoostButtonController3[] btn_ctrl_bow		= null;
	private BoostButtonController3[] btn_ctrl_magic_book = null;

	/// <summary>
	/// Labels showing the chosen count above each group. Update fills only the one that matches
	/// Seq_Adventure's selected kind.
	/// </summary>
	private UILabel label_sword_top_num					= null;
	private UILabel label_bow_top_num					= null;
	private UILabel label_magic_book_top_num			= null;
	/// <summary>
	/// Set to true when OnSelectCount finishes deciding a count. While it is true, a button-0 click
	/// on any group runs Reselect before opening a picker.
	/// </summary>
	public bool is_count_selected						= false;
	private bool is_count_selected_2					= false;
	/// <summary>
	/// True only while StartSelectCount waits on an open animation. Every coroutine and Reselect
	/// return early while it is set, so clicks during the opening are dropped.
	/// </summary>
	private bool is_count_select_opening				= false;
	/// <summary>
	/// True while CancelSelectCount or OnSelectCount is animating. StartSelectCount refuses to
	/// start while it is set.
	/// </summary>
	private bool doing_selected_anim					= false;

	private	BattleBoostMenuManager3 menu_manager		= null;
	/// <summary>
	/// Group whose count picker is open, or NONE. It is set at the end of StartSelectCount and
	/// cleared by cancel, reselect and decide.
	/// </summary>
	private BoostButtonController3.KIND count_selecting_kind = BoostButtonController3.KIND.NONE;

	/// <summary>
	/// Values written to "AnimID". Each transition (Close2Open, Open2Close, Open2CloseSel0) is set
	/// first, and an idle value (OpenIdle, CloseIdle) is set after the wait for the clip.
	/// </summary>
	private enum ANIM_UP_DOWN
	{
		boost_EachClose2Open			= 1,
		boost_EachOpenIdle				= 2,
		boost_EachOpen2Close			= 3,
		boost_EachCloseIdle				= 4,
		boost_EachOpen2CloseSel0		= 5,
	};

	/// <summary>
	/// Counts selected by button index, so index 2 yields 10. OnSelectCount reads this array by
	/// index, and GetIndexFromBoostCount searches it the other way.
	/// </summary>
	private static int[] boost_count_list = new int[]
	{
		0,
		5,
		10,
		20
	};


	/// <summary>
	/// Finds the "BoostSword", "BoostArrow" and "BoostMagic" children and sets each Animator to
	/// closed idle. It then registers the group's KIND and both callbacks on each button, hides
	/// button 0's count and caches the "text_top_num_ex" label found under "button_boost_Each". A
	/// group whose object is missing is skipped and its fields stay null. Clicks reach this class
	/// only after this runs.
	/// </summary>
	public void Init(BattleBoostMenuManager3 _menu_manager)
	{
		menu_manager				= _menu_manager;
		// 剣
		GameObject btn_sword_object = Util.Find(gameObject, "BoostSword");
		if(null != btn_sword_object)
		{
			anim_up_down_sword		= btn_sword_object.GetComponent<Animator>();
			if(null != anim_up_down_sword)
			{
				anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			// The variable is reused here: from this point it holds the button container, and the
			// label search below starts from it.
			btn_sword_object		= Util.Find(btn_sword_object, "button_boost_Each");
			btn_ctrl_sword			= btn_sword_object.GetComponentsInChildren<BoostButtonController3>();
			for(int i=0; i<btn_ctrl_sword.Length; i++)
			{
				if(null != btn_ctrl_sword[i])
				{
					btn_ctrl_sword[i].Init(BoostButtonController3.KIND.SWORD
						, OnClickBoostButton
						, OnPressBoostButton);
				}
			}
			// The picker starts closed, so the count on the toggle button is hidden.
			btn_ctrl_sword[button0_index].ShowCount(false);

			// 回し数
			btn_sword_object		= Util.Find(btn_sword_object, "text_top_num_ex");
			label_sword_top_num		= btn_sword_object.GetComponent<UILabel>();
		}

		// 弓
		GameObject btn_bow_object	= Util.Find(gameObject, "BoostArrow");
		if(null != btn_bow_object)
		{
			anim_up_down_bow		= btn_bow_object.GetComponent<Animator>();
			if(null != anim_up_down_bow)
			{
				anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			btn_bow_object			= Util.Find(btn_bow_object, "button_boost_Each");
			btn_ctrl_bow			= btn_bow_object.GetComponentsInChildren<BoostButtonController3>();
			for(int i=0; i<btn_ctrl_bow.Length; i++)
			{
				if(null != btn_ctrl_bow[i])
				{
					btn_ctrl_bow[i].Init(BoostButtonController3.KIND.BOW
						, OnClickBoostButton
						, OnPressBoostButton);
				}
			}
			btn_ctrl_bow[button0_index].ShowCount(false);

			// 回し数
			btn_bow_object			= Util.Find(btn_bow_object, "text_top_num_ex");
			label_bow_top_num		= btn_bow_object.GetComponent<UILabel>();
		}

		// 魔法書
		GameObject btn_magic_book_object	= Util.Find(gameObject, "BoostMagic");
		if(null != btn_magic_book_object)
		{
			anim_up_down_magic_book	= btn_magic_book_object.GetComponent<Animator>();
			if(null != anim_up_down_magic_book)
			{
				anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			btn_magic_book_object	= Util.Find(btn_magic_book_object, "button_boost_Each");
			btn_ctrl_magic_book		= btn_magic_book_object.GetComponentsInChildren<BoostButtonController3>();
			for(int i=0; i<btn_ctrl_magic_book.Length; i++)
			{
				if(null != btn_ctrl_magic_book[i])
				{
					btn_ctrl_magic_book[i].Init(BoostButtonController3.KIND.MAGIC_BOOK
						, OnClickBoostButton
						, OnPressBoostButton);
				}
			}
			btn_ctrl_magic_book[button0_index].ShowCount(false);

			// 回し数
			btn_magic_book_object	= Util.Find(btn_magic_book_object, "text_top_num_ex");
			label_magic_book_top_num = btn_magic_book_object.GetComponent<UILabel>();
		}

		count_selecting_kind		= BoostButtonController3.KIND.NONE;
		SetDefaultCollision();

	}

	/// <summary>
	/// Runs every frame. Only the label of Seq_Adventure's selected kind gets the count, written as
	/// a decimal integer, and the other two labels are emptied and hidden. The selected label is
	/// itself hidden while that group's picker is open. Any other kind, including NONE, hides all
	/// three labels.
	/// </summary>
	private void Update()
	{
		BoostButtonController3.KIND _kind = Seq_Adventure.Instance.selected_kind;
		int _boost_count = Seq_Adventure.Instance.selected_boost_count;

		switch(_kind)
		{
			case BoostButtonController3.KIND.SWORD:
				if(null != label_sword_top_num)
				{
					label_sword_top_num.text = _boost_count.ToString("d");
					// Example: with kind SWORD and count 10, the sword label reads "10" and is
					// visible unless the sword picker is open.
					bool is_count_selecting = count_selecting_kind == BoostButtonController3.KIND.SWORD;
					label_sword_top_num.cachedGameObject.SetActive(!is_count_selecting);
				}
				if(null != label_bow_top_num)
				{
					label_bow_top_num.text = string.Empty;
					label_bow_top_num.cachedGameObject.SetActive(false);
				}
				if(null != label_magic_book_top_num)
				{
					label_magic_book_top_num.text = string.Empty;
					label_magic_book_top_num.cachedGameObject.SetActive(false);
				}
				break;
			case BoostButtonController3.KIND.BOW:
				if(null != label_sword_top_num)
				{
					label_sword_top_num.text = string.Empty;
					label_sword_top_num.cachedGameObject.SetActive(false);
				}
				if(null != label_bow_top_num)
				{
					label_bow_top_num.text = _boost_count.ToString("d");
					bool is_count_selecting = count_selecting_kind == BoostButtonController3.KIND.BOW;
					label_bow_top_num.cachedGameObject.SetActive(!is_count_selecting);
				}
				if(null != label_magic_book_top_num)
				{
					label_magic_book_top_num.text = string.Empty;
					label_magic_book_top_num.cachedGameObject.SetActive(false);
				}
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				if(null != label_sword_top_num)
				{
					label_sword_top_num.text = string.Empty;
					label_sword_top_num.cachedGameObject.SetActive(false);
				}
				if(null != label_bow_top_num)
				{
					label_bow_top_num.text = string.Empty;
					label_bow_top_num.cachedGameObject.SetActive(false);
				}
				if(null != label_magic_book_top_num)
				{
					label_magic_book_top_num.text = _boost_count.ToString("d");
					bool is_count_selecting = count_selecting_kind == BoostButtonController3.KIND.MAGIC_BOOK;
					label_magic_book_top_num.cachedGameObject.SetActive(!is_count_selecting);
				}
				break;
			default:
				if(null != label_sword_top_num)
				{
					label_sword_top_num.text = string.Empty;
					label_sword_top_num.cachedGameObject.SetActive(false);
				}
				if(null != label_bow_top_num)
				{
					label_bow_top_num.text = string.Empty;
					label_bow_top_num.cachedGameObject.SetActive(false);
				}
				if(null != label_magic_book_top_num)
				{
					label_magic_book_top_num.text = string.Empty;
					label_magic_book_top_num.cachedGameObject.SetActive(false);
				}
				break;
		}
	}

	private void SetDefaultCollision()
	{
	}
	private void SetSwordDefaultCollision()
	{
	}
	private void SetBowDefaultCollision()
	{
	}
	private void SetMagicBookDefaultCollision()
	{
	}

	private void SetSwordCollisionOnSelCount()
	{
	}
	private void SetBowCollisionOnSelCount()
	{
	}
	private void SetMagicBookCollisionOnSelCount()
	{
	}

	private void SetAllCollision(bool _enabled)
	{
	}
	private void SetSwordCollision(bool _enabled)
	{
	}
	private void SetBowCollision(bool _enabled)
	{
	}
	private void SetMagicBookCollision(bool _enabled)
	{
	}

	/// <summary>
	/// Receives every button click together with its group and index. A click on button 0 of the
	/// open group cancels that group's picker. A click on button 0 of any other group first undoes
	/// a prior decision through Reselect and then opens the picker. Indexes 1 to 3 decide the
	/// count, and any other index, 99 included, does nothing.
	/// </summary>
	private void OnClickBoostButton(BoostButtonController3.KIND _kind, int _index)
	{
		Debug.Log("Click Boost Button! " + _kind + " " + _index);

		switch(_index)
		{
			case 99:
				break;
			case button0_index:
				{
					if(count_selecting_kind == _kind)
					{
						SoundUtil.soundUtil.PlaySe(SoundUtil.SE.NO, false);
						// 削除
						StartCoroutine(CancelSelectCount(_kind));
						Debug.Log(" ++++++ cancel");
					}
					else
					{
						// Both branches can run on one click. Reselect sets count_selecting_kind
						// to NONE first, so the StartSelectCount that follows finds no other group
						// to close.
						if(is_count_selected)
						{
							// 決定状態から戻す
							SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
							Reselect(_kind);
							Debug.Log(" ++++++ reselect");
						}

						// 指定されていない状態から
						if(!doing_selected_anim)
						{
							SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
							// 回し数を選択させる
							StartCoroutine(StartSelectCount(_kind));
							Debug.Log(" ++++++ start select");
						}
					}
				}
				break;
			case 1:
			case 2:
			case 3:
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
				StartCoroutine(OnSelectCount(_kind, _index));
				break;
		}
	}
	/// <summary>
	/// Press events are only logged.
	/// </summary>
	private void OnPressBoostButton(BoostButtonController3.KIND _kind, int _index)
	{
		Debug.Log("Press Boost Button! " + _kind + " " + _index);
	}

	// 回し数の指定開始
	private IEnumerator StartSelectCount(BoostButtonController3.KIND _kind)
	{
		if(is_count_select_opening)
		{
			yield break;
		}

		if(doing_selected_anim)
		{
			yield break;
		}

		// Remembers the group being closed so it can be settled after the wait below.
		BoostButtonController3.KIND close_kind = BoostButtonController3.KIND.NONE;
		switch(count_selecting_kind)
		{
			case BoostButtonController3.KIND.NONE:
				break;
			case BoostButtonController3.KIND.SWORD:
				if(count_selecting_kind == _kind)
				{
					yield break;
				}
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind					= BoostButtonController3.KIND.SWORD;
				SetSwordDefaultCollision();
				break;
			case BoostButtonController3.KIND.BOW:
				if(count_selecting_kind == _kind)
				{
					yield break;
				}
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind					= BoostButtonController3.KIND.BOW;
				SetBowDefaultCollision();
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				if(count_selecting_kind == _kind)
				{
					yield break;
				}
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind					= BoostButtonController3.KIND.MAGIC_BOOK;
				SetMagicBookDefaultCollision();
				break;
		}

		float anim_time						= 0f;
		switch(_kind)
		{
			case BoostButtonController3.KIND.SWORD:
				// Set before the yield, so every entry point ignores clicks during the open
				// animation.
				is_count_select_opening		= true;
				btn_ctrl_sword[button0_index].ShowCount(true);
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
				// 処理完了待ち
				anim_time					= anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));
				is_count_select_opening		= false;
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpenIdle);
				}
				SetSwordCollisionOnSelCount();
				break;
			case BoostButtonController3.KIND.BOW:
				is_count_select_opening		= true;
				btn_ctrl_bow[button0_index].ShowCount(true);
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
				// 処理完了待ち
				anim_time					= anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));
				is_count_select_opening		= false;
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpenIdle);
				}
				SetBowCollisionOnSelCount();
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				is_count_select_opening		= true;
				btn_ctrl_magic_book[button0_index].ShowCount(true);
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
				// 処理完了待ち
				anim_time					= anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));
				is_count_select_opening		= false;
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpenIdle);
				}
				SetMagicBookCollisionOnSelCount();
				break;
		}

		switch(close_kind)
		{
			case BoostButtonController3.KIND.SWORD:
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}
				btn_ctrl_sword[button0_index].ShowCount(false);
				break;
			case BoostButtonController3.KIND.BOW:
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}
				btn_ctrl_bow[button0_index].ShowCount(false);
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}
				btn_ctrl_magic_book[button0_index].ShowCount(false);
				break;
		}

		// Assigned only after the open wait, so until then a button-0 click on this group is not
		// treated as a cancel.
		count_selecting_kind				= _kind;

		yield return null;
	}

	// 回し数の選択解除
	private IEnumerator CancelSelectCount(BoostButtonController3.KIND _kind)
	{
		if(is_count_select_opening)
		{
			yield break;
		}

		doing_selected_anim					= true;

		if(null != menu_manager)
		{
			menu_manager.ResetBoostSlect();
		}

		float anim_time						= 0f;
		switch(_kind)
		{
			case BoostButtonController3.KIND.SWORD:
				// 選択状態解除アニメ開始
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}

				// 処理完了待ち
				anim_time					= anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}

				btn_ctrl_sword[button0_index].ShowCount(false);
				SetSwordDefaultCollision();
				break;
			case BoostButtonController3.KIND.BOW:
				// 選択状態解除アニメ開始
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}

				// 処理完了待ち
				anim_time					= anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}

				btn_ctrl_bow[button0_index].ShowCount(false);
				SetBowDefaultCollision();
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				// 選択状態解除アニメ開始
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}

				// 処理完了待ち
				anim_time					= anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}

				btn_ctrl_magic_book[button0_index].ShowCount(false);
				SetMagicBookDefaultCollision();
				break;
		}

		count_selecting_kind				= BoostButtonController3.KIND.NONE;
		yield return null;

		// Cleared one frame after count_selecting_kind, so StartSelectCount stays blocked through
		// the frame that follows the animation.
		doing_selected_anim					= false;
	}

	// 回し数を選び直す
	private void Reselect(BoostButtonController3.KIND _kind)
	{
		if(is_count_select_opening)
		{
			return;
		}

		is_count_selected					= false;

		switch(_kind)
		{
			case BoostButtonController3.KIND.SWORD:
				if(null != anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}
				if(null != menu_manager)
				{
					menu_manager.OnReselect(BoostButtonController3.KIND.SWORD);
				}
				break;
			case BoostButtonController3.KIND.BOW:
				if(null != anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}
				if(null != menu_manager)
				{
					menu_manager.OnReselect(BoostButtonController3.KIND.BOW);
				}
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				if(null != anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
				}
				if(null != menu_manager)
				{
					menu_manager.OnReselect(BoostButtonController3.KIND.MAGIC_BOOK);
				}
				break;
		}

		btn_ctrl_sword[button0_index].ShowCount(false);
		btn_ctrl_bow[button0_index].ShowCount(false);
		btn_ctrl_magic_book[button0_index].ShowCount(false);

		SetDefaultCollision();
		count_selecting_kind				= BoostButtonController3.KIND.NONE;
	}

	/// <summary>
	/// Returns the position of _boost_count in boost_count_list by linear search, so 20 returns 3.
	/// A count that is not in the list, such as 7, returns 0.
	/// </summary>
	public static int GetIndexFromBoostCount(int _boost_count)
	{
		int ret_index						= 0;		// まわし数0(ラベル表示上はデフォルトまわし数と同じく5)
		for(int i=0; i<boost_count_list.Length; i++)
		{
			if(boost_count_list[i] == _boost_count)
			{
				return i;
			}
		}

		return ret_index;
	}

	// 回し数決定
	private IEnumerator OnSelectCount(BoostButtonController3.KIND _kind, int _index)
	{
		if(is_count_select_opening)
		{
			yield break;
		}

		doing_selected_anim					= true;

		int boost_count						= 0;
		// An index outside 0 to 3 leaves the count at 0, and index 3 gives 20. Only indexes 1 to 3
		// arrive here from OnClickBoostButton.
		if(0 <= _index && BoostButtonManager3.boost_count_list.Length > _index)
		{
			boost_count						= BoostButtonManager3.boost_count_list[_index];
		}

		// 仮選択状態
		float anim_time						= 0f;
		switch(_kind)
		{
			case BoostButtonController3.KIND.SWORD:
				// 回し数の設定
				if(null != menu_manager)
				{
					menu_manager.OnDecideBoostCount(BoostButtonController3.KIND.SWORD, boost_count);
				}

				if(_index == button0_index)
				{
					// まわし数5(デフォルト)なら、仮選択を経ずに直接決定へ移行
					if(null != anim_up_down_sword)
					{
						anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
					}
				}
				else
				{
					// 選択状態解除アニメ開始
					if(null != anim_up_down_sword)
					{
						anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
					}
				}

				// 処理完了待ち
				anim_time					= anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));

				SetSwordDefaultCollision();
				btn_ctrl_sword[button0_index].ShowCount(false);
				break;
			case BoostButtonController3.KIND.BOW:
				// 回し数の設定
				if(null != menu_manager)
				{
					menu_manager.OnDecideBoostCount(BoostButtonController3.KIND.BOW, boost_count);
				}

				if(_index == button0_index)
				{
					// まわし数5(デフォルト)なら、仮選択を経ずに直接決定へ移行
					if(null != anim_up_down_bow)
					{
						anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
					}
				}
				else
				{
					// 選択状態解除アニメ開始
					if(null != anim_up_down_bow)
					{
						anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
					}
				}

				// 処理完了待ち
				anim_time					= anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));

				SetBowDefaultCollision();
				btn_ctrl_bow[button0_index].ShowCount(false);
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				// 回し数の設定
				if(null != menu_manager)
				{
					menu_manager.OnDecideBoostCount(BoostButtonController3.KIND.MAGIC_BOOK, boost_count);
				}

				if(_index == button0_index)
				{
					// まわし数5(デフォルト)なら、仮選択を経ずに直接決定へ移行
					if(null != anim_up_down_magic_book)
					{
						anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
					}
				}
				else
				{
					// 選択状態解除アニメ開始
					if(null != anim_up_down_magic_book)
					{
						anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
					}
				}

				// 処理完了待ち
				anim_time					= anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager3.waitFinishCurrentAnim(anim_time));

				SetMagicBookDefaultCollision();
				btn_ctrl_magic_book[button0_index].ShowCount(false);
				break;
		}

		// Marks the decision as done, so the next button-0 click on any group runs Reselect before
		// opening.
		doing_selected_anim					= false;
		is_count_selected					= true;
		is_count_selected_2					= true;
		count_selecting_kind				= BoostButtonController3.KIND.NONE;
	}

	/// <summary>
	/// Hides the count on every button of all three groups, not only on button 0. All three arrays
	/// must have been filled by Init.
	/// </summary>
	public void HideAllCountLabel()
	{
		foreach(BoostButtonController3 item in btn_ctrl_sword)
		{
			if(null != item)
			{
				item.ShowCount(false);
			}
		}
		foreach(BoostButtonController3 item in btn_ctrl_bow)
		{
			if(null != item)
			{
				item.ShowCount(false);
			}
		}
		foreach(BoostButtonController3 item in btn_ctrl_magic_book)
		{
			if(null != item)
			{
				item.ShowCount(false);
			}
		}
	}

}
