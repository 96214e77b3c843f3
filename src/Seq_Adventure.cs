using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The "Adventure" sequence: one dungeon run. The guide (TeacherData) walks the rooms of the
/// quest's dungeon, built from MapData (a fixed map, or one room after another from the quest's
/// random map row), while the hero (TowerData) walks the tower a turn per step and fights.
/// The run state is static so that it can be saved and resumed (SaveTemporary/LoadTemporary).
/// </summary>
public class Seq_Adventure : SeqBase
{
	public enum RoomState { NONE, SEARCHED }

	public class DoorData : MapData.Door_Data
	{
	}

	/// <summary>
	/// kind is what lies on the panel (TBOX_CLOSE: nothing, as DungeonRoomFloorPanelController reads it),
	/// state what is left of it (TBOX_CLOSE once taken; NONE while nothing was there, so a room's item event can
	/// still put its closed box on the panel).
	/// </summary>
	public class RoomFloorItem
	{
		public ItemData.ITEM_KIND kind = ItemData.ITEM_KIND.TBOX_CLOSE;
		public ItemData.ITEM_KIND state = ItemData.ITEM_KIND.NONE;
		public int item_id = 0;
		public string event_id = string.Empty;
		public int new_supply = 0;
	}

	public class RoomFloorPanel : MapData.RoomFloorPanel
	{
		public MapData.RoomFloorPanelKind panel_state = MapData.RoomFloorPanelKind.NORMAL;
		public RoomFloorItem item = new RoomFloorItem();
	}

	public class RoomData
	{
		public MapData.RoomKind room_kind;
		public RoomState room_state = RoomState.NONE;
		public int x, y;
		public List<DoorData> up_door = new List<DoorData>();
		public List<DoorData> right_door = new List<DoorData>();
		public List<DoorData> down_door = new List<DoorData>();
		public List<DoorData> left_door = new List<DoorData>();
		public RoomFloorPanel[] floor_panels;

		public static RoomData Make(MapData.RoomData _src)
		{
			RoomData r = new RoomData() { room_kind = _src.roomKind, x = _src.pos_x, y = _src.pos_y };
			List<DoorData>[] walls = { r.up_door, r.right_door, r.down_door, r.left_door };
			for (int i = 0; i < _src.door.Length; i++) {
				walls[i / 6].Add(new DoorData() { kind = _src.door[i].kind, state = _src.door[i].state, position = _src.door[i].position });
			}
			r.floor_panels = new RoomFloorPanel[_src.floor_panels.Length];
			for (int i = 0; i < r.floor_panels.Length; i++) {
				MapData.RoomFloorPanel s = _src.floor_panels[i];
				RoomFloorPanel p = new RoomFloorPanel() { panel_kind = s.panel_kind, panel_state = s.panel_kind, panel_param_1 = s.panel_param_1,
					panel_param_2 = s.panel_param_2, panel_param_3 = s.panel_param_3, item_kind = s.item_kind, item_id = s.item_id };
				if (0 != s.item_id) {
					p.item.kind = p.item.state = s.item_kind;
					p.item.item_id = s.item_id;
				}
				r.floor_panels[i] = p;
			}
			return r;
		}

		public List<DoorData> AllDoors()
		{
			List<DoorData> all = new List<DoorData>(up_door);
			all.AddRange(right_door);
			all.AddRange(down_door);
			all.AddRange(left_door);
			return all;
		}
	}

	public class FloorData
	{
		public List<RoomData> mapData = new List<RoomData>();
	}

	public class DungeonData
	{
		public List<FloorData> floorList = new List<FloorData>();
	}

	/// <summary>
	/// What SaveTemporary writes: the dungeon with every room's, door's and panel's state, and
	/// where the guide stands.
	/// </summary>
	public class SaveData
	{
		public string quest_id;
		public int floor, room_x, room_y, pos_x, pos_y, arrived_floor;
		public bool have_map;
		public DungeonData dungeon;
	}

	//----------------
	// inspector
	//----------------
	public DungeonRoomManager room_man;
	public MiniMapManager mini_map_man;
	public DungeonMessageManager message_window;
	public DungeonNPCManager NpcManager;
	public Camera camera_dungeon;
	public Camera camera_room3D;
	public Camera CameraChara;
	public GameObject go_ui_mask;

	public BoostButtonController3.KIND selected_kind = BoostButtonController3.KIND.NONE;
	public int selected_boost_count = 0;
	public bool IsMenuButtonEnable = true;

