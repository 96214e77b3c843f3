/*
 * Runs a three-group boost menu for sword, bow and magic book, where each group has a sliding
 * panel animator, a row of button animators and controllers, and a label showing the chosen count.
 * Init binds every button controller to OnClickBoostButton, which routes a click by its button
 * index to coroutines that open a group, cancel it, pick a count or reset after a pick. Only one
 * group is open at a time, tracked in count_selecting_kind, and opening a second group closes the
 * first. Each coroutine sets an "AnimID" integer, waits for the reported state length through
 * BattleBoostMenuManager.waitFinishCurrentAnim, then resets which controllers are active and
 * reports to the menu manager passed to Init. OnStartBattleTurn and OnFinishBattleTurn are the
 * outside hooks for closing an open panel and resetting a picked group.
 */
using UnityEngine;
using System.Collections;

public class BoostButtonManager : MonoBehaviour
{
	/// <summary>
	/// Values written to the "AnimID" integer of a group's panel animator; Sel0 is the close used
	/// on cancel or for count index 0. Close2Open is also written to the button animators when a
	/// group opens.
	/// </summary>
	private enum ANIM_UP_DOWN{
		boost_EachClose2Open = 1,
		boost_EachOpenIdle = 2,
		boost_EachOpen2Close = 3,
		boost_EachCloseIdle = 4,
		boost_EachOpen2CloseSel0 = 5,
	}
	/// <summary>
	/// Values written to "AnimID" on one button animator; only button_Selected is written in this
	/// class.
	/// </summary>
	private enum ANIM_BUTTON{
		button_OffIdle = 1,
		button_OnIdle = 2,
		button_Selected = 3,
	}

	/// <summary>
	/// Panel animators, one per group, left null when the group object or its Animator is missing;
	/// each SetInteger call below checks for that.
	/// </summary>
	private Animator    anim_up_down_sword;
	private Animator    anim_up_down_bow;
	private Animator    anim_up_down_magic_book;
	/// <summary>
	/// Button animators in GetComponentsInChildren order; OnSelectCount indexes these with the
	/// click index, so element N must be count button N's animator.
	/// </summary>
	private Animator[]  anim_buttons_sword;
	private Animator[]  anim_buttons_bow;
	private Animator[]  anim_buttons_magic_book;
	/// <summary>
	/// Controllers in GetComponentsInChildren order; element 0 is the one left active while a group
	/// is closed and turned off while it is open.
	/// </summary>
	private BoostButtonController[] btn_ctrl_sword;
	private BoostButtonController[] btn_ctrl_bow;
	private BoostButtonController[] btn_ctrl_magic_book;
	private UILabel label_sword_top_num;
	private UILabel label_bow_top_num;
	private UILabel label_magic_book_top_num;
	private BattleBoostMenuManager menu_manager;
	/// <summary>
	/// Group whose panel is open for choosing a count, or NONE; StartSelectCount sets it only after
	/// its open animation ends, and cancel, reselect and picks set it back to NONE.
	/// </summary>
	private BoostButtonController.KIND count_selecting_kind = BoostButtonController.KIND.NONE;
	/// <summary>
	/// Set by a finished pick and cleared by Reselect; while true, the decide button resets the
	/// group and OnStartBattleTurn does nothing.
	/// </summary>
	public	bool is_count_selected = false;
	/// <summary>
	/// Set true together with is_count_selected, but nothing in this class sets it false again, so
	/// once any count is picked the turn hooks use the manager's stored selection.
	/// </summary>
	private bool is_count_selected_2 = false;
	/// <summary>
	/// Guards against a second decide press starting another open while the open animation plays.
	/// </summary>
	private bool is_count_select_opening = false;
	/// <summary>
	/// True while OnSelectCount's animation plays; blocks the decide button from opening a group
	/// during that time.
	/// </summary>
	private bool doing_selected_anim = false;

	/// <summary>
	/// Boost counts by button index: index 1 gives 5, 2 gives 10, 3 gives 20, and index 0 means no
	/// boost.
	/// </summary>
	static int[] boost_count_list = new int[]{
		0,
		5,
		10,
		20,
	};

