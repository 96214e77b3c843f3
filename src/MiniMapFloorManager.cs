/*
 * Builds one floor of the minimap. Init spawns a room object from the prefab for every real room
 * in the floor data, places it on a grid and stores it under the key y*10+x. ReInitRooms refreshes
 * those same objects from the stored floor data. The teacher-position calls forward a room-local
 * tile to the matching room's manager. Init must run first, since the other methods depend on the
 * stored data and dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniMapFloorManager : MonoBehaviour {

	public const float ROOM_CELL_WIDTH = 58.8f;
	public const float ROOM_CELL_HEIGHT = 58.8f;

	public GameObject prefab_room;

	public GameObject go_bg_root;
	public GameObject go_rooms_root;

	Seq_Adventure.FloorData floor_data;

	/// <summary>
	/// Room objects are stored under the key y*10+x, so the room at x=3, y=2 is stored under 23.
	/// </summary>
	Dictionary<int,GameObject> go_room_list = new Dictionary<int, GameObject>();

	int floor_index = -1;

	public void Init( Seq_Adventure.FloorData _floor_data , int _floor_index ) {

		floor_index = _floor_index;
		floor_data = _floor_data;

		// Only the lookup is cleared here; room objects already under go_rooms_root stay in the
		// hierarchy.
		go_room_list.Clear();

		if( null != prefab_room ) {

			foreach( Seq_Adventure.RoomData rd in floor_data.mapData ) {

				if( rd != null && rd.room_kind != MapData.RoomKind.NO_ROOM ) {// ルームを作成する（プレハブをもとに）

					GameObject go_room = NGUITools.AddChild( go_rooms_root , prefab_room );
					go_room.name = "room_y" + rd.y.ToString("d3") + "_x" + rd.x.ToString("d3");

					Vector2 vec_room_cell_pos = GetRoomCellPos( rd.x , rd.y );

					Vector3 lpos = go_room.transform.localPosition;
					// The grid position is cut to whole units. For x=3 the position is 176.4,
					// stored as 176. For y=2 it is -117.6, stored as -117.
					lpos.x = (int)vec_room_cell_pos.x;
					lpos.y = (int)vec_room_cell_pos.y;
					go_room.transform.localPosition = lpos;

					go_room_list.Add( ( rd.y * 10 + rd.x ) , go_room );

					MiniMapRoomManager mmrm = go_room.GetComponent<MiniMapRoomManager>();
					if( null != mmrm ) {
						// A room shows its full content once it has been searched, or in every
						// room when the teacher has the map.
						mmrm.Init( rd , floor_index , rd.x , rd.y , rd.room_state == Seq_Adventure.RoomState.SEARCHED || TeacherData.HaveMap );
					}

					go_room.SetActive(true);
				}
			}

		}
	}

	public void ReInitRooms() {

		if( floor_data != null ) {
			foreach( Seq_Adventure.RoomData rd in floor_data.mapData ) {

				if( rd != null && rd.room_kind != MapData.RoomKind.NO_ROOM ) {

					// This looks up the object that Init created for the same room, so the floor
					// data must still hold the same rooms.
					MiniMapRoomManager mmrm = go_room_list[ (rd.y*10 + rd.x) ].GetComponent<MiniMapRoomManager>();
					if( null != mmrm ) {
						mmrm.Init( rd , floor_index , rd.x , rd.y , rd.room_state == Seq_Adventure.RoomState.SEARCHED || TeacherData.HaveMap );
					}

					go_room_list[ (rd.y*10 + rd.x) ].SetActive(true);
				}
			}
		}
	}

	public void SetTeacherPos( int _room_x , int _room_y , int _pos_x , int _pos_y ) {
		if( null != go_room_list[ _room_y * 10 + _room_x ] ) {
			MiniMapRoomManager mmrm = (go_room_list[ _room_y * 10 + _room_x ]).GetComponent<MiniMapRoomManager>();
			if( null != mmrm ) {
				mmrm.SetTeacherPos( _pos_x , _pos_y );
			}
		}
	}

	public void EraseTeacherPos( int _room_x , int _room_y , int _pos_x , int _pos_y ) {
		// Negative coordinates return early, before the dictionary lookup is reached.
		if( 0 <= _room_x && 0 <= _room_y && 0 <= _pos_x && 0 <= _pos_y && null != go_room_list[ _room_y * 10 + _room_x ] ) {
			MiniMapRoomManager mmrm = (go_room_list[ _room_y * 10 + _room_x ]).GetComponent<MiniMapRoomManager>();
			if( null != mmrm ) {
				mmrm.EraseTeacherPos( _pos_x , _pos_y );
			}
		}
	}

	Vector2 GetRoomCellPos( int _room_x , int _room_y ) {
		// Rows grow downward: y is negated, so row 1 sits one cell (58.8) below row 0.
		return new Vector2( _room_x * ROOM_CELL_WIDTH , -( _room_y * ROOM_CELL_HEIGHT ) );
	}
}
