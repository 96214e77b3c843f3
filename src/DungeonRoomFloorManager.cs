/*
 * Builds a 6×6 grid of floor panels with door panels around its edges, and lets the player draw a
 * walking route across them by dragging one finger. Init removes whatever the previous room left
 * behind. It then spawns the grid panels from the flat floor-data array, places door panels from a
 * 1–24 edge numbering and turns tracing on. While tracing, Update maps each touch to a grid cell
 * and grows or shrinks trace_route one neighbouring panel at a time, applying rules for pits,
 * barriers, crossings and the start cell, and keeps the HUD step guide and line colours in step.
 * On release the route is either discarded or handed to Seq_Adventure.moveRoomFloor; trace_route,
 * step_temp and use_hammer_count are the state that Update, SetRouteLineColor, CheckCross and
 * ResetRoute share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Owns every panel object it creates. Init must run before Update can select panels, and before
/// StartSupplyEffect or ResetItemEffGround run, because those index the panels array directly.
/// </summary>
public class DungeonRoomFloorManager : MonoBehaviour
{
    public const int panel_count_x = 6;
    public const int panel_count_y = 6;
    /// <summary>
    /// Panel pitch in local units. Init places panel centres 80 apart, and Update's hard-coded
    /// divisions by 80 assume the same value.
    /// </summary>
    public const float panel_width = 80.0f;
    public const float panel_height = 80.0f;
    /// <summary>
    /// Centre of panel [0,0]. The grid's outer top-left corner is therefore at (-240, 240), which
    /// is where Update's +240 offsets come from.
    /// </summary>
    public const float panel_top_left_pos_x = -200.0f;
    public const float panel_top_left_pos_y = 200.0f;
    /// <summary>
    /// Side length of the square tap zone at each panel's centre. With 80-unit panels it spans 22.5
    /// to 57.5 on each axis of the in-panel offset.
    /// </summary>
    public const float collider_center = 35.0f;

    public GameObject go_panels_root = null;
    public GameObject prefab_panel = null;
    /// <summary>
    /// Indexed [row, column]. Null until Init builds it, and set back to null while a rebuild tears
    /// the old grid down.
    /// </summary>
    private GameObject[,] panels = null;

    /// <summary>
    /// Door panels created for each side, kept only so the next Init can destroy them.
    /// </summary>
    private List<GameObject> panel_up_door = new List<GameObject>();
    private List<GameObject> panel_down_door = new List<GameObject>();
    private List<GameObject> panel_left_door = new List<GameObject>();
    private List<GameObject> panel_right_door = new List<GameObject>();
    /// <summary>
    /// Handed to every grid panel during Init; the indexes it holds afterwards are the NPCs that
    /// OnDestroy and the next Init remove.
    /// </summary>
    private List<int> managed_npc_indexies = new List<int>();

    /// <summary>
    /// Door lists passed to Init; they are read only within that call.
    /// </summary>
    private List<Seq_Adventure.DoorData> up_door = null;
    private List<Seq_Adventure.DoorData> down_door = null;
    private List<Seq_Adventure.DoorData> left_door = null;
    private List<Seq_Adventure.DoorData> right_door = null;
    /// <summary>
    /// Route panels in drag order. Index 0 is the start panel and the last entry is where the route
    /// currently ends.
    /// </summary>
    private List<GameObject> trace_route = new List<GameObject>();
    private Camera camera_dungeon = null;
    /// <summary>
    /// Set by Init or DoTrace and cleared by FinishTrace; Update ignores input while it is false.
    /// </summary>
    private bool do_trace = false;
    public bool DoTrace
    {
        get
        {
            return do_trace;
        }
        set
        {
            do_trace = value;
        }
    }
    /// <summary>
    /// True once a one-finger touch has been seen, so the release branch in Update runs once per
    /// drag.
    /// </summary>
    private bool is_touching = false;

    /// <summary>
    /// Intact barriers the current route passes through. It grows only while it stays within
    /// hammerCount, and backing off a barrier panel lowers it again.
    /// </summary>
    private int use_hammer_count = 0;

    /// <summary>
    /// Moves in the current route, that is, route length minus the start panel. It feeds the HUD
    /// step guide and the step-limit colour check.
    /// </summary>
    private int step_temp = 0;

    /// <summary>
    /// Previous frame's touch point in the shifted panel space, used to test whether a fast drag
    /// crossed a panel's centre lines; null between drags.
    /// </summary>
    private Nullable<Vector3> target_pos_old = null;

    /// <summary>
    /// Removes the NPCs the panels registered so they don't outlive this floor.
    /// </summary>
    private void OnDestroy()
    {
        DestroyManagedNPC();
    }

    /// <summary>
    /// Clears the route lines, refreshes the HUD guide with no panel and stops Update from reading
    /// input. step_temp is passed as it stands rather than reset here.
    /// </summary>
    public void FinishTrace()
    {
        ResetRoute();
        DungeonHUD.dungeonHUD.SetStepCountGuide(null, step_temp);
        do_trace = false;
    }

    /// <summary>
    /// Per-frame drag handling. Exactly one touch counts as dragging; zero, two or more touches are
    /// treated as a release.
    /// </summary>
    private void Update()
    {
        if (!do_trace)
        {
            return;
        }
        if (null == TowerData.towerData || null == HeroData.userData)
        {
            return;
        }
        // Once the hero stops exploring or runs out of guts, tracing ends and stays off until Init
        // or DoTrace turns it back on.
        if (TowerData.towerData.getIsHeroExploring() <= 0 || HeroData.userData.guts <= 0)
        {
            FinishTrace();
            return;
        }
        // While input is blocked the frame returns before is_touching or target_pos_old change, so
        // a release during that time is handled on the first frame input is allowed again.
        if (!TowerData.getHeroState().canUserInput)
        {
            return;
        }
        bool touch_begin = false;
        touch_begin = (1 == Input.touchCount);
        if (touch_begin)
        {
            is_touching = true;
            Vector2 screen_pos = Input.touches[0].position;
            Vector3 temp_vec = this.camera_dungeon.ScreenToWorldPoint(screen_pos);
            Vector3 local_point = go_panels_root.transform.InverseTransformPoint(temp_vec);
            // Shifts and flips the local point so the grid's outer top-left corner is (0,0) and y
            // grows downward. Example: panel [1,2] has its centre at local (-40, 120), which
            // becomes (200, 120), giving pos_x 2 and pos_y 1.
            local_point.x += 240.0f;
            local_point.y = local_point.y * -1;
            local_point.y += 240.0f;
            // The int casts truncate toward zero, so the decrements below keep negative
            // coordinates out of range. For example, x = -10 gives 0, then -1, rather than landing
            // in column 0.
            int pos_x = (int)(local_point.x / 80.0f);
            int pos_y = (int)(local_point.y / 80.0f);
            if (0 > local_point.x)
            {
                pos_x--;
            }
            if (0 > local_point.y)
            {
                pos_y--;
            }
            // Offset inside the cell, 0 to under 80 for in-range points, compared against the
            // central tap zone below.
            float div_x = local_point.x % 80.0f;
            float div_y = local_point.y % 80.0f;

            // Off-grid points stay valid at this stage but are dropped by the range check that
            // follows.
            bool is_pos_valid = true;
            TeacherData.AdventureTeacherData ad = TeacherData.adventureTeacherData;

            if (pos_y >= 0 && pos_y < panel_count_y && pos_x >= 0 && pos_x < panel_count_x)
            {
                // With a previous point, the cell is accepted if the segment from that point to
                // this one crosses the cell's vertical or horizontal centre line. This lets quick
                // swipes that skip the centre zone still pick up each panel they pass through.
                if (target_pos_old.HasValue)
                {
                    LineSegment trace_check_line = new LineSegment(target_pos_old.Value, local_point);
                    if (!LineSegment.HitCheck(trace_check_line, new LineSegment(new Vector2(pos_x * panel_width + panel_width / 2.0f, pos_y * panel_height),
                        new Vector2(pos_x * panel_width + panel_width / 2.0f, (pos_y + 1) * panel_height))).HasValue)
                    {
                        if (!LineSegment.HitCheck(trace_check_line, new LineSegment(new Vector2(pos_x * panel_width, pos_y * panel_height + panel_height / 2.0f),
                        new Vector2((pos_x + 1) * panel_width, pos_y * panel_height + panel_height / 2.0f))).HasValue)
                        {
                            is_pos_valid = false;
                        }
                    }
                }
                // Otherwise the touch must fall inside the central 35×35 square. An offset of (30,
                // 50) is accepted and (15, 50) is not, so brushing a panel's edge doesn't select
                // it.
                if (!is_pos_valid)
                {
                    is_pos_valid = (div_x >= panel_width / 2.0f - collider_center / 2.0f
                        && div_x < panel_width / 2.0f + collider_center / 2.0f
                        && div_y >= panel_height / 2.0f - collider_center / 2.0f
                        && div_y < panel_height / 2.0f + collider_center / 2.0f);
                }
            }

            if (is_pos_valid)
            {
                if (pos_y >= 0 && pos_y < panel_count_y && pos_x >= 0 && pos_x < panel_count_x)
                {
                    GameObject temp_panel = panels[pos_y, pos_x];
                    DungeonRoomFloorPanelController panel_controller = temp_panel.GetComponent<DungeonRoomFloorPanelController>();
                    if (null != panel_controller)
                    {
                        // A panel whose kind and state are both PIT can't be started on, entered
                        // or backed onto.
                        if (!(MapData.RoomFloorPanelKind.PIT == panel_controller.FloorData.panel_kind && MapData.RoomFloorPanelKind.PIT == panel_controller.FloorData.panel_state))
                        {
                            // To grow or shrink the route, the new cell must be one of the eight
                            // neighbours of the route's end, diagonals included. It must also not
                            // be the end itself, and the step to it must not cross any earlier
                            // route segment.
                            if (0 < trace_route.Count)
                            {
                                int pos_y_old = -2;
                                int pos_x_old = -2;

                                // The route's end panel; its PosX and PosY are the (column, row)
                                // values given at Init.
                                DungeonRoomFloorPanelController old_panel = trace_route[trace_route.Count - 1].GetComponent<DungeonRoomFloorPanelController>();
                                pos_y_old = old_panel.PosY;
                                pos_x_old = old_panel.PosX;
                                if (pos_x >= pos_x_old - 1
                                    && pos_x <= pos_x_old + 1
                                    && pos_y >= pos_y_old - 1
                                    && pos_y <= pos_y_old + 1)
                                {
                                    if (pos_x != pos_x_old || pos_y != pos_y_old)
                                    {
                                        if (!CheckCross(new Vector2(old_panel.PosX, old_panel.PosY),
                                            new Vector2(panel_controller.PosX, panel_controller.PosY)))
                                        {
                                            // A panel not yet on the route extends it. Panels
                                            // already on the route can only be re-entered as the
                                            // backtrack case below.
                                            if (!trace_route.Contains(temp_panel))
                                            {
                                                //上下左右が登録されていないパネルならそこに移動することはできない
                                                if (MapData.RoomFloorPanelKind.NONE != old_panel.FloorData.panel_kind)
                                                {
                                                    // An intact barrier can be entered only while
                                                    // hammers remain. With hammerCount 2, the third
                                                    // barrier in one route is refused.
                                                    bool check_barrier = true;
                                                    if (MapData.RoomFloorPanelKind.BARRIER == panel_controller.FloorData.panel_kind
                                                        && MapData.RoomFloorPanelKind.BARRIER == panel_controller.FloorData.panel_state)
                                                    {
                                                        if (use_hammer_count + 1 <= ad.hammerCount)
                                                        {
                                                            use_hammer_count++;
                                                        }
                                                        else
                                                        {
                                                            check_barrier = false;
                                                        }
                                                    }
                                                    if (check_barrier)
                                                    {
                                                        // The old end now draws lines to both its
                                                        // predecessor (none if it is the start) and the new
                                                        // panel. The new end draws only back toward the old
                                                        // end.
                                                        old_panel.SetLine(0 > trace_route.Count - 2 ? null : trace_route[trace_route.Count - 2], temp_panel);
                                                        panel_controller.SetLine(trace_route[trace_route.Count - 1], null);
                                                        panel_controller.StartTapEffect();
                                                        trace_route.Add(temp_panel);
                                                        step_temp++;
                                                        DungeonHUD.dungeonHUD.SetStatus();
                                                        DungeonHUD.dungeonHUD.SetStepCountGuide(panel_controller, step_temp);
                                                        SetRouteLineColor(false, step_temp);
                                                        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se028);
                                                    }
                                                }
                                            }
                                            else if (1 < trace_route.Count)
                                            {
                                                // Dragging back onto the second-to-last panel undoes
                                                // the last step. It refunds a hammer if that step
                                                // had entered a barrier and redraws the new end with
                                                // only its backward line.
                                                if (temp_panel == trace_route[trace_route.Count - 2])
                                                {
                                                    if (MapData.RoomFloorPanelKind.BARRIER == old_panel.FloorData.panel_kind
                                                        && MapData.RoomFloorPanelKind.BARRIER == old_panel.FloorData.panel_state)
                                                    {
                                                        use_hammer_count--;
                                                    }

                                                    old_panel.SetLine(null, null);
                                                    // panel_controller now refers to the panel being
                                                    // returned to, the new end of the route.
                                                    panel_controller = trace_route[trace_route.Count - 2].GetComponent<DungeonRoomFloorPanelController>();
                                                    panel_controller.SetLine(0 > trace_route.Count - 3 ? null : trace_route[trace_route.Count - 3], null);
                                                    panel_controller.StartTapEffect(true);
                                                    trace_route.RemoveAt(trace_route.Count - 1);
                                                    step_temp--;
                                                    DungeonHUD.dungeonHUD.SetStatus();
                                                    DungeonHUD.dungeonHUD.SetStepCountGuide(panel_controller, step_temp);
                                                    SetRouteLineColor(false, step_temp);
                                                    SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se029);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An empty route starts only on the teacher's start cell. Starting
                                // doesn't count as a step, and it resets the hammer tally.
                                if (TeacherData.TeachPosX == panel_controller.PosX && TeacherData.TeachPosY == panel_controller.PosY)
                                {
                                    trace_route.Add(temp_panel);
                                    use_hammer_count = 0;
                                    panel_controller.StartTapEffect();
                                }
                            }
                        }
                    }
                }
            }
            // Stored even for off-grid points so the next frame's crossing test has a segment to
            // use.
            target_pos_old = local_point;
        }
        else
        {
            // Release handling, run once after a drag ends.
            if (is_touching)
            {
                if (null != trace_route)
                {
                    bool is_last_door = false;
                    // In random dungeons the route must end on a door cell to be accepted.
                    if (0 < trace_route.Count)
                    {
                        DungeonRoomFloorPanelController check_panel = trace_route[trace_route.Count - 1].GetComponent<DungeonRoomFloorPanelController>();
                        is_last_door = Seq_Adventure.Instance.IsDoorPosition(check_panel.PosX, check_panel.PosY);
                    }
                    bool is_route_reset = false;
                    if (Seq_Adventure.IsRandomDungeon && !Seq_Adventure.Instance.IsBonusRoom())
                    {
                        // In random non-bonus rooms, a route of more than 11 panels (start plus 10
                        // moves) or one not ending on a door is discarded. The refusal sound plays
                        // only if at least one step had been drawn.
                        if (11 < trace_route.Count || !is_last_door)
                        {
							if (1 < trace_route.Count)
							{
								SoundUtil.soundUtil.PlaySe(SoundUtil.SE.NO);
							}

                            ResetRoute();
                            step_temp = 0;
                            DungeonHUD.dungeonHUD.SetStepCountGuide(null, step_temp);
                            is_route_reset = true;
                        }
                    }
                    if (!is_route_reset)
                    {
                        // A route holding only the start panel isn't sent. Otherwise the list
                        // itself goes to moveRoomFloor along with this manager, and it isn't
                        // cleared here.
                        if (1 < trace_route.Count)
                        {
                            Seq_Adventure.Instance.moveRoomFloor(trace_route, this);
                            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se069); 
                        }


                        step_temp = 0;
                        DungeonHUD.dungeonHUD.SetStepCountGuide(null, step_temp);
                        // Recolours the kept route in the fixed colour.
                        SetRouteLineColor(true, step_temp);
                    }
                }
                is_touching = false;
            }
            // Cleared so the next drag's first frame doesn't test a segment from the old drag's
            // last point.
            target_pos_old = null;
        }
    }

    /// <summary>
    /// Picks one colour id for every route panel: 2 once the route is fixed, 1 when a random
    /// non-bonus room's steps taken plus planned steps exceed the limit, otherwise 0. Example:
    /// stepNow 8, limit 10 and 3 planned steps give 11 &gt; 10, so id 1.
    /// </summary>
    private void SetRouteLineColor(bool _is_fix, int _step_temp)
    {
        TeacherData.AdventureTeacherData t_data = TeacherData.adventureTeacherData;
        int mode = 0;
        bool step_err = false;
        if (_is_fix)
        {
            mode = 2;
        }
        else if (Seq_Adventure.IsRandomDungeon && !Seq_Adventure.Instance.IsBonusRoom())
        {
            if (t_data.stepNow + _step_temp > t_data.stepLimit)
            {
                step_err = true;
            }
        }
        int color_id = step_err ? 1 : mode;
        foreach (GameObject go in trace_route)
        {
            DungeonRoomFloorPanelController panel = go.GetComponent<DungeonRoomFloorPanelController>();
            if (null != panel)
            {
                panel.SetColor(color_id);
            }
        }
    }

    /// <summary>
    /// Rebuilds the floor for a new room from at least 36 floor entries in row-major order and the
    /// four door lists; _start_pos is not read here. The old route, NPCs, grid and door panels are
    /// removed first so nothing from the previous room remains.
    /// </summary>
    public void Init(Camera _camera_dungeon, Vector2 _start_pos, Seq_Adventure.RoomFloorPanel[] _floor_panels, List<Seq_Adventure.DoorData> _up_door, List<Seq_Adventure.DoorData> _right_door, List<Seq_Adventure.DoorData> _down_door, List<Seq_Adventure.DoorData> _left_door)
    {
        this.camera_dungeon = _camera_dungeon;

        ResetRoute();
        DestroyManagedNPC();
        if (null != panels)
        {
            for (int i = 0; i < panel_count_y; i++)
            {
                for (int j = 0; j < panel_count_x; j++)
                {
                    // DestroyImmediate removes the old panels at once instead of at the end of the
                    // frame.
                    DestroyImmediate(panels[i, j]);
                }
            }
            panels = null;
        }

        foreach (GameObject go_door in panel_up_door)
        {
            if (null != go_door)
            {
                DestroyImmediate(go_door);
            }
        }
        panel_up_door.Clear();
        foreach (GameObject go_door in panel_down_door)
        {
            if (null != go_door)
            {
                DestroyImmediate(go_door);
            }
        }
        panel_down_door.Clear();
        foreach (GameObject go_door in panel_left_door)
        {
            if (null != go_door)
            {
                DestroyImmediate(go_door);
            }
        }
        panel_left_door.Clear();
        foreach (GameObject go_door in panel_right_door)
        {
            if (null != go_door)
            {
                DestroyImmediate(go_door);
            }
        }
        panel_right_door.Clear();

        this.up_door = _up_door;
        this.down_door = _down_door;
        this.right_door = _right_door;
        this.left_door = _left_door;

        if (null != go_panels_root && null != prefab_panel)
        {
            // Panel [i,j] sits at local (-200 + 80j, 200 - 80i) and is named "ii_jj", e.g. "02_05"
            // for row 2, column 5. Its controller receives (column, row) as its position.
            panels = new GameObject[panel_count_y, panel_count_x];
            for (int i = 0; i < panel_count_y; i++)
            {
                for (int j = 0; j < panel_count_x; j++)
                {
                    panels[i, j] = NGUITools.AddChild(go_panels_root, prefab_panel);
                    panels[i, j].name = i.ToString("d2") + "_" + j.ToString("d2");

                    panels[i, j].transform.localPosition = new Vector3(panel_top_left_pos_x + (j * panel_width), panel_top_left_pos_y - (i * panel_height),
                        panels[i, j].transform.localPosition.z);
                    DungeonRoomFloorPanelController controller = panels[i, j].GetComponent<DungeonRoomFloorPanelController>();
                    if (null != controller)
                    {
                        // The same list goes to every panel, and its contents afterwards decide
                        // which NPCs this manager later destroys.
                        controller.Init(new Vector2(j, i), _floor_panels[i * panel_count_x + j], managed_npc_indexies);
                    }
                }
            }
        }
        // No panel registered an NPC, so every NPC from the previous room is cleared.
        if (null == managed_npc_indexies || 0 == managed_npc_indexies.Count)
        {
            Seq_Adventure.Instance.NpcManager.DestroyNPCAll();
        }

        // Doors are numbered clockwise around the room: 1–6 top, left to right; 7–12 right, top to
        // bottom; 13–18 bottom, right to left; 19–24 left, bottom to top. NONE and CLOSE doors get
        // no panel.
        int pos_index = 0;
        foreach (Seq_Adventure.DoorData door in up_door)
        {
            if (MapData.DoorKind.NONE != door.kind && MapData.DoorKind.CLOSE != door.kind)
            {
                // An out-of-range position logs a warning and returns from Init, so later doors
                // are skipped and do_trace is not set true.
                if (1 > door.position || 6 < door.position)
                {
                    Debug.LogWarning("++++++++++++up door position is outrange, pos=" + door.position);
                    return;
                }
                // A top door at position p sits one row above the grid in column p - 1, at local y
                // 280.
                pos_index = door.position;
                GameObject cloneDoorMaster = NGUITools.AddChild(go_panels_root, prefab_panel);
                cloneDoorMaster.name = "-1_" + (pos_index - 1).ToString("d2");
                cloneDoorMaster.transform.localPosition = new Vector3(panel_top_left_pos_x
                    + ((pos_index - 1) * panel_width), panel_top_left_pos_y + panel_height,
                    cloneDoorMaster.transform.localPosition.z);

                DungeonRoomFloorPanelController door_controller = cloneDoorMaster.GetComponent<DungeonRoomFloorPanelController>();
                if (null != door_controller)
                {
                    // Door panels carry NONE kind and state and an item with an empty event id.
                    // They lie outside the 6×6 range, so Update never selects them.
                    Seq_Adventure.RoomFloorPanel room_panel = new Seq_Adventure.RoomFloorPanel()
                    {
                        panel_kind = MapData.RoomFloorPanelKind.NONE,
                        panel_state = MapData.RoomFloorPanelKind.NONE,
                        item = new Seq_Adventure.RoomFloorItem()
                        {
                            event_id = String.Empty,
                        },
                    };

                    door_controller.Init(new Vector2(pos_index - 1, -1), room_panel, null);
                }

                GameObject doorEff = Util.Find(cloneDoorMaster, "DoorEffects");
                doorEff.SetActive(true);
                GameObject clone_go = Util.Find(doorEff, "DoorRight_U");
                UISprite sp = clone_go.GetComponent<UISprite>();
                // The sprite follows door.state while the filter above uses door.kind. Any other
                // state keeps the prefab's sprite.
                switch (door.state)
                {
                    case MapData.DoorKind.OPEN:
                        sp.spriteName = "dungeon_door_goal_open_add";
                        break;
                    case MapData.DoorKind.LOCK:         // ブロンズ
                        sp.spriteName = "dungeon_door_goal_Locked_Bronz";
                        break;
                    case MapData.DoorKind.IRON:         // シルバー
                        sp.spriteName = "dungeon_door_goal_Locked_Silver";
                        break;
                    case MapData.DoorKind.MIND:         // ゴールド
                        sp.spriteName = "dungeon_door_goal_Locked_Gold";
                        break;
                    default:
                        break;
                }
                clone_go.SetActive(true);

                if (null != door_controller)
                {
                    // DoorId keeps the 1–24 number so ChangeDoorLight can find this panel later.
                    door_controller.DoorId = door.position;
                }
                panel_up_door.Add(cloneDoorMaster);
            }
        }
        foreach (Seq_Adventure.DoorData door in down_door)
        {
            if (MapData.DoorKind.NONE != door.kind && MapData.DoorKind.CLOSE != door.kind)
            {
                if (13 > door.position || 18 < door.position)
                {
                    Debug.LogWarning("++++++++++++down door position is outrange, pos=" + door.position);
                    return;
                }
                // Bottom doors count right to left: p = 13 gives pos_index 6 and column 5, and p =
                // 18 gives column 0. The panel sits on row 6, at local y -280.
                pos_index = (door.position - 12) * -1 + (6 + 1);
                GameObject cloneDoorMaster = NGUITools.AddChild(go_panels_root, prefab_panel);
                cloneDoorMaster.name = (panel_count_y + 0).ToString("d2") + "_" + (pos_index - 1).ToString("d2");
                cloneDoorMaster.transform.localPosition = new Vector3(panel_top_left_pos_x
                    + ((pos_index - 1) * panel_width),
                    panel_top_left_pos_y - ((panel_count_y - 1) * panel_width + panel_height),
                    cloneDoorMaster.transform.localPosition.z);

                DungeonRoomFloorPanelController door_controller = cloneDoorMaster.GetComponent<DungeonRoomFloorPanelController>();
                if (null != door_controller)
                {
                    Seq_Adventure.RoomFloorPanel room_panel = new Seq_Adventure.RoomFloorPanel()
                    {
                        panel_kind = MapData.RoomFloorPanelKind.NONE,
                        panel_state = MapData.RoomFloorPanelKind.NONE,
                        item = new Seq_Adventure.RoomFloorItem()
                        {
                            event_id = String.Empty,
                        },
                    };
                    door_controller.Init(new Vector2(pos_index - 1, panel_count_y + 0), room_panel, null);
                }

                GameObject doorEff = Util.Find(cloneDoorMaster, "DoorEffects");
                doorEff.SetActive(true);
                GameObject clone_go = Util.Find(doorEff, "DoorRight_D");
                UISprite sp = clone_go.GetComponent<UISprite>();
                switch (door.state)
                {
                    case MapData.DoorKind.OPEN:
                        sp.spriteName = "dungeon_door_goal_open_add";
                        break;
                    case MapData.DoorKind.LOCK:         // ブロンズ
                        sp.spriteName = "dungeon_door_goal_Locked_Bronz";
                        break;
                    case MapData.DoorKind.IRON:         // シルバー
                        sp.spriteName = "dungeon_door_goal_Locked_Silver";
                        break;
                    case MapData.DoorKind.MIND:         // ゴールド
                        sp.spriteName = "dungeon_door_goal_Locked_Gold";
                        break;
                    default:
                        break;
                }
                clone_go.SetActive(true);

                if (null != door_controller)
                {
                    door_controller.DoorId = door.position;
                }
                panel_down_door.Add(cloneDoorMaster);
            }
        }
        foreach (Seq_Adventure.DoorData door in right_door)
        {
            if (MapData.DoorKind.NONE != door.kind && MapData.DoorKind.CLOSE != door.kind)
            {
                if (7 > door.position || 12 < door.position)
                {
                    Debug.LogWarning("++++++++++++right door position is outrange, pos=" + door.position);
                    return;
                }
                // A right door at p goes in row p - 7 (7 gives row 0, 12 gives row 5), at local x
                // 280.
                pos_index = door.position - 6;
                GameObject cloneDoorMaster = NGUITools.AddChild(go_panels_root, prefab_panel);
                cloneDoorMaster.name = (pos_index - 1).ToString("d2") + "_" + (panel_count_x + 0).ToString("d2");
                cloneDoorMaster.transform.localPosition = new Vector3(panel_top_left_pos_x
                    + ((panel_count_x - 1) * panel_width + panel_width),
                    panel_top_left_pos_y - ((pos_index - 1) * panel_height),
                    cloneDoorMaster.transform.localPosition.z);

                DungeonRoomFloorPanelController door_controller = cloneDoorMaster.GetComponent<DungeonRoomFloorPanelController>();
                if (null != door_controller)
                {
                    Seq_Adventure.RoomFloorPanel room_panel = new Seq_Adventure.RoomFloorPanel()
                    {
                        panel_kind = MapData.RoomFloorPanelKind.NONE,
                        panel_state = MapData.RoomFloorPanelKind.NONE,
                        item = new Seq_Adventure.RoomFloorItem()
                        {
                            event_id = String.Empty,
                        },
                    };
                    door_controller.Init(new Vector2(panel_count_x + 0, pos_index - 1), room_panel, null);
                }

                GameObject doorEff = Util.Find(cloneDoorMaster, "DoorEffects");
                doorEff.SetActive(true);
                GameObject clone_go = Util.Find(doorEff, "DoorRight_R");
                UISprite sp = clone_go.GetComponent<UISprite>();
                switch (door.state)
                {
                    case MapData.DoorKind.OPEN:
                        sp.spriteName = "dungeon_door_goal_open_add";
                        break;
                    case MapData.DoorKind.LOCK:         // ブロンズ
                        sp.spriteName = "dungeon_door_goal_Locked_Bronz";
                        break;
                    case MapData.DoorKind.IRON:         // シルバー
                        sp.spriteName = "dungeon_door_goal_Locked_Silver";
                        break;
                    case MapData.DoorKind.MIND:         // ゴールド
                        sp.spriteName = "dungeon_door_goal_Locked_Gold";
                        break;
                    default:
                        break;
                }
                clone_go.SetActive(true);

                if (null != door_controller)
                {
                    door_controller.DoorId = door.position;
                }
                panel_right_door.Add(cloneDoorMaster);
            }
        }
        foreach (Seq_Adventure.DoorData door in left_door)
        {
            if (MapData.DoorKind.NONE != door.kind && MapData.DoorKind.CLOSE != door.kind)
            {
                if (19 > door.position || 24 < door.position)
                {
                    Debug.LogWarning("++++++++++++left door position is outrange, pos=" + door.position);
                    return;
                }
                // Left doors count bottom to top: p = 19 gives row 5 and p = 24 gives row 0. The
                // panel sits in column -1, at local x -280.
                pos_index = (door.position - 18) * -1 + (6 + 1);
                GameObject cloneDoorMaster = NGUITools.AddChild(go_panels_root, prefab_panel);
                cloneDoorMaster.name = (pos_index - 1).ToString("d2") + "_-1";
                cloneDoorMaster.transform.localPosition = new Vector3(panel_top_left_pos_x - panel_width,
                    panel_top_left_pos_y - ((pos_index - 1) * panel_height),
                    cloneDoorMaster.transform.localPosition.z);

                DungeonRoomFloorPanelController door_controller = cloneDoorMaster.GetComponent<DungeonRoomFloorPanelController>();
                if (null != door_controller)
                {
                    Seq_Adventure.RoomFloorPanel room_panel = new Seq_Adventure.RoomFloorPanel()
                    {
                        panel_kind = MapData.RoomFloorPanelKind.NONE,
                        panel_state = MapData.RoomFloorPanelKind.NONE,
                        item = new Seq_Adventure.RoomFloorItem()
                        {
                            event_id = String.Empty,
                        },
                    };
                    door_controller.Init(new Vector2(-1, pos_index - 1), room_panel, null);
                }

                GameObject doorEff = Util.Find(cloneDoorMaster, "DoorEffects");
                doorEff.SetActive(true);
                GameObject clone_go = Util.Find(doorEff, "DoorRight_L");
                UISprite sp = clone_go.GetComponent<UISprite>();
                switch (door.state)
                {
                    case MapData.DoorKind.OPEN:
                        sp.spriteName = "dungeon_door_goal_open_add";
                        break;
                    case MapData.DoorKind.LOCK:         // ブロンズ
                        sp.spriteName = "dungeon_door_goal_Locked_Bronz";
                        break;
                    case MapData.DoorKind.IRON:         // シルバー
                        sp.spriteName = "dungeon_door_goal_Locked_Silver";
                        break;
                    case MapData.DoorKind.MIND:         // ゴールド
                        sp.spriteName = "dungeon_door_goal_Locked_Gold";
                        break;
                    default:
                        break;
                }
                clone_go.SetActive(true);

                if (null != door_controller)
                {
                    door_controller.DoorId = door.position;
                }
                panel_left_door.Add(cloneDoorMaster);
            }
        }

        // Reached only when every active door position was in range.
        do_trace = true;
    }

    /// <summary>
    /// Clears the lines of every route panel and empties the route. step_temp and use_hammer_count
    /// are left for the callers to reset.
    /// </summary>
    public void ResetRoute()
    {
        foreach (GameObject go in trace_route)
        {
            DungeonRoomFloorPanelController controller = go.GetComponent<DungeonRoomFloorPanelController>();
            if (null != controller)
            {
                controller.SetLine(null, null);
            }
        }
        trace_route.Clear();
    }

    /// <summary>
    /// Does nothing, and keeps the list, when Seq_Adventure or its NPC manager is missing.
    /// </summary>
    public void DestroyManagedNPC()
    {
        if (null != managed_npc_indexies && null != Seq_Adventure.Instance && null != Seq_Adventure.Instance.NpcManager)
        {
            foreach (int npc_index in managed_npc_indexies)
            {
                Seq_Adventure.Instance.NpcManager.DestroyNPCFromIndex(npc_index);
            }
            managed_npc_indexies.Clear();
        }
    }

    /// <summary>
    /// Tests the candidate step, in (column, row) grid coordinates, against each consecutive pair
    /// of route panels and stops at the first crossing. With fewer than two panels there are no
    /// segments, so it returns false.
    /// </summary>
    private bool CheckCross(Vector2 _start, Vector2 _end)
    {
        bool ret = false;
        if (1 < trace_route.Count)
        {
            for (int i = 0; i < trace_route.Count - 1; i++)
            {
                DungeonRoomFloorPanelController check_panel = trace_route[i].GetComponent<DungeonRoomFloorPanelController>();
                DungeonRoomFloorPanelController check_panel_next = trace_route[i + 1].GetComponent<DungeonRoomFloorPanelController>();
                ret = UI_Utils.crossCheck(_start, _end, new Vector2(check_panel.PosX, check_panel.PosY), new Vector2(check_panel_next.PosX, check_panel_next.PosY));
                if (ret)
                {
                    break;
                }
            }
        }
        return ret;
    }


    /// <summary>
    /// Needs the panels built by Init. Only the 36 grid panels get the effect, not door panels.
    /// </summary>
    public void StartSupplyEffect()
    {
        for (int i = 0; i < panels.GetLength(0); i++)
        {
            for (int j = 0; j < panels.GetLength(1); j++)
            {
                DungeonRoomFloorPanelController controller = panels[i, j].GetComponent<DungeonRoomFloorPanelController>();
                if (null != controller)
                {
                    controller.StartSupplyEffect();
                }
            }
        }
    }

    /// <summary>
    /// Walks the grid the same way as StartSupplyEffect, so panels must exist.
    /// </summary>
    public void ResetItemEffGround()
    {
        for (int i = 0; i < panels.GetLength(0); i++)
        {
            for (int j = 0; j < panels.GetLength(1); j++)
            {
                DungeonRoomFloorPanelController controller = panels[i, j].GetComponent<DungeonRoomFloorPanelController>();
                if (null != controller)
                {
                    controller.ResetItemEffGround();
                }
            }
        }
    }

    /// <summary>
    /// Finds the first child panel whose DoorId equals _door_pos and swaps its door sprite to match
    /// _open_state. The side's sprite object is chosen from the same 1–24 numbering Init uses.
    /// </summary>
    public void ChangeDoorLight(int _door_pos, MapData.DoorKind _open_state)
    {
        // Searches grid and door panels alike, since only DoorId tells them apart here.
        DungeonRoomFloorPanelController[] controllers = gameObject.GetComponentsInChildren<DungeonRoomFloorPanelController>();
        foreach (DungeonRoomFloorPanelController controller in controllers)
        {
            if (_door_pos == controller.DoorId)
            {
                GameObject container = Util.Find(controller.gameObject, "DoorEffects");
                string target_name = String.Empty;
                switch (_door_pos)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        target_name = "DoorRight_U";
                        break;
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        target_name = "DoorRight_R";
                        break;
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                        target_name = "DoorRight_D";
                        break;
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                        target_name = "DoorRight_L";
                        break;
                    default:
                        break;

                }
                // Positions outside 1–24 change nothing, but the search still stops at the
                // matching panel.
                if (!String.IsNullOrEmpty(target_name))
                {
                    container = Util.Find(container, target_name);
                    UISprite target_sprite = container.GetComponent<UISprite>();
                    // Uses the same state-to-sprite mapping as Init; any other state keeps the
                    // current sprite.
                    switch (_open_state)
                    {
                        case MapData.DoorKind.OPEN:
                            target_sprite.spriteName = "dungeon_door_goal_open_add";
                            break;
                        case MapData.DoorKind.LOCK:         // ブロンズ
                            target_sprite.spriteName = "dungeon_door_goal_Locked_Bronz";
                            break;
                        case MapData.DoorKind.IRON:         // シルバー
                            target_sprite.spriteName = "dungeon_door_goal_Locked_Silver";
                            break;
                        case MapData.DoorKind.MIND:         // ゴールド
                            target_sprite.spriteName = "dungeon_door_goal_Locked_Gold";
                            break;
                        default:
                            break;
                    }
                }
                break;
            }
        }
    }

}