	/// <summary>
	/// For each group object found by name, sets the panel to closed idle, gathers its button
	/// animators and controllers, binds both callbacks with that group's kind and finds the count
	/// label. A missing group is skipped here, but SetDefaultCollision at the end indexes each
	/// controller array, so all three groups with at least one controller each must exist.
	/// </summary>
	public void Init(BattleBoostMenuManager _menu_manager)
	{
		menu_manager = _menu_manager;

		GameObject boost_obj_sword = Util.Find(gameObject, "BoostSword", true);
		if(null != boost_obj_sword){
			anim_up_down_sword = boost_obj_sword.GetComponent<Animator>();
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			GameObject btn_obj_sword = Util.Find(boost_obj_sword, "button_boost_Each", true);
			anim_buttons_sword = btn_obj_sword.GetComponentsInChildren<Animator>();
			btn_ctrl_sword = btn_obj_sword.GetComponentsInChildren<BoostButtonController>();
			// The kind passed here is how OnClickBoostButton tells the groups apart; the button
			// index is not passed here and arrives with each callback.
			for(int i = 0; i < btn_ctrl_sword.Length; i++){
				if(null != btn_ctrl_sword[i]){
					btn_ctrl_sword[i].Init(BoostButtonController.KIND.SWORD, new BoostButtonController.OnClickButton(OnClickBoostButton), new BoostButtonController.OnPressButton(OnPressBoostButton));
				}
			}
			GameObject txt_top_num_sword = Util.Find(btn_obj_sword, "text_top_num", true);
			label_sword_top_num = txt_top_num_sword.GetComponent<UILabel>();
		}

		GameObject boost_obj_bow = Util.Find(gameObject, "BoostArrow", true);
		if(null != boost_obj_bow){
			anim_up_down_bow = boost_obj_bow.GetComponent<Animator>();
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			GameObject btn_obj_bow = Util.Find(boost_obj_bow, "button_boost_Each", true);
			anim_buttons_bow = btn_obj_bow.GetComponentsInChildren<Animator>();
			btn_ctrl_bow  = btn_obj_bow.GetComponentsInChildren<BoostButtonController>();
			for(int i = 0; i < btn_ctrl_bow.Length; i++){
				if(null != btn_ctrl_bow[i]){
					btn_ctrl_bow[i].Init(BoostButtonController.KIND.BOW, new BoostButtonController.OnClickButton(OnClickBoostButton), new BoostButtonController.OnPressButton(OnPressBoostButton));
				}
			}
			GameObject txt_top_num_bow = Util.Find(btn_obj_bow, "text_top_num", true);
			label_bow_top_num = txt_top_num_bow.GetComponent<UILabel>();
		}

		GameObject boost_obj_magic_book = Util.Find(gameObject, "BoostMagic", true);
		if(null != boost_obj_magic_book){
			anim_up_down_magic_book = boost_obj_magic_book.GetComponent<Animator>();
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			GameObject btn_obj_magic_book = Util.Find(boost_obj_magic_book, "button_boost_Each", true);
			anim_buttons_magic_book = btn_obj_magic_book.GetComponentsInChildren<Animator>();
			btn_ctrl_magic_book  = btn_obj_magic_book.GetComponentsInChildren<BoostButtonController>();
			for(int i = 0; i < btn_ctrl_magic_book.Length; i++){
				if(null != btn_ctrl_magic_book[i]){
					btn_ctrl_magic_book[i].Init(BoostButtonController.KIND.MAGIC_BOOK, new BoostButtonController.OnClickButton(OnClickBoostButton), new BoostButtonController.OnPressButton(OnPressBoostButton));
				}
			}
			GameObject txt_top_num_magic_book = Util.Find(btn_obj_magic_book, "text_top_num", true);
			label_magic_book_top_num = txt_top_num_magic_book.GetComponent<UILabel>();
		}

		// Start with no group open and only element 0 active in each group.
		count_selecting_kind = BoostButtonController.KIND.NONE;
		SetDefaultCollision();
	}

