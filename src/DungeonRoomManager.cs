/*
 * Builds the 3D backdrop and doors of the current dungeon room and hands floor setup to a
 * DungeonRoomFloorManager. Init replaces any earlier room instance and picks the background prefab
 * by a 1-based bg id taken from the quest, or from the game config for bonus rooms. It then places
 * door prefabs on the four walls and initialises the floor panels. The same bg id selects every
 * door prefab, with separate arrays for corner slots. ReSetDoor redraws doors after their state
 * changes and relights lamps of unlocked doors; the other public calls forward to the floor
 * manager.
 */
using UnityEngine;

public class DungeonRoomManager : MonoBehaviour {
	//----------------
	// public変数.
	//----------------
	public const int ROOM_WIDTH_PIX = 640;
	public const int ROOM_HEIGHT_PIX = 640;
	public const float ROOM_WIDTH_CHARA = 10.0f;		// 部屋の横キャラ数
	public const float ROOM_HEIGHT_CHARA = 10.0f;		// 部屋の縦キャラ数

	public DungeonRoomFloorManager floor_man;
	public GameObject go_room3D_prefab;

	/// <summary>
	/// Indexed by bg id minus one; the same bg id indexes every door array below, so each array
	/// needs an entry for every background in use.
	/// </summary>
	public GameObject[] go_room_prefabs;
	
	public GameObject[] go_door_prefabs_open;
	public GameObject[] go_door_prefabs_lock;
	public GameObject[] go_door_prefabs_bonus;
	public GameObject[] go_door_prefabs_treasure;
	public GameObject[] go_door_prefabs_start;
	public GameObject[] go_door_prefabs_goal;
	public GameObject[] go_door_prefabs_close;
	public GameObject[] go_door_prefabs_iron;
	public GameObject[] go_door_prefabs_mind;
	
	/// <summary>
	/// The _C arrays hold the variants used for corner slots, meaning the first and last slot of
	/// each wall.
	/// </summary>
	public GameObject[] go_door_prefabs_open_C;
	public GameObject[] go_door_prefabs_lock_C;
	public GameObject[] go_door_prefabs_bonus_C;
	public GameObject[] go_door_prefabs_treasure_C;
	public GameObject[] go_door_prefabs_start_C;
	public GameObject[] go_door_prefabs_goal_C;
	public GameObject[] go_door_prefabs_close_C;
	public GameObject[] go_door_prefabs_iron_C;
	public GameObject[] go_door_prefabs_mind_C;
	
	//----------------
	// private変数.
	//----------------
	private GameObject go_room3D = null;
	/// <summary>
	/// Set by each Init; SetDoorObject reads it again to choose the bg id, so doors redrawn by
	/// ReSetDoor follow the bonus state of the last Init.
	/// </summary>
	private bool is_bonus_room = false;
	//----------------
	// 関数.
	//----------------
	//----------------
	// 初期化関数.
	//----------------
	public void Init( Seq_Adventure.RoomData data, Camera _camera_dungeon, Vector2 _start_pos, bool _is_bonus_room ) {
		is_bonus_room = _is_bonus_room;

		// 既に今の部屋を作ってたら消す
		if (null != go_room3D) {
			// Re-running Init removes the previous room at once, so its background and doors are
			// not left beside the new ones.
			DestroyImmediate( go_room3D );
		}
		// SetDoor searches this instance for its wall nodes, so the instance must exist before
		// doors are placed.
		go_room3D = NGUITools.AddChild( gameObject, go_room3D_prefab );
		// 部屋
		if (null != go_room3D) {
			GameObject go_room = null;
			// 後ろの背景3D
			string quest_id = Seq_Adventure.current_quest_id;
			QuestData.Row quest_data = QuestData.getRowData( quest_id );

			int bg_id_dungeon = is_bonus_room ? HeroData.gameConfig.bonus_room_bg_id : quest_data.bg_id_dungeon;
			// A bg id of 0, a negative one, or one past the array's end gives no background.
			// SetDoorObject applies the same check, so no doors are placed either.
			if (bg_id_dungeon > 0 && bg_id_dungeon <= go_room_prefabs.Length) {
				go_room = go_room_prefabs [bg_id_dungeon-1];
			}
			if( null!=go_room ) {
				GameObject go_room_root = Util.Find( go_room3D, "Room", true );
				if ( null!=go_room_root ) {
					NGUITools.AddChild( go_room_root, go_room );
				}
			}
		} else {
			// Without the room instance there is nowhere to attach doors, so door and floor setup
			// are skipped.
			Debug.Log("DungeonRoomManager.Init() : (null == go_room3D)");
			return;
		}
		// ドアセット
		SetDoor( data );
		// パネルセット
		if( null!=floor_man ) {
			floor_man.Init( _camera_dungeon, _start_pos, 
			               data.floor_panels, data.up_door, data.right_door, data.down_door, data.left_door );
		}
	}

	//--------------------------------
	// パネル：補充エフェクト開始.
	//--------------------------------
	public void StartSupplyEffect(){
		if (null != floor_man){
			floor_man.StartSupplyEffect();
		}
	}

