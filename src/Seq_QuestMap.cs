/*
 * Drives the quest map. A player model is placed on a map texture, and the map and a scale
 * transform glide toward targets set by MovePosition, after which the player walks to its own
 * target. InitQuestSelect and InitQuestResult are the two entry points; each calls Init first,
 * then places the view and opens the matching popup. Master data coordinates are turned into model
 * positions by PlayerPos and into map offsets by ScrollPos.
 */
using UnityEngine;
using System;

public class Seq_QuestMap : SeqBase
{

	public Transform scale;
	public UITexture mapTex;
	public Transform playerBase;

	private Vector2 mapSize;
	private Transform tfMAP;
	private ModelManager player;

	public AreaData.Row nowArea { get; set; }
	public QuestData.Row nowQuest { get; set; }

	// Popup
	private Pop_AreaSelect areaSelect;
	private Pop_QuestResult questResult;
	private Pop_MemoryQuest memoryQuest;

	/// <summary>
	/// Must run before any move, since MovePosition and SkipPosition use player and tfMAP.
	/// mapTarget starts at the map's current position, so nothing moves yet.
	/// </summary>
	private void Init() {
		CardDataLoaderManager.Instance.UnloadCardSet();
		player = ModelManager.Generate("H002", playerBase, true, false );
		player.slope = Quaternion.AngleAxis( -20, Vector3.right );
		player.scale = new Vector3(75,75,75);
		// マップ座標設定
		tfMAP = mapTex.transform;
		mapSize = mapTex.localSize;
		mapTarget = tfMAP.localPosition;
	}

	public void InitQuestSelect()
	{
		main.Instance.ShowTopStatus(true);
		main.Instance.ShowBottomMenu(true);

		Init();
		AreaData.UpdateOpenList();
		MoveStartPosition();
		SkipPosition();
		main.Instance.ShowBottomMenu();

		// A pending memory quest opens the MemoryQuest popup instead of area selection. Any popup
		// of the same type that is still open is closed first, so only one remains.
		string memoryQuestName = QuestData.GetStartMemoryQuest();
		if( !string.IsNullOrEmpty(memoryQuestName) ){
			nowQuest = QuestData.getRowData(memoryQuestName);
			SeqPopup[] sameTypePopups = SequenceManager.Instance.GetPopups("MemoryQuest");
			foreach (SeqPopup popup in sameTypePopups) {
				Debug.LogWarning("another [MemoryQuest] popup is opened!");
				popup.CloseImmediate();
			}
			memoryQuest = SequenceManager.Instance.OpenPopupFromSeqBase("MemoryQuest", new Vector3(0,0,0), (SeqBase)this).GetComponent<Pop_MemoryQuest>();
			memoryQuest.parent = this;
		}else{
			SeqPopup[] sameTypePopups = SequenceManager.Instance.GetPopups("AreaSelect");
			foreach (SeqPopup popup in sameTypePopups) {
				Debug.LogWarning("another [AreaSelect] popup is opened!");
				popup.CloseImmediate();
			}
			areaSelect = SequenceManager.Instance.OpenPopupFromSeqBase("AreaSelect", new Vector3(0,0,0), (SeqBase)this).GetComponent<Pop_AreaSelect>();
			areaSelect.parent = this;
		}
	}

	public void InitQuestResult()
	{
		main.Instance.ShowBottomMenu(false,true);
		main.Instance.ShowTopStatus(false);

		Init();
		// On the result screen the player is hidden and the view jumps straight to the previous
		// quest's area, or to the start position when there is none.
		player.gameObject.SetActive(false);
		SetPrevQuest();
		questResult = SequenceManager.Instance.OpenPopupFromSeqBase("QuestResult", new Vector3(0,0,0), (SeqBase)this).GetComponent<Pop_QuestResult>();
		questResult.Init(this);
	}

	public void MoveStartPosition()
	{
		MapPosition startPos = MasterConverter.StrToMapPosition( HeroData.gameConfig.default_map_position );
		MovePosition( startPos.pos,startPos.pos,startPos.scale );
	}

	private void SetPrevQuest()
	{
		nowQuest = SaveDataManager.getPrevQuest();
		if( nowQuest == null ) {
			MoveStartPosition();
		}else{
			nowArea = AreaData.getRowData( nowQuest.quest_type, nowQuest.area_id );
			MovePosition( nowArea.position, nowArea.position, nowArea.camera_scale );
		}
		SkipPosition();
	}

	/// <summary>
	/// Jumps map and scale to their targets and clears their motion, then puts the player on its
	/// target facing 180 degrees; plMoving is left unchanged.
	/// </summary>
	public void SkipPosition()
	{
		tfMAP.localPosition = mapTarget;
		mapMoving = Vector3.zero;

		scale.localScale = scaleTarget;
		scaling = Vector3.zero;

		player.pos = plTarget;
		player.rot = Quaternion.AngleAxis( 180, Vector3.up );
	}

	public void SkipPlayerPosition()
	{
		player.pos = plTarget;
		player.rot = Quaternion.AngleAxis( 180, Vector3.up );
	}

	#region ScrollView関係
	// 目標座標
	private Vector3 mapTarget;
	private Vector3 plTarget;
	private Vector3 scaleTarget;

	// 移動値
	private Vector3 mapMoving;
	private Vector3 plMoving;
	private Vector3 scaling;

	/// <summary>
	/// True while the map or the scale is still moving; the player waits for this to become false
	/// before walking.
	/// </summary>
	public bool IsMapMoving
	{
		get {
			return mapMoving != Vector3.zero || scaling != Vector3.zero;
		}
	}

	public bool IsPlayerMoving
	{
		get {
			return plMoving != Vector3.zero;
		}
	}