	private void SetDefaultCollision()
	{
		SetSwordDefaultCollision();
		SetBowDefaultCollision();
		SetMagicBookDefaultCollision();
	}
	/// <summary>
	/// Turns every controller in the group off, then only element 0 back on; reversing the order
	/// would leave element 0 off too.
	/// </summary>
	private void SetSwordDefaultCollision()
	{
		SetSwordCollision(false);
		btn_ctrl_sword[0].Activate(true);
	}
	private void SetBowDefaultCollision()
	{
		SetBowCollision(false);
		btn_ctrl_bow[0].Activate(true);
	}
	private void SetMagicBookDefaultCollision()
	{
		SetMagicBookCollision(false);
		btn_ctrl_magic_book[0].Activate(true);
	}

	/// <summary>
	/// The open-panel state: every controller except element 0 is active.
	/// </summary>
	private void SetSwordCollisionOnSelCount()
	{
		SetSwordCollision(true);
		btn_ctrl_sword[0].Activate(false);
	}
	private void SetBowCollisionOnSelCount()
	{
		SetBowCollision(true);
		btn_ctrl_bow[0].Activate(false);
	}
	private void SetMagicBookCollisionOnSelCount()
	{
		SetMagicBookCollision(true);
		btn_ctrl_magic_book[0].Activate(false);
	}

	/// <summary>
	/// Applies one enabled state to every controller of all three groups.
	/// </summary>
	private void SetAllCollision(bool _enabled)
	{
		SetSwordCollision(_enabled);
		SetBowCollision(_enabled);
		SetMagicBookCollision(_enabled);
	}
    /// <summary>
    /// Null slots are skipped, but the array itself must have been filled by Init.
    /// </summary>
    private void SetSwordCollision(bool _enabled)
    {
	    for(int i = 0; i < btn_ctrl_sword.Length; i++){
		    if(null != btn_ctrl_sword[i]){
			    btn_ctrl_sword[i].Activate(_enabled);
		    }
	    }
    }
	private void SetBowCollision(bool _enabled)
	{
		for(int i = 0; i < btn_ctrl_bow.Length; i++){
			if(null != btn_ctrl_bow[i]){
				btn_ctrl_bow[i].Activate(_enabled);
			}
		}
	}
	private void SetMagicBookCollision(bool _enabled)
	{
		for(int i = 0; i < btn_ctrl_magic_book.Length; i++){
			if(null != btn_ctrl_magic_book[i]){
				btn_ctrl_magic_book[i].Activate(_enabled);
			}
		}
	}

