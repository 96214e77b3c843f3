using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The guide walking the dungeon rooms: its model on the panel grid (teacherData) and, in statics,
/// where it stands (floor, room, panel), its combo and what it carries for the run.
/// </summary>
public class TeacherData : DungeonCharacterBase
{
	public class AdventureTeacherData
	{
		public int hammerCount = 0;
		public int hammerCountMax = 3;
		public int keyCount = 0;
		public int keyCountMax = 3;
		public int keyIronCount = 0;
		public int keyIronCountMax = 1;
		public int keyMindCount = 0;
		public int keyMindCountMax = 1;
		public int BigHeartCount = 0;
		public int BigHeartCountMax = 3;
		public int stepNow = 0;
		public int stepLimit = 10;
	}

	public static AdventureTeacherData adventureTeacherData = new AdventureTeacherData();
	public static TeacherData teacherData = null;

	public static int TeachF, TeachRoomX, TeachRoomY, TeachPosX, TeachPosY;
	public static int Combo, LastCombo;
	public static bool HaveMap;

	/// <summary>
	/// At the start of a run: nothing carried, no combo, no map, standing nowhere yet.
	/// </summary>
	public static void InitData()
	{
		adventureTeacherData = new AdventureTeacherData();
		TeachF = TeachRoomX = TeachRoomY = TeachPosX = TeachPosY = 0;
		Combo = LastCombo = 0;
		HaveMap = false;
	}

	void Awake()
	{
		teacherData = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (teacherData == this) teacherData = null;
	}

	/// <summary>
	/// Builds the model once and puts it on the current room and panel.
	/// </summary>
	public void Init(int _dir)
	{
		if (null == model_man) CreateModel(gameObject, "H001", true);
		if (null != go_position) SetModelPosition(TeachRoomX, TeachRoomY, TeachPosX, TeachPosY, _dir);
	}

	public void SetDir(MOVE_DIR _dir)
	{
		SetModelRot(_dir);
	}

	public Vector3 GetTeacherWorldPosition()
	{
		return (null == go_position) ? transform.position : go_position.transform.position;
	}

	/// <summary>
	/// One panel in _dir; TeachPosX/Y follow the step as soon as it starts.
	/// </summary>
	public IEnumerator coMoveFloorPanel(MOVE_DIR _dir, Action _on_finish, bool _is_walk, float _duration)
	{
		switch (_dir) {
		case MOVE_DIR.UP: TeachPosY--; break;
		case MOVE_DIR.DOWN: TeachPosY++; break;
		case MOVE_DIR.LEFT: TeachPosX--; break;
		case MOVE_DIR.RIGHT: TeachPosX++; break;
		case MOVE_DIR.UP_LEFT: TeachPosX--; TeachPosY--; break;
		case MOVE_DIR.UP_RIGHT: TeachPosX++; TeachPosY--; break;
		case MOVE_DIR.DOWN_LEFT: TeachPosX--; TeachPosY++; break;
		case MOVE_DIR.DOWN_RIGHT: TeachPosX++; TeachPosY++; break;
		}
		if (null != go_position) yield return StartCoroutine(WalkOneGrid(_dir, _is_walk, _duration));
		if (null != _on_finish) _on_finish();
	}

	public static MOVE_DIR GetDir(int _dx, int _dy)
	{
		if (_dy < 0) return (_dx < 0) ? MOVE_DIR.UP_LEFT : (_dx > 0) ? MOVE_DIR.UP_RIGHT : MOVE_DIR.UP;
		if (_dy > 0) return (_dx < 0) ? MOVE_DIR.DOWN_LEFT : (_dx > 0) ? MOVE_DIR.DOWN_RIGHT : MOVE_DIR.DOWN;
		return (_dx < 0) ? MOVE_DIR.LEFT : (_dx > 0) ? MOVE_DIR.RIGHT : MOVE_DIR.STOP;
	}
}