	//----------------
	// run state
	//----------------
	static Seq_Adventure instance = null;
	public static Seq_Adventure Instance { get { return instance; } }
	public static string current_quest_id = string.Empty;
	public static int DungeonState = 0;
	public static int ArrivedFloor = 1;
	public static bool IsRandomDungeon = false;
	public static DungeonData dungeon = null;
	public static GameObject DungeonPanelRoot = null;
	public static GameObject TowerPanelRoot = null;
	public static GameObject DungeonCamera { get { return (null == instance || null == instance.camera_dungeon) ? null : instance.camera_dungeon.gameObject; } }

	static bool is_modal = true;
	bool is_pause_line = false;
	bool is_moving = false;
	bool is_finished = false;

	static readonly ItemData.DUNGEON_ITEM_ID[] random_items = {
		ItemData.DUNGEON_ITEM_ID.SWORD, ItemData.DUNGEON_ITEM_ID.BOW, ItemData.DUNGEON_ITEM_ID.MAGIC_BOOK,
		ItemData.DUNGEON_ITEM_ID.SHIELD, ItemData.DUNGEON_ITEM_ID.GUTS_RECOVER_S, ItemData.DUNGEON_ITEM_ID.ORB,
	};

	protected override void Awake()
	{
		base.Awake();
		instance = this;
		DungeonPanelRoot = Util.Find(gameObject, "PanelDungeon", true);
		TowerPanelRoot = Util.Find(gameObject, "PanelTower", true);
		DisableBackButton();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == this) instance = null;
	}

	//================================================================
	// dungeon data
	//================================================================
	public static RoomData GetRoom(int _floor, int _x, int _y)
	{
		if (null == dungeon || _floor < 0 || _floor >= dungeon.floorList.Count) return null;
		return dungeon.floorList[_floor].mapData.Find(r => r.x == _x && r.y == _y);
	}

	public static RoomData CurrentRoom { get { return GetRoom(TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY); } }

	/// <summary>
	/// The panel at (_x, _y) of the current room, null off the 6x6 grid.
	/// </summary>
	public static RoomFloorPanel GetPanel(int _x, int _y)
	{
		RoomData room = CurrentRoom;
		if (null == room || _x < 0 || _y < 0 || _x >= DungeonRoomFloorManager.panel_count_x || _y >= DungeonRoomFloorManager.panel_count_y) return null;
		return room.floor_panels[_y * DungeonRoomFloorManager.panel_count_x + _x];
	}

	/// <summary>
	/// The grid cell in front of a door: positions run clockwise, 1-6 top, 7-12 right, 13-18 bottom
	/// (right to left), 19-24 left (bottom to top), as DungeonRoomFloorManager lays them out.
	/// </summary>
	public static Vector2 DoorCell(int _position)
	{
		if (_position <= 6) return new Vector2(_position - 1, 0);
		if (_position <= 12) return new Vector2(5, _position - 7);
		if (_position <= 18) return new Vector2(18 - _position, 5);
		return new Vector2(0, 24 - _position);
	}

	public static DoorData GetDoorAt(int _x, int _y)
	{
		RoomData room = CurrentRoom;
		if (null == room) return null;
		return room.AllDoors().Find(d => d.kind != MapData.DoorKind.NONE && d.kind != MapData.DoorKind.CLOSE && DoorCell(d.position) == new Vector2(_x, _y));
	}

	/// <summary>
	/// Builds the quest's dungeon and puts the guide on its start: the fixed map loaded for the
	/// quest's id (its START panel), or, when the quest has a random map row, a first random room.
	/// </summary>
	public static void BuildDungeon(string _quest_id)
	{
		current_quest_id = _quest_id;
		ArrivedFloor = 1;
		MapData.RowRandomMap random_row = MapData.getRandomMap(_quest_id);
		IsRandomDungeon = null != random_row;
		dungeon = new DungeonData();
		if (IsRandomDungeon) {
			TeacherData.TeachF = TeacherData.TeachRoomX = TeacherData.TeachRoomY = 0;
			TeacherData.TeachPosX = 2;
			TeacherData.TeachPosY = 5;
			dungeon.floorList.Add(new FloorData());
			dungeon.floorList[0].mapData.Add(MakeRandomRoom(random_row, 0, 0));
		} else {
			MapData.Dungeon md = MapData.setLoadDungeon(QuestData.getRowData(_quest_id).id, null);
			foreach (MapData.FloorData mf in md.floorData) {
				FloorData fd = new FloorData();
				foreach (MapData.RoomData mr in mf.roomData) fd.mapData.Add(RoomData.Make(mr));
				dungeon.floorList.Add(fd);
			}
			for (int f = dungeon.floorList.Count - 1; f >= 0; f--) {
				foreach (RoomData r in dungeon.floorList[f].mapData) {
					int i = System.Array.FindIndex(r.floor_panels, p => p.panel_kind == MapData.RoomFloorPanelKind.START);
					if (0 <= i) SetTeachPos(f, r.x, r.y, i % DungeonRoomFloorManager.panel_count_x, i / DungeonRoomFloorManager.panel_count_x);
				}
			}
		}
		CurrentRoom.room_state = RoomState.SEARCHED;
	}

	static void SetTeachPos(int _f, int _rx, int _ry, int _px, int _py)
	{
		TeacherData.TeachF = _f;
		TeacherData.TeachRoomX = _rx;
		TeacherData.TeachRoomY = _ry;
		TeacherData.TeachPosX = _px;
		TeacherData.TeachPosY = _py;
	}

	/// <summary>
	/// A random room: door_num open doors and item_num dungeon items, none on the guide's panel.
	/// </summary>
	static RoomData MakeRandomRoom(MapData.RowRandomMap _row, int _rx, int _ry)
	{
		MapData.RoomData mr = new MapData.RoomData() { roomKind = MapData.RoomKind.NORMAL, pos_x = _rx, pos_y = _ry };
		for (int i = 0; i < mr.door.Length; i++) mr.door[i] = new MapData.Door_Data() { position = i + 1 };
		for (int i = 0; i < mr.floor_panels.Length; i++) mr.floor_panels[i] = new MapData.RoomFloorPanel();
		for (int n = 0; n < _row.door_num; n++) {
			MapData.Door_Data d = mr.door[Random.Range(0, mr.door.Length)];
			d.kind = d.state = MapData.DoorKind.OPEN;
		}
		int teach = TeacherData.TeachPosY * DungeonRoomFloorManager.panel_count_x + TeacherData.TeachPosX;
		for (int n = 0; n < _row.item_num; n++) {
			int i = Random.Range(0, mr.floor_panels.Length);
			if (i == teach) continue;
			mr.floor_panels[i].item_id = (int)random_items[Random.Range(0, random_items.Length)];
			mr.floor_panels[i].item_kind = ItemData.IdToKind(mr.floor_panels[i].item_id);
		}
		return RoomData.Make(mr);
	}

	/// <summary>
	/// Takes what lies on the panel: equipment and treasure go home with the hero (treasure_list,
	/// given to ItemManager at the result), anything else takes effect at once. Returns the item
	/// taken, or null.
	/// </summary>
	public static RoomFloorItem PickUpItem(RoomFloorPanel _panel)
	{
		RoomFloorItem item = _panel.item;
		if (item.state == ItemData.ITEM_KIND.TBOX_CLOSE || 0 == item.item_id) return null;
		ItemData.ITEM_KIND kind = ItemData.IdToKind(item.item_id);
		if (item.kind == ItemData.ITEM_KIND.TREASURE_BOX && kind != ItemData.ITEM_KIND.GEM || kind >= ItemData.ITEM_KIND.EQ_WEAPON) {
			TowerData.getHeroState().treasure_list.Add(new ItemManager.ItemRow() { item_id = item.item_id });
		} else {
			ItemData.Instance.getItemEffect(item.item_id, 1 < TeacherData.Combo);
		}
		if (!string.IsNullOrEmpty(item.event_id)) {
			AdventureEventManager.ClearRoomEvent(current_quest_id, TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY);
		}
		item.state = ItemData.ITEM_KIND.TBOX_CLOSE;
		return item;
	}

	/// <summary>
	/// The room a door leads to: the neighbour in the door's direction (up, right, down, left by
	/// its wall); null when there is none.
	/// </summary>
	public static RoomData RoomBehind(DoorData _door)
	{
		int wall = (_door.position - 1) / 6;
		return GetRoom(TeacherData.TeachF, TeacherData.TeachRoomX + ((wall == 1) ? 1 : (wall == 3) ? -1 : 0), TeacherData.TeachRoomY + ((wall == 0) ? -1 : (wall == 2) ? 1 : 0));
	}

	/// <summary>
	/// Goes through a door into the room behind it (in a random dungeon, a new random room): a
	/// locked door takes its key (bronze, iron, mind) and stays open. The guide ends on the panel
	/// inside the new room's matching door, which is marked passed too. False when the door does
	/// not open or leads nowhere.
	/// </summary>
	public static bool PassDoor(DoorData _door)
	{
		RoomData next = RoomBehind(_door);
		if (!IsRandomDungeon && null == next) return false;
		TeacherData.AdventureTeacherData td = TeacherData.adventureTeacherData;
		if (_door.state == MapData.DoorKind.LOCK) {
			if (0 >= td.keyCount) return false;
			td.keyCount--;
		} else if (_door.state == MapData.DoorKind.IRON) {
			if (0 >= td.keyIronCount) return false;
			td.keyIronCount--;
		} else if (_door.state == MapData.DoorKind.MIND) {
			if (0 >= td.keyMindCount) return false;
			td.keyMindCount--;
		}
		_door.state = MapData.DoorKind.PASSED_THROUGH;
		int wall = (_door.position - 1) / 6;
		Vector2 cell = DoorCell(_door.position);
		int px = (wall == 1) ? 0 : (wall == 3) ? 5 : (int)cell.x;
		int py = (wall == 0) ? 5 : (wall == 2) ? 0 : (int)cell.y;
		if (IsRandomDungeon) {
			SetTeachPos(0, 0, 0, px, py);
			dungeon.floorList[0].mapData.Clear();
			dungeon.floorList[0].mapData.Add(MakeRandomRoom(MapData.getRandomMap(current_quest_id), 0, 0));
		} else {
			SetTeachPos(TeacherData.TeachF, next.x, next.y, px, py);
			// the door on the facing wall, in front of the panel the guide now stands on
			DoorData d = GetDoorAt(px, py);
			if (null != d) d.state = MapData.DoorKind.PASSED_THROUGH;
		}
		CurrentRoom.room_state = RoomState.SEARCHED;
		td.stepNow = 0;
		return true;
	}

	/// <summary>
	/// Stairs take the guide a floor up or down (panel_param_1 names the floor when set), onto the
	/// stair leading back; a warp takes it to the other warp of the same colour on the floor.
	/// False when the panel is neither or leads nowhere.
	/// </summary>
	public static bool UseStairOrWarp(RoomFloorPanel _panel)
	{
		MapData.RoomFloorPanelKind back = _panel.panel_kind;
		int floor = TeacherData.TeachF;
		if (_panel.panel_kind == MapData.RoomFloorPanelKind.STAIR_U || _panel.panel_kind == MapData.RoomFloorPanelKind.STAIR_D) {
			bool up = _panel.panel_kind == MapData.RoomFloorPanelKind.STAIR_U;
			floor = (0 < _panel.panel_param_1) ? _panel.panel_param_1 - 1 : floor + (up ? 1 : -1);
			back = up ? MapData.RoomFloorPanelKind.STAIR_D : MapData.RoomFloorPanelKind.STAIR_U;
		} else if (_panel.panel_kind < MapData.RoomFloorPanelKind.WARP_G || _panel.panel_kind > MapData.RoomFloorPanelKind.WARP_P) {
			return false;
		}
		if (floor < 0 || null == dungeon || floor >= dungeon.floorList.Count) return false;
		foreach (RoomData r in dungeon.floorList[floor].mapData) {
			for (int i = 0; i < r.floor_panels.Length; i++) {
				if (r.floor_panels[i].panel_kind != back || r.floor_panels[i] == _panel) continue;
				SetTeachPos(floor, r.x, r.y, i % DungeonRoomFloorManager.panel_count_x, i / DungeonRoomFloorManager.panel_count_x);
				r.room_state = RoomState.SEARCHED;
				ArrivedFloor = Mathf.Max(ArrivedFloor, floor + 1);
				return true;
			}
		}
		return false;
	}

	//================================================================
	// save / resume
	//================================================================
	public static string SaveTemporary(bool _is_random_dungeon)
	{
		SaveData sd = new SaveData() { quest_id = current_quest_id, floor = TeacherData.TeachF, room_x = TeacherData.TeachRoomX, room_y = TeacherData.TeachRoomY,
			pos_x = TeacherData.TeachPosX, pos_y = TeacherData.TeachPosY, arrived_floor = ArrivedFloor, have_map = TeacherData.HaveMap, dungeon = dungeon };
		return LitJson.JsonMapper.ToJson(sd);
	}

	public static void LoadTemporary(string _json, bool _is_random_dungeon)
	{
		SaveData sd = LitJson.JsonMapper.ToObject<SaveData>(_json);
		IsRandomDungeon = _is_random_dungeon;
		current_quest_id = sd.quest_id;
		dungeon = sd.dungeon;
		ArrivedFloor = sd.arrived_floor;
		TeacherData.HaveMap = sd.have_map;
		SetTeachPos(sd.floor, sd.room_x, sd.room_y, sd.pos_x, sd.pos_y);
	}

	/// <summary>
	/// Resumes the run saved for the quest if there is one, else starts it fresh, with full guts, and saves it.
	/// </summary>
	static bool ResumeOrBuild(string _quest_id)
	{
		bool random = null != MapData.getRandomMap(_quest_id);
		bool resume = SaveDataManager.checkUnderAdventure() == _quest_id
			&& (random ? SaveDataManager.checkRandomDungeonTemporary() : SaveDataManager.checkDungeonTemporary());
		if (resume) {
			SaveDataManager.loadDungeonTemporaryDungeon(random);
			TeacherData.adventureTeacherData = SaveDataManager.loadDungeonTemporaryTeacher();
			SaveDataManager.loadDungeonTemporaryTower();
			TowerData.getHeroState().canUserInput = true;	// saved mid-move, when the route had taken the input
		} else {
			TowerData.InitData(_quest_id);
			HeroData.userData.guts_max = HeroData.getMaxGuts();	// a new run: the guts the equipment allows, full
			HeroData.userData.guts = HeroData.userData.guts_max;
			BuildDungeon(_quest_id);
			SaveDataManager.saveDungeonTemporary1st(_quest_id);
			SaveDataManager.saveDungeonTemporary(random);
		}
		// a memory quest's room events (kept under "E" + its number; loads the saved ones)
		QuestData.Row row = QuestData.getRowData(_quest_id);
		if (QuestType.Memory == row.quest_type) AdventureEventManager.Load(row.number);
		return resume;
	}

	//================================================================
	// sequence
	//================================================================
	public IEnumerator StartAdventure(string _quest_id)
	{
		is_finished = false;
		ResumeOrBuild(_quest_id);
		DungeonHUD.dungeonHUD.Init(IsRandomDungeon);
		DungeonHUD.dungeonHUD.SetStatus();
		if (null != Tower3DManager.Instance) yield return StartCoroutine(Tower3DManager.Instance.Init(_quest_id));
		if (null != Battle3DManager.Instance) {
			yield return StartCoroutine(Battle3DManager.Instance.Init1st(_quest_id));
			Battle3DManager.Instance.Init(_quest_id);
		}
		if (null != mini_map_man) {
			mini_map_man.gameObject.SetActive(!IsRandomDungeon);
			if (!IsRandomDungeon) mini_map_man.Init(dungeon);
		}
		if (null != message_window) message_window.gameObject.SetActive(false);
		if (null != SlotManager.Instance) SlotManager.Instance.Init();
		ShowRoom();
		yield return null;
	}

	public IEnumerator StartDungeonEffect()
	{
		SoundUtil.PlayBGM(SoundUtil.BGM.DUNGEON_A);
		QuestData.Row row = QuestData.getRowData(current_quest_id);
		if (null != message_window && null != row) {
			message_window.Open();
			message_window.PutMessage(string.Format("{0} {1}F", row.quest_name, TeacherData.TeachF + 1));
		}
		yield return new WaitForSeconds(1.0f);
		StartRoomEvent();
		UpdateTrace();
	}

	/// <summary>
	/// Draws the guide's current room, puts the guide on its panel and the mini map in step.
	/// </summary>
	void ShowRoom()
	{
		if (null != room_man) room_man.Init(CurrentRoom, camera_dungeon, new Vector2(TeacherData.TeachPosX, TeacherData.TeachPosY), IsBonusRoom());
		if (null != TeacherData.teacherData) TeacherData.teacherData.Init((int)DungeonCharacterBase.MOVE_DIR.UP);
		if (null != mini_map_man && !IsRandomDungeon) {
			mini_map_man.ReInitRooms();
			mini_map_man.SetTeacherPos(TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY, TeacherData.TeachPosX, TeacherData.TeachPosY);
		}
	}

	public bool IsBonusRoom()
	{
		RoomData room = CurrentRoom;
		return null != room && room.room_kind >= MapData.RoomKind.BO_SHIELD && room.room_kind <= MapData.RoomKind.TREASURE;
	}

	public bool IsDoorPosition(int _x, int _y)
	{
		return null != GetDoorAt(_x, _y);
	}

	public Vector3 GetRoomPanelPosition(int _x, int _y, Camera _cam, GameObject _go_root)
	{
		Vector3 pos = new Vector3(DungeonRoomFloorManager.panel_top_left_pos_x + _x * DungeonRoomFloorManager.panel_width,
			DungeonRoomFloorManager.panel_top_left_pos_y - _y * DungeonRoomFloorManager.panel_height, 0f);
		pos = room_man.floor_man.go_panels_root.transform.TransformPoint(pos);
		pos = _cam.ScreenToWorldPoint(camera_dungeon.WorldToScreenPoint(pos));
		return _go_root.transform.InverseTransformPoint(pos);
	}

	//================================================================
	// moving
	//================================================================
	public void moveRoomFloor(List<GameObject> _route, DungeonRoomFloorManager _floor_man)
	{
		List<Vector2> cells = new List<Vector2>();
		foreach (GameObject go in _route) {
			DungeonRoomFloorPanelController c = go.GetComponent<DungeonRoomFloorPanelController>();
			cells.Add(new Vector2(c.PosX, c.PosY));
		}
		_floor_man.FinishTrace();
		StartCoroutine(coMove(cells, _floor_man));
	}

	DungeonRoomFloorPanelController FindPanelController(DungeonRoomFloorManager _floor_man, int _x, int _y)
	{
		foreach (DungeonRoomFloorPanelController c in _floor_man.GetComponentsInChildren<DungeonRoomFloorPanelController>()) {
			if (c.PosX == _x && c.PosY == _y) return c;
		}
		return null;
	}

	/// <summary>
	/// Walks the route a panel at a time: a barrier costs a hammer, each step is a turn of the
	/// hero's walk (and maybe a fight), items are taken on the way; the last panel may be stairs, a warp
	/// or in front of a door, which the guide then goes through.
	/// </summary>
	IEnumerator coMove(List<Vector2> _cells, DungeonRoomFloorManager _floor_man)
	{
		is_moving = true;
		UpdateTrace();
		TowerData.getHeroState().canUserInput = false;
		TeacherData.Combo = 0;
		bool room_changed = false;
		int slot_dir = 0;
		for (int i = 1; i < _cells.Count && !is_finished; i++) {
			int x = (int)_cells[i].x, y = (int)_cells[i].y;
			RoomFloorPanel panel = GetPanel(x, y);
			DungeonRoomFloorPanelController ctrl = FindPanelController(_floor_man, x, y);
			if (panel.panel_kind == MapData.RoomFloorPanelKind.BARRIER && panel.panel_state == MapData.RoomFloorPanelKind.BARRIER) {
				TeacherData.adventureTeacherData.hammerCount--;
				panel.panel_state = MapData.RoomFloorPanelKind.NORMAL;
				if (null != ctrl) ctrl.BreakBarrier();
			}
			DungeonCharacterBase.MOVE_DIR dir = TeacherData.GetDir(x - TeacherData.TeachPosX, y - TeacherData.TeachPosY);
			if (null != TeacherData.teacherData) {
				yield return StartCoroutine(TeacherData.teacherData.coMoveFloorPanel(dir, null, false, DungeonCharacterBase.PANEL_MOVE_DURATION));
			} else {
				TeacherData.TeachPosX = x;
				TeacherData.TeachPosY = y;
			}
			TeacherData.adventureTeacherData.stepNow++;
			RoomFloorItem item = PickUpItem(panel);
			if (null != item) {
				TeacherData.Combo++;
				if (null != ctrl) {
					ctrl.ShowItemObject(false);
					if (null != GetItemIconManager.Instance && null != camera_dungeon) {
						StartCoroutine(GetItemIconManager.Instance.GetItem(item.item_id, camera_dungeon, ctrl.transform.position, ItemData.IdToKind(item.item_id), 1 < TeacherData.Combo, 0));
					}
				}
				if (null != DungeonComboDispController.Instance) DungeonComboDispController.Instance.DispCombo(true, x, y);
			}
			DungeonHUD.dungeonHUD.SetStatus();
			if (IsRandomDungeon && !IsBonusRoom()) yield return StartCoroutine(coHeroTurn());
			if (null != mini_map_man && !IsRandomDungeon) mini_map_man.SetTeacherPos(TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY, x, y);
			if (i == _cells.Count - 1 && UseStairOrWarp(panel)) room_changed = true;
			DoorData door = (i == _cells.Count - 1 && !room_changed && !is_finished) ? GetDoorAt(x, y) : null;
			if (null != door) {
				if (door.kind == MapData.DoorKind.GOAL && !IsRandomDungeon && null == RoomBehind(door)) {
					OnClickSuccessFinish();
					yield break;
				}
				room_changed = PassDoor(door);
				slot_dir = (door.position - 1) / 6 + 1;
				if (!room_changed && null != message_window) message_window.PutMessage("扉が開かない");
			}
		}
		TeacherData.LastCombo = TeacherData.Combo;
		if (is_finished) yield break;
		if (room_changed) {
			if (IsRandomDungeon && null != SlotManager.Instance) yield return StartCoroutine(coSlot(slot_dir));
			ShowRoom();
			SaveDataManager.saveDungeonTemporary(IsRandomDungeon);
			StartRoomEvent();
		}
		if (null != mini_map_man && !IsRandomDungeon) mini_map_man.ReInitRooms();
		DungeonHUD.dungeonHUD.SetStatus();
		TowerData.getHeroState().canUserInput = true;
		is_moving = false;
		UpdateTrace();
	}

	/// <summary>
	/// A random room is entered through the slot (_dir: the wall the door was on, 1 up .. 4 left): three
	/// matching reels make it that bonus room, its items all the reels' item (none for a miss, BO_HAZURE).
	/// </summary>
	IEnumerator coSlot(int _dir)
	{
		MapData.RoomKind[] reels = SlotManager.Instance.Lottery(current_quest_id);
		SlotManager.Instance.StartSlot(_dir, reels);
		while (!SlotManager.Instance.IsFinished) yield return null;
		if (reels[0] != reels[1] || reels[1] != reels[2]) yield break;
		CurrentRoom.room_kind = reels[0];
		int id = (int)SlotManager.Instance.GetLottedItemId(0);
		foreach (RoomFloorPanel p in CurrentRoom.floor_panels) {
			if (0 != p.item.item_id) p.item = (0 == id) ? new RoomFloorItem() : new RoomFloorItem() { kind = ItemData.IdToKind(id), state = ItemData.IdToKind(id), item_id = id };
		}
	}

	/// <summary>
	/// The room's pending character event, if any, runs through AdventureEventManager.
	/// </summary>
	void StartRoomEvent()
	{
		RoomData room = CurrentRoom;
		if (null == AdventureEventManager.Instance || null == room) return;
		if (!System.Array.Exists(room.floor_panels, p => p.panel_state == MapData.RoomFloorPanelKind.EVENT_CHARA)) return;
		MapData.RowDungeonEvent ev = AdventureEventManager.GetRoomEvent(current_quest_id, TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY);
		if (null == ev) return;
		AdventureEventManager.Instance.RegistEvent(ev.event_id);
		AdventureEventManager.Instance.StartEvent(() => {
			foreach (RoomFloorPanel p in room.floor_panels) {
				if (p.panel_state == MapData.RoomFloorPanelKind.EVENT_CHARA) p.panel_state = MapData.RoomFloorPanelKind.NONE;
			}
		});
	}

	//================================================================
	// the hero's turn and fights
	//================================================================
	IEnumerator coHeroTurn()
	{
		if (null == TowerData.towerData) yield break;
		QuestData.EncountMonsterData m = TowerData.towerData.WalkTurn();
		if (null != Tower3DManager.Instance) Tower3DManager.Instance.ForwordHero();
		if (0 > m.monster || null == Battle3DManager.Instance) yield break;
		if (null != Tower3DManager.Instance) yield return StartCoroutine(Tower3DManager.Instance.Encount(m.monster));
		yield return StartCoroutine(coBattle(m));
	}

	IEnumerator coBattle(QuestData.EncountMonsterData _m)
	{
		Battle3DManager b3d = Battle3DManager.Instance;
		EnemyData.Row enemy = EnemyData.getEnemyFromIndex(_m.monster);
		bool is_boss = QuestData.BOSS_INDEX == _m.index;
		Seq_MonsterLibrary.EncountMonster(enemy);	// met: the monster library opens its entry
		yield return StartCoroutine(b3d.BattleStart(_m.monster, false));
		while (!is_finished) {
			OpenBoostMenu(enemy.gen, false);
			yield return StartCoroutine(b3d.WaitDecideBoost());
			int atk = HeroData.getAtk();
			int dmg = Mathf.Max(1, (int)((atk + ItemData.GetHeroAttackFluctuationWidth(atk)) * ItemData.GetDungeonBoost(enemy.gen, true)) - enemy.def);
			if (Pop_OptionDebug.is_monster_1hit_down) dmg = Mathf.Max(dmg, TowerData.getHeroState().encount_monster.hp);	// the debug build's one-hit kills
			bool crt = Random.Range(0f, 100f) < HeroData.getCrt();
			yield return StartCoroutine(b3d.Attack(0, crt ? dmg * 2 : dmg, crt));
			selected_kind = BoostButtonController3.KIND.NONE;
			selected_boost_count = 0;
			if (0 >= TowerData.getHeroState().encount_monster.hp) {
				TowerData.getHeroState().exp += enemy.exp;
				int drop = QuestData.GetDropItemId(current_quest_id, is_boss);
				ItemData.ITEM_KIND drop_kind = ItemData.IdToKind(drop);
				if (ItemData.ITEM_KIND.GEM == drop_kind || ItemData.ITEM_KIND.MEDAL == drop_kind) {	// counters: the result adds them to the hero
					ItemData.Instance.getItemEffect(drop, false);
				} else if (0 < drop) {
					TowerData.getHeroState().treasure_list.Add(new ItemManager.ItemRow() { item_id = drop });
				}
				if (ItemData.ITEM_KIND.MEDAL == drop_kind && null != BattleMedalGetManager.Instance) {	// the medals pop over the defeated monster
					StartCoroutine(BattleMedalGetManager.Instance.GetMedal(ItemData.getRowData(drop).param1, b3d.camera_battle3D, b3d.battle_monster_manager.GetPosition(), Vector3.zero));
				}
				yield return StartCoroutine(b3d.BattleWin(is_boss));
				if (is_boss) OnClickSuccessFinish();
				yield break;
			}
			int mdmg = Mathf.Max(0, (int)((enemy.atk - HeroData.getDef()) * ItemData.GetDungeonShieldBonus()));
			yield return StartCoroutine(b3d.Attack(1, mdmg, false));
			if (0 >= HeroData.userData.guts) {
				bool closed = false;
				GameObject go = SequenceManager.Instance.OpenPopupFromSeqBase("WindowDungeonContinue", Vector3.zero);
				Pop_DungeonContinue pop = (null == go) ? null : go.GetComponent<Pop_DungeonContinue>();
				if (null != pop) {
					pop.Init(() => { closed = true; });
					while (!closed) yield return null;
				}
				if (0 >= HeroData.userData.guts) {
					yield return StartCoroutine(b3d.BattleLose());
					OnClickFailureFinish();
					yield break;
				}
			}
		}
	}

	public void OpenBoostMenu(int _enemy_type, bool _with_weak_effect)
	{
		GameObject go = SequenceManager.Instance.OpenPopupFromSeqBase("WindowBoostMenu", Vector3.zero);
		Pop_WindowBoostMenu pop = (null == go) ? null : go.GetComponent<Pop_WindowBoostMenu>();
		if (null != pop) pop.OpenBoostMenu(_enemy_type, _with_weak_effect);
	}

	//================================================================
	// input, windows
	//================================================================
	void UpdateTrace()
	{
		if (null != room_man && null != room_man.floor_man) {
			bool on = is_modal && !is_pause_line && !is_moving && !is_finished && 1 == DungeonState;
			if (!on && room_man.floor_man.DoTrace) room_man.floor_man.FinishTrace();
			room_man.floor_man.DoTrace = on;
		}
	}

	public static void SetModalDungeon(bool _on)
	{
		is_modal = _on;
		if (null != instance) instance.UpdateTrace();
	}

	public void PauseDrawLine(bool _pause)
	{
		is_pause_line = _pause;
		UpdateTrace();
	}

	public void SetUIMask(bool _mask)
	{
		if (null != go_ui_mask) go_ui_mask.SetActive(_mask);
		IsMenuButtonEnable = !_mask;
	}

	public void OnClickMenuButton()
	{
		if (!IsMenuButtonEnable || is_moving) return;
		PauseDrawLine(true);
		SequenceManager.Instance.OpenPopupFromSeqBase("WindowDungeonMenu", Vector3.zero);
	}

	public void OnMenuWindowClose()
	{
		PauseDrawLine(false);
	}

	public void OnItemWindowClose()
	{
		DungeonHUD.dungeonHUD.SetStatus();
	}

	public void OnClickMiniMapButton()
	{
		if (null == mini_map_man || is_moving) return;
		PauseDrawLine(true);
		mini_map_man.Open();
	}

	public void OnMiniMapClose()
	{
		PauseDrawLine(false);
	}

	//================================================================
	// the end of a run
	//================================================================
	public void OnClickSuccessFinish()
	{
		FinishRun(true);
	}

	public void OnClickFailureFinish()
	{
		FinishRun(false);
	}

	void FinishRun(bool _is_success)
	{
		if (is_finished) return;
		is_finished = true;
		UpdateTrace();
		main.Instance.returnTower(QuestType.Memory == QuestData.getRowData(current_quest_id).quest_type, _is_success);
	}

	public static void OnFinishAdventure()
	{
		if (null != instance) {
			instance.is_finished = true;
			instance.StopAllCoroutines();
			instance.UpdateTrace();
		}
		is_modal = true;
	}
}
