/*
 * Drives three boost panels (sword, bow and magic book), each made of an Animator, a row of button
 * controllers and a count label. Init finds these objects under this object, routes every button
 * click to OnClickBoostButton and leaves each panel closed. That handler starts one of three
 * coroutines: StartSelectCount opens a panel, OnSelectCount decides a count and CancelSelectCount
 * clears it. Each coroutine plays an AnimID transition, waits for its length, settles into an idle
 * state and then switches which buttons are active. Every frame, Update reads the selection held
 * statically by BattleBoostMenuManager2 and shows the count on the chosen kind's label. The shared
 * fields count_selecting_kind, is_count_select_opening and doing_selected_anim stop the coroutines
 * from overlapping.
 */
using UnityEngine;
using System.Collections;

public class BoostButtonManager2 : MonoBehaviour 
{
	/// <summary>
	/// One Animator per panel, driven only through its integer parameter "AnimID" using
	/// ANIM_UP_DOWN values.
	/// </summary>
	private Animator
			anim_up_down_sword	= null
		,	anim_up_down_bow	= null
		,	anim_up_down_magic_book = null
		;

	/// <summary>
	/// Controllers are indexed by BTN_NO values, so their order from GetComponentsInChildren, which
	/// is hierarchy order, must match BTN_NO.
	/// </summary>
	private BoostButtonController2[]
			btn_ctrl_sword	= null
		,	btn_ctrl_bow	= null
		,	btn_ctrl_magic_book = null
		;

	/// <summary>
	/// Text and visibility of these labels are rewritten every frame by Update.
	/// </summary>
	private UILabel
			label_sword_top_num	= null
		,	label_bow_top_num	= null
		,	label_magic_book_top_num = null
		;

	private BattleBoostMenuManager2 menu_manager = null;

	/// <summary>
	/// Maps a count button's index to a boost count: index 0 gives 0, 1 gives 5, 2 gives 10 and 3
	/// gives 20.
	/// </summary>
	private static int[] boost_count_list = new int[]{
		0
	,	5
	,	10
	,	20
	};

	/// <summary>
	/// The panel currently open for count selection, or NONE when every panel is closed. Update
	/// hides that panel's label while it is open.
	/// </summary>
	private BoostButtonController2.KIND count_selecting_kind = BoostButtonController2.KIND.NONE;

	/// <summary>
	/// Set by OnSelectCount once a count is decided and cleared by Reselect. While it is true, the
	/// next open click runs Reselect first.
	/// </summary>
	public bool is_count_selected = false;

	private bool is_count_selected_2 = false;

	/// <summary>
	/// True only while an open animation plays. StartSelectCount returns at once while it is set,
	/// so repeated open clicks are ignored.
	/// </summary>
	private bool is_count_select_opening = false;

	/// <summary>
	/// True while a select or cancel coroutine runs. It blocks OnClickBoostButton from starting a
	/// new open.
	/// </summary>
	private bool doing_selected_anim = false;




