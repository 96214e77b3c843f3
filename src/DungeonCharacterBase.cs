/*
 * Places and animates a 3D character model on a grid of square panels. CreateModel spawns the
 * model through ModelManager and stores its root and its foot object "pos&slope", which every
 * later position change moves. SetModelPosition turns room and panel indices into a local
 * position, and SetModelRot maps a MOVE_DIR to a yaw angle plus a fixed tilt. WalkOneGrid is a
 * coroutine that turns the model, tweens the foot object one panel in that direction and disables
 * the tween while paused. CreateModel must run first, since the position and walk methods use
 * go_position without a null check.
 */
using UnityEngine;
using System.Collections;

public class DungeonCharacterBase : PauseableObject
{
	#region Const

	/// <summary>
	/// Panelの幅
	/// </summary>
	public const float panel_width = 1.08f;// 10=1080

	/// <summary>
	/// Panelの高さ
	/// </summary>
	public const float panel_height = 1.08f;// 10=1080

	/// <summary>
	/// PanelPosition左上
	/// </summary>
	public const float panel_top_left_pos_x = 2.68f;

	/// <summary>
	/// PanelPosition左上
	/// </summary>
	public const float panel_top_left_pos_y = -3.78f;

	/// <summary>
	/// キャラクター移動時間.
	/// </summary>
	public const float PANEL_MOVE_DURATION = 0.2f;// 秒


	/// <summary>
	/// 移動
	/// </summary>
	public enum MOVE_DIR
	{
		/// <summary>
		/// SetModelPosition casts a plain int to this enum, so the order is the numbering: 0 is
		/// STOP, 1 to 4 are UP, RIGHT, DOWN, LEFT, and 5 to 8 are the diagonals.
		/// </summary>
		STOP,
		UP,
		RIGHT,
		DOWN,
		LEFT,
		UP_RIGHT,
		DOWN_RIGHT,
		DOWN_LEFT,
		UP_LEFT
	}

	#endregion

	/// <summary>
	/// モデルのルートオブジェクト.
	/// </summary>
	protected GameObject go_character_root;

	/// <summary>
	/// モデルの足元の座標.
	/// </summary>
	protected GameObject go_position;


	/// <summary>
	/// モデルマネージャー.
	/// </summary>
	protected ModelManager model_man;

	/// <summary>
	/// モデルマネージャーのプロパティ
	/// </summary>
	public ModelManager ModelMan { get { return model_man; } }

	protected virtual void Start()
	{
		base.Start();
	}
	
	protected virtual void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// モデルを生成.
	/// </summary>
	/// <param name="_go_parent">親のGameObject</param>
	/// <param name="_model_name">モデル名</param>
	/// <param name="_use_lantarel">線画を使うかどうか</param>
	protected void CreateModel(GameObject _go_parent, string _model_name, bool _use_lantarel)
	{
		// Base orientation for the generated model: 180 degrees about the up axis, then 90 degrees
		// about Vector3.left, since Unity applies a quaternion product right to left.
		Quaternion q_rot = Quaternion.AngleAxis(90f, Vector3.left)
			* Quaternion.AngleAxis(180f, Vector3.up);

		model_man = ModelManager.Generate( _model_name
		                                 , _go_parent.transform
		                                 , q_rot
		                                 , true
		                                 , true
		                                 , _use_lantarel
		                                 );

		if (null != model_man) {
			if (null != model_man.equipCtrl) {
				model_man.equipCtrl.Init(true, false);
			}
			// A uniform 0.7 scale and the DungeonChara layer are set on every model this base
			// creates.
			model_man.scale = new Vector3(0.7f, 0.7f, 0.7f);
			Util.ChangeLayersRecursively(model_man.transform, "DungeonChara");

			go_character_root = model_man.gameObject;
			
			// The foot object, not the root, is what SetModelPosition and WalkOneGrid move.
			go_position = Util.Find(model_man.gameObject, "pos&slope", true);
		}

		// 線画の太さを変更
		LantarelController[] Su_scripts = (null != model_man) ? model_man.gameObject.GetComponentsInChildren<LantarelController>() : null;
		// GetComponentsInChildren returns an array, possibly empty, so this is null only when no
		// model was generated.
		if (Su_scripts != null)
		{
			foreach (LantarelController script in Su_scripts)
			{
				script.SetInkSize(0.5f);
			}
		}
	}

	/// <summary>
	/// モデルの位置を設定.
	/// </summary>
	/// <param name="pos_x">Pos x.</param>
	/// <param name="pos_y">Pos y.</param>
	protected void SetModelPosition(int room_x, int room_y, int pos_x, int pos_y, int dir)
	{
		// Starting from the current local position keeps its y unchanged; only x and z are
		// recomputed.
		Vector3 pos_world = go_position.transform.localPosition;

		// Panel columns run toward negative x and rows toward positive z, and each room shifts by
		// 10 units; e.g. room (1,0), panel (2,3) gives x = 2.68 - 2.16 - 10 = -9.48 and z = -3.78
		// + 3.24 = -0.54.
		pos_world.x = panel_top_left_pos_x - pos_x * panel_width;
		pos_world.z = panel_top_left_pos_y + pos_y * panel_height;
		pos_world.x -= room_x * 10f;
		pos_world.z += room_y * 10f;

		go_position.transform.localPosition = pos_world;
		SetModelRot((MOVE_DIR)dir);
	}

