/*
 * Draws one room cell of the minimap. Init copies the room's door lists onto four parallel arrays
 * of door sprites, one array per side. It then picks a marker sprite for each floor panel and
 * switches between the searched and unsearched base graphics. The floor sprite array serves both
 * the panel markers and SetTeacherPos, which reads it as a grid six panels wide to place the
 * teacher marker.
 */
using UnityEngine;

public class MiniMapRoomManager : MonoBehaviour {

	public GameObject go_doors_root;

	/// <summary>
	/// Each side's array must hold at least as many sprites as the matching door list in the room
	/// data, since entries are addressed by their position in the list.
	/// </summary>
	public UISprite[] up_doors;
	public UISprite[] rg_doors;
	public UISprite[] dw_doors;
	public UISprite[] lf_doors;

	public GameObject floor_base_searched;
	public GameObject floor_base_un_searched;

	public UISprite[] floor;

	Seq_Adventure.RoomData room_data;
	bool show = false;

	public Transform tr_player;

	/// <summary>
	/// These are parallel tables indexed by the marker number that SetPanelSprite chooses: 1 is
	/// event, 2 is item, 3 is stairs and 4 is warp, with index 0 being the player sprite.
	/// </summary>
	string[] floor_sp_name = { "floor_player" , "floor_event" , "floor_item" , "floor_stairs" , "floor_warp" };
	float[] floor_sp_scale = { 3f , 3f , 1f , 1f , 1f };
	UIWidget.Pivot[] floor_sp_pivot = { UIWidget.Pivot.Center , UIWidget.Pivot.Center , UIWidget.Pivot.Center , UIWidget.Pivot.Center , UIWidget.Pivot.Center };

	int floor_index = -1;
	int room_x = -1;
	int room_y = -1;
	public void Init( Seq_Adventure.RoomData _room_data , int _floor_index , int _room_x , int _room_y , bool _show ) {

		floor_index = _floor_index;
		room_x = _room_x;
		room_y = _room_y;

		room_data = _room_data;
		show = _show;

		int index = 0;
		foreach( Seq_Adventure.DoorData dd in room_data.up_door ) {

			// NO_DOOR hides the slot. Any other kind shows it, drawn 8 high once passed through
			// and 6 high otherwise. The other three sides follow the same rule.
			if( dd.kind != MapData.DoorKind.NO_DOOR ) {
				up_doors[ index ].gameObject.SetActive( true );

				if( dd.state == MapData.DoorKind.PASSED_THROUGH ) {
					up_doors[ index ].height = 8;
				}else{
					up_doors[ index ].height = 6;
				}

			}else{
				up_doors[ index ].gameObject.SetActive( false );

			}

			index++;
		}

		index = 0;
		foreach( Seq_Adventure.DoorData dd in room_data.right_door ) {

			if( dd.kind != MapData.DoorKind.NO_DOOR ) {
				rg_doors[ index ].gameObject.SetActive( true );

				if( dd.state == MapData.DoorKind.PASSED_THROUGH ) {
					rg_doors[ index ].height = 8;
				}else{
					rg_doors[ index ].height = 6;
				}

			}else{
				rg_doors[ index ].gameObject.SetActive( false );

			}

			index++;
		}

		index = 0;
		foreach( Seq_Adventure.DoorData dd in room_data.down_door ) {

			if( dd.kind != MapData.DoorKind.NO_DOOR ) {
				dw_doors[ index ].gameObject.SetActive( true );

				if( dd.state == MapData.DoorKind.PASSED_THROUGH ) {
					dw_doors[ index ].height = 8;
				}else{
					dw_doors[ index ].height = 6;
				}

			}else{
				dw_doors[ index ].gameObject.SetActive( false );

			}

			index++;
		}

		index = 0;
		foreach( Seq_Adventure.DoorData dd in room_data.left_door ) {

			if( dd.kind != MapData.DoorKind.NO_DOOR ) {
				lf_doors[ index ].gameObject.SetActive( true );

				if( dd.state == MapData.DoorKind.PASSED_THROUGH ) {
					lf_doors[ index ].height = 8;
				}else{
					lf_doors[ index ].height = 6;
				}

			}else{
				lf_doors[ index ].gameObject.SetActive( false );

			}

			index++;
		}

		index = 0;
		// Panels map one to one onto the floor sprites, by position in floor_panels.
		foreach( Seq_Adventure.RoomFloorPanel fp in room_data.floor_panels ) {
			SetPanelSprite( fp , index , floor_index , room_x , room_y , show );

			index++;
		}

		// In a hidden room the door sprites keep their setup but their root is switched off, so
		// only the unsearched base shows.
		if( show ) {
			if( null != floor_base_searched ) { floor_base_searched.SetActive( true ); }
			if( null != floor_base_un_searched ) { floor_base_un_searched.SetActive( false ); }
			if( null != go_doors_root ) { go_doors_root.SetActive( true ); }

		}else{
			if( null != floor_base_searched ) { floor_base_searched.SetActive( false ); }
			if( null != floor_base_un_searched ) { floor_base_un_searched.SetActive( true ); }
			if( null != go_doors_root ) { go_doors_root.SetActive( false ); }
		}

	}