	/// <summary>
	/// Must run before any clicks arrive. Its final SetDefaultCollision indexes all three button
	/// arrays, so all three panels are expected to be found.
	/// </summary>
	public void Init(BattleBoostMenuManager2 _menu_manager)
	{
		menu_manager = _menu_manager;

		GameObject obj = null;

		//////////////////////////////////////////
		//Sword
		obj = Util.Find(this.gameObject, "BoostSword", true);
		// The cast to UnityEngine.Object uses Unity's overloaded equality, so a destroyed object
		// also counts as null here.
		if(null != (Object)obj)
		{
			anim_up_down_sword = obj.GetComponent<Animator>();
			if(null != (Object)anim_up_down_sword)
			{
				// Starts each panel in its closed idle state.
				anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}

			// obj now points at the button row, so the label lookup below searches inside that row
			// and not the panel root.
			obj = Util.Find(obj, "button_boost_Each", true);
			btn_ctrl_sword = obj.GetComponentsInChildren<BoostButtonController2>();
			for(int i=0; i<btn_ctrl_sword.Length; i++)
			{
				if(null != (Object)btn_ctrl_sword[i])
				{
					// Each controller is told its kind and given both callbacks, which report that
					// kind and the button's index back to this manager.
					btn_ctrl_sword[i].Init(
						BoostButtonController2.KIND.SWORD
					,	OnClickBoostButton
					,	OnPressBoostButton
					);
				}
			}

			// The label is found under "button_boost_Each", the reassigned obj.
			obj = Util.Find(obj, "text_top_num_ex", true);
			label_sword_top_num = obj.GetComponent<UILabel>();
		}


		//////////////////////////////////////////
		//Bow
		obj = Util.Find(this.gameObject, "BoostArrow", true);
		if(null != (Object)obj)
		{
			anim_up_down_bow = obj.GetComponent<Animator>();
			if(null != (Object)anim_up_down_bow)
			{
				anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}

			obj = Util.Find(obj, "button_boost_Each", true);
			btn_ctrl_bow = obj.GetComponentsInChildren<BoostButtonController2>();
			for(int i=0; i<btn_ctrl_bow.Length; i++)
			{
				if(null != (Object)btn_ctrl_bow[i])
				{
					btn_ctrl_bow[i].Init(
						BoostButtonController2.KIND.BOW
					,	OnClickBoostButton
					,	OnPressBoostButton
					);
				}
			}

			obj = Util.Find(obj, "text_top_num_ex", true);
			label_bow_top_num = obj.GetComponent<UILabel>();
		}


		//////////////////////////////////////////
		//Magic Book
		obj = Util.Find(this.gameObject, "BoostMagic", true);
		if(null != (Object)obj)
		{
			anim_up_down_magic_book = obj.GetComponent<Animator>();
			if(null != (Object)anim_up_down_magic_book)
			{
				anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			
			obj = Util.Find(obj, "button_boost_Each", true);
			btn_ctrl_magic_book = obj.GetComponentsInChildren<BoostButtonController2>();
			for(int i=0; i<btn_ctrl_magic_book.Length; i++)
			{
				if(null != (Object)btn_ctrl_magic_book[i])
				{
					btn_ctrl_magic_book[i].Init(
						BoostButtonController2.KIND.MAGIC_BOOK
					,	OnClickBoostButton
					,	OnPressBoostButton
					);
				}
			}

			obj = Util.Find(obj, "text_top_num_ex", true);
			label_magic_book_top_num = obj.GetComponent<UILabel>();
		}


		//////////////////////////////////////////
		count_selecting_kind = BoostButtonController2.KIND.NONE;
		SetDefaultCollision();
	}



	/// <summary>
	/// Every frame, shows the selected count only on the label of the selected kind and blanks and
	/// hides the other two. For example, with SWORD selected at 10 and no panel open, the sword
	/// label shows "10" and is visible while bow and magic book are empty and hidden. If the sword
	/// panel is open, its label is hidden but still holds "10".
	/// </summary>
	void Update()
	{
		// Read from static fields of BattleBoostMenuManager2, not from this instance's state.
		BoostButtonController2.KIND selected_kind = BattleBoostMenuManager2.selected_kind;
		int boost_count = BattleBoostMenuManager2.selected_boost_count;

		switch(selected_kind)
		{
		case BoostButtonController2.KIND.SWORD:
			if(null != (Object)label_sword_top_num)
			{
				label_sword_top_num.text = boost_count.ToString("d");
				label_sword_top_num.cachedGameObject.SetActive(count_selecting_kind != BoostButtonController2.KIND.SWORD);
			}
			if(null != (Object)label_bow_top_num)
			{
				label_bow_top_num.text = string.Empty;
				label_bow_top_num.cachedGameObject.SetActive(false);
			}
			if(null != (Object)label_magic_book_top_num)
			{
				label_magic_book_top_num.text = string.Empty;
				label_magic_book_top_num.cachedGameObject.SetActive(false);
			}
			break;
			
		case BoostButtonController2.KIND.BOW:
			if(null != (Object)label_sword_top_num)
			{
				label_sword_top_num.text = string.Empty;
				label_sword_top_num.cachedGameObject.SetActive(false);
			}
			if(null != (Object)label_bow_top_num)
			{
				label_bow_top_num.text = boost_count.ToString("d");
				label_bow_top_num.cachedGameObject.SetActive(count_selecting_kind != BoostButtonController2.KIND.BOW);
			}
			if(null != (Object)label_magic_book_top_num)
			{
				label_magic_book_top_num.text = string.Empty;
				label_magic_book_top_num.cachedGameObject.SetActive(false);
			}
			break;
			
		case BoostButtonController2.KIND.MAGIC_BOOK:
			if(null != (Object)label_sword_top_num)
			{
				label_sword_top_num.text = string.Empty;
				label_sword_top_num.cachedGameObject.SetActive(false);
			}
			if(null != (Object)label_bow_top_num)
			{
				label_bow_top_num.text = string.Empty;
				label_bow_top_num.cachedGameObject.SetActive(false);
			}
			if(null != (Object)label_magic_book_top_num)
			{
				label_magic_book_top_num.text = boost_count.ToString("d");
				label_magic_book_top_num.cachedGameObject.SetActive(count_selecting_kind != BoostButtonController2.KIND.MAGIC_BOOK);
			}
			break;
			
		// NONE, or any other value, hides all three labels.
		default:
			if(null != (Object)label_sword_top_num)
			{
				label_sword_top_num.text = string.Empty;
				label_sword_top_num.cachedGameObject.SetActive(false);
			}
			if(null != (Object)label_bow_top_num)
			{
				label_bow_top_num.text = string.Empty;
				label_bow_top_num.cachedGameObject.SetActive(false);
			}
			if(null != (Object)label_magic_book_top_num)
			{
				label_magic_book_top_num.text = string.Empty;
				label_magic_book_top_num.cachedGameObject.SetActive(false);
			}
			break;
		}



	}



	/// <summary>
	/// Puts all three panels into the closed button state.
	/// </summary>
	private void SetDefaultCollision()
	{
		SetSwordDefaultCollision();
		SetBowDefaultCollision();
		SetMagicBookDefaultCollision();
	}

	
	/// <summary>
	/// Disables every sword button and then re-enables the single button at BTN_NO.book_close.
	/// Reversing the two steps would leave that button disabled too.
	/// </summary>
	private void SetSwordDefaultCollision()
	{
		SetSwordCollision(false);

		btn_ctrl_sword[(int)BoostButtonController2.BTN_NO.book_close].Activate(true);
	}
	
	
	
	private void SetBowDefaultCollision()
	{
		SetBowCollision(false);
		
		btn_ctrl_bow[(int)BoostButtonController2.BTN_NO.book_close].Activate(true);
	}
	
	
	
	private void SetMagicBookDefaultCollision()
	{
		SetMagicBookCollision(false);
		
		btn_ctrl_magic_book[(int)BoostButtonController2.BTN_NO.book_close].Activate(true);
	}

	/// <summary>
	/// The open button state is the reverse of the closed one: every button is enabled except the
	/// one at BTN_NO.book_close.
	/// </summary>
	private void SetSwordCollisionOnSelCount()
	{
		SetSwordCollision(true);
		
		btn_ctrl_sword[(int)BoostButtonController2.BTN_NO.book_close].Activate(false);
	}
	
	
	
	private void SetBowCollisionOnSelCount()
	{
		SetBowCollision(true);
		
		btn_ctrl_bow[(int)BoostButtonController2.BTN_NO.book_close].Activate(false);
	}
	
	
	
	private void SetMagicBookCollisionOnSelCount()
	{
		SetMagicBookCollision(true);
		
		btn_ctrl_magic_book[(int)BoostButtonController2.BTN_NO.book_close].Activate(false);
	}




	private void SetAllCollision(bool _enabled)
	{
		SetSwordCollision(_enabled);
		SetBowCollision(_enabled);
		SetMagicBookCollision(_enabled);
	}

	/// <summary>
	/// Null entries in the array are skipped.
	/// </summary>
	private void SetSwordCollision(bool _enabled)
	{
		for(int i=0; i<btn_ctrl_sword.Length; i++)
		{
			if(null != (Object)btn_ctrl_sword[i])
			{
				btn_ctrl_sword[i].Activate(_enabled);
			}
		}
	}
	
	
	
	private void SetBowCollision(bool _enabled)
	{
		for(int i=0; i<btn_ctrl_bow.Length; i++)
		{
			if(null != (Object)btn_ctrl_bow[i])
			{
				btn_ctrl_bow[i].Activate(_enabled);
			}
		}
	}
	
	
	
	private void SetMagicBookCollision(bool _enabled)
	{
		for(int i=0; i<btn_ctrl_magic_book.Length; i++)
		{
			if(null != (Object)btn_ctrl_magic_book[i])
			{
				btn_ctrl_magic_book[i].Activate(_enabled);
			}
		}
	}



	/// <summary>
	/// Dispatches on the button index reported by a controller. The first branch handles
	/// BTN_NO.book_open, the next handles BTN_NO.cancel, and the last handles the count buttons
	/// from select_0 through select_3. Any other index is only logged.
	/// </summary>
	private void OnClickBoostButton(BoostButtonController2.KIND _kind, int _index)
	{
		Debug.Log("Click Boost Button! " + _kind + " " + _index);

		//open select
		if ((int)BoostButtonController2.BTN_NO.book_open == _index)
		{
			// After Reselect this branch falls through, so the same click also starts opening the
			// panel unless doing_selected_anim is set. In that case the OK sound can play twice.
			if(is_count_selected)
			{
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
				Reselect(_kind);
				Debug.Log(" ++++++ reselect");
			}

			// Opening is refused while a select or cancel coroutine is still animating.
			if(!doing_selected_anim)
			{
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
				StartCoroutine(StartSelectCount(_kind));
				Debug.Log(" ++++++ start select");
			}
			return;
		}

		//cancel select
		if ((int)BoostButtonController2.BTN_NO.cancel == _index)
		{
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.NO, false);
			StartCoroutine(CancelSelectCount(_kind));
			Debug.Log(" ++++++ cancel");
			return ;
		}

		//is select count?
		if( 0 <= _index
		&&		(int)BoostButtonController2.BTN_NO.select_0 <= _index
		&&		(int)BoostButtonController2.BTN_NO.select_3 >= _index)
		{
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
			// The raw button index is passed on and used directly as an index into
			// boost_count_list. For example, index 3 gives a boost of 20.
			StartCoroutine(OnSelectCount(_kind, _index));
			return ;
		}
	}

