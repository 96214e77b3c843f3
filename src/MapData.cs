/*
 * Builds the dungeon map model from CSV text and keeps the parsed rows in static lookup tables.
 * loadMap, loadRandomMap and loadDungeonEvent turn CSV into row objects through CSVUtil.ToObject.
 * They store those rows in static dictionaries keyed by map id or by the raw quest id string.
 * resetMap must run before loadMap or getMap, because map_list starts out null. The other two
 * loaders build a new dictionary on every call. setLoadDungeon then takes one loaded map's RowRoom
 * rows, groups them into floors by runs of floor_num and drops rooms whose door and panel kinds
 * are all zero. It builds a Dungeon of FloorData and RoomData objects, using GetRowFloorPanel to
 * read the flat panel1..panel36 fields by index and translating ROW_PANEL_KIND codes into floor
 * kinds or item placements.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Everything here is reached through static members and nested types, so the three dictionaries
/// are shared by every caller. Loading for one map or quest changes what all later lookups see.
/// </summary>
public class MapData : MonoBehaviour
{

    /// <summary>
    /// The map is 10 rooms wide. setLoadDungeon uses the same value, written as a literal 10, when
    /// it derives pos_x and pos_y from room_number.
    /// </summary>
    public const int MapFloorWidth = 10;
    public const int MapFloorHeight = 10;


    /// <summary>
    /// Returned by setLoadDungeon. It holds one FloorData per run of equal floor_num values in the
    /// map rows, in row order, so index 0 is the first run and not necessarily floor_num 1.
    /// </summary>
    public class Dungeon
    {
        public FloorData[] floorData;
    }
    /// <summary>
    /// Holds the rooms of one floor run that were not empty, in CSV row order. roomData can have
    /// length zero when every row of that run was empty, because the run is still added as a floor.
    /// </summary>
    public class FloorData
    {
        public RoomData[] roomData;
    }
    /// <summary>
    /// The implicit values are NORTH 0, EAST 1, WEST 2 and SOUTH 3. That differs from the 1 north,
    /// 2 east, 3 south, 4 west numbering noted for the BARRIER panel parameter, so one can't be
    /// cast into the other directly.
    /// </summary>
    public enum Direction
    {
        NORTH,
        EAST,
        WEST,
        SOUTH,
    };

    /// <summary>
    /// One room built by setLoadDungeon. door has 24 slots and floor_panels has 36 cells, a 6 by 6
    /// grid indexed w * 6 + h. Both arrays start with null elements, and setLoadDungeon fills every
    /// slot of both.
    /// </summary>
    public class RoomData
    {
        /// <summary>
        /// setLoadDungeon always sets NORMAL here, since RowRoom has no room kind column.
        /// </summary>
        public RoomKind roomKind;
        /// <summary>
        /// Slot i holds the door read from door(i+1)_kind, and its position field is i + 1.
        /// </summary>
        public Door_Data[] door = new Door_Data[24];

        /// <summary>
        /// Derived from room_number n as pos_x = (n - 1) % 10 and pos_y = (n - 1) / 10. For
        /// example, room 23 gives x 2, y 2, and room 10 gives x 9, y 0.
        /// </summary>
        public int pos_x;
        public int pos_y;
        //床状態
        public RoomFloorPanel[] floor_panels = new RoomFloorPanel[6 * 6];
    }



    /// <summary>
    /// These are game-side panel kinds, numbered differently from the CSV codes in ROW_PANEL_KIND.
    /// Row code 1 becomes START (100), 2 becomes PIT (1) and 8 becomes EVENT (200). The switch in
    /// setLoadDungeon is where this translation happens.
    /// </summary>
    public enum RoomFloorPanelKind : int
    {
        NONE = -1,
        NORMAL = 0,//通常
        PIT = 1,//穴
        BARRIER = 2,//壁
        DIRECTION = 3,//矢印
        STAIR_U = 4,//階段↑
        STAIR_D = 5,//階段↓
        WARP_G = 6,
        WARP_B = 7,
        WARP_R = 8,
        WARP_P = 9,
        START = 100,//出発
        EVENT = 200,
        EVENT_CHARA = 2100,
        EVENT_ITEM = 2200,
    };

    /// <summary>
    /// A panel either carries a floor kind with three copied parameters, or, for key, hammer, orb,
    /// gem and map codes, keeps panel_kind NORMAL and gets item_kind and item_id. In the item case
    /// the three parameters stay 0.
    /// </summary>
    public class RoomFloorPanel
    {
        public RoomFloorPanelKind panel_kind = RoomFloorPanelKind.NORMAL;//床の状態指定
        public int panel_param_1 = 0; //床の状態に応じたパラメータ１ 
        public int panel_param_2 = 0; //床の状態に応じたパラメータ２ 
        public int panel_param_3 = 0; //床の状態に応じたパラメータ３ 
        public ItemData.ITEM_KIND item_kind;//アイテムの種類
        public int item_id;//アイテムのID
    }

    /// <summary>
    /// NO_DOOR is an alias of NONE, both 0, and 0 is what isEmptyRoom treats as no door.
    /// setLoadDungeon casts raw CSV ints to this enum, and a C# enum cast keeps any int, so an
    /// undefined code is stored as a bare number.
    /// </summary>
    public enum DoorKind
    {
        NONE = 0,
        NO_DOOR = NONE,
        OPEN = 1,
        LOCK = 2,// 鍵
        IRON = 3,// 鋼鉄
        MIND = 4,// mind
        START = 5,
        GOAL = 6,
        CLOSE = 7,// 開かずの扉
        BO_SHIELD = 8,//盾ボス扉
        BO_SWORD = 9,//剣ボス扉
        BO_BOW = 10,//弓ボス扉
        BO_MAGIC_BOOK = 11,//魔導書ボス扉
        BO_GUTS = 12,//拳ボス扉
        BO_ORB = 13,//オーブボス扉
        BO_HAZURE = 14,//外れボス扉
        TREASURE = 15,//宝箱扉
        PASSED_THROUGH = 16, //開かれた扉
    }
    /// <summary>
    /// NO_ROOM is an alias of NONE at 0.
    /// </summary>
    public enum RoomKind
    {
        NONE = 0,
        NO_ROOM = NONE,
        NORMAL = 1,// 普通の部屋
        START = 2,
        GOAL = 3,
        BO_SHIELD = 4,//盾ボス部屋
        BO_SWORD = 5,//剣ボス部屋
        BO_BOW = 6,//弓ボス部屋
        BO_MAGIC_BOOK = 7,//魔導書ボス部屋
        BO_GUTS = 8,//拳ボス部屋
        BO_ORB = 9,//オーブボス部屋
        BO_HAZURE = 10,
        BO_MIX = 11,//ランダムボス部屋
        TREASURE = 12,//宝部屋
    };


    // 個別データ保存用クラス
    public class Door_Data
    {
        /// <summary>
        /// setLoadDungeon starts kind and state with the same value. Keeping two fields lets the
        /// current state be held apart from the kind the door was created with.
        /// </summary>
        public DoorKind kind;
        public DoorKind state;
        /// <summary>
        /// A 1-based slot number, equal to the index in RoomData.door plus one.
        /// </summary>
        public int position;//壁の位置
    }
    /// <summary>
    /// csvファイル読み込み用
    /// </summary>
    public class RowRoom
    {
        /// <summary>
        /// setLoadDungeon groups rows into floors by this value. Rows of one floor have to sit next
        /// to each other in the CSV, since any change from the previous row starts a new floor.
        /// </summary>
        public int floor_num = 0; //0 for no floor
        /// <summary>
        /// setLoadDungeon converts this number to grid coordinates with (n - 1) % 10 and (n - 1) /
        /// 10.
        /// </summary>
        public int room_number = 0;//ルーム番号 1～64

        /// <summary>
        /// The 24 door columns are copied one for one into RoomData.door[0..23]. The wall comments
        /// mark door1, 4, 7 and 10, and again 13, 16, 19 and 22, as the first of three slots on the
        /// front, right, back and left walls.
        /// </summary>
        public int door1_kind; //前方の壁／↑
        public int door2_kind;
        public int door3_kind;
        public int door4_kind; //右の壁／→
        public int door5_kind;
        public int door6_kind;
        public int door7_kind; //後方の壁／↓
        public int door8_kind;
        public int door9_kind;
        public int door10_kind; //左の壁／←
        public int door11_kind;
        public int door12_kind;

        public int door13_kind; //前方の壁／↑
        public int door14_kind;
        public int door15_kind;
        public int door16_kind; //右の壁／→
        public int door17_kind;
        public int door18_kind;
        public int door19_kind; //後方の壁／↓
        public int door20_kind;
        public int door21_kind;
        public int door22_kind; //左の壁／←
        public int door23_kind;
        public int door24_kind;

        /// <summary>
        /// There are 36 panel groups, one per cell of the 6 by 6 grid. panelN reaches
        /// floor_panels[N - 1] through GetRowFloorPanel, so panel16 is cell w 2, h 3. A kind of 0
        /// matches no case in setLoadDungeon and leaves that cell NORMAL.
        /// </summary>
        public int panel1_kind = 0;//床の状態指定
        public int panel1_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel1_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel1_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel2_kind = 0;//床の状態指定
        public int panel2_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel2_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel2_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel3_kind = 0;//床の状態指定
        public int panel3_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel3_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel3_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel4_kind = 0;//床の状態指定
        public int panel4_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel4_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel4_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel5_kind = 0;//床の状態指定
        public int panel5_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel5_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel5_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel6_kind = 0;//床の状態指定
        public int panel6_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel6_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel6_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel7_kind = 0;//床の状態指定
        public int panel7_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel7_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel7_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel8_kind = 0;//床の状態指定
        public int panel8_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel8_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel8_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel9_kind = 0;//床の状態指定
        public int panel9_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel9_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel9_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel10_kind = 0;//床の状態指定
        public int panel10_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel10_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel10_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel11_kind = 0;//床の状態指定
        public int panel11_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel11_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel11_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel12_kind = 0;//床の状態指定
        public int panel12_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel12_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel12_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel13_kind = 0;//床の状態指定
        public int panel13_p1 = 0; //床の状態に応じたパラメータ１
        public int panel13_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel13_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel14_kind = 0;//床の状態指定
        public int panel14_p1 = 0; //床の状態に応じたパラメータ１
        public int panel14_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel14_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel15_kind = 0;//床の状態指定
        public int panel15_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel15_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel15_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel16_kind = 0;//床の状態指定
        public int panel16_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel16_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel16_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel17_kind = 0;//床の状態指定
        public int panel17_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel17_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel17_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel18_kind = 0;//床の状態指定
        public int panel18_p1 = 0; //床の状態に応じたパラメータ１
        public int panel18_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel18_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel19_kind = 0;//床の状態指定
        public int panel19_p1 = 0; //床の状態に応じたパラメータ１
        public int panel19_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel19_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel20_kind = 0;//床の状態指定
        public int panel20_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel20_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel20_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel21_kind = 0;//床の状態指定
        public int panel21_p1 = 0; //床の状態に応じたパラメータ１
        public int panel21_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel21_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel22_kind = 0;//床の状態指定
        public int panel22_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel22_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel22_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel23_kind = 0;//床の状態指定
        public int panel23_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel23_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel23_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel24_kind = 0;//床の状態指定
        public int panel24_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel24_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel24_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel25_kind = 0;//床の状態指定
        public int panel25_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel25_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel25_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel26_kind = 0;//床の状態指定
        public int panel26_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel26_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel26_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel27_kind = 0;//床の状態指定
        public int panel27_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel27_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel27_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel28_kind = 0;//床の状態指定
        public int panel28_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel28_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel28_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel29_kind = 0;//床の状態指定
        public int panel29_p1 = 0; //床の状態に応じたパラメータ１  
        public int panel29_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel29_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel30_kind = 0;//床の状態指定
        public int panel30_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel30_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel30_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel31_kind = 0;//床の状態指定
        public int panel31_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel31_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel31_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel32_kind = 0;//床の状態指定
        public int panel32_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel32_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel32_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel33_kind = 0;//床の状態指定
        public int panel33_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel33_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel33_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel34_kind = 0;//床の状態指定
        public int panel34_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel34_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel34_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel35_kind = 0;//床の状態指定
        public int panel35_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel35_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel35_p3 = 0; //床の状態に応じたパラメータ３ 

        public int panel36_kind = 0;//床の状態指定
        public int panel36_p1 = 0; //床の状態に応じたパラメータ１ 
        public int panel36_p2 = 0; //床の状態に応じたパラメータ２ 
        public int panel36_p3 = 0; //床の状態に応じたパラメータ３ 

        /// <summary>
        /// Returns true only when all 24 door kinds and all 36 panel kinds are 0, returning false
        /// at the first non-zero one. The p1 to p3 parameters are not checked, so a row with
        /// parameters but zero kinds still counts as empty and is left out by setLoadDungeon.
        /// </summary>
        public bool isEmptyRoom()
        {
            //壁
            if (this.door1_kind != 0) return false;
            // Doors are tested before panels, so a room with any door code is kept even when all
            // its panels are 0.
            if (this.door2_kind != 0) return false;
            if (this.door3_kind != 0) return false;
            if (this.door4_kind != 0) return false;
            if (this.door5_kind != 0) return false;
            if (this.door6_kind != 0) return false;
            if (this.door7_kind != 0) return false;
            if (this.door8_kind != 0) return false;
            if (this.door9_kind != 0) return false;
            if (this.door10_kind != 0) return false;
            if (this.door11_kind != 0) return false;
            if (this.door12_kind != 0) return false;
            if (this.door13_kind != 0) return false;
            if (this.door14_kind != 0) return false;
            if (this.door15_kind != 0) return false;
            if (this.door16_kind != 0) return false;
            if (this.door17_kind != 0) return false;
            if (this.door18_kind != 0) return false;
            if (this.door19_kind != 0) return false;
            if (this.door20_kind != 0) return false;
            if (this.door21_kind != 0) return false;
            if (this.door22_kind != 0) return false;
            if (this.door23_kind != 0) return false;
            if (this.door24_kind != 0) return false;

            // 床
            if (this.panel1_kind != 0) return false;
            // Any non-zero panel code keeps the room, including a code that setLoadDungeon's
            // switch has no case for. Such a room is kept with that cell left NORMAL.
            if (this.panel2_kind != 0) return false;
            if (this.panel3_kind != 0) return false;
            if (this.panel4_kind != 0) return false;
            if (this.panel5_kind != 0) return false;
            if (this.panel6_kind != 0) return false;
            if (this.panel7_kind != 0) return false;
            if (this.panel8_kind != 0) return false;
            if (this.panel9_kind != 0) return false;
            if (this.panel10_kind != 0) return false;
            if (this.panel11_kind != 0) return false;
            if (this.panel12_kind != 0) return false;
            if (this.panel13_kind != 0) return false;
            if (this.panel14_kind != 0) return false;
            if (this.panel15_kind != 0) return false;
            if (this.panel16_kind != 0) return false;
            if (this.panel17_kind != 0) return false;
            if (this.panel18_kind != 0) return false;
            if (this.panel19_kind != 0) return false;
            if (this.panel20_kind != 0) return false;
            if (this.panel21_kind != 0) return false;
            if (this.panel22_kind != 0) return false;
            if (this.panel23_kind != 0) return false;
            if (this.panel24_kind != 0) return false;
            if (this.panel25_kind != 0) return false;
            if (this.panel26_kind != 0) return false;
            if (this.panel27_kind != 0) return false;
            if (this.panel28_kind != 0) return false;
            if (this.panel29_kind != 0) return false;
            if (this.panel30_kind != 0) return false;
            if (this.panel31_kind != 0) return false;
            if (this.panel32_kind != 0) return false;
            if (this.panel33_kind != 0) return false;
            if (this.panel34_kind != 0) return false;
            if (this.panel35_kind != 0) return false;
            if (this.panel36_kind != 0) return false;
            return true;
        }


    }


    public class RowRoomFloor
    {

        public int panel_kind = 0;//床の状態指定
        public int panel_param_1 = 0; //床の状態に応じたパラメータ１ 
        public int panel_param_2 = 0; //床の状態に応じたパラメータ２ 

        public int item_id = 0;//アイテムのID
        public int item_param_1 = 0; //アイテムごとのパラメータ１
        public int item_param_2 = 0; //アイテムごとのパラメータ２

    }

    //ランダムダンジョン用
    public class RowRandomMap
    {
        public int ID; // no use
        [System.ObsoleteAttribute("quest_idを利用してください")]
        public string quest_iD; // 互換性維持の為の残留
        /// <summary>
        /// Filled by loadRandomMap from quest_iD. Its rawString is the key of random_map_list.
        /// </summary>
        public MasterId quest_id;
        /// <summary>
        /// door_num, expanel_num and item_num are counts that sit in front of their door, panel and
        /// item slot columns. This class only stores them.
        /// </summary>
        public int door_num;//配置数
        public int door0;
        public int door1;
        public int door2;
        public int door3;
        public int door4;
        public int door5;
        public int door6;
        public int door7;
        public int expanel_num;//配置数
        public int panel1;
        public int panel2;
        public int panel3;
        public int item_num;//配置数
        public int item0;
        public int item1;
        public int item2;
        public int item3;
        public int item4;
        public int item5;
        public int item6;
        public int item7;
        public int item8;
        public int item9;
        public int item11;
        public int item12;
        public int item13;
        public int item21;
        public int item22;
        public int item23;
        public int item100;
        public int item101;
        public int item102;
        public int item103;
        public int item104;
        public int item105;
        public int item107;
        public int item108;
        public int item111;
        public int item112;
        public int item113;
        public int item121;
        public int item122;
        public int item123;
    }

    //宝箱用
    public class RowTreasureBox
    {

        [System.ObsoleteAttribute("quest_idを利用してください")]
        public string quest_iD; // 互換性維持の為の残留
        /// <summary>
        /// Six item_ID and odds column pairs, numbered 0 to 5, follow the quest id. No loader or
        /// lookup for this row type is declared in this class.
        /// </summary>
        public MasterId quest_id;
        public int item_ID0;
        public int odds0;
        public int item_ID1;
        public int odds1;
        public int item_ID2;
        public int odds2;
        public int item_ID3;
        public int odds3;
        public int item_ID4;
        public int odds4;
        public int item_ID5;
        public int odds5;
    }

    //ダンジョンイベント用
    public class RowDungeonEvent
    {

        /// <summary>
        /// The casing is the reverse of the other row types: the obsolete string is quest_id and
        /// the MasterId is quest_ID. loadDungeonEvent reads the string and fills quest_ID from it.
        /// </summary>
        [System.ObsoleteAttribute("quest_IDを利用してください")]
        public string quest_id; // 互換性維持の為の残留
        public MasterId quest_ID;
        /// <summary>
        /// These three columns are kept as plain strings; nothing in this class parses them.
        /// </summary>
        public string event_id;
        public string obj_kind;
        public string obj_param;
    }

    //ルーム用クラス
    public class RoomList
    {
        /// <summary>
        /// Holds one map's rows in CSV order, exactly as loadMap received them. setLoadDungeon's
        /// floor grouping depends on this order.
        /// </summary>
        public List<RowRoom> rowRooms = new List<RowRoom>();
    }

    public class RoomFloorList
    {
        public List<RowRoomFloor> rowRoomFloors = new List<RowRoomFloor>();
    }

    public class DungeonEventList
    {
        /// <summary>
        /// Holds the events of one quest in CSV order. The event_index passed to getDungeonEvent is
        /// a position in this list.
        /// </summary>
        public List<RowDungeonEvent> rowDungeonEvents = new List<RowDungeonEvent>();
    }

    /// <summary>
    /// These are the CSV panel codes read from RowRoom.panelN_kind. Codes 1 to 3, 8 and 20 to 25
    /// become floor kinds, and codes 4 to 7 and 9 to 11 become items on a NORMAL panel. Any other
    /// code, including 0, matches no case.
    /// </summary>
    private enum ROW_PANEL_KIND : int
    {
        START = 1, //スタート
        PIT = 2,       //穴
        BARRIER = 3,   //バリア
        KEY = 4, //鍵
        KEY_I = 5, //鍵I
        KEY_H = 6, //鍵II
        HAMMER = 7,//槌
        EVENT = 8,//地点書き換えイベント
        ORB = 9,//オーブ
        MAP = 10,//地図
        GEM = 11,//宝石
        STAIR_U = 20,//階段↑
        STAIR_D = 21,//階段↓
        WARP_G = 22,	//ワープ 緑
        WARP_B = 23,    //ワープ 青
        WARP_R = 24,    //ワープ 赤
        WARP_P = 25,    //ワープ 紫
    };

    /// <summary>
    /// A temporary holder for one panel's kind and three parameters, built by GetRowFloorPanel.
    /// Every field stays 0 when the requested index is outside 0 to 35.
    /// </summary>
    private class RowFloorPanel
    {
        public int kind = 0;
        public int p1 = 0;
        public int p2 = 0;
        public int p3 = 0;
    };


    // ルーム情報Dic
    private static Dictionary<int, RoomList> map_list;//キーmap_id

    // ランダム部屋の定義Dic
    private static Dictionary<string, RowRandomMap> random_map_list;//キーquest_iD

    //ダンジョンイベントDic
    private static Dictionary<string, DungeonEventList> dungeon_event_list;//キーquest_id

    //-----ここからpublic　static関数-----

    //全メモリ解放

    public static void resetMap()
    {

        // Only map_list is replaced here; random_map_list and dungeon_event_list keep their
        // contents. This call must come before loadMap or getMap, because map_list starts null and
        // those calls would throw NullReferenceException.
        map_list = new Dictionary<int, RoomList>();
    }


    //ルーム情報読み込み
    public static void loadMap(int map_id, string csv)
    {

        // Any rows already stored under map_id are replaced, so loading the same id twice keeps
        // only the last csv.
        Debug.Log("map data load : id=" + map_id);

        map_list[map_id] = new RoomList();
        // The empty list created by RoomList's field initializer is swapped for the parsed rows.
        map_list[map_id].rowRooms = CSVUtil.ToObject<RowRoom>(csv);
    }


    //ルーム情報取得
    public static RoomList getMap(int map_id)
    {

        // Returns null when map_id was never loaded. setLoadDungeon uses the result without a null
        // check, so an unknown id throws there.
        RoomList room_list = null;
        map_list.TryGetValue(map_id, out room_list);

        return room_list;
    }

    //----ここからランダム部屋のdic処理----

    //ランダム部屋の定義ファイル読み込み
    public static void loadRandomMap(string csv)
    {
        // A new dictionary is built on every call, so only the rows of the most recent csv remain.
        random_map_list = new Dictionary<string, RowRandomMap>();

        List<RowRandomMap> randommaster;
        randommaster = CSVUtil.ToObject<RowRandomMap>(csv);

        foreach (RowRandomMap row in randommaster)
        {
            // Converts the obsolete string column into a MasterId. The dictionary key is that
            // MasterId's rawString, and lookups compare against it.
            row.quest_id = new MasterId(row.quest_iD);
            // Dictionary.Add throws ArgumentException when two rows share a quest id, so each
            // quest may appear only once in this csv. Rows added before the duplicate stay in the
            // dictionary, which is already assigned.
            random_map_list.Add(row.quest_id.rawString, row);
        }

    }

    //ランダム部屋の定義ファイル取得
    public static RowRandomMap getRandomMap(string quest_id)
    {

        // Looks up by the raw quest id string and returns null when there is no entry.
        // loadRandomMap must have run first, or random_map_list is null and the lookup throws.
        RowRandomMap info = null;

        random_map_list.TryGetValue(quest_id, out info);

        return info;

    }

    //----ここからダンジョンイベントのdic処理----

    //ダンジョンイベントファイル読み込み
    public static void loadDungeonEvent(string csv)
    {
        // Rebuilt on every call. Rows of one quest need not be next to each other in the csv,
        // because each row is appended to the list for its key.
        dungeon_event_list = new Dictionary<string, DungeonEventList>();

        List<RowDungeonEvent> dungeon_event_master;
        dungeon_event_master = CSVUtil.ToObject<RowDungeonEvent>(csv);

        foreach (RowDungeonEvent row in dungeon_event_master)
        {
            row.quest_ID = new MasterId(row.quest_id);
            DungeonEventList info = null;
            // For a new quest id, TryGetValue leaves info null, which leads to the branch that
            // creates and registers the list. Later rows of the same quest append to that list,
            // keeping csv order.
            dungeon_event_list.TryGetValue(row.quest_ID.rawString, out info);
            if (info == null)
            {
                info = new DungeonEventList();
                info.rowDungeonEvents.Add(row);

                dungeon_event_list.Add(row.quest_ID.rawString, info);
            }
            else
            {
                info.rowDungeonEvents.Add(row);
            }
        }
    }


    // ダンジョンイベントファイル取得
    public static DungeonEventList getDungeonEventList(string quest_id)
    {

        // Returns null for an unknown quest id. loadDungeonEvent must have run first, or
        // dungeon_event_list is null.
        DungeonEventList info = null;

        dungeon_event_list.TryGetValue(quest_id, out info);

        return info;

    }


    // ダンジョンイベントファイル取得
    public static RowDungeonEvent getDungeonEvent(string quest_id, int event_index)
    {

        // Returns the event at a 0-based position in the quest's list. It returns null with a
        // warning when the quest is missing or the index is outside 0 to Count - 1; with three
        // events, index 3 gives null.
        RowDungeonEvent info = null;


        DungeonEventList info_list = getDungeonEventList(quest_id);

        // The null test comes first, so Count is read only from a list that exists.
        if (info_list != null
            && 0 <= event_index
            && info_list.rowDungeonEvents.Count > event_index)
        {
            info = info_list.rowDungeonEvents[event_index];
        }
        else
        {
            // A miss is only logged, not thrown, and the caller receives null.
            Debug.LogWarning("getDungeonEvent(): event not found! quest=" + quest_id + " ev_idx=" + event_index);
        }



        return info;

    }

    /// <summary>
    /// Builds a new Dungeon from the rows loaded for dungeon_id. loadMap must have stored at least
    /// one row for that id: a null getMap result throws, and so does master[0] on an empty list.
    /// Runs of equal floor_num become floors, empty rooms are skipped, and each kept row becomes a
    /// RoomData.
    /// </summary>
    public static Dungeon setLoadDungeon(int dungeon_id, Dungeon dungeon)
    {
        Dungeon d_data = new Dungeon();
        RoomList r_data = getMap(dungeon_id);
		List<RowRoom> master = r_data.rowRooms;

		//階ごとの格納
        List<RowRoom> list_floor = new List<RowRoom>();
        List<List<RowRoom>> list_room = new List<List<RowRoom>>();

		// The first floor is seeded with the first row's value, so the loop does not close an
		// empty group at i = 0.
		int now_floor = master[0].floor_num;

		for (int i=0;i<master.Count;i++){
			
			// A new floor starts whenever floor_num differs from the previous row's value. For
			// example, values 1, 1, 2, 1 give three floors, with the final 1 kept apart from the
			// first two. The finished group is added even when all of its rows were empty.
			if(now_floor != master[i].floor_num){
				//新しい階に変わった
				list_room.Add(list_floor);
				list_floor = new List<RowRoom>();
                now_floor = master[i].floor_num;
				
			}
			
			// Empty rooms are skipped here, but they still take part in floor grouping, because
			// the floor change test above runs first.
			if(!master[i].isEmptyRoom()){
				list_floor.Add(master[i]);
            }
            // The last group has no later change of floor_num, so it is closed after the final
            // row. With floors 1, 1, 2, the group [r0, r1] is added at i = 2 and [r2] is added
            // here.
            if (i == master.Count - 1)
            {
                list_room.Add(list_floor);
            }
        }

        // level counts the groups, not the distinct floor_num values.
        int level = list_room.Count;

        Debug.Log("load level:" + level);

        //階属性の取得
        d_data.floorData = new FloorData[level];
        for (int i = 0; i < level; i++)
        {
            FloorData floor_data = new FloorData();


            //格納数設定
            floor_data.roomData = new RoomData[list_room[i].Count];
            d_data.floorData[i] = floor_data;

            //部屋詳細の取得
            for (int j = 0; j < list_room[i].Count; j++)
            {

                //部屋属性の取得
                RoomData room_data = new RoomData();
                
                RowRoom room = list_room[i][j];

                //部屋の種類を取得
                room_data.roomKind = RoomKind.NORMAL;

                //部屋の座標を取得
                room_data.pos_x = (room.room_number - 1) % 10;
                room_data.pos_y = (room.room_number - 1) / 10;


                //--ドアの取得--
                //door1
                room_data.door[0] = new Door_Data();
                room_data.door[0].kind = (DoorKind)room.door1_kind;
                room_data.door[0].state = (DoorKind)room.door1_kind;
                room_data.door[0].position = 1;
                
                //door2
                room_data.door[1] = new Door_Data();
                room_data.door[1].kind = (DoorKind)room.door2_kind;
				room_data.door[1].state = (DoorKind)room.door2_kind;
                room_data.door[1].position = 2;

				//door3
				room_data.door[2] = new Door_Data();
                room_data.door[2].kind = (DoorKind)room.door3_kind;
				room_data.door[2].state = (DoorKind)room.door3_kind;
                room_data.door[2].position = 3;

				//door4
				room_data.door[3] = new Door_Data();
                room_data.door[3].kind = (DoorKind)room.door4_kind;
				room_data.door[3].state = (DoorKind)room.door4_kind;
                room_data.door[3].position = 4;

				//door5
				room_data.door[4] = new Door_Data();
                room_data.door[4].kind = (DoorKind)room.door5_kind;
				room_data.door[4].state = (DoorKind)room.door5_kind;
                room_data.door[4].position = 5;

				//door6
				room_data.door[5] = new Door_Data();
                room_data.door[5].kind = (DoorKind)room.door6_kind;
				room_data.door[5].state = (DoorKind)room.door6_kind;
                room_data.door[5].position = 6;

				//door7
				room_data.door[6] = new Door_Data();
                room_data.door[6].kind = (DoorKind)room.door7_kind;
				room_data.door[6].state = (DoorKind)room.door7_kind;
                room_data.door[6].position = 7;

				//door8
				room_data.door[7] = new Door_Data();
                room_data.door[7].kind = (DoorKind)room.door8_kind;
				room_data.door[7].state = (DoorKind)room.door8_kind;
                room_data.door[7].position = 8;

				//door9
				room_data.door[8] = new Door_Data();
                room_data.door[8].kind = (DoorKind)room.door9_kind;
				room_data.door[8].state = (DoorKind)room.door9_kind;
                room_data.door[8].position = 9;

				//door10
				room_data.door[9] = new Door_Data();
                room_data.door[9].kind = (DoorKind)room.door10_kind;
				room_data.door[9].state = (DoorKind)room.door10_kind;
                room_data.door[9].position = 10;

				//door11
				room_data.door[10] = new Door_Data();
                room_data.door[10].kind = (DoorKind)room.door11_kind;
				room_data.door[10].state = (DoorKind)room.door11_kind;
                room_data.door[10].position = 11;

				//door12
				room_data.door[11] = new Door_Data();
                room_data.door[11].kind = (DoorKind)room.door12_kind;
				room_data.door[11].state = (DoorKind)room.door12_kind;
                room_data.door[11].position = 12;

				//door13
				room_data.door[12] = new Door_Data();
                room_data.door[12].kind = (DoorKind)room.door13_kind;
				room_data.door[12].state = (DoorKind)room.door13_kind;
                room_data.door[12].position = 13;

				//door14
				room_data.door[13] = new Door_Data();
                room_data.door[13].kind = (DoorKind)room.door14_kind;
				room_data.door[13].state = (DoorKind)room.door14_kind;
                room_data.door[13].position = 14;

				//door15
				room_data.door[14] = new Door_Data();
                room_data.door[14].kind = (DoorKind)room.door15_kind;
				room_data.door[14].state = (DoorKind)room.door15_kind;
                room_data.door[14].position = 15;

				//door16
				room_data.door[15] = new Door_Data();
                room_data.door[15].kind = (DoorKind)room.door16_kind;
				room_data.door[15].state = (DoorKind)room.door16_kind;
                room_data.door[15].position = 16;

				//door17
				room_data.door[16] = new Door_Data();
                room_data.door[16].kind = (DoorKind)room.door17_kind;
				room_data.door[16].state = (DoorKind)room.door17_kind;
                room_data.door[16].position = 17;

				//door18
				room_data.door[17] = new Door_Data();
                room_data.door[17].kind = (DoorKind)room.door18_kind;
				room_data.door[17].state = (DoorKind)room.door18_kind;
                room_data.door[17].position = 18;

				//door19
				room_data.door[18] = new Door_Data();
                room_data.door[18].kind = (DoorKind)room.door19_kind;
				room_data.door[18].state = (DoorKind)room.door19_kind;
                room_data.door[18].position = 19;

				//door20
				room_data.door[19] = new Door_Data();
                room_data.door[19].kind = (DoorKind)room.door20_kind;
				room_data.door[19].state = (DoorKind)room.door20_kind;
                room_data.door[19].position = 20;

				//door21
				room_data.door[20] = new Door_Data();
                room_data.door[20].kind = (DoorKind)room.door21_kind;
				room_data.door[20].state = (DoorKind)room.door21_kind;
                room_data.door[20].position = 21;

				//door22
				room_data.door[21] = new Door_Data();
                room_data.door[21].kind = (DoorKind)room.door22_kind;
				room_data.door[21].state = (DoorKind)room.door22_kind;
                room_data.door[21].position = 22;

				//door23
				room_data.door[22] = new Door_Data();
                room_data.door[22].kind = (DoorKind)room.door23_kind;
				room_data.door[22].state = (DoorKind)room.door23_kind;
                room_data.door[22].position = 23;

				//door24
				room_data.door[23] = new Door_Data();
                room_data.door[23].kind = (DoorKind)room.door24_kind;
				room_data.door[23].state = (DoorKind)room.door24_kind;
                room_data.door[23].position = 24;

                //床設定の取得
                int panel_size_w_all = 6;
                int panel_size_h_all = 6;

                // w is the outer index and h the inner one, so the flat index w * 6 + h runs 0 to
                // 35 in order. For example, w 1, h 0 is index 6 and reads panel7.
                for (int w = 0; w < panel_size_h_all; w++)
                {
					for (int h = 0; h < panel_size_w_all; h++)
			        {
                        // Each cell gets a new panel before the switch. A code with no case
                        // therefore leaves it NORMAL with zero parameters and item_id 0.
                        room_data.floor_panels[w * panel_size_w_all + h] = new RoomFloorPanel();

                        //設定取得
                        RowFloorPanel panel = GetRowFloorPanel(room, w * panel_size_w_all + h);
                        // Floor-type codes copy all three parameters. Item codes set only
                        // item_kind and item_id and leave panel_kind at NORMAL.
                        switch ((ROW_PANEL_KIND)panel.kind)
                        {

                        // CSV code 1 is stored as RoomFloorPanelKind.START, whose value is 100.
                        case ROW_PANEL_KIND.START:	//スタート
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.START;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
						case ROW_PANEL_KIND.PIT:	//穴
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.PIT;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
                        case ROW_PANEL_KIND.BARRIER:    //バリア

                            //p1 : 方向 1:北 2:東 3:南 4:西
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.BARRIER;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
                        case ROW_PANEL_KIND.EVENT:  //イベント

                                    //p1 : 0 戦闘開始
										//p2 : 属性  1:炎 2:雷 3:風 4:光 5:闇 
                                        //p3 : 敵１体ID

                                    //p1 : 1 会話開始
                                        //p2 : 会話ＩＤ

                                    //p1 : 2 アイテム入手
                                        //p2 : アイテムＩＤ
                                    
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.EVENT;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;

                        case ROW_PANEL_KIND.STAIR_U://階段↑

                            //p1 : 階層
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.STAIR_U;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;

                        case ROW_PANEL_KIND.STAIR_D://階段↓

                            //p1 : 階層
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.STAIR_D;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
                        case ROW_PANEL_KIND.WARP_G:	//ワープ 緑
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.WARP_G;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
                        case ROW_PANEL_KIND.WARP_B:	//ワープ 青
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.WARP_B;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
                        case ROW_PANEL_KIND.WARP_R:	//ワープ 赤
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.WARP_R;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
						case ROW_PANEL_KIND.WARP_P:	//ワープ 紫
                            room_data.floor_panels[w * panel_size_w_all + h].panel_kind = RoomFloorPanelKind.WARP_P;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_1 = panel.p1;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_2 = panel.p2;
                            room_data.floor_panels[w * panel_size_w_all + h].panel_param_3 = panel.p3;
                            break;
		
                        // The three key codes share ITEM_KIND.KEY and differ only in the fixed
                        // item_id written in each case. p1 to p3 are not copied.
                        case ROW_PANEL_KIND.KEY:    //鍵
                            //鍵　※ゲー　ムの仕様で床でもあり特殊処理を行
                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.KEY;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 700;
                            break;

                        case ROW_PANEL_KIND.KEY_I:    //鍵I
                            //鍵　※ゲー　ムの仕様で床でもあり特殊処理を行
                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.KEY;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 701;
                            break;

                        case ROW_PANEL_KIND.KEY_H:    //鍵II
                            //鍵　※ゲー　ムの仕様で床でもあり特殊処理を行
                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.KEY;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 702;
                            break;

                        // As in every item case, panel.p1 to p3 are not copied, so a value in the
                        // CSV's second parameter does not reach the panel.
                        case ROW_PANEL_KIND.HAMMER: //ハンマー
                            //ID: 600
                            //パラメータ1: なし
                            //パラメータ2：　400＝床パネルハンマーデ埋メ芝生２
                            //パラメータ3：　なし

                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.HAMMER;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 600;
                            break;
                        // The item_id written in each of these cases is a constant, not a CSV
                        // parameter, so every panel with the same code gets the same id.
                        case ROW_PANEL_KIND.ORB:    //オーブ
                            //ID: 1000
                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.ORB;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 1000;
                            break;

                        case ROW_PANEL_KIND.GEM:    //ジェム
                            //ID: 1401
                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.GEM;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 1401;
                            break;

                        case ROW_PANEL_KIND.MAP:    //地図
                            //ID: 1500
                            //パラメータ1: なし
                            //パラメータ2：　なし
                            //パラメータ3：　なし
                            room_data.floor_panels[w * panel_size_w_all + h].item_kind = ItemData.ITEM_KIND.MAP;
                            room_data.floor_panels[w * panel_size_w_all + h].item_id = 1500;
                            break;
                        }
                    }
			        }
			        // The room is stored at j, its position among this floor's kept rooms, not at
			        // its room_number. pos_x and pos_y carry the map location.
			        floor_data.roomData[j] = room_data;
			    }//部屋
		    }//階		
        // The floors and rooms are new objects each call; nothing built here is kept in the static
        // dictionaries.
        return d_data;

    }

    /// <summary>
    /// Maps a 0-based index to the matching panel(index + 1) fields of the row; for example, 15
    /// reads panel16. An index outside 0 to 35 returns a RowFloorPanel of all zeros, which
    /// setLoadDungeon's switch treats as having no code.
    /// </summary>
    private static RowFloorPanel GetRowFloorPanel(RowRoom _room, int _index)
    {
        RowFloorPanel _col = new RowFloorPanel();
        if (0 <= _index && (6 * 6) > _index)
        {
            switch (_index)
            {

                case 0:
                    _col.kind = _room.panel1_kind;
                    _col.p1 = _room.panel1_p1;
                    _col.p2 = _room.panel1_p2;
                    _col.p3 = _room.panel1_p3;
                    break;
                case 1:
                    _col.kind = _room.panel2_kind;
                    _col.p1 = _room.panel2_p1;
                    _col.p2 = _room.panel2_p2;
                    _col.p3 = _room.panel2_p3;
                    break;
                case 2:
                    _col.kind = _room.panel3_kind;
                    _col.p1 = _room.panel3_p1;
                    _col.p2 = _room.panel3_p2;
                    _col.p3 = _room.panel3_p3;
                    break;
                case 3:
                    _col.kind = _room.panel4_kind;
                    _col.p1 = _room.panel4_p1;
                    _col.p2 = _room.panel4_p2;
                    _col.p3 = _room.panel4_p3;
                    break;
                case 4:
                    _col.kind = _room.panel5_kind;
                    _col.p1 = _room.panel5_p1;
                    _col.p2 = _room.panel5_p2;
                    _col.p3 = _room.panel5_p3;
                    break;
                case 5:
                    _col.kind = _room.panel6_kind;
                    _col.p1 = _room.panel6_p1;
                    _col.p2 = _room.panel6_p2;
                    _col.p3 = _room.panel6_p3;
                    break;
                case 6:
                    _col.kind = _room.panel7_kind;
                    _col.p1 = _room.panel7_p1;
                    _col.p2 = _room.panel7_p2;
                    _col.p3 = _room.panel7_p3;
                    break;
                case 7:
                    _col.kind = _room.panel8_kind;
                    _col.p1 = _room.panel8_p1;
                    _col.p2 = _room.panel8_p2;
                    _col.p3 = _room.panel8_p3;
                    break;
                case 8:
                    _col.kind = _room.panel9_kind;
                    _col.p1 = _room.panel9_p1;
                    _col.p2 = _room.panel9_p2;
                    _col.p3 = _room.panel9_p3;
                    break;
                case 9:
                    _col.kind = _room.panel10_kind;
                    _col.p1 = _room.panel10_p1;
                    _col.p2 = _room.panel10_p2;
                    _col.p3 = _room.panel10_p3;
                    break;
                case 10:
                    _col.kind = _room.panel11_kind;
                    _col.p1 = _room.panel11_p1;
                    _col.p2 = _room.panel11_p2;
                    _col.p3 = _room.panel11_p3;
                    break;
                case 11:
                    _col.kind = _room.panel12_kind;
                    _col.p1 = _room.panel12_p1;
                    _col.p2 = _room.panel12_p2;
                    _col.p3 = _room.panel12_p3;
                    break;
                case 12:
                    _col.kind = _room.panel13_kind;
                    _col.p1 = _room.panel13_p1;
                    _col.p2 = _room.panel13_p2;
                    _col.p3 = _room.panel13_p3;
                    break;
                case 13:
                    _col.kind = _room.panel14_kind;
                    _col.p1 = _room.panel14_p1;
                    _col.p2 = _room.panel14_p2;
                    _col.p3 = _room.panel14_p3;
                    break;
                case 14:
                    _col.kind = _room.panel15_kind;
                    _col.p1 = _room.panel15_p1;
                    _col.p2 = _room.panel15_p2;
                    _col.p3 = _room.panel15_p3;
                    break;
                case 15:
                    _col.kind = _room.panel16_kind;
                    _col.p1 = _room.panel16_p1;
                    _col.p2 = _room.panel16_p2;
                    _col.p3 = _room.panel16_p3;
                    break;
                case 16:
                    _col.kind = _room.panel17_kind;
                    _col.p1 = _room.panel17_p1;
                    _col.p2 = _room.panel17_p2;
                    _col.p3 = _room.panel17_p3;
                    break;
                case 17:
                    _col.kind = _room.panel18_kind;
                    _col.p1 = _room.panel18_p1;
                    _col.p2 = _room.panel18_p2;
                    _col.p3 = _room.panel18_p3;
                    break;
                case 18:
                    _col.kind = _room.panel19_kind;
                    _col.p1 = _room.panel19_p1;
                    _col.p2 = _room.panel19_p2;
                    _col.p3 = _room.panel19_p3;
                    break;
                case 19:
                    _col.kind = _room.panel20_kind;
                    _col.p1 = _room.panel20_p1;
                    _col.p2 = _room.panel20_p2;
                    _col.p3 = _room.panel20_p3;
                    break;
                case 20:
                    _col.kind = _room.panel21_kind;
                    _col.p1 = _room.panel21_p1;
                    _col.p2 = _room.panel21_p2;
                    _col.p3 = _room.panel21_p3;
                    break;
                case 21:
                    _col.kind = _room.panel22_kind;
                    _col.p1 = _room.panel22_p1;
                    _col.p2 = _room.panel22_p2;
                    _col.p3 = _room.panel22_p3;
                    break;
                case 22:
                    _col.kind = _room.panel23_kind;
                    _col.p1 = _room.panel23_p1;
                    _col.p2 = _room.panel23_p2;
                    _col.p3 = _room.panel23_p3;
                    break;
                case 23:
                    _col.kind = _room.panel24_kind;
                    _col.p1 = _room.panel24_p1;
                    _col.p2 = _room.panel24_p2;
                    _col.p3 = _room.panel24_p3;
                    break;
                case 24:
                    _col.kind = _room.panel25_kind;
                    _col.p1 = _room.panel25_p1;
                    _col.p2 = _room.panel25_p2;
                    _col.p3 = _room.panel25_p3;
                    break;
                case 25:
                    _col.kind = _room.panel26_kind;
                    _col.p1 = _room.panel26_p1;
                    _col.p2 = _room.panel26_p2;
                    _col.p3 = _room.panel26_p3;
                    break;
                case 26:
                    _col.kind = _room.panel27_kind;
                    _col.p1 = _room.panel27_p1;
                    _col.p2 = _room.panel27_p2;
                    _col.p3 = _room.panel27_p3;
                    break;
                case 27:
                    _col.kind = _room.panel28_kind;
                    _col.p1 = _room.panel28_p1;
                    _col.p2 = _room.panel28_p2;
                    _col.p3 = _room.panel28_p3;
                    break;
                case 28:
                    _col.kind = _room.panel29_kind;
                    _col.p1 = _room.panel29_p1;
                    _col.p2 = _room.panel29_p2;
                    _col.p3 = _room.panel29_p3;
                    break;
                case 29:
                    _col.kind = _room.panel30_kind;
                    _col.p1 = _room.panel30_p1;
                    _col.p2 = _room.panel30_p2;
                    _col.p3 = _room.panel30_p3;
                    break;
                case 30:
                    _col.kind = _room.panel31_kind;
                    _col.p1 = _room.panel31_p1;
                    _col.p2 = _room.panel31_p2;
                    _col.p3 = _room.panel31_p3;
                    break;
                case 31:
                    _col.kind = _room.panel32_kind;
                    _col.p1 = _room.panel32_p1;
                    _col.p2 = _room.panel32_p2;
                    _col.p3 = _room.panel32_p3;
                    break;
                case 32:
                    _col.kind = _room.panel33_kind;
                    _col.p1 = _room.panel33_p1;
                    _col.p2 = _room.panel33_p2;
                    _col.p3 = _room.panel33_p3;
                    break;
                case 33:
                    _col.kind = _room.panel34_kind;
                    _col.p1 = _room.panel34_p1;
                    _col.p2 = _room.panel34_p2;
                    _col.p3 = _room.panel34_p3;
                    break;
                case 34:
                    _col.kind = _room.panel35_kind;
                    _col.p1 = _room.panel35_p1;
                    _col.p2 = _room.panel35_p2;
                    _col.p3 = _room.panel35_p3;
                    break;
                case 35:
                    _col.kind = _room.panel36_kind;
                    _col.p1 = _room.panel36_p1;
                    _col.p2 = _room.panel36_p2;
                    _col.p3 = _room.panel36_p3;
                    break;

            }
        }
        return _col;
    }

    public static void outputMap(Dungeon dungeon, int level)
    {

    }
}