	/// <summary>
	/// モデルの向きを設定.
	/// </summary>
	/// <param name="_dir">_dir.</param>
	protected void SetModelRot(MOVE_DIR _dir)
	{
		Vector3 rot = Vector3.zero;
		// Yaw steps by 45 degrees, with DOWN at 0; STOP returns before touching the model, so it
		// keeps its current facing.
		switch(_dir) {
			case MOVE_DIR.UP:		rot.y = 180f;	break;
			case MOVE_DIR.UP_RIGHT:	rot.y = 225f;	break;
			case MOVE_DIR.RIGHT:	rot.y = 270f;	break;
			case MOVE_DIR.DOWN_RIGHT:
				rot.y = 315f;
				break;
				
			case MOVE_DIR.DOWN: rot.y = 0f;  break;
			case MOVE_DIR.DOWN_LEFT:
				rot.y = 45f;
				break;
				
			case MOVE_DIR.LEFT:
				rot.y = 90f;
				break;
				
			case MOVE_DIR.UP_LEFT:
				rot.y = 135f;
				break;
				
			case MOVE_DIR.STOP:
				return;
		}

		if (null != model_man) {
			// The -60 degree tilt about x is applied again on every turn, together with the new
			// yaw.
			model_man.slope = Quaternion.AngleAxis(-60f, Vector3.right);
			model_man.rot = Quaternion.AngleAxis(rot.y, Vector3.up);
		}
	}

	/// <summary>
	/// 1グリッド歩く.
	/// </summary>
	/// <param name="_dir">_dir.</param>
	protected IEnumerator WalkOneGrid(MOVE_DIR _dir, bool _is_walk, float _duration = PANEL_MOVE_DURATION)
	{
		// Turning happens first, so a STOP request only calls SetModelRot and moves nothing.
		SetModelRot(_dir);
		
		// Grid deltas use y = -1 for UP; the target below flips x into world space, matching
		// SetModelPosition.
		Vector2 pos = Vector2.zero;
		switch(_dir) {
		case MOVE_DIR.UP:			pos = new Vector2(0f, -1f);		break;
		case MOVE_DIR.UP_RIGHT:	pos = new Vector2(1f, -1f);		break;
		case MOVE_DIR.RIGHT:		pos = new Vector2(1f, 0f);		break;
		case MOVE_DIR.DOWN_RIGHT:	pos = new Vector2(1f, 1f);		break;
		case MOVE_DIR.DOWN:		pos = new Vector2(0f, 1f);		break;
		case MOVE_DIR.DOWN_LEFT:	pos = new Vector2(-1f, 1f);		break;
		case MOVE_DIR.LEFT:		pos = new Vector2(-1f, 0f);		break;
		case MOVE_DIR.UP_LEFT:	pos = new Vector2(-1f, -1f);	break;
		case MOVE_DIR.STOP:		pos = new Vector2(0f, 0f);		break;
		}
		
		bool is_finished = false;

		// 停止の場合は移動しない
		if (_dir != MOVE_DIR.STOP) {

			if (_is_walk) {
				EventWalkStart();
			} else {
				EventRunStart();
			}


			// The target is one panel from the current foot position, so consecutive calls chain
			// step by step.
			Vector3 pos_to = new Vector3(go_position.transform.localPosition.x - pos.x * panel_width
			                            , go_position.transform.localPosition.y
			                            , go_position.transform.localPosition.z + pos.y * panel_height
			                            );

			var duration = _duration;
			
			float distance = Vector2.Distance(new Vector2(pos_to.x, pos_to.z), new Vector2(go_position.transform.localPosition.x, go_position.transform.localPosition.z));
			// A diagonal step is 1.08 times the square root of 2, about 1.53, so the duration
			// becomes 0.2 x 1.414, about 0.28 s, keeping the speed of a straight step.
			if (panel_width < distance) {
				duration *= distance / panel_width;
			}

			UITweener tw = TweenPosition.Begin(go_position, duration, pos_to);
			// The tween's finish callback is the only way the loop below ends.
			tw.SetOnFinished(() => is_finished = true);
			
			while(!is_finished) {
				// Checked every frame, so the tween resumes from where it stopped once the pause
				// ends.
				if (IsPause) {
					tw.enabled = false;
				} else {
					tw.enabled = true;
				}
				yield return null;	// 1フレーム待つ
			}

			// 移動待機アニメーション.
			EventWalkStop();
		}
	}

	/// <summary>
	/// 移動開始.
	/// </summary>
	protected virtual void WalkStart()
	{
		if (null != model_man) {
			model_man.StartAnim(ModelAnim.AdventureWalk);
		}
	}
	
	/// <summary>
	/// 移動停止.
	/// </summary>
	protected virtual void WalkStop()
	{
		if (null != model_man) {
			model_man.StartAnim(ModelAnim.AdventureWait);
		}
	}
	
	/// <summary>
	/// 移動開始（イベント）.
	/// </summary>
	protected virtual void EventWalkStart()
	{
		if (null != model_man) {
			model_man.StartAnim(ModelAnim.Walk);
		}
	}
	
	/// <summary>
	/// 移動開始（ダッシュ移動）.
	/// </summary>
	protected virtual void EventRunStart()
	{
		if (null != model_man) {
			model_man.StartAnim(ModelAnim.EventRun);
		}
	}

	/// <summary>
	/// 移動停止（イベント）.
	/// </summary>
	protected virtual void EventWalkStop()
	{
		if (null != model_man) {
			model_man.StartAnim(ModelAnim.Wait);
		}
	}
}