	void SetPanelSprite( Seq_Adventure.RoomFloorPanel _floor_panel , int _panel_index , int _floor_index , int _room_x , int _room_y , bool _show ) {
		// -1 means no marker. The first matching branch below sets the marker and skips the rest.
		int panel_sp_index = -1;

		// Uncleared events are marked even in rooms that are not shown. An EVENT panel never
		// reaches the item check, even after it is cleared.
		if( _floor_panel.panel_kind == MapData.RoomFloorPanelKind.EVENT ) {

			// クリアーしてない
			if( !AdventureEventManager.IsClearedRoomEvent( Seq_Adventure.current_quest_id , _floor_index , _room_x , _room_y ) ) {
				panel_sp_index = 1;
			}

		}else if( _show && _floor_panel.panel_kind == MapData.RoomFloorPanelKind.STAIR_U && _floor_panel.panel_state == MapData.RoomFloorPanelKind.STAIR_U ) { // 上り階段あり
			panel_sp_index = 3;	// floor_stairs

		}else if( _show && _floor_panel.panel_kind == MapData.RoomFloorPanelKind.STAIR_D && _floor_panel.panel_state == MapData.RoomFloorPanelKind.STAIR_D ) {// 下り階段あり
			panel_sp_index = 3;	// floor_stairs

		}else if( _show && _floor_panel.panel_kind == MapData.RoomFloorPanelKind.WARP_G && _floor_panel.panel_state == MapData.RoomFloorPanelKind.WARP_G ) {// ワープ緑
			panel_sp_index = 4;	// floor_warp

		}else if( _show && _floor_panel.panel_kind == MapData.RoomFloorPanelKind.WARP_B && _floor_panel.panel_state == MapData.RoomFloorPanelKind.WARP_B ) {// ワープ青
			panel_sp_index = 4;	// floor_warp

		}else if( _show && _floor_panel.panel_kind == MapData.RoomFloorPanelKind.WARP_R && _floor_panel.panel_state == MapData.RoomFloorPanelKind.WARP_R ) {// ワープ赤
			panel_sp_index = 4;	// floor_warp

		}else if( _show && _floor_panel.panel_kind == MapData.RoomFloorPanelKind.WARP_P && _floor_panel.panel_state == MapData.RoomFloorPanelKind.WARP_P ) {// ワープ紫
			panel_sp_index = 4;	// floor_warp

		}else if( _floor_panel.item.kind != ItemData.ITEM_KIND.TBOX_CLOSE ) {// アイテムあり
			// 今の仕様ではアイテムがあれば取得できる
			if( _floor_panel.item.state != ItemData.ITEM_KIND.TBOX_CLOSE ) {
				panel_sp_index = 2;	// floor_item
			}

		}

		if( 0 <= panel_sp_index ) {
			floor[ _panel_index ].gameObject.SetActive( true );
			floor[ _panel_index ].spriteName = floor_sp_name[ panel_sp_index ];
			// Event markers are drawn at scale 3; items, stairs and warps are drawn at scale 1.
			floor[ _panel_index ].transform.localScale = new Vector3( floor_sp_scale[ panel_sp_index ] , floor_sp_scale[ panel_sp_index ] , 1f );
			floor[ _panel_index ].pivot = floor_sp_pivot[panel_sp_index];
		}else{
			floor[ _panel_index ].gameObject.SetActive( false );
		}
	}

	public void SetTeacherPos( int _pos_x , int _pos_y ) {
		if( null != tr_player ) {
			// Panels are laid out six per row, so the tile x=2, y=1 reads floor[8]. The marker
			// copies that sprite's world position.
			tr_player.position = floor[ _pos_y*6 + _pos_x ].transform.position;
			tr_player.gameObject.SetActive(true);
		}
	}

	public void EraseTeacherPos( int _pos_x , int _pos_y ) {
		if( null != tr_player ) {
			// The marker is a single transform per room, so hiding it clears whichever tile it was
			// on.
			tr_player.gameObject.SetActive(false);
		}
	}
}