	/// <summary>
	/// Press events are only logged.
	/// </summary>
	private void OnPressBoostButton(BoostButtonController2.KIND _kind, int _index)
	{
		Debug.Log("Press Boost Button! " + _kind + " " + _index);
	}



	/// <summary>
	/// Opens the panel of _kind. Any other open panel is first set closing and its buttons reset,
	/// and then _kind's open animation plays. After waiting for that animation's length, _kind
	/// enters open idle with its buttons enabled. count_selecting_kind is updated only at the very
	/// end, so it still names the old panel while the animation plays.
	/// </summary>
	private IEnumerator StartSelectCount(BoostButtonController2.KIND _kind)
	{
		if (is_count_select_opening)
		{
			yield break;
		}

		// anim_close
		BoostButtonController2.KIND close_kind = BoostButtonController2.KIND.NONE;
		if (BoostButtonController2.KIND.NONE != count_selecting_kind)
		{
			// Clicking open on the panel that is already open does nothing.
			if (count_selecting_kind == _kind)
			{
				yield break;
			}

			switch (count_selecting_kind)
			{
			case BoostButtonController2.KIND.SWORD:
				if (null != (Object)anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				// Remembered so that the closing panel can be moved to close idle after the open
				// animation finishes. Its close animation runs at the same time.
				close_kind = BoostButtonController2.KIND.SWORD;
				SetSwordDefaultCollision();
				break;
				
			case BoostButtonController2.KIND.BOW:
				if (null != (Object)anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind = BoostButtonController2.KIND.BOW;
				SetBowDefaultCollision();
				break;
				
			case BoostButtonController2.KIND.MAGIC_BOOK:
				if (null != (Object)anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind = BoostButtonController2.KIND.MAGIC_BOOK;
				SetMagicBookDefaultCollision();
				break;
			}
		}


		// anim_start
		float anim_time = 0.0f;
		if (BoostButtonController2.KIND.NONE != _kind)
		{
			switch (_kind)
			{
			case BoostButtonController2.KIND.SWORD:
				is_count_select_opening = true;
				if (null != (Object)anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
				
				// The wait length is the length of the Animator's current state on layer 0, read
				// right after AnimID is set.
				anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));
				// Cleared after the wait, so any open click made during the animation returns
				// early at the top.
				is_count_select_opening = false;

				if (null != (Object)anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpenIdle);
				}
				SetSwordCollisionOnSelCount();
				break;
				
			case BoostButtonController2.KIND.BOW:
				is_count_select_opening = true;
				if (null != (Object)anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
				
				anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));
				is_count_select_opening = false;

				if (null != (Object)anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpenIdle);
				}
				SetBowCollisionOnSelCount();
				break;
				
			case BoostButtonController2.KIND.MAGIC_BOOK:
				is_count_select_opening = true;
				if (null != (Object)anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachClose2Open);
				}

				anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
				yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));
				is_count_select_opening = false;
				
				if (null != (Object)anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpenIdle);
				}
				SetMagicBookCollisionOnSelCount();
				break;
			}
		}

		// Settles the panel that was closed earlier, once _kind has finished opening.
		switch (close_kind)
		{
		case BoostButtonController2.KIND.SWORD:
			if (null != (Object)anim_up_down_sword)
			{
				anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			break;
			
		case BoostButtonController2.KIND.BOW:
			if (null != (Object)anim_up_down_bow)
			{
				anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			break;
			
		case BoostButtonController2.KIND.MAGIC_BOOK:
			if (null != (Object)anim_up_down_magic_book)
			{
				anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			break;
		}

		// Set after all waits. From this point Update hides _kind's label and another open click
		// on _kind is ignored.
		count_selecting_kind = _kind;

		yield return null;
	}



	/// <summary>
	/// Clears the selection on menu_manager right away, then plays the Sel0 closing animation for
	/// _kind and waits for its length. It then returns the panel to close idle with its default
	/// buttons. The whole run is guarded by doing_selected_anim.
	/// </summary>
	private IEnumerator CancelSelectCount(BoostButtonController2.KIND _kind)
	{
		doing_selected_anim = true;

		if (null != (Object)menu_manager)
		{
			menu_manager.ResetBoostSlect();
		}

		float anim_time = 0.0f;
		switch (_kind)
		{
		case BoostButtonController2.KIND.SWORD:
			if (null != (Object)anim_up_down_sword)
			{
				anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
			}
			
			anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));

			if (null != (Object)anim_up_down_sword)
			{
				anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			SetSwordDefaultCollision();
			break;

		case BoostButtonController2.KIND.BOW:
			if (null != (Object)anim_up_down_bow)
			{
				anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
			}
			
			anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));

			if (null != (Object)anim_up_down_bow)
			{
				anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			SetBowDefaultCollision();
			break;

		case BoostButtonController2.KIND.MAGIC_BOOK:
			if (null != (Object)anim_up_down_magic_book)
			{
				anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
			}
			
			anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));

			if (null != (Object)anim_up_down_magic_book)
			{
				anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			SetMagicBookDefaultCollision();
			break;
		}

		count_selecting_kind = BoostButtonController2.KIND.NONE;

		// Waits one more frame before clearing doing_selected_anim, so open clicks stay blocked
		// for that frame as well.
		yield return null;

		doing_selected_anim = false;
	}



	/// <summary>
	/// Runs synchronously inside the open-click handler. It clears is_count_selected, moves _kind's
	/// animator straight to close idle and tells menu_manager to reselect that kind. It also resets
	/// the buttons of all three panels. Because count_selecting_kind ends as NONE, the
	/// StartSelectCount that follows only opens _kind and has nothing to close.
	/// </summary>
	private void Reselect(BoostButtonController2.KIND _kind)
	{
		is_count_selected = false;

		switch (_kind)
		{
		case BoostButtonController2.KIND.SWORD:
			if (null != (Object)anim_up_down_sword)
			{
				anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			if (null != (Object)menu_manager)
			{
				menu_manager.OnReselect(BoostButtonController2.KIND.SWORD);
			}
			break;
			
		case BoostButtonController2.KIND.BOW:
			if (null != (Object)anim_up_down_bow)
			{
				anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			if (null != (Object)menu_manager)
			{
				menu_manager.OnReselect(BoostButtonController2.KIND.BOW);
			}
			break;
			
		case BoostButtonController2.KIND.MAGIC_BOOK:
			if (null != (Object)anim_up_down_magic_book)
			{
				anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			if (null != (Object)menu_manager)
			{
				menu_manager.OnReselect(BoostButtonController2.KIND.MAGIC_BOOK);
			}
			break;
		}
		
		SetDefaultCollision();
		
		count_selecting_kind = BoostButtonController2.KIND.NONE;
	}



	/// <summary>
	/// Values written to each Animator's "AnimID" parameter. The animator controllers' transitions
	/// must use these same numbers.
	/// </summary>
	enum ANIM_UP_DOWN : int
	{
		boost_EachClose2Open			= 1
		,	boost_EachOpenIdle			= 2
		,	boost_EachOpen2Close		= 3
		,	boost_EachCloseIdle			= 4
		,	boost_EachOpen2CloseSel0	= 5
	};


	/// <summary>
	/// Reverse lookup into boost_count_list by linear search. For example, 10 returns 2 and 20
	/// returns 3. A count not in the list, such as 7, returns 0, the same as a count of 0.
	/// </summary>
	public static int GetIndexFromBoostCount(int _boost_count)
	{
		int ret = 0;
		for(int i=0; i<boost_count_list.Length; i++)
		{
			if(boost_count_list[i] == _boost_count)
			{
				return i;
			}
		}
		return ret;
	}




	/// <summary>
	/// Turns a count button's index into a boost count, plays the matching close animation and
	/// waits for its length. It then resets the panel's buttons and reports the decision to
	/// menu_manager. doing_selected_anim blocks new opens for the whole run.
	/// </summary>
	private IEnumerator OnSelectCount(BoostButtonController2.KIND _kind, int _index)
	{
		doing_selected_anim = true;

		int boost_count = 0;
		// An index outside boost_count_list gives a count of 0.
		if (0 <= _index	&& boost_count_list.Length > _index)
		{
			boost_count = boost_count_list[_index];
		}

		float anim_time = 0.0f;
		switch (_kind)
		{
		case BoostButtonController2.KIND.SWORD:
			// Index 0, a count of 0, plays the same Sel0 closing animation used by cancel. Any
			// other index plays the normal close.
			if (0 == _index)
			{
				if (null != (Object)anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}
			}
			else
			{
				if (null != (Object)anim_up_down_sword)
				{
					anim_up_down_sword.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
			}
			anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));
			
			SetSwordDefaultCollision();

			if (null != (Object)menu_manager)
			{
				menu_manager.OnDecideBoostCount(BoostButtonController2.KIND.SWORD, boost_count);
			}
			break;
			
		case BoostButtonController2.KIND.BOW:
			if (0 == _index)
			{
				if (null != (Object)anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}
			}
			else
			{
				if (null != (Object)anim_up_down_bow)
				{
					anim_up_down_bow.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
			}
			anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));
			
			SetBowDefaultCollision();

			if (null != (Object)menu_manager)
			{
				menu_manager.OnDecideBoostCount(BoostButtonController2.KIND.BOW, boost_count);
			}
			break;
			
		case BoostButtonController2.KIND.MAGIC_BOOK:
			if (0 == _index)
			{
				if (null != (Object)anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}
			}
			else
			{
				if (null != (Object)anim_up_down_magic_book)
				{
					anim_up_down_magic_book.SetInteger("AnimID", (int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
			}
			anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager2.waitFinishCurrentAnim(anim_time));
			
			SetMagicBookDefaultCollision();

			if (null != (Object)menu_manager)
			{
				menu_manager.OnDecideBoostCount(BoostButtonController2.KIND.MAGIC_BOOK, boost_count);
			}
			break;
		}

		doing_selected_anim = false;
		// Marks the selection as made, so the next open click first runs Reselect.
		is_count_selected = true;
		is_count_selected_2 = true;
		// The panel is closed again, so Update shows the decided count on its label.
		count_selecting_kind = BoostButtonController2.KIND.NONE;
	}




}
