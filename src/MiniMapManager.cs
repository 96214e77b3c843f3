/*
 * Drives the minimap panel. Init builds one floor child for each floor in the dungeon data and
 * shows the first. It then marks the teacher's current position, which leaves only the teacher's
 * floor visible. The panel rests at 0.3 scale over a button, tweens its position and scale to full
 * size when opened, and tweens back when closed. The status field follows these animations, so
 * clicks during a tween are ignored. Positions are converted between the button's camera, the main
 * camera and the parent's local space.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniMapManager : MonoBehaviour {

	const float closed_width = 0.3f;
	const float closed_height = 0.3f;
	const float opened_width = 1.0f;
	const float opened_height = 1.0f;

	const float open_close_duration = 0.4f;

	public GameObject prefab_floor;

	Seq_Adventure.DungeonData dungeon_data;

	/// <summary>
	/// is_open becomes true only when the opening tween ends, but it becomes false as soon as Close
	/// starts, so Open can run again during the closing animation.
	/// </summary>
	bool is_open = false;

	enum STATUS {
		CLOSED,
		OPENING,
		OPENED,
		CLOSING
	};

	STATUS status = STATUS.CLOSED;

	public Transform tr_button;

	public Camera camera_button;

	List<GameObject> go_floor_list = new List<GameObject>();

	/// <summary>
	/// These hold the last position passed to SetTeacherPos, so the marker can be erased from that
	/// floor on the next call; -1 means no position has been set yet.
	/// </summary>
	int current_teach_F = -1;
	int current_teach_roomX = -1;
	int current_teach_roomY = -1;
	int current_teach_floorX = -1;
	int current_teach_floorY = -1;

	public bool IsOpen { get { return is_open; } }

	void Update() {

	}

	public void Init( Seq_Adventure.DungeonData _dungeon_data ) {
		dungeon_data = _dungeon_data;

		is_open = false;
		status = STATUS.CLOSED;

		transform.position = GetClosedPosition();
		transform.localScale = new Vector3(closed_width , closed_height , 1.0f);

		if( null != prefab_floor ) {
			// Counting starts at 1 for the object name (floor001), but floors are passed 0-based
			// as index-1.
			int index = 1;
			foreach( Seq_Adventure.FloorData fd in dungeon_data.floorList ) {

				GameObject go_floor = NGUITools.AddChild( this.gameObject , prefab_floor );

				go_floor.name = "floor" + index.ToString("d3");

				go_floor_list.Add( go_floor );

				MiniMapFloorManager mmfm = go_floor.GetComponent<MiniMapFloorManager>();
				if( null != mmfm ) {
					mmfm.Init( fd , (index-1) );
				}

				if( (index-1) == 0 ) {
					go_floor.SetActive(true);
				}else{
					go_floor.SetActive(false);
				}

				index++;
			}

			SetTeacherPos( TeacherData.TeachF , TeacherData.TeachRoomX , TeacherData.TeachRoomY , TeacherData.TeachPosX , TeacherData.TeachPosY );
		}

		gameObject.SetActive(true);

		// The closed position is applied again once, 0.1 seconds later, using the button's
		// position at that moment.
		StartCoroutine( SetPosition() );

	}

	IEnumerator SetPosition() {
		yield return new WaitForSeconds( 0.1f );
		transform.position = GetClosedPosition();
	}

	public void ReInitRooms() {
		if( null != go_floor_list ) {
			foreach( GameObject go in go_floor_list ) {
				MiniMapFloorManager mmfm = go.GetComponent<MiniMapFloorManager>();
				if( null != mmfm ) {
					mmfm.ReInitRooms();
				}
			}
		}
	}

	public void SetTeacherPos( int _floor , int _room_x , int _room_y , int _pos_x , int _pos_y ) {
		int index = 0;
		foreach( GameObject go in go_floor_list ) {

			// Erasing runs before setting, so when both refer to the same floor the marker is
			// hidden and then shown at the new tile.
			if( index == current_teach_F ) {

				MiniMapFloorManager mmfm = go.GetComponent<MiniMapFloorManager>();
				if( null != mmfm ) {
					mmfm.EraseTeacherPos( current_teach_roomX , current_teach_roomY , current_teach_floorX , current_teach_floorY );
				}
			}

			if( index == _floor ) {

				MiniMapFloorManager mmfm = go.GetComponent<MiniMapFloorManager>();
				if( null != mmfm ) {
					mmfm.SetTeacherPos( _room_x , _room_y , _pos_x , _pos_y );
				}

				// Only the floor that holds the teacher stays active; each other floor object is
				// hidden.
				go.SetActive(true);
			}else{
				go.SetActive(false);
			}

			index++;
		}

		current_teach_F = _floor;
		current_teach_roomX = _room_x;
		current_teach_roomY = _room_y;
		current_teach_floorX = _pos_x;
		current_teach_floorY = _pos_y;
	}

	public void Open() {
		if( !is_open ) {
			open( GetOpenedPosition() );
		}
	}

	public void Open( Vector3 _start_pos_w ) {

		if( !is_open ) {
			open( _start_pos_w );
		}
	}

	void open(  Vector3 _start_pos_w ) {

		// SE再生
		SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se043 , false );

		// The panel snaps to the closed pose first, so each opening animation starts from the
		// button, whatever pose an unfinished closing tween left behind.
		transform.position = GetClosedPosition();
		transform.localScale = new Vector3(closed_width , closed_height , 1.0f);

		// The target arrives in world space and is converted to the parent's local space for the
		// position tween.
		Vector3 lpos = transform.parent.InverseTransformPoint( _start_pos_w );

		TweenPosition.Begin( this.gameObject , open_close_duration , lpos );
		UITweener tw = TweenScale.Begin ( this.gameObject , open_close_duration , new Vector3(opened_width , opened_height , 1.0f) );
		status = STATUS.OPENING;

		// Only the scale tween's finish callback updates state; both tweens run for the same 0.4
		// seconds.
		tw.SetOnFinished( () => {
			is_open = true;
			status = STATUS.OPENED;
		});

	}

	public void Close() {

		if( is_open ) {

			// SE再生
			SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se044 , false );

			Vector3 tgt_pos = GetClosedPosition();

			tgt_pos = transform.parent.InverseTransformPoint( tgt_pos );

			TweenPosition.Begin( this.gameObject , open_close_duration , tgt_pos );
			UITweener tw = TweenScale.Begin ( this.gameObject , open_close_duration , new Vector3(closed_width , closed_height , 1.0f) );
			status = STATUS.CLOSING;

			tw.SetOnFinished( () => {
				status = STATUS.CLOSED;
			});

			is_open = false;
		}
	}

	void OnClick() {

		// Clicks while OPENING or CLOSING match neither branch and do nothing. A closed map does
		// not open itself here; the click is handed to the adventure sequence.
		if( status == STATUS.CLOSED ) {
			Seq_Adventure.Instance.OnClickMiniMapButton();
		}else if( status == STATUS.OPENED ) {
			Close();

			Seq_Adventure.Instance.OnMiniMapClose();
		}
	}

	Vector3 GetOpenedPosition( ) {

		// Both coordinates are half the screen width: the centre of the character camera's square view at the
		// bottom of the screen, where the dungeon's popups open too.
		Vector3 tgt = new Vector3( AspectLayout.ScreenWidth / 2.0f , AspectLayout.ScreenWidth / 2.0f , 0f );
		return main.Instance.main_camera.ScreenToWorldPoint( tgt );

	}

	Vector3 GetClosedPosition( ) {

		// The button's world position is projected to the screen through the button's camera, then
		// back into world space through the main camera, so the panel lands over the button even
		// though two cameras are involved.
		Vector3 tgt = camera_button.WorldToScreenPoint( new Vector3( tr_button.position.x , tr_button.position.y , 0f ) );
		return main.Instance.main_camera.ScreenToWorldPoint( tgt );

	}

}