	/// <summary>
	/// Index 99 opens a group or, after a pick, resets it; 0 cancels; 1 to 3 pick a count; any
	/// other index is only logged. Each route plays a sound and starts a coroutine, so the click
	/// returns before any animation ends.
	/// </summary>
	private void OnClickBoostButton(BoostButtonController.KIND _kind, int _index)
	{
		Debug.Log("Click Boost Button! " + _kind + " " + _index);

		switch(_index){
		case 99:// decide btn
			// After a pick, decide resets the group instead of opening it; while a pick's
			// animation still runs the press is dropped with no sound.
			if(is_count_selected){
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
				StartCoroutine(Reselect(_kind));
			}else if(!doing_selected_anim){
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
				StartCoroutine(StartSelectCount(_kind));
			}
			break;
		case 0:// menu close btn
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.NO, false);
			StartCoroutine(CancelSelectCount(_kind));
			break;
		case 1:
		case 2:
		case 3:
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK, false);
			StartCoroutine(OnSelectCount(_kind, _index));
			break;
		}
	}

	private void OnPressBoostButton(BoostButtonController.KIND _kind, int _index)
	{
		Debug.Log("Press Boost Button! " + _kind + " " + _index);
	}

	/// <summary>
	/// Example: with sword open and bow's decide pressed, sword gets Open2Close and its default
	/// controllers while bow gets Close2Open; after the wait on bow's state length bow goes to
	/// OpenIdle with its count buttons active, sword goes to CloseIdle, and count_selecting_kind
	/// becomes BOW.
	/// </summary>
	IEnumerator StartSelectCount(BoostButtonController.KIND _kind)
	{
		if(is_count_select_opening){
			yield break;
		}

		BoostButtonController.KIND close_kind = BoostButtonController.KIND.NONE;
		if(BoostButtonController.KIND.NONE != count_selecting_kind){
			// Decide on the group that is already open does nothing.
			if(count_selecting_kind == _kind){
				yield break;
			}
			switch(count_selecting_kind){
			case BoostButtonController.KIND.SWORD:
				if(null != anim_up_down_sword){
					anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind = BoostButtonController.KIND.SWORD;
				SetSwordDefaultCollision();
				break;
			case BoostButtonController.KIND.BOW:
				if(null != anim_up_down_bow){
					anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind = BoostButtonController.KIND.BOW;
				SetBowDefaultCollision();
				break;
			case BoostButtonController.KIND.MAGIC_BOOK:
				if(null != anim_up_down_magic_book){
					anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
				close_kind = BoostButtonController.KIND.MAGIC_BOOK;
				SetMagicBookDefaultCollision();
				break;
			}
		}
		
		float anim_time = 0f;
		switch(_kind){
		case BoostButtonController.KIND.SWORD:
			is_count_select_opening = true;
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachClose2Open);
			}
			if(null != anim_buttons_sword){
				// Starts at 1, so element 0's animator gets no ID here.
				for(int i = 1; i < anim_buttons_sword.Length; i++){
					anim_buttons_sword[i].SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
			}
			// The wait uses the state length the animator reports right after the ID change, and
			// any group being closed shares this same wait.
			anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			is_count_select_opening = false;
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpenIdle);
			}
			SetSwordCollisionOnSelCount();
			break;
		case BoostButtonController.KIND.BOW:
			is_count_select_opening = true;
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachClose2Open);
			}
			if(null != anim_buttons_bow){
				for(int i = 1; i < anim_buttons_bow.Length; i++){
					anim_buttons_bow[i].SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
			}
			anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			is_count_select_opening = false;
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpenIdle);
			}
			SetBowCollisionOnSelCount();
			break;
		case BoostButtonController.KIND.MAGIC_BOOK:
			is_count_select_opening = true;
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachClose2Open);
			}
			if(null != anim_buttons_magic_book){
				for(int i = 1; i < anim_buttons_magic_book.Length; i++){
					anim_buttons_magic_book[i].SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachClose2Open);
				}
			}
			anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			is_count_select_opening = false;
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpenIdle);
			}
			SetMagicBookCollisionOnSelCount();
			break;
		}
		// The closed group reaches CloseIdle only after the opening group's wait, so its close
		// animation is timed by the other group's length.
		switch(close_kind){
		case BoostButtonController.KIND.SWORD:
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			break;
		case BoostButtonController.KIND.BOW:
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			break;
		case BoostButtonController.KIND.MAGIC_BOOK:
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			break;
		}
		
		// Set last, so during the wait this still names the previous group;
		// is_count_select_opening is what blocks another open in that time.
		count_selecting_kind = _kind;

		yield return null;
	}

	/// <summary>
	/// Tells the menu manager to reset first, then plays the Sel0 close, waits, sets closed idle
	/// with default controllers and clears the open group. It acts on the clicked _kind, not on
	/// count_selecting_kind.
	/// </summary>
	IEnumerator CancelSelectCount(BoostButtonController.KIND _kind)
	{
		if(null != menu_manager){
			menu_manager.ResetBoostSlect();
		}

		float anim_time = 0f;
		switch(_kind){
		case BoostButtonController.KIND.SWORD:
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
			}
			anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			SetSwordDefaultCollision();
			break;
		case BoostButtonController.KIND.BOW:
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
			}
			anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			SetBowDefaultCollision();
			break;
		case BoostButtonController.KIND.MAGIC_BOOK:
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
			}
			anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			SetMagicBookDefaultCollision();
			break;
		}

		count_selecting_kind = BoostButtonController.KIND.NONE;
		yield return null;
	}

	/// <summary>
	/// Sets the group to closed idle at once with no wait, asks the menu manager to handle
	/// reselection for that kind, and clears the open group; is_count_selected_2 is left as it is.
	/// </summary>
	IEnumerator Reselect(BoostButtonController.KIND _kind)
	{
		is_count_selected = false;

		switch(_kind){
		case BoostButtonController.KIND.SWORD:
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			if(null != menu_manager){
				menu_manager.OnReselect(BoostButtonController.KIND.SWORD);
			}
			break;
		case BoostButtonController.KIND.BOW:
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			if(null != menu_manager){
				menu_manager.OnReselect(BoostButtonController.KIND.BOW);
			}
			break;
		case BoostButtonController.KIND.MAGIC_BOOK:
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachCloseIdle);
			}
			if(null != menu_manager){
				menu_manager.OnReselect(BoostButtonController.KIND.MAGIC_BOOK);
			}
			break;
		}
		// Resets all three groups, not just _kind, to their default controllers.
		SetDefaultCollision();

		count_selecting_kind = BoostButtonController.KIND.NONE;
		yield return null;
	}

	/// <summary>
	/// Inverse of the count table by linear search. Example: 10 gives index 2; a count not in the
	/// table, such as 7, gives 0, the same as count 0.
	/// </summary>
	public static int GetIndexFromBoostCount(int _boost_count)
	{
		int ret = 0;
		for(int i = 0; i < boost_count_list.Length; i++){
			if(boost_count_list[i] == _boost_count){
				return i;
			}
		}
		return ret;
	}

	/// <summary>
	/// Example: bow index 2 gives boost_count 10 and label "10", the panel plays Open2Close and bow
	/// button 2 gets Selected; after the wait bow returns to default controllers and
	/// OnDecideBoostCount(BOW, 10) is called.
	/// </summary>
	IEnumerator OnSelectCount(BoostButtonController.KIND _kind, int _index)
	{
		doing_selected_anim = true;

		int boost_count = 0;
		// An index outside the table leaves the count at 0; the button animator lookup below uses
		// _index directly, so it must also be valid there.
		if(0 <= _index && boost_count_list.Length > _index){
			boost_count = boost_count_list[_index];
		}

		float anim_time = 0f;
		switch(_kind){
		case BoostButtonController.KIND.SWORD:
			if(null != label_sword_top_num){
				label_sword_top_num.text = boost_count.ToString("d");
			}
			// Clicks never send index 0 here, but if passed it gets the same Sel0 close as cancel.
			if(0 == _index){
				if(null != anim_up_down_sword){
					anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}
			}else{
				if(null != anim_up_down_sword){
					anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
			}
			if(null != anim_buttons_sword){
				anim_buttons_sword[_index].SetInteger("AnimID", (int)ANIM_BUTTON.button_Selected);
			}
			anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			// Controllers reset only after the wait, so the count buttons stay active during the
			// animation; doing_selected_anim blocks only the decide button.
			SetSwordDefaultCollision();

			if(null != menu_manager){
				menu_manager.OnDecideBoostCount(BoostButtonController.KIND.SWORD, boost_count);
			}
			break;
		case BoostButtonController.KIND.BOW:
			if(null != label_bow_top_num){
				label_bow_top_num.text = boost_count.ToString("d");
			}
			if(0 == _index){
				if(null != anim_up_down_bow){
					anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}
			}else{
				if(null != anim_up_down_bow){
					anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
			}
			if(null != anim_buttons_bow){
				anim_buttons_bow[_index].SetInteger("AnimID", (int)ANIM_BUTTON.button_Selected);
			}
			anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			SetBowDefaultCollision();

			if(null != menu_manager){
				menu_manager.OnDecideBoostCount(BoostButtonController.KIND.BOW, boost_count);
			}
			break;
		case BoostButtonController.KIND.MAGIC_BOOK:
			if(null != label_magic_book_top_num){
				label_magic_book_top_num.text = boost_count.ToString("d");
			}
			if(0 == _index){
				if(null != anim_up_down_magic_book){
					anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2CloseSel0);
				}
			}else{
				if(null != anim_up_down_magic_book){
					anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
				}
			}
			if(null != anim_buttons_magic_book){
				anim_buttons_magic_book[_index].SetInteger("AnimID", (int)ANIM_BUTTON.button_Selected);
			}
			anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			SetMagicBookDefaultCollision();

			if(null != menu_manager){
				menu_manager.OnDecideBoostCount(BoostButtonController.KIND.MAGIC_BOOK, boost_count);
			}
			break;
		}
		// These flags change after OnDecideBoostCount, so the manager's handler runs while
		// is_count_selected is still false.
		doing_selected_anim = false;
		is_count_selected = true;
		is_count_selected_2 = true;
		count_selecting_kind = BoostButtonController.KIND.NONE;
	}

	/// <summary>
	/// A coroutine for the turn start. It does nothing if a pick was made since the last Reselect;
	/// otherwise an open panel is closed, its label written, its controllers reset and the count
	/// reported. With no panel open it only clears count_selecting_kind.
	/// </summary>
	public IEnumerator OnStartBattleTurn()
	{
		if(is_count_selected){
			yield break;
		}

		// Example: before any pick this reports 0 with kind NONE; after one, the manager's stored
		// count and kind are used, and that kind can differ from the open group whose label is
		// written.
		int boost_count = is_count_selected_2 ? BattleBoostMenuManager.selected_boost_count : 0;
		BoostButtonController.KIND boost_kind = is_count_selected_2 ? BattleBoostMenuManager.selected_kind : BoostButtonController.KIND.NONE;
		float anim_time = 0f;
		switch(count_selecting_kind){
		case BoostButtonController.KIND.SWORD:
			if(null != label_sword_top_num){
				label_sword_top_num.text = boost_count.ToString("d");
			}
			if(null != anim_up_down_sword){
				anim_up_down_sword.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
			}
			anim_time = anim_up_down_sword.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			SetSwordDefaultCollision();

			if(null != menu_manager){
				menu_manager.OnDecideBoostCount(boost_kind, boost_count);
			}
			break;
		case BoostButtonController.KIND.BOW:
			if(null != label_bow_top_num){
				label_bow_top_num.text = boost_count.ToString("d");
			}
			if(null != anim_up_down_bow){
				anim_up_down_bow.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
			}
			anim_time = anim_up_down_bow.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			SetBowDefaultCollision();

			if(null != menu_manager){
				menu_manager.OnDecideBoostCount(boost_kind, boost_count);
			}
			break;
		case BoostButtonController.KIND.MAGIC_BOOK:
			if(null != label_magic_book_top_num){
				label_magic_book_top_num.text = boost_count.ToString("d");
			}
			if(null != anim_up_down_magic_book){
				anim_up_down_magic_book.SetInteger("AnimID",(int)ANIM_UP_DOWN.boost_EachOpen2Close);
			}
			anim_time = anim_up_down_magic_book.GetCurrentAnimatorStateInfo(0).length;
			yield return StartCoroutine(BattleBoostMenuManager.waitFinishCurrentAnim(anim_time));
			SetMagicBookDefaultCollision();

			if(null != menu_manager){
				menu_manager.OnDecideBoostCount(boost_kind, boost_count);
			}
			break;
		case BoostButtonController.KIND.NONE:
			break;
		}

		count_selecting_kind = BoostButtonController.KIND.NONE;
	}

	/// <summary>
	/// Resets the group named by the manager's stored kind through Reselect. Because
	/// is_count_selected_2 is never cleared here, this runs on every call once any count has been
	/// picked.
	/// </summary>
	public void OnFinishBattleTurn()
	{
		if(!is_count_selected && !is_count_selected_2){
			return;
		}

		StartCoroutine(Reselect(BattleBoostMenuManager.selected_kind));
	}
}
