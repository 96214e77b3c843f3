/*
 * Overlay behind menu screens that shows or hides its parts according to which callbacks it is
 * given. Show turns on the back, present and gacha controls only for non-null actions and hides
 * the phone, web-view and monster parts. ShowBackGroundPhone first clears everything through
 * HideAllParts, then shows a phone message chosen by how many phone entries are open. The back
 * button's real handler is always bound one frame late.
 */
using System;
using UnityEngine;

public class MenuBackGround : MonoBehaviour {
	[SerializeField]
	UISprite background;

	[SerializeField]
	UISprite backGround2;

	[SerializeField]
	UISprite backGround3;

	[SerializeField]
	UIButton removeButton;

	[SerializeField]
	UILabel removeLabel;

	[SerializeField]
	GameObject grandmaMessage ;

	[SerializeField]
	GameObject gachaMonster;
	[SerializeField]
	UILabel phoneMessage;

	//とくしゅ
	public UIButton presentAllGet;
	public UIButton presentAllDel;
	public UILabel presentCount;
	//ガチャ
	public UIButton gachaLookBox;
	public UILabel message;
	public UISprite grandma;
	public GameObject go_debug_button;

	void Awake()
	{
		// The debug button is shown only in debug mode and only if one is assigned; otherwise it
		// keeps its scene state.
		if (NwConfig.is_debug_mode && null != go_debug_button)
		{
			go_debug_button.SetActive( true );
		}
	}

	/// <summary>
	/// Each optional part appears only when its action is non-null, and the present controls need
	/// both present actions. For example, passing null for gachaLookBoxAction leaves the look-box
	/// button hidden with a no-op handler.
	/// </summary>
	public void Show( bool isBG, Action removeAction, string messageText, string charaId, Action presentAllGetAction, Action presentAllDelGetAction, int present_count, Action gachaLookBoxAction) {

		bool isRemove = ( removeAction != null );
		bool isMessage = ( messageText != null );
		bool isPresent = ( presentAllGetAction != null && presentAllDelGetAction != null );
		bool isGacha = ( gachaLookBoxAction != null );
		background.cachedGameObject.SetActive( isBG );
		removeButton.gameObject.SetActive( isRemove );
		BackButtonActive( true );

		// A no-op is set at once and the real handler a frame later, so a click handled in the
		// current frame, such as the tap that opened this screen, does not fire removeAction.
		EventDelegate.Set( removeButton.onClick, () => { } );

		if( isRemove ) {
			StartCoroutine( IEnums.NextFrame( () => {
				EventDelegate.Set( removeButton.onClick, () => {
					removeAction();
				} );
			} ) );
		}

		grandmaMessage.SetActive( isMessage );
		if (isMessage)
		{
			grandma.spriteName = charaId;
			message.text = messageText;
		}

		if (isPresent)
		{
			EventDelegate.Set( presentAllGet.onClick, () => { presentAllGetAction(); } );
			presentAllGet.gameObject.SetActive( true );
			EventDelegate.Set( presentAllDel.onClick, () => { presentAllDelGetAction(); } );
			presentAllDel.gameObject.SetActive(true);

			presentCount.text = string.Format("未読のプレゼント {0}件", present_count);
			presentCount.gameObject.SetActive(true);
		}
		else
		{
			// Handlers are reset to no-ops as well as hidden, so stale callbacks from an earlier
			// Show can't run.
			EventDelegate.Set( presentAllGet.onClick, () => { } );
			presentAllGet.gameObject.SetActive( false );
			EventDelegate.Set( presentAllDel.onClick, () => { } );
			presentAllDel.gameObject.SetActive(false);
			presentCount.gameObject.SetActive(false);
		}

		if (isGacha)
		{
			EventDelegate.Set( gachaLookBox.onClick, () => { gachaLookBoxAction(); } );
			gachaLookBox.gameObject.SetActive( true );
		}
		else
		{
			EventDelegate.Set( gachaLookBox.onClick, () => { } );
			gachaLookBox.gameObject.SetActive( false );
		}

		backGround2.cachedGameObject.SetActive( false );
		backGround3.cachedGameObject.SetActive( false );
		gachaMonster.SetActive( false );
		phoneMessage.cachedGameObject.SetActive( false );
	}

	public void ShowBackGroundPhone( Action removeAction) {

		background.cachedGameObject.SetActive( true );
		removeButton.gameObject.SetActive(true);
		BackButtonActive(true);

		EventDelegate.Set( removeButton.onClick, () => { } );

		StartCoroutine( IEnums.NextFrame( () => {
			EventDelegate.Set( removeButton.onClick, () => {
				removeAction();
			} );
		} ) );

		HideAllParts();

		// The message text depends only on whether the open phone list is empty.
		int list_count = CharacterData.getOpenPhoneList().Count;
		phoneMessage.cachedGameObject.SetActive(true);
		if (0 < list_count)
		{
			phoneMessage.text = "誰に伝話しますか？";
		}
		else
		{
			phoneMessage.text = "伝話をかける相手がいません";
		}


	}


	public void ShowWebViewBackGround()
	{
		backGround2.cachedGameObject.SetActive( true );
	}

	public void ShowWebViewBackGround2()
	{
		backGround3.cachedGameObject.SetActive(true);
	}

	public void BackButtonActive(bool isActive) {

		removeButton.isEnabled = isActive;
	}

	/// <summary>
	/// Unlike BackButtonActive, also greys the label to 142/255 when disabled and sets it back to
	/// white when enabled.
	/// </summary>
	public void BackButtonEnable(bool isEnable) {
		removeButton.isEnabled = isEnable;

		if( null != removeLabel ) {
			if( isEnable == false ) {
				removeLabel.color = new Color( 142.0f/255.0f, 142.0f/255.0f, 142.0f/255.0f, 1.0f );
			}
			else {
				removeLabel.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			}
		}
	}

	public void ShowGachaMonster()
	{
		gachaMonster.SetActive(true);
	}

	/// <summary>
	/// Resets every optional part, including the present and gacha handlers, which go back to
	/// no-ops.
	/// </summary>
	void HideAllParts()
	{
		grandmaMessage.SetActive(false);
		EventDelegate.Set(presentAllGet.onClick, () => { } );
		presentAllGet.gameObject.SetActive(false);
		EventDelegate.Set(presentAllDel.onClick, () => { } );
		presentAllDel.gameObject.SetActive(false);
		presentCount.gameObject.SetActive(false);
		EventDelegate.Set(gachaLookBox.onClick, () => { } );
		gachaLookBox.gameObject.SetActive(false);
		backGround2.cachedGameObject.SetActive(false);
		backGround3.cachedGameObject.SetActive(false);
		gachaMonster.SetActive(false);
		phoneMessage.cachedGameObject.SetActive(false);
	}

	public void DebugButton()
	{
		// Draws random IDs in 10000 to 49999, since the int Range excludes its maximum, until one
		// matches arms, armor, shield or helm data. It then adds one of that item and saves.
		int item_id;
		do
		{
			item_id = UnityEngine.Random.Range( 10000, 50000 );
		}
		while( ItemData.getArmsData( item_id ) == null && 
			   ItemData.getArmorData( item_id ) == null && 
			   ItemData.getShieldData( item_id ) == null && 
			   ItemData.getHelmData( item_id ) == null );

		ItemManager.addItem( item_id, 1 );

		SaveDataManager.saveStatus();
	}

}