	//--------------------------------
	// アイテム足元エフェクト初期化.
	//--------------------------------
	public void ResetItemEffGround(){
		if (null != floor_man) {
			floor_man.ResetItemEffGround();
		}
	}

	//----------------------------------
	// ルームクリア通知.
	//----------------------------------
	public void OnFinishRoom() {
		if( null!=floor_man ) {
			// Room clear only asks the floor manager to destroy the NPCs it manages.
			floor_man.DestroyManagedNPC();
		}
	}

	//----------------------------------------
	// ドアの見た目を変更.
	//----------------------------------------
	public void ReSetDoor(Seq_Adventure.RoomData room) {

		// ドア
		SetDoor( room );

		// ランプの再セット
		ReSetDoorLight( room );
	}

	//----------------------------------------
	// ドアセット.
	//----------------------------------------
	private void SetDoor(Seq_Adventure.RoomData room) {
		// Door positions run from 1 to 24, six per wall: top 1 to 6 under node A, right 7 to 12
		// under B, bottom 13 to 18 under C, left 19 to 24 under D.
		string go_door_path = string.Empty;
		bool is_corner_door = false;
		
		// 上
		foreach( Seq_Adventure.DoorData data in room.up_door ) {
			// Only real doors are range-checked. A NONE door is still passed on, but SetDoorObject
			// has no branch for NONE, so it places nothing.
			if( data.kind != MapData.DoorKind.NONE ) {
				if( data.position < 1 || 
				   data.position > 6 ) {
					Debug.LogWarning("++++++++++++up door position is outrange, pos="+data.position);
					continue;
				}
			}
			// The two-digit number in the path is the absolute position; for example, position 3
			// gives A/wall03.
			go_door_path = "A" + string.Format("/wall{0:d2}", data.position);
			// The first and last slot of the wall count as corners: position 1 leaves remainder 1
			// and position 6 leaves 0.
			is_corner_door = ((data.position%6 == 0) || (data.position%6 == 1));
			SetDoorObject(data, go_door_path, is_corner_door);
		}
		// 右
		foreach( Seq_Adventure.DoorData data in room.right_door ) {
			if( data.kind != MapData.DoorKind.NONE ) {
				if( data.position < 7 || 
				   data.position > 12 ) {
					Debug.LogWarning("++++++++++++right door position is outrange, pos="+data.position);
					continue;
				}
			}
			go_door_path = "B" + string.Format("/wall{0:d2}", data.position);
			// Subtracting 6 maps 7 to 12 onto the same test, so 7 and 12 are the corners.
			is_corner_door = (((data.position-6)%6 == 0) || ((data.position-6)%6 == 1));
			SetDoorObject(data, go_door_path, is_corner_door);
		}
		// 下
		foreach( Seq_Adventure.DoorData data in room.down_door ) {
			if( data.kind != MapData.DoorKind.NONE ) {
				if( data.position < 13 || 
				   data.position > 18 ) {
					Debug.LogWarning("++++++++++++down door position is outrange, pos="+data.position);
					continue;
				}
			}
			go_door_path = "C" + string.Format("/wall{0:d2}", data.position);
			// Positions 13 and 18 are the corners of the bottom wall.
			is_corner_door = (((data.position-6-6)%6 == 0) || ((data.position-6-6)%6 == 1));
			SetDoorObject(data, go_door_path, is_corner_door);
		}
		// 左
		foreach( Seq_Adventure.DoorData data in room.left_door ) {
			if( data.kind != MapData.DoorKind.NONE ) {
				if( data.position < 19 || 
				   data.position > 24 ) {
					Debug.LogWarning("++++++++++++left door position is outrange, pos="+data.position);
					continue;
				}
			}
			go_door_path = "D" + string.Format("/wall{0:d2}", data.position);
			// Positions 19 and 24 are the corners of the left wall.
			is_corner_door = (((data.position-6-6-6)%6 == 0) || ((data.position-6-6-6)%6 == 1));
			SetDoorObject(data, go_door_path, is_corner_door);
		}
	}
	//----------------------------------------
	// ドアオブジェクトの生成.
	//----------------------------------------
	private void SetDoorObject(Seq_Adventure.DoorData data, string door_root_name, bool is_corner_door) {
		GameObject go_door = null;
		string quest_id = Seq_Adventure.current_quest_id;
		QuestData.Row quest_data = QuestData.getRowData( quest_id );
		int bg_id_dungeon = is_bonus_room ? HeroData.gameConfig.bonus_room_bg_id : quest_data.bg_id_dungeon;
		if (bg_id_dungeon > 0 && bg_id_dungeon <= this.go_room_prefabs.Length) {
			// A LOCK door that was passed through or opened uses the open prefab. This must be
			// tested before the plain LOCK branch, which would otherwise catch it.
			if (data.kind == MapData.DoorKind.OPEN ||
				(data.kind == MapData.DoorKind.LOCK &&
				 (data.state == MapData.DoorKind.PASSED_THROUGH ||
				  data.state == MapData.DoorKind.OPEN)
				 )
				) {
				go_door = is_corner_door ? this.go_door_prefabs_open_C [bg_id_dungeon - 1] : this.go_door_prefabs_open [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.LOCK) {
				go_door = is_corner_door ? this.go_door_prefabs_lock_C [bg_id_dungeon - 1] : this.go_door_prefabs_lock [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.BO_SHIELD ||
				data.kind == MapData.DoorKind.BO_SWORD ||
				data.kind == MapData.DoorKind.BO_BOW ||
				data.kind == MapData.DoorKind.BO_MAGIC_BOOK ||
				data.kind == MapData.DoorKind.BO_GUTS ||
				data.kind == MapData.DoorKind.BO_ORB ||
				data.kind == MapData.DoorKind.BO_HAZURE) {
				// All seven bonus door kinds share the bonus prefab.
				go_door = is_corner_door ? this.go_door_prefabs_bonus_C [bg_id_dungeon - 1] : this.go_door_prefabs_bonus [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.TREASURE) {
				go_door = is_corner_door ? this.go_door_prefabs_treasure_C [bg_id_dungeon - 1] : this.go_door_prefabs_treasure [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.START) {
				go_door = is_corner_door ? this.go_door_prefabs_start_C [bg_id_dungeon - 1] : this.go_door_prefabs_start [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.GOAL) {
				go_door = is_corner_door ? this.go_door_prefabs_goal_C [bg_id_dungeon - 1] : this.go_door_prefabs_goal [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.CLOSE) {
				// CLOSE uses the close prefab arrays.
				go_door = is_corner_door ? this.go_door_prefabs_close_C [bg_id_dungeon - 1] : this.go_door_prefabs_close [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.IRON) {
				go_door = is_corner_door ? this.go_door_prefabs_iron_C [bg_id_dungeon - 1] : this.go_door_prefabs_iron [bg_id_dungeon - 1];
			} else if (data.kind == MapData.DoorKind.MIND) {
				go_door = is_corner_door ? this.go_door_prefabs_mind_C [bg_id_dungeon - 1] : this.go_door_prefabs_mind [bg_id_dungeon - 1];
			}
		}
		// When no prefab was chosen nothing is replaced, so an invalid bg id or an unmatched kind
		// keeps whatever door the wall already has.
		if ( null != go_door && null != go_room3D) {
			// 親探す
			GameObject go_parent;
			go_parent = Util.Find(go_room3D, door_root_name, true);
			if ( null!=go_parent ) {
				// 既にあるドアのオブジェクトを削除
				foreach (Transform child in go_parent.transform) {
					// Existing children are removed first, so a redraw swaps the door rather than
					// stacking a second one.
					DestroyImmediate(child.gameObject);
				}
				GameObject go_door_tmp = NGUITools.AddChild( go_parent, go_door);
				// Position and scale are reset so the door sits exactly on the wall node.
				go_door_tmp.transform.localPosition = Vector3.zero;
				go_door_tmp.transform.localScale = Vector3.one;
			}
		}	
	}

	//----------------------------------------
	// ドアランプの点灯変更.
	//----------------------------------------
	private void ReSetDoorLight(Seq_Adventure.RoomData room) {
		// Only LOCK doors that were passed through or opened get their lamp set to OPEN; no other
		// lamp is changed here.
		foreach( Seq_Adventure.DoorData data in room.up_door ) {
			if( data.kind == MapData.DoorKind.LOCK ) {
				if( data.state == MapData.DoorKind.PASSED_THROUGH ||
				   data.state == MapData.DoorKind.OPEN ) {
					if( null!=floor_man ) {
						floor_man.ChangeDoorLight(data.position, MapData.DoorKind.OPEN);
					}
				}
			}
		}
		foreach( Seq_Adventure.DoorData data in room.right_door ) {
			if( data.kind == MapData.DoorKind.LOCK ) {
				if( data.state == MapData.DoorKind.PASSED_THROUGH ||
				   data.state == MapData.DoorKind.OPEN ) {
					if( null!=floor_man ) {
						floor_man.ChangeDoorLight(data.position, MapData.DoorKind.OPEN);
					}
				}
			}
		}
		foreach( Seq_Adventure.DoorData data in room.down_door ) {
			if( data.kind == MapData.DoorKind.LOCK ) {
				if( data.state == MapData.DoorKind.PASSED_THROUGH ||
				   data.state == MapData.DoorKind.OPEN ) {
					if( null!=floor_man ) {
						floor_man.ChangeDoorLight(data.position, MapData.DoorKind.OPEN);
					}
				}
			}
		}
		foreach( Seq_Adventure.DoorData data in room.left_door ) {
			if( data.kind == MapData.DoorKind.LOCK ) {
				if( data.state == MapData.DoorKind.PASSED_THROUGH ||
				   data.state == MapData.DoorKind.OPEN ) {
					if( null!=floor_man ) {
						floor_man.ChangeDoorLight(data.position, MapData.DoorKind.OPEN);
					}
				}
			}
		}
	}
}