	/// <summary>
	/// plpos and mappos are master data coordinates, and scale is reduced to 80 percent. Each frame
	/// the player moves 1 unit, the map moves 30 units and the scale moves one fifteenth of the
	/// starting gap. For example, a scale change from 1.0 to 1.6 takes 15 steps of 0.04.
	/// </summary>
	public void MovePosition( Vector2 plpos, Vector2 mappos, float scale )
	{
		scale *= 0.8f;
		plpos = PlayerPos(plpos);
		mappos = ScrollPos( PlayerPos(mappos) );
		// プレイヤー座標セット
		Vector3 beforePos = player.pos;
		plTarget = plpos;
		if( plTarget != beforePos ){
			plMoving = ( plTarget - beforePos );
			plMoving = plMoving.normalized*1;
		}else{
			plMoving = Vector3.zero;
		}

		// マップ座標セット
		beforePos = tfMAP.localPosition;
		mapTarget = mappos;
		if( mapTarget != beforePos ){
			mapMoving = ( mapTarget - beforePos );
			mapMoving = mapMoving.normalized*30;
		}else{
			mapMoving = Vector3.zero;
		}

		// スケールセット
		beforePos = this.scale.localScale;
		scaleTarget = new Vector3(scale,scale,1);
		if( scaleTarget != beforePos ){
			scaling = scaleTarget - beforePos;
			scaling = scaling.normalized*(scaling.magnitude/15);
		}else{
			scaling = Vector3.zero;
		}

		// With no map or scale change the player's walk starts at once; otherwise Update starts it
		// when both have finished.
		if( scaling==Vector3.zero && mapMoving==Vector3.zero ){
			WarpPlayer();
		}

	}

	// 移動(モデルの座標)
	private Vector2 PlayerPos( Vector2 csvPos )
	{
		// Converts to a position relative to the map center at double size, then flips y. With
		// mapSize (1000,800) and csvPos (100,50) this gives (-500+200, -400+100) = (-300,-300),
		// flipped to (-300,300).
		Vector2 pos = -mapSize/2 + csvPos*2;
		pos.y = -pos.y; // 他はデフォだけど今回中心がPivotになっているためyだけ上下非対象
		return pos;
	}
	// マップの座標変換
	private Vector2 ScrollPos( Vector2 playerPos )
	{
		// The map is shifted by the negated player position, which puts that point at the center
		// of the view.
		Vector2 pos = -playerPos;
		return pos;
	}

	protected override void Update()
	{
		base.Update();
		if( mapMoving != Vector3.zero ){
			// Map and scale each step until the remaining distance is no longer than one step,
			// then snap to the target; whichever of the two finishes last calls WarpPlayer.
			if( (mapTarget-tfMAP.localPosition).sqrMagnitude > mapMoving.sqrMagnitude ){
				tfMAP.localPosition = tfMAP.localPosition + mapMoving;
			}else{
				tfMAP.localPosition = mapTarget;
				mapMoving = Vector3.zero;
				if( scaling==Vector3.zero ){
					WarpPlayer();
				}
			}
		}
		if( scaling != Vector3.zero ){
			if( (scaleTarget-scale.localScale).sqrMagnitude > scaling.sqrMagnitude ){
				scale.localScale = scale.localScale + scaling;
			}else{
				scale.localScale = scaleTarget;
				scaling = Vector3.zero;
				if( mapMoving==Vector3.zero ){
					WarpPlayer();
				}
			}
		}
		// The player walks only after map and scale have stopped; on arrival it faces 180 degrees
		// and its animation stops.
		if( plMoving != Vector3.zero && !IsMapMoving ){
			if( (plTarget-player.pos).sqrMagnitude > plMoving.sqrMagnitude ){
				player.pos = player.pos + plMoving;
			}else{
				player.pos = plTarget;
				player.rot = Quaternion.AngleAxis( 180, Vector3.up );
				plMoving = Vector3.zero;

				player.StopAnim();
			}
		}
	}

	private void WarpPlayer()
	{
		// backSize is the visible area in map space: the normalized screen size divided by the
		// target scale, centered on the negated map target.
		Rect backSize = new Rect(0,0,AspectLayout.NormalizedWidth/scaleTarget.x,AspectLayout.NormalizedHeight/scaleTarget.y);
		backSize.center = -mapTarget;
		if( plMoving==Vector3.zero ){ return; }
		// Faces the walking direction; Atan2 of x over y gives the angle around the up axis.
		player.rot = Quaternion.AngleAxis( Mathf.Atan2(plMoving.x,plMoving.y)*Mathf.Rad2Deg, Vector3.up );
		player.StartAnim( ModelAnim.Walk );
		// If the next step leaves the visible area, the player is advanced along its path until it
		// is inside again and then moved back one step, so the visible walk begins at the edge of
		// the view. If the target is reached first, the walk ends there.
		if( !backSize.Contains(player.pos+plMoving) ){
			do{
				if( (plTarget-player.pos).sqrMagnitude > plMoving.sqrMagnitude ){
					player.pos = player.pos + plMoving;
				}else{
					player.pos = plTarget;
					plMoving = Vector3.zero;
					player.rot = Quaternion.AngleAxis( 180, Vector3.up );
					player.StopAnim();
					break;
				}
			}while( !backSize.Contains(player.pos) );
			player.pos = player.pos - plMoving;
		}
	}
	#endregion

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Any MemoryQuest popup that is still open is closed when the map is destroyed.
		SeqPopup[] popups = SequenceManager.Instance.GetPopups("MemoryQuest");
		foreach (SeqPopup popup in popups) {
			Debug.LogWarning("another [MemoryQuest] popup is opened!");
			popup.CloseImmediate();
		}
	}
}
