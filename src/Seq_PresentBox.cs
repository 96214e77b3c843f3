/*
 * Shows the present box, where the saved list of presents is merged with the server's present list
 * and shown in a scroll list. Each present can be received or deleted one at a time or in bulk.
 * buttonData is the state all of this shares: Awake fills it, and every action that changes it
 * ends in CreateList, which drops old received entries, writes the list to PlayerPrefs and
 * rebuilds the scroll. Receiving goes through CommCheck and a NwCmdPresentBoxGetItem request, and
 * only the request's success callback marks entries received, adds the items and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Seq_PresentBox : SeqBase {
	public const string QuestResultPresentTitle			 	= "エリアクリアでゲット！";
	public const string QuestResultPresentDescription		= "エリアクリアの報酬です。";

	public const string QuestResultPresentTitleOtukai			 = "おつかいでゲット！";
	public const string QuestResultPresentDescriptionOtukai	 = "おつかいの報酬です。";

	public const string MemoryDangeonPresentTitle			= "ひきこもりクエストでゲット！";
	public const string MemoryDangeonPresentDescription		= "ひきこもりクエストで取得しました。";

	public const string TotalMedalPresentTitle			    = "通算メダルボーナス！";
	public const string TotalMedalPresentDescription		= "通算メダル達成のご褒美です。";

	public const string MedalPresentTitle				    = "メダル交換アイテム！";
	public const string MedalPresentDescription			    = "メダル交換所で交換したアイテムです。";

	public const string WriteReviewTitle					= "レビューのお礼";
	public const string WriteReviewDescription			    = "レビューを書いていただいたお礼です。";

	/// <summary>
	/// One present entry. The same type is both the row shown in the list and the element written
	/// to PlayerPrefs as JSON.
	/// </summary>
	public class PresentData {
		public int		box_id				= 0;				// プレゼントBOXNO.
		public int		item_id				= 0;				// アイテムマスタ
		public int		count				= 0;				// 取れる個数
		public string	title;									// プレゼント名
		public string	description;							// プレゼント説明
		public string	present_date;							// 贈り物が届いた日付
		public string	received_date;							// 贈り物を受け取った日付

		// 特に保存しない値
		public bool		isReceivedBox		= false;			// サーバーから受け取りを完了させたもの
		public bool		isNew				= false;			// 新規かどうか

		public PresentData(){}

		/// <summary>
		/// Builds an entry from a server present. It is always unreceived and received_date stays
		/// null, so CreateList's expiry check skips it.
		/// </summary>
		public PresentData( NwCmdPresentBoxGetList.Present data, bool isNew=false )
		{
			box_id = data.id;
			item_id = data.item_mst_id;
			count = data.item_count;
			title = data.title;
			description = data.description;
			present_date = data.present_date;
			isReceivedBox = false;
			this.isNew= isNew;
		}

		public ItemData.Row itemData()
		{
			return ItemData.getRowData(item_id);
		}

		/// <summary>
		/// The count is appended only when it is 2 or more: for a count of 3 the name becomes the
		/// item name followed by "×3", and for 1 or 0 it is the bare name.
		/// </summary>
		public string itemName()
		{
			string name = itemData().item_name;
			if( 2 <= count ){ name += "×"+count; }
			return name;
		}
    }

    /// <summary>
    /// The list is held newest-first in memory, so it is reversed into stored order for writing and
    /// then reversed back; Load and Awake rely on that stored order.
    /// </summary>
    private void Save() {
		buttonData.Reverse();
		PlayerPrefs.SetString( "received_presentbox", JsonUtil.ToJson( buttonData ) );
		PlayerPrefs.Save();
		buttonData.Reverse();
	}

	/// <summary>
	/// Everything read back is treated as received and not new; Awake then turns entries the server
	/// still lists back into unreceived ones.
	/// </summary>
	private void Load() {
		// Falls back to an empty JSON array when nothing has been saved yet.
		buttonData = JsonUtil.ToObject<List<PresentData>>( PlayerPrefs.GetString("received_presentbox", "[]") );
		foreach( PresentData p in buttonData ){ p.isReceivedBox=true; p.isNew=false; }				// 表示都合の再セット
	}

	/// <summary>
	/// These read and write the same PlayerPrefs key as Load and Save, but without the reversal, so
	/// the list is in stored order.
	/// </summary>
	public static List<PresentData> GetSaveData()
	{
		return JsonUtil.ToObject<List<PresentData>>( PlayerPrefs.GetString("received_presentbox", "[]") );
	}
	public static void DataSave( List<PresentData> data )
	{
		PlayerPrefs.SetString( "received_presentbox", JsonUtil.ToJson( data ) );
		PlayerPrefs.Save();
	}

	public Transform buttonBase;
	/// <summary>
	/// Present entries in display order, newest first; the scroll list's item indexes are indexes
	/// into this list.
	/// </summary>
	private List<PresentData> buttonData;
	private ScrollListLight scroll;

	// メニューUI生成
	protected override void Awake() {
		base.Awake();

		// Clears the new-present alert flag as soon as the box is opened.
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Present,false);

		main.Instance.ShowTopStatus(false, "プレゼント");
		main.Instance.ShowBottomMenu();

		Load();
		List<NwCmdPresentBoxGetList.Present> response = NwManager.Instance.GetCmd<NwCmdPresentBoxGetList>().present_box;
		for( int i=0; i<response.Count; ++i ){
			// Server presents are matched to saved entries by box_id. One not found is appended as
			// new and logged. One already saved is replaced at the same index by a fresh
			// unreceived, not-new entry, so it keeps its position but its saved received state is
			// dropped.
			PresentData data = buttonData.Find(delegate(PresentData _data){ return _data.box_id == response[i].id;});
			if( data==null ){
				buttonData.Add( new PresentData(response[i], true) );
				GameLog.AddLog( GameLogType.AddPresentBoxItem, response[i].item_mst_id, response[i].item_count, string.Empty );
			}else{
				int listIndex = buttonData.IndexOf(data);
				buttonData.Insert( listIndex, new PresentData(response[i], false) );
				buttonData.Remove(data);
			}
		}
		// Reversing puts appended new presents and the most recently stored entries first.
		// Example: stored [A,B] plus a new server present C gives [A,B,C], shown as C, B, A.
		buttonData.Reverse();

		CreateList();
	}

	private void CreateList()
	{
		// 保存期間を過ぎたプレゼントを削除して保存
		for( int i=buttonData.Count-1; i>=0; --i ){
			if( buttonData[i].isReceivedBox && !String.IsNullOrEmpty( buttonData[i].received_date ) ){
				// received_date is written with DateTime.Now.ToString() and read back with
				// DateTime.Parse, both using the current culture.
				DateTime presentDate = DateTime.Parse(buttonData[i].received_date);
				TimeSpan dateSpan = DateTime.Now-presentDate;
				if( NwConfig.presentDeleteDays < dateSpan.Days ){ buttonData.RemoveAt(i); }
			}
		}
		// This save is what persists every add, receive and delete, since each of them ends by
		// calling CreateList.
		Save();

		List<PresentData> unReceived = new List<PresentData>();
		foreach( PresentData data in buttonData ){
			if( !data.isReceivedBox ){ unReceived.Add(data); }
		}
		// The background bar gets the bulk-receive and bulk-delete handlers and the number of
		// unreceived presents.
		main.Instance.ShowBackGround( true, null , null, GetAllItemConfirm, DeleteAllItem, unReceived.Count, null, true );

		// The scroll is destroyed and regenerated on every rebuild rather than updated.
		if(scroll){ Destroy( scroll.gameObject );}

		// With no entries at all, only the message is shown, and OK leaves for the MyRoom
		// sequence.
		if( buttonData.Count == 0 ){
			Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
			window.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => {window.ChangeSequence("MyRoom");}, SoundUtil.SE.SE_NA );
			window.Message("プレゼント", "プレゼントはありません");
		}else{
			Vector2 size = new Vector2( 620, AspectLayout.getRoomLayoutHeight( false,true,true )-120 );
			scroll = ScrollListGenerator.Generate( buttonBase.gameObject, size, new Vector2(-10,-10), AspectLayout.CompareAspectFromArea((int)size.y), ResizeAnchor.Top );
			// The row callback gets an index into buttonData. Unreceived rows get a red button
			// that receives the present; received rows get a blue button that opens the received
			// popup.
			scroll.Init( buttonData.Count, "PresentListItem", (int index, GameObject obj)=>{
				PresentListItem item=obj.GetComponent<PresentListItem>();
				PresentData data = buttonData[index];
				item.Set( data.itemData(), data.itemName(), data.title, data.isNew );
				if( !data.isReceivedBox ){
					item.button.Set( "受信", () => { GetItem(data); }, data.isNew, "button04_Red_DZ" );
				}else{
					item.button.Set( "済", () => { ReceivedItem(data); }, data.isNew, "button04_Blue_DZ" );
				}
			});
		}
	}

	// プレゼント受け取り受け取り済み共通ポップアップ
	private void CommCheck( Action successed )
	{
		// Only DONE_SUCCESS runs the action; any other status ends silently, so nothing is
		// received or changed.
		NwCommCheck.Instance.StartCommCheck( true, true, true, (NwCommCheck.STATUS _status)=>{
			if( _status == NwCommCheck.STATUS.DONE_SUCCESS ){
				successed();
			}
		} );
	}

	/// <summary>
	/// Popup for a present that was already received; its delete button asks for confirmation
	/// through DeleteItem.
	/// </summary>
	private void ReceivedItem(PresentData data)
	{
		Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_Message);
		window.AddButton(Pop_SystemMessage.ButtonType.Yes2, "ＯＫ", window.Close, SoundUtil.SE.SE_NA );
		window.AddButton(Pop_SystemMessage.ButtonType.No2, "削除", ()=>{ DeleteItem(window,data); window.Close(); }, SoundUtil.SE.SE_NA );
		window.Message( data.title, data.description, "受け取り済みです" );
	}

	private void GetItem(PresentData data)
	{
		// The stock limit is checked before any request is made, and a present that would exceed
		// it stops here with a message.
		if( ItemManager.isItemCountOver(data.item_id,data.count) ){
			Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_Message);
			window.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", window.Close, SoundUtil.SE.SE_NA );
			window.Message( "これ以上、受け取れません","上限を超えてしまうため受け取れないプレゼントがあります。",data.itemName() );
			return;
		}

		CommCheck( () =>{
			// Reboot-resume is disabled while the request is in flight and turned back on only at
			// the end of the success callback; on a network error the game returns to the Title
			// sequence instead.
			SequenceManager.Instance.CanResumeReboot = false;

			var cmd = NwManager.Instance.GetCmd<NwCmdPresentBoxGetItem>();

			cmd.SetCallBack( () => {
				Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_Message);
				window.AddButton(Pop_SystemMessage.ButtonType.Yes2, "ＯＫ", window.Close, SoundUtil.SE.SE_NA);
				window.AddButton(Pop_SystemMessage.ButtonType.No2, "削除", ()=>{ DeleteItem(window,data); window.Close(); }, SoundUtil.SE.SE_NA );
				window.Message(data.title, data.description, "受け取りました");
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se048 );

				// The entry is marked and dated only after the server has confirmed, and then the
				// item is added locally.
				data.isReceivedBox = true;
				data.received_date = System.DateTime.Now.ToString();
				ItemManager.ItemRow addItemRow = ItemManager.addItem( data.item_id, data.count );

				GameLog.AddLog(GameLogType.GetPresentBoxItem, data.item_id, data.count, string.Empty);
				ItemData.ITEM_KIND kind = ItemData.IdToKind(data.item_id);
				if ( kind == ItemData.ITEM_KIND.EQ_WEAPON 
					|| kind == ItemData.ITEM_KIND.EQ_ARMOR 
					|| kind == ItemData.ITEM_KIND.EQ_SHIELD
					|| kind == ItemData.ITEM_KIND.EQ_HELM) {
					if( addItemRow != null ) {
						ItemData.Row rowData = addItemRow.getItemData();
						// Equipment is logged only when the added row exists and its rarity is R
						// or higher.
						if( ItemData.Row.Rarity.R <= rowData.GetRarity() ){
							GameLog.AddLog(GameLogType.AddEquipItem, data.item_id, data.count, string.Empty);
						}
					}
				} else {
					GameLog.AddLog( GameLogType.AddItemBoxItem, data.item_id, data.count, string.Empty);    // 装備以外はSRを基準にして設定する
				}
				// A negative result_gem leaves the gem count unchanged.
				if( 0 <= cmd.result_gem ){ HeroData.setGem(cmd.result_gem); }
				SaveDataManager.saveStatus();
				// saveStatus stores the player status, and CreateList then saves the present list
				// with the new received state.
				CreateList();
				SequenceManager.Instance.CanResumeReboot = true;
			}, (NetworkError err) => {
				ChangeSequence("Title");
			});
			// The request carries one box id together with the matching entry.
			int [] boxidarray = new int[1]{ data.box_id };
			List<PresentData> getplist = new List<PresentData>();
			getplist.Add(data);
			cmd.ExecCmd(boxidarray,getplist,true);
		});
	}

	/// <summary>
	/// On Yes, the confirmation closes itself and its parent popup, removes the entry and rebuilds
	/// the list, which also saves it.
	/// </summary>
	private void DeleteItem(SeqPopup parent, PresentData data)
	{
		Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
		window.AddButton(Pop_SystemMessage.ButtonType.Yes, "はい", ()=>{ window.Close(); parent.Close(); buttonData.Remove(data); CreateList(); }, SoundUtil.SE.SE_NA );
		window.AddButton(Pop_SystemMessage.ButtonType.No, "いいえ", window.Close, SoundUtil.SE.SE_NA );
		window.Message(string.Empty, "このメッセージを削除しますか？");
	}

	// 全て削除
	private void DeleteAllItem()
	{
		// Only received entries are removed and unreceived presents stay. When none are received
		// the call does nothing, not even show a popup.
		List<PresentData> received = new List<PresentData>();
		foreach( PresentData data in buttonData ){
			if( data.isReceivedBox ){ received.Add(data); }
		}
		if( received.Count==0){ return; }

		Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Ex);
		window.AddButton(Pop_SystemMessage.ButtonType.Yes, "はい",
			() => {
				// Uses the snapshot taken before the popup opened, so entries received after that
				// point are not removed here.
				foreach( PresentData data in received ){ buttonData.Remove(data); }
				Pop_SystemMessage child = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
				child.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", child.Close, SoundUtil.SE.SE_NA );
				child.Message( "一括削除","受け取り済みの\nプレゼンメッセージを\n全て削除しました。" );
				window.Close();
				CreateList();
			}, SoundUtil.SE.SE_NA );
		window.AddButton(Pop_SystemMessage.ButtonType.No, "いいえ", window.Close, SoundUtil.SE.SE_NA );
		window.Message("一括削除","\n\n受け取り済みのプレゼンメッセージを全て削除します。\n一度削除したメッセージは元に戻せません。\n\n本当によろしいですか？");
	}

	// 全て受け取り
	private void GetAllItemConfirm()
	{
		List<PresentData> un_received = new List<PresentData>();
		foreach( PresentData data in buttonData ){
			if( !data.isReceivedBox ){ un_received.Add(data); }
		}
		// Nothing happens when every present is already received.
		if( un_received.Count==0){ return; }

		Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
		window.AddButton(Pop_SystemMessage.ButtonType.Yes, "はい",
			() => {
				window.Close();
				// The split is made when Yes is pressed. Each present is checked against the
				// current stock on its own, before any present of the batch is added.
				List<PresentData> cannot_receive = new List<PresentData>();
				List<PresentData> will_receive = new List<PresentData>();
				foreach( PresentData item in un_received ){
					if( ItemManager.isItemCountOver(item.item_id,item.count) ){
						cannot_receive.Add(item);
					}else{
						will_receive.Add(item);
					}
				}
				// A request is sent only if at least one present fits. Otherwise the network is
				// skipped and only the red list of presents over the limit is shown.
				if( 0 < will_receive.Count ){
					CommCheck( () =>{
						SequenceManager.Instance.CanResumeReboot = false;
						var cmd = NwManager.Instance.GetCmd<NwCmdPresentBoxGetItem>();

						cmd.SetCallBack( () => {
							Pop_SystemMessage child = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Ex);
							// OK on the result popup opens a second popup that lists the
							// over-limit presents in red, if there are any.
							child.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => {
								child.Close();
								if( 0 < cannot_receive.Count ){
									Pop_SystemMessage grandchild = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Ex);
									grandchild.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => grandchild.Close(), SoundUtil.SE.SE_NA );
									grandchild.Message( "これ以上、受け取れません","上限を超えてしまうため\n受け取れないプレゼントがあります。" );
									// Without a scrollListRoot the message is shown with no item
									// list.
									if( null!=grandchild.scrollListRoot ){
										Vector2 size = new Vector2( 480, 240 );
										ScrollListLight scroll = ScrollListGenerator.Generate( grandchild.scrollListRoot, size, new Vector2(-10,-100), 1, ResizeAnchor.Top );
										scroll.Init( cannot_receive.Count, "ItemPresentItem",
										(int index, GameObject obj) => {
											UILabel label = obj.GetComponentInChildren<UILabel>();
											// "[FF0000]" is an NGUI color tag that shows the name
											// in red; the "[0000FF]" used for received names shows
											// them in blue.
											if( null != label ){ label.text = "[FF0000]"+cannot_receive[index].itemName(); }
										} );
										scroll.SetDepth( 803, 803 );
									}
								}
							}, SoundUtil.SE.SE_NA);
							child.Message( "受け取り完了","以下のプレゼントを受け取りました。" );
							SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se048 );
							// Each present goes through the same steps as a single receive: mark,
							// date, add and log.
							foreach( PresentData item in will_receive ){
								item.isReceivedBox = true;
								item.received_date = System.DateTime.Now.ToString();
								ItemManager.ItemRow addItemRow = ItemManager.addItem( item.item_id, item.count );

								GameLog.AddLog(GameLogType.GetPresentBoxItem, item.item_id, item.count, string.Empty);
								ItemData.ITEM_KIND kind = ItemData.IdToKind(item.item_id);
								if ( kind == ItemData.ITEM_KIND.EQ_WEAPON 
									|| kind == ItemData.ITEM_KIND.EQ_ARMOR 
									|| kind == ItemData.ITEM_KIND.EQ_SHIELD
									|| kind == ItemData.ITEM_KIND.EQ_HELM) {
									if( addItemRow != null ) {
										ItemData.Row rowData = addItemRow.getItemData();
										if( ItemData.Row.Rarity.R <= rowData.GetRarity() ){
											GameLog.AddLog(GameLogType.AddEquipItem, item.item_id, item.count, string.Empty);
										}
									}	
								} else {
									GameLog.AddLog( GameLogType.AddItemBoxItem, item.item_id, item.count, string.Empty);    // 装備以外はSRを基準にして設定する
								}
							}
							if( 0 <= cmd.result_gem ){ HeroData.setGem(cmd.result_gem); }
							SaveDataManager.saveStatus();
							if( null!=child.scrollListRoot ){
								Vector2 size = new Vector2( 480, 240 );
								ScrollListLight scroll = ScrollListGenerator.Generate( child.scrollListRoot, size, new Vector2(-10,-100), 1, ResizeAnchor.Top );
								scroll.Init( will_receive.Count, "ItemPresentItem",
								(int index, GameObject obj) => {
									UILabel label = obj.GetComponentInChildren<UILabel>();
									if( null != label ){ label.text = "[0000FF]"+will_receive[index].itemName(); }
								} );
								scroll.SetDepth( 803, 803 );
							}
							CreateList();
							SequenceManager.Instance.CanResumeReboot = true;
						}, (NetworkError err) => {
							ChangeSequence("Title");
						});
						// アイテム受け取りコマンド発行
							int [] boxidarray = will_receive.ConvertAll<int>(data => data.box_id).ToArray();
							cmd.ExecCmd( boxidarray ,will_receive , true );
					});
				}else if( 0 < cannot_receive.Count ){
					Pop_SystemMessage child = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Ex);
					child.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", child.Close, SoundUtil.SE.SE_NA);
					child.Message( "これ以上、受け取れません","上限を超えてしまうため\n受け取れないプレゼントがあります。" );
					if( null!=child.scrollListRoot ){
						Vector2 size = new Vector2( 480, 240 );
						ScrollListLight scroll = ScrollListGenerator.Generate( child.scrollListRoot, size, new Vector2(-10,-100), 1, ResizeAnchor.Top );
						scroll.Init( cannot_receive.Count, "ItemPresentItem",
						(int index, GameObject obj) => {
							UILabel label = obj.GetComponentInChildren<UILabel>();
							if( null != label ){ label.text = "[FF0000]"+cannot_receive[index].itemName(); }
						} );
						scroll.SetDepth( 803, 803 );
					}
				}
			}, SoundUtil.SE.SE_NA );
		window.AddButton(Pop_SystemMessage.ButtonType.No, "いいえ", window.Close, SoundUtil.SE.SE_NA );
		window.Message("受け取り確認","プレゼント一覧に届いている\n贈り物を一括で受け取ります。\n\nよろしいですか？");
	}
}
