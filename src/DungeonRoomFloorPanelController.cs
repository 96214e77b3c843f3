/*
 * Sets up and animates one floor tile of a dungeon room view. Init reads the tile's RoomFloorPanel
 * record and turns on the matching child objects: barrier, arrow, pit, stairs, warp, event NPC,
 * treasure box or floor item. For event tiles and boxed items, Init also writes panel_state and
 * item fields back into that same record. After Init, other calls drive the tile's later visuals,
 * such as the route line and connector, the barrier break, a delayed item supply, a ground
 * highlight and a tap ripple. The static is_dungeon_grid flag is read at the end of every panel's
 * Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonRoomFloorPanelController : MonoBehaviour
{
	//----------------
	// public変数.
	//----------------
	public UISprite sp_line;
	public UISprite sp_connector;
	public GameObject go_treasure_box;
	public GameObject go_item;
	public GameObject go_item_supply_effect;
	public GameObject go_tap_effect;
	public GameObject go_pitfall;
	public GameObject go_barrier;
	public GameObject go_barrier_brake;
	public UISprite sp_barrier_brake;
	public GameObject go_direction;
	public GameObject go_grid;
	public GameObject go_up_stair;
	public GameObject go_down_stair;
	public GameObject go_warp;
	public UISprite sp_warp;
	public GameObject go_item_eff_ground;
	//----------------
	// private変数.
	//----------------
	private int pos_x = 0;
	private int pos_y = 0;
	/// <summary>
	/// Static, so one value governs every panel; when false, Init hides go_grid after all other
	/// setup, even for tiles whose kind would leave it shown.
	/// </summary>
	public static bool is_dungeon_grid = true;
	/// <summary>
	/// -1 means no door; Init resets it to -1 on each call, and only outside code assigns another
	/// value through DoorId.
	/// </summary>
	private int door_id = -1;

	/// <summary>
	/// Held by reference from Init, so changes that Init and later calls make to panel_state and
	/// the item fields are seen by whoever owns the record.
	/// </summary>
	private Seq_Adventure.RoomFloorPanel floor_data = null;
	/// <summary>
	/// Set by Init when the item is a fresh supply; StartSupplyEffect reveals the item only while
	/// this is true.
	/// </summary>
	private bool is_supply_item = false;
	//----------------
	// プロパティ.
	//----------------
	public int PosX { get { return pos_x; } }
	public int PosY { get { return pos_y; } }
	public Seq_Adventure.RoomFloorPanel FloorData { get { return floor_data; } }
	public int DoorId { set { door_id = value; } get { return door_id; } }
	//----------------
	// 関数.
	//----------------
	//----------------
	// デストラクタ.
	//----------------
	void OnDestroy()
	{
	}
	//----------------
	// 初期化関数.
	//----------------
	public void Init( Vector2 _pos, Seq_Adventure.RoomFloorPanel _floor_data, List<int> _managed_npc_indexies )
	{
		floor_data = _floor_data;
		pos_x = (int)_pos.x;
		pos_y = (int)_pos.y;
		door_id = -1;

		// Route visuals start hidden on every Init; SetLine turns them on later.
		if (null != sp_line) {
			sp_line.gameObject.SetActive(false);
		}
		if (null != sp_connector) {
			sp_connector.gameObject.SetActive(false);
		}

		int treasure_box = -1;
		string event_id = string.Empty;

		if (null != go_item_eff_ground) {
			go_item_eff_ground.SetActive(false);
		}

		// Only the visuals that a kind calls for are switched on here; other objects keep the
		// active state the prefab gave them. For BARRIER, DIRECTION and PIT, the current
		// panel_state must still equal the kind, so a state changed elsewhere leaves the object
		// off.
		switch (floor_data.panel_kind) {
		case MapData.RoomFloorPanelKind.NONE:
			if ( null!=go_grid ) {
				go_grid.SetActive(false);
			}
			break;
		case MapData.RoomFloorPanelKind.BARRIER:
			// panel_state で見る
			if ( floor_data.panel_state == MapData.RoomFloorPanelKind.BARRIER ) {
				if ( null!=go_barrier ) {
					go_barrier.SetActive(true);
				}
			}
			break;
		case MapData.RoomFloorPanelKind.DIRECTION:
			if ( floor_data.panel_state == MapData.RoomFloorPanelKind.DIRECTION && null != go_direction) {
				go_direction.SetActive(true);
				Vector3 rot = go_direction.transform.eulerAngles;
				// panel_param_1 picks one of eight directions in 45-degree steps. A value of 1
				// gives 0 degrees and each higher value subtracts 45, so 3 gives 270 and 8 gives
				// 45. Any other value keeps the arrow's existing rotation.
				switch(floor_data.panel_param_1) {
				case 1:
					rot.z = 0;
					break;
				case 2:
					rot.z = 315;
					break;
				case 3:
					rot.z = 270;
					break;
				case 4:
					rot.z = 225;
					break;
				case 5:
					rot.z = 180;
					break;
				case 6:
					rot.z = 135;
					break;
				case 7:
					rot.z = 90;
					break;
				case 8:
					rot.z = 45;
					break;
				}
				go_direction.transform.eulerAngles = rot;
			}
			break;
		case MapData.RoomFloorPanelKind.NORMAL:
			break;
		case MapData.RoomFloorPanelKind.PIT:
			if ( floor_data.panel_state == MapData.RoomFloorPanelKind.PIT ) {
				if ( null!=go_pitfall ) {
					go_pitfall.SetActive(true);
				}
			}
			break;
		case MapData.RoomFloorPanelKind.STAIR_U:
			if ( null!=go_up_stair ) {
				go_up_stair.SetActive(true);
			}
			break;
		case MapData.RoomFloorPanelKind.STAIR_D:
			if ( null!=go_down_stair ) {
				go_down_stair.SetActive(true);
			}
			break;
		// The four warp kinds share one object and differ only in the sprite name they assign.
		case MapData.RoomFloorPanelKind.WARP_G:
			if ( null!=go_warp ) {
				go_warp.SetActive(true);
			}
			if ( null!=sp_warp ) {
				sp_warp.spriteName = "dungeon_portalGreen";
			}
			break;
		case MapData.RoomFloorPanelKind.WARP_B:
			if ( null!=go_warp ) {
				go_warp.SetActive(true);
			}
			if ( null!=sp_warp ) {
				sp_warp.spriteName = "dungeon_portal";
			}
			break;
		case MapData.RoomFloorPanelKind.WARP_R:
			if ( null!=go_warp ) {
				go_warp.SetActive(true);
			}
			if ( null!=sp_warp ) {
				sp_warp.spriteName = "dungeon_portalRed";
			}
			break;
		case MapData.RoomFloorPanelKind.WARP_P:
			if ( null!=go_warp ) {
				go_warp.SetActive(true);
			}
			if ( null!=sp_warp ) {
				sp_warp.spriteName = "dungeon_portalPurple";
			}
			break;
		case MapData.RoomFloorPanelKind.EVENT:
			// The event is looked up by the room coordinates in TeacherData, not by this panel's
			// pos_x and pos_y.
			int event_index = -1;
			// 連鎖イベント
			if( AdventureEventManager.IsChainedRoomEvent(
				Seq_Adventure.current_quest_id, TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY ) ){
				// 連鎖済みイベントのインデックスを取得
				event_index = AdventureEventManager.GetChainedRoomEventIndex(
					Seq_Adventure.current_quest_id, TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY );
			}
			else{
				// 次のイベントのインデックスを取得
				event_index = AdventureEventManager.GetNextEventIndex( Seq_Adventure.current_quest_id );
				// 見つかった場合はイベントを連鎖
				if( 0 <= event_index ){
					// Chaining records the event for this room, so a later Init of the same room
					// takes the chained branch above rather than advancing to another event.
					AdventureEventManager.ChainRoomEvent( Seq_Adventure.current_quest_id, 
						TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY );
				}
			}
			// イベントが見つかった場合
			if( 0 <= event_index ){
				MapData.RowDungeonEvent event_data = MapData.getDungeonEvent( Seq_Adventure.current_quest_id, event_index );
				if (event_data != null) {
					// An item event that is not yet cleared fills treasure_box and event_id for
					// the box handling after the switch. A cleared event leaves treasure_box at
					// -1, so the ordinary item path runs.
					if( event_data.obj_kind == "item" ){
						if( !AdventureEventManager.IsClearedRoomEvent( Seq_Adventure.current_quest_id,
							TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY ) ){
							int tmp;
							// A failed parse leaves tmp at 0, which still counts as a box and
							// triggers the item id 0 warning below.
							int.TryParse( event_data.obj_param, out tmp );
							treasure_box = tmp;
							event_id = event_data.event_id;
							floor_data.panel_state = MapData.RoomFloorPanelKind.EVENT_ITEM;
						}
					}
					else if( event_data.obj_kind == "chara" ){
						if( !AdventureEventManager.IsClearedRoomEvent( Seq_Adventure.current_quest_id, 
							TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY ) ){
							// Without an NPC manager, nothing is spawned and panel_state is left
							// unchanged.
							if( null != Seq_Adventure.Instance.NpcManager ){
								// The returned index is appended to the caller's list, so the
								// caller can track the NPCs spawned for this room.
								int ret_index = Seq_Adventure.Instance.NpcManager.CreateNPC( 
									"H044", TeacherData.TeachF, 
									TeacherData.TeachRoomX, TeacherData.TeachRoomY, pos_x, pos_y, 3 );
								if( null != _managed_npc_indexies ){
									_managed_npc_indexies.Add( ret_index );
								}
								floor_data.panel_state = MapData.RoomFloorPanelKind.EVENT_CHARA;
							}
						}
					}
				}
			}
			else{
				// With no event found, the tile's state becomes NONE, although panel_kind stays
				// EVENT.
				floor_data.panel_state = MapData.RoomFloorPanelKind.NONE;
			}
			break;
		}

		// A non-negative treasure_box means an uncleared item event was found above; the box path
		// then replaces the normal item display.
		if (0 <= treasure_box) {
			if(treasure_box==0 ) {
				Debug.LogWarning("!!!!!!!!!!!!! event_item_id=0");
			}
			// The box is shown only when both go_item and go_treasure_box are assigned.
			if (null != go_item && null != go_treasure_box) {
				go_treasure_box.SetActive(true);
				// An already closed box only plays its opening animation. Otherwise the item
				// record is rewritten as a TREASURE_BOX that holds the event's item id and event
				// id, with new_supply cleared.
				if( floor_data.item.state == ItemData.ITEM_KIND.TBOX_CLOSE ){
					// 宝箱開ける演出
					Animator taranim = go_treasure_box.GetComponent<Animator>();
					if( null!=taranim ) {
						taranim.Play("open");
					}
				}
				else{
					floor_data.item.kind = ItemData.ITEM_KIND.TREASURE_BOX;
					floor_data.item.state = ItemData.ITEM_KIND.TREASURE_BOX;
					floor_data.item.item_id = treasure_box;
					floor_data.item.event_id = event_id;
					floor_data.item.new_supply = 0;
				}
			}
		}
		else {
			// Every kind other than TBOX_CLOSE goes through default, including tiles whose item_id
			// is 0.
			switch(floor_data.item.kind) {
			default:
				if(floor_data.item.item_id==0 ) {
					Debug.LogWarning("!!!!!!!!!!!!! item_id=0");
				}
				ItemData.ITEM_KIND kind = ItemData.IdToKind( floor_data.item.item_id);
				// In a random dungeon every item is shown as a floor item; elsewhere only non-GEM
				// kinds are. A GEM outside a random dungeon is shown as a treasure box instead.
				if ((Seq_Adventure.IsRandomDungeon) || (kind != ItemData.ITEM_KIND.GEM)) {
					if( null!=go_item ) {
						if( floor_data.item.state == ItemData.ITEM_KIND.TBOX_CLOSE ) {
							go_item.gameObject.SetActive(false);
						}
						else {
							// A new_supply of 1 keeps the item hidden but loaded and sets
							// is_supply_item, so StartSupplyEffect can reveal it with the supply
							// animation. Clearing new_supply makes a later Init show the item
							// directly.
							if (floor_data.item.new_supply == 1){
								go_item.SetActive(false);
								DungeonRoomFloorItemController tmp_item = go_item.GetComponentInChildren<DungeonRoomFloorItemController>();
								if(tmp_item != null){
									tmp_item.SetItem( floor_data.item.item_id );
								}
								is_supply_item = true;
								floor_data.item.new_supply = 0;
							}else{
								go_item.SetActive(true);
								DungeonRoomFloorItemController item = go_item.GetComponentInChildren<DungeonRoomFloorItemController>();
								if(item != null){
									item.SetItem( floor_data.item.item_id );
								}
							}
						}
					}
				}else{
					if (null!=go_treasure_box) {
						go_treasure_box.SetActive(true);
						if( floor_data.item.state == ItemData.ITEM_KIND.TBOX_CLOSE ){
							// 宝箱開ける演出
							Animator taranim = go_treasure_box.GetComponent<Animator>();
							if( null!=taranim ) {
								taranim.Play("open");
							}
						}
						else{
							// Unlike the event path, item_id and event_id are kept; only kind and
							// state become TREASURE_BOX.
							floor_data.item.kind = ItemData.ITEM_KIND.TREASURE_BOX;
							floor_data.item.state = ItemData.ITEM_KIND.TREASURE_BOX;
						}
					}
				}
				break;
			// A TBOX_CLOSE kind hides both the box and the item.
			case ItemData.ITEM_KIND.TBOX_CLOSE:
				if (null!=go_treasure_box) {
					go_treasure_box.SetActive(false);
				}
				if (null!=go_item) {
					go_item.SetActive(false);
				}
				break;
			}
		}
		// グリッド表示しないパターン
		if (!is_dungeon_grid) {
			// This check runs after the switch, so it overrides the grid state set for any kind.
			if ( null!=go_grid ) {
				go_grid.SetActive(false);
			}
		}
	}

	//--------------------------------
	// アイテム足元エフェクトリセット.
	//--------------------------------
	public void ResetItemEffGround(){
		// The highlight is hidden first, so a call where no condition matches leaves it off.
		if (null != go_item_eff_ground) {
			go_item_eff_ground.SetActive(false);
		}

		// Only random dungeon tiles holding a nonzero item that is not in a closed box qualify.
		// The highlight starts when next monster type 1, 2 or 3 meets a MAGIC_BOOK, SWORD or BOW
		// respectively.
		if ( floor_data.item.kind != ItemData.ITEM_KIND.TBOX_CLOSE &&
			floor_data.item.item_id != 0 ) {
			ItemData.ITEM_KIND kind = ItemData.IdToKind( floor_data.item.item_id);
			if (Seq_Adventure.IsRandomDungeon && floor_data.item.state != ItemData.ITEM_KIND.TBOX_CLOSE) {
				int next_type = TowerHUD.towerHUD.GetNextMonsterType();
				if (1 <= next_type && null != go_item_eff_ground) {
					if (next_type == 1 && kind == ItemData.ITEM_KIND.MAGIC_BOOK ||
					    next_type == 2 && kind == ItemData.ITEM_KIND.SWORD ||
					    next_type == 3 && kind == ItemData.ITEM_KIND.BOW ) {

						StartCoroutine(StartItemEffGround());
					}
				}
			}
		}
	}

	IEnumerator StartItemEffGround() {
		// Each panel waits its own random delay of 0 to 1 second, so several highlighted panels do
		// not switch on at the same moment.
		float wait_sec = UnityEngine.Random.Range(0.0f, 1.0f);
		yield return new WaitForSeconds (wait_sec);
		go_item_eff_ground.SetActive (true);
	}

	//--------------------------------
	// アイテムオブジェクト表示切り替え.
	//--------------------------------
	public void ShowItemObject(bool _is_show){
		if (null != go_item) {
			go_item.SetActive(_is_show);
		}
		if (null != go_item_eff_ground) {
			go_item_eff_ground.SetActive (_is_show);
		}
		// The item's switch base is hidden whether the item is being shown or hidden.
		var comp = go_item.GetComponentInChildren<DungeonRoomFloorItemController> ();
		if (null != comp) {
			comp.ShowSwitchBase (false);
		}
	}
	//----------------------------------------
	// 宝箱オブジェクト表示切り替え.
	//----------------------------------------
	public void ShowTreasureBoxObject(bool _is_show){
		if (null != go_treasure_box) {
			go_treasure_box.SetActive(_is_show);
		}
	}
	//----------------------------------------
	// バリア表示切り替え.
	//----------------------------------------
	public void ShowBarrier( bool _is_show ) {
		if (null != go_barrier) {
			go_barrier.SetActive(_is_show);
		}
	}
	//----------------------------------------
	// バリア破壊演出開始.
	//----------------------------------------
	public void BreakBarrier() {
		StartCoroutine(break_barrier());
	}
	//----------------------------------------
	// バリア破壊演出.
	//----------------------------------------
	private IEnumerator break_barrier() {
		// This needs both the object and its sprite. It steps through five frames named ROCK1 to
		// ROCK5 at 0.06 seconds each, about 0.3 seconds in all, then hides the object.
		if (null != go_barrier_brake) {
			if (null != sp_barrier_brake) {
				go_barrier_brake.SetActive(true);
				for (int i=0; i<5; ++i) {
					sp_barrier_brake.spriteName = "ROCK" + (i+1).ToString("d");
					yield return new WaitForSeconds(0.06f);
				}
				go_barrier_brake.SetActive(false);
			}
		}
	}
	//----------------------------------------
	// 線をセット.
	//----------------------------------------
	public void SetLine(GameObject _bef, GameObject _next) {
		// _bef and _next are the neighbouring panels on a route. The connector becomes a point
		// when a next panel exists, an arrow along the incoming segment at the last panel, and is
		// hidden when the panel has no neighbours.
		if (null != _bef) {
			if (null != _next) {
				// 両方つなぐ
				if (null != sp_connector) {
					sp_connector.gameObject.SetActive(true);
					sp_connector.spriteName = "RoutePoint01_Y";
					sp_connector.MakePixelPerfect();
					sp_connector.depth = 12;
				}
			} else {
				// 矢印にする
				if (null != sp_connector) {
					sp_connector.gameObject.SetActive(true);
					sp_connector.spriteName = "RouteArrow_Y";
					sp_connector.MakePixelPerfect();
					sp_connector.depth = 14;
					Vector3 rot = sp_connector.transform.eulerAngles;
					// Vector2.Angle gives an unsigned angle of 0 to 180 degrees from straight up,
					// so when the x difference is 0 or more the angle becomes 360 minus itself to
					// turn the other way. Example: a previous panel directly to the left gives 90,
					// then 270, and the arrow points right.
					rot.z = Vector2.Angle(new Vector2(0,1), 
					                      new Vector2(transform.localPosition.x - _bef.transform.localPosition.x, transform.localPosition.y - _bef.transform.localPosition.y) );
					if( 0 <= transform.localPosition.x - _bef.transform.localPosition.x ){
						rot.z = 360 - rot.z;
					}
					sp_connector.transform.eulerAngles = rot;
				}
			}
		} else {
			if (null != _next) {
				// 丸にする
				if (null != sp_connector) {
					sp_connector.gameObject.SetActive(true);
					sp_connector.spriteName = "RoutePoint01_Y";
					sp_connector.MakePixelPerfect();
					sp_connector.depth = 12;
				}
			}
			else {
				// なにも繋がらない
				if (null != sp_connector) {
					sp_connector.gameObject.SetActive(false);
				}
			}
		}
		if (null != _next) {
			if (null != sp_line) {
				sp_line.gameObject.SetActive(true);
				// 線のスケール調整
				Vector3 sc = sp_line.transform.localScale;
				// The line is stretched along y to reach the next panel: scale equals distance
				// over sprite height, so panels 128 units apart with a sprite 64 high give a scale
				// of 2.
				sc.y = Vector2.Distance(transform.localPosition, _next.transform.localPosition) / sp_line.localSize.y;
				sp_line.transform.localScale = sc;
				// 線の向き調整
				Vector3 rot = sp_line.transform.eulerAngles;
				// This uses the same angle rule as the arrow, measured from this panel toward the
				// next, so the line points at the next panel.
				rot.z = Vector2.Angle(new Vector2(0,1), 
				                      new Vector2(_next.transform.localPosition.x - transform.localPosition.x, _next.transform.localPosition.y - transform.localPosition.y) );
				if( 0 <= _next.transform.localPosition.x - transform.localPosition.x ){
					rot.z = 360 - rot.z;
				}
				sp_line.transform.eulerAngles = rot;
			}
		} else {
			if ( null!=sp_line ) {
				sp_line.gameObject.SetActive(false);
			}
		}
	}

	//----------------------------------------
	// 線の色を変更.
	//----------------------------------------
	public void SetColor(int _col) {
		// _col must be 0, 1 or 2 to index this array.
		string[] col = new string[] { 
			"_Y", "_R", "_G"
		};
		if (null != sp_connector) {
			// The text before the first underscore is kept and the suffix replaced; for example,
			// RouteArrow_Y with 1 becomes RouteArrow_R.
			string[] name = sp_connector.spriteName.Split( new char[] { '_' } );
			sp_connector.spriteName = name[0] + col[_col];
		}
		if (null != sp_line) {
			string[] name = sp_line.spriteName.Split( new char[] { '_' } );
			sp_line.spriteName = name[0] + col[_col];
		}
	}
	//----------------------------------------
	// 補充エフェクト開始.
	//----------------------------------------
	public void StartSupplyEffect(){
		// This acts only when the last Init found a newly supplied item.
		if (is_supply_item) {
			StartSupplyEffectMain();
		}
	}

	/// <summary>
	/// Callable directly to force the reveal whatever is_supply_item says. It shows go_item,
	/// reloads its item id, plays the Supply animation and turns on the supply effect.
	/// </summary>
	public void StartSupplyEffectMain(){
		go_item.SetActive(true);
		DungeonRoomFloorItemController item = go_item.GetComponentInChildren<DungeonRoomFloorItemController>();
		if (item != null) {
			item.SetItem (floor_data.item.item_id);
		}
		Animator anim = go_item.GetComponent<Animator> ();
		if (null != anim) {
			anim.Play ("Supply");
		}
		if (null != go_item_supply_effect) {
			go_item_supply_effect.SetActive (true);
		}
	}

	//----------------------------------------
	// 波紋表示.
	//----------------------------------------
	public void StartTapEffect(bool _back = false){
		if (null != go_tap_effect) {
			TapEffectManager tap_effect = go_tap_effect.GetComponent<TapEffectManager>();
			if( null!=tap_effect ) {
				// _back is passed straight through to the ripple.
				tap_effect.SpreadEffect(_back);
			}
		}
	}
}
