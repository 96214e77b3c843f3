/*
 * Runs a three-reel slot sequence in a Unity scene. Static tables of per-quest Slot and Switch
 * rows are loaded from CSV text. Lottery or ItemChangeLottery draws three reel outcomes as room
 * kinds, and StartSlot or StartItemChangeSlot plays the matching reel animations and sounds on
 * coroutines. Init must run before a spin: it instantiates the slot prefabs under go_slot_root,
 * caches their Animators by child name and hides them. Finish destroys them and also runs from
 * OnDestroy. Lottery fills the shared lot_result array, which GetLottedItemId reads, and callers
 * poll IsFinished to learn when a spin has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotManager : MonoBehaviour {
	/// <summary>
	/// Set to false by Init and at the start of each spin coroutine, and to true when that
	/// coroutine ends. It is false by default before any spin has run.
	/// </summary>
	private bool is_finished;

	/// <summary>
	/// Shown only while a spin runs. When it is null, a spin coroutine shows nothing and only sets
	/// is_finished.
	/// </summary>
	public GameObject go_camera_root;
	/// <summary>
	/// Parent of both instantiated slot prefabs. Init hides it and each spin shows it, then hides
	/// it again at the end.
	/// </summary>
	public GameObject go_slot_root;
	/// <summary>
	/// Prefab for the standard spin driven by StartSlot.
	/// </summary>
	public GameObject go_slot_prefab;
	/// <summary>
	/// Live instance made by Init. The four Animators below are found under it by child name and
	/// stay unassigned when that child is missing.
	/// </summary>
	GameObject go_slot;
	Animator anim_root;
	Animator anim_reel_L;
	Animator anim_reel_C;
	Animator anim_reel_R;

	/// <summary>
	/// Prefab for the item-change spin. Only its left and right reel Animators are ever given a
	/// value.
	/// </summary>
	public GameObject go_slot_prefab_2;
	GameObject go_slot_2;
	Animator anim_root_2;
	Animator anim_reel_L_2;
	Animator anim_reel_C_2;
	Animator anim_reel_R_2;

	/// <summary>
	/// Reel outcomes in left, center, right order. Lottery overwrites and returns this same array,
	/// so a caller still holding an earlier result sees each later draw. All three start as
	/// BO_HAZURE, which GetLottedItemId maps to NONE.
	/// </summary>
	public MapData.RoomKind[] lot_result = new MapData.RoomKind [3] {
			MapData.RoomKind.BO_HAZURE,
			MapData.RoomKind.BO_HAZURE,
			MapData.RoomKind.BO_HAZURE,
	};

	//-----------------
	private static SlotManager instance = null;
	/// <summary>
	/// Assigned in Awake, so it is null until some SlotManager has woken. With several instances,
	/// the last one to wake wins.
	/// </summary>
	public static SlotManager Instance
	{
		get { return instance; }
	}

	//-----------------

	public bool IsFinished
	{
		get
		{
			return is_finished;
		}
	}

	/// <summary>
	/// One CSV row per quest. hit and failed weight the hit roll. value1 to value7 weight the seven
	/// outcomes on a hit, and value11 to value17 do so on a miss. The third to fifth of each group
	/// count only when the matching monster type is present.
	/// </summary>
	public class Slot
	{
		public int id;
		public string quest_id;
		public int guts;
		public int hit;
		public int failed;
		public int value1;
		public int value2;
		public int value3;
		public int value4;
		public int value5;
		public int value6;
		public int value7;
		public int value11;
		public int value12;
		public int value13;
		public int value14;
		public int value15;
		public int value16;
		public int value17;
	}
	/// <summary>
	/// Null until loadSlotCSV runs, so getSlot and getGutsCount throw a NullReferenceException
	/// before then.
	/// </summary>
	public static List<Slot> slot_data;

	public static void loadSlotCSV(string csv)
	{
        // A fresh list replaces the old one on each call, so reloading drops earlier rows instead
        // of appending to them.
        slot_data = new List<Slot>();
		List<Slot> data = CSVUtil.ToObject<Slot>( csv );
		foreach (Slot row in data) {
			slot_data.Add (row);
		}
	}

	public static Slot getSlot(string _quest_id) {
		// List.Find returns the first row with this quest id, or null when none matches. Later
		// rows with the same id are never reached.
		return slot_data.Find (e => e.quest_id == _quest_id);
	}

	public static int getGutsCount(string _quest_id) {
		Slot row = getSlot (_quest_id);
		// Throws a NullReferenceException when no row exists for the quest.
		return row.guts;
	}


	/// <summary>
	/// Rows keyed by quest id, loaded and looked up the same way as Slot.
	/// </summary>
	public class Switch
	{
		public int id;
		public string quest_id;
		public int value1;
		public int value2;
		public int value3;
		public int value4;
		public int value5;
		public int value6;
		public int value7;
	}
	public static List<Switch> switch_data;
	
	public static void loadSwitchCSV(string csv)
	{
		// Replaced on each load, as with slot_data.
		switch_data = new List<Switch>();
		List<Switch> data = CSVUtil.ToObject<Switch>( csv );
		foreach (Switch row in data) {
			switch_data.Add (row);
		}
	}
	
	public static Switch getSwitch(string _quest_id) {
		// Returns the first match, or null when there is none.
		return switch_data.Find (e => e.quest_id == _quest_id);
	}
	//---------------------------

	void Awake()
	{
		// Makes this component the one returned by Instance.
		instance = this;
	}

	void OnDestroy()
	{
		// Destroys the slot instances together with the manager, so they do not outlive it.
		Finish ();
	}

	public void Init()
	{
		// Resets the flag so a caller polling IsFinished waits for the next spin.
		is_finished = false;

		// slot
		if (null != go_slot_prefab){
			// Init may run more than once. The old instance is destroyed before a new one is
			// added, so at most one copy of each prefab exists.
			if(null != go_slot) {
				// DestroyImmediate removes the object at once rather than at the end of the frame.
				DestroyImmediate ( go_slot );
			}
			go_slot = NGUITools.AddChild (go_slot_root, go_slot_prefab);
			// Moves the whole instance onto the layer named "3D Slot".
			Util.ChangeLayersRecursively (go_slot.transform, "3D Slot");

			// Each Animator is found by child name under the new instance. A missing child leaves
			// that field untouched by this call.
			GameObject anim_obj = Util.Find (go_slot, "slotMonster", true);
			if( null != anim_obj ){
				anim_root = anim_obj.GetComponent<Animator> ();
			}
			anim_obj = Util.Find (go_slot, "center", true);
			if( null != anim_obj ){
				anim_reel_C = anim_obj.GetComponent<Animator> ();
			}
			anim_obj = Util.Find (go_slot, "left", true);
			if( null != anim_obj ){
				anim_reel_L = anim_obj.GetComponent<Animator> ();
			}
			anim_obj = Util.Find (go_slot, "right", true);
			if( null != anim_obj ){
				anim_reel_R = anim_obj.GetComponent<Animator> ();
			}

			// Stays hidden until a spin coroutine activates it.
			go_slot.SetActive (false);
		}

		// Same setup as above for the second prefab, stored in the _2 fields.
		if (null != go_slot_prefab_2){
			if(null != go_slot_2) {
				DestroyImmediate ( go_slot_2 );
			}
			go_slot_2 = NGUITools.AddChild (go_slot_root, go_slot_prefab_2);
			Util.ChangeLayersRecursively (go_slot_2.transform, "3D Slot");
			
			GameObject anim_obj = Util.Find (go_slot_2, "slotMonster", true);
			if( null != anim_obj ){
				anim_root_2 = anim_obj.GetComponent<Animator> ();
			}
			anim_obj = Util.Find (go_slot_2, "center", true);
			if( null != anim_obj ){
				anim_reel_C_2 = anim_obj.GetComponent<Animator> ();
			}
			anim_obj = Util.Find (go_slot_2, "left", true);
			if( null != anim_obj ){
				anim_reel_L_2 = anim_obj.GetComponent<Animator> ();
			}
			anim_obj = Util.Find (go_slot_2, "right", true);
			if( null != anim_obj ){
				anim_reel_R_2 = anim_obj.GetComponent<Animator> ();
			}
			
			go_slot_2.SetActive (false);
		}

		// slot root
		go_slot_root.SetActive (false);
	}

	/// <summary>
	/// Each instance is destroyed only if present, and every reference is cleared. A later Init
	/// then starts from nothing, and a second call finds nothing to destroy.
	/// </summary>
	public void Finish()
	{
		// slot
		if (null != go_slot) {
			DestroyImmediate (go_slot);
		}
		go_slot = null;
		anim_root = null;
		anim_reel_L = null;
		anim_reel_C = null;
		anim_reel_R = null;

		if (null != go_slot_2) {
			DestroyImmediate (go_slot_2);
		}
		go_slot_2 = null;
		anim_root_2 = null;
		anim_reel_L_2 = null;
		anim_reel_C_2 = null;
		anim_reel_R_2 = null;
	}

	//---------------------
	public ItemData.DUNGEON_ITEM_ID GetLottedItemId(int _index)
	{
		// Returns NONE for an index outside lot_result and for any kind not listed below,
		// BO_HAZURE included.
		ItemData.DUNGEON_ITEM_ID id = ItemData.DUNGEON_ITEM_ID.NONE;
		if (0 <= _index && _index < lot_result.Length) {
			switch (lot_result [_index]) 
			{
			case MapData.RoomKind.BO_GUTS:
				// BO_GUTS maps to the large guts recovery item.
				id = ItemData.DUNGEON_ITEM_ID.GUTS_RECOVER_L;
				break;
			case MapData.RoomKind.BO_ORB:
				id = ItemData.DUNGEON_ITEM_ID.ORB;
				break;
			case MapData.RoomKind.BO_SWORD:
				id = ItemData.DUNGEON_ITEM_ID.SWORD;
				break;
			case MapData.RoomKind.BO_BOW:
				id = ItemData.DUNGEON_ITEM_ID.BOW;
				break;
			case MapData.RoomKind.BO_MAGIC_BOOK:
				id = ItemData.DUNGEON_ITEM_ID.MAGIC_BOOK;
				break;
			case MapData.RoomKind.BO_SHIELD:
				id = ItemData.DUNGEON_ITEM_ID.SHIELD;
				break;
			default:
				id = ItemData.DUNGEON_ITEM_ID.NONE;
				break;
			}
		}

		return id;
	}

	//---------------------



	public MapData.RoomKind[] Lottery(string _quest_id)
	{
		// The order of this table fixes which weight selects which kind. Index 0 BO_GUTS uses
		// value1, 1 BO_ORB value2, 2 BO_SWORD monster_weight_1, 3 BO_BOW monster_weight_2, 4
		// BO_MAGIC_BOOK monster_weight_3, 5 BO_SHIELD value6, and 6 BO_HAZURE value7. Reordering
		// it changes every outcome.
		MapData.RoomKind[] room_kind = new MapData.RoomKind[7]
		{
			MapData.RoomKind.BO_GUTS,
			MapData.RoomKind.BO_ORB,
			MapData.RoomKind.BO_SWORD,
			MapData.RoomKind.BO_BOW,
			MapData.RoomKind.BO_MAGIC_BOOK,
			MapData.RoomKind.BO_SHIELD,
			MapData.RoomKind.BO_HAZURE,
		};

		// A quest with no Slot row yields null here, and the first field read below throws.
		Slot row_slot = getSlot (_quest_id);

		List<int> monsters = TowerData.towerData.GetMonsterTypes (_quest_id);

		// ヒットするかどうか
		bool is_hit = false;
		int max_value = 0;
		max_value += row_slot.hit;
		max_value += row_slot.failed;
		int total_weight = max_value + 1;
		// Random.Range with int arguments excludes its maximum, so lot_value runs from 1 to
		// hit+failed. With hit=30 and failed=70 the range is 1..100, and 1..30 count as a hit, a
		// 30% chance. If both are 0, Range(1,1) returns 1, which is never at most 0, so the roll
		// misses.
		int lot_value = UnityEngine.Random.Range(1, total_weight);
		if (lot_value <= row_slot.hit) {
			is_hit = true;
		}

        if( is_hit ){
			// 当り


			//モンスタータイプによる重み設定
			int monster_weight_1 = 0;
			int monster_weight_2 = 0;
			int monster_weight_3 = 0;
			// Each monster type present enables one weight. Type 1 enables magic book, type 2
			// sword and type 3 bow. Type 4 picks among these by the boss enemy's gen. Absent types
			// leave their weight at 0, so that outcome cannot be drawn, and repeated types just
			// assign the same value again.
			foreach( int type in monsters ){
				if( type == 1 ){
					monster_weight_3 = row_slot.value5;
				}else if( type == 2 ){
					monster_weight_1 = row_slot.value3;
				}else if( type == 3 ){
					monster_weight_2 = row_slot.value4;
				}else if( type == 4 ){
					// boss
					QuestData.Row quest_row = QuestData.getRowData(_quest_id);
					EnemyData.Row boss_enemy_row = EnemyData.getEnemyFromIndex(quest_row.boss);
					if( boss_enemy_row.gen == 1){
						monster_weight_3 = row_slot.value5;
					}else if( boss_enemy_row.gen == 2 ){
						monster_weight_1 = row_slot.value3;
					}else if( boss_enemy_row.gen == 3 ){
						monster_weight_2 = row_slot.value4;
					}
				}
			}

			// The total of all seven weights becomes the upper bound of the draw.
			max_value = 0;
			max_value += row_slot.value1;
			max_value += row_slot.value2;
			max_value += monster_weight_1;
			max_value += monster_weight_2;
			max_value += monster_weight_3;
			max_value += row_slot.value6;
			max_value += row_slot.value7;

			int result_index = -1;

			total_weight = max_value + 1;
            // Thresholds are running sums in room_kind order. With value1=10, value2=20,
            // weight_1=0, weight_2=30, weight_3=0, value6=10 and value7=30, the bounds are 10, 30,
            // 30, 60, 60, 70 and 100. A draw of 25 gives index 1 (BO_ORB), 45 gives index 3
            // (BO_BOW) and 85 gives index 6 (BO_HAZURE).
            lot_value = UnityEngine.Random.Range(1, total_weight);
            if( lot_value <= row_slot.value1 )
            {
                result_index = 0;
            }
            else if (lot_value <= row_slot.value1 + row_slot.value2 )
            {
                result_index = 1;
            }
			else if( lot_value <= row_slot.value1 + row_slot.value2 + monster_weight_1 )
			{
				result_index = 2;
			}
			else if( lot_value <= row_slot.value1 + row_slot.value2 + monster_weight_1 + monster_weight_2 )
			{
				result_index = 3;
			}
			else if( lot_value <= row_slot.value1 + row_slot.value2 + monster_weight_1 + monster_weight_2 + monster_weight_3 )
			{
				result_index = 4;
			}
			else if( lot_value <= row_slot.value1 + row_slot.value2 + monster_weight_1 + monster_weight_2 + monster_weight_3 + row_slot.value6 )
			{
				result_index = 5;
			}
			else if( lot_value <= row_slot.value1 + row_slot.value2 + monster_weight_1 + monster_weight_2 + monster_weight_3 + row_slot.value6 + row_slot.value7 )
			{
				result_index = 6;
			}

			// result_index stays -1 only when every weight is 0. Range(1,1) then returns 1, no
			// branch matches, and all reels fall back to BO_HAZURE.
			if (0 <= result_index && room_kind.Length > result_index)
            {
                // A hit always shows three identical reels.
                lot_result [0] = lot_result [1] = lot_result [2] = room_kind [result_index];
            }
            else
            {
                lot_result [0] = lot_result [1] = 
                    lot_result [2] = MapData.RoomKind.BO_HAZURE;
            }
        }
        else
        {
            // On a miss the same monster mapping applies, but to value13 to value15, and the other
            // weights come from value11, value12, value16 and value17.
            int monster_weight_1 = 0;
            int monster_weight_2 = 0;
            int monster_weight_3 = 0;
            foreach( int type in monsters ){
                if( type == 1 ){
                    monster_weight_3 = row_slot.value15;
                }else if( type == 2 ){
                    monster_weight_1 = row_slot.value13;
                }else if( type == 3 ){
                    monster_weight_2 = row_slot.value14;
                }else if( type == 4 ){
                    // boss
                    QuestData.Row quest_row = QuestData.getRowData(_quest_id);
                    EnemyData.Row boss_enemy_row = EnemyData.getEnemyFromIndex(quest_row.boss);
                    if( boss_enemy_row.gen == 1){
                        monster_weight_3 = row_slot.value15;
                    }else if( boss_enemy_row.gen == 2 ){
                        monster_weight_1 = row_slot.value13;
                    }else if( boss_enemy_row.gen == 3 ){
                        monster_weight_2 = row_slot.value14;
                    }
                }
            }

            max_value = 0;
            max_value += row_slot.value11;
            max_value += row_slot.value12;
            max_value += monster_weight_1;
            max_value += monster_weight_2;
            max_value += monster_weight_3;
            max_value += row_slot.value16;
            max_value += row_slot.value17;

            total_weight = max_value + 1;

            // Each reel is drawn independently here, so a miss can still land on three matching
            // kinds by chance.
            for( int i=0; i<3; ++i ){
                int result_index = -1;
                lot_value = UnityEngine.Random.Range(1, total_weight);
                if( lot_value <= row_slot.value11 )
                {
                    result_index = 0;
                }
                else if (lot_value <= row_slot.value11 + row_slot.value12 )
                {
                    result_index = 1;
                }
                else if( lot_value <= row_slot.value11 + row_slot.value12 + monster_weight_1 )
                {
                    result_index = 2;
                }
                else if( lot_value <= row_slot.value11 + row_slot.value12 + monster_weight_1 + monster_weight_2 )
                {
                    result_index = 3;
                }
                else if( lot_value <= row_slot.value11 + row_slot.value12 + monster_weight_1 + monster_weight_2 + monster_weight_3 )
                {
                    result_index = 4;
                }
                else if( lot_value <= row_slot.value11 + row_slot.value12 + monster_weight_1 + monster_weight_2 + monster_weight_3 + row_slot.value16 )
                {
                    result_index = 5;
                }
                else if( lot_value <= row_slot.value11 + row_slot.value12 + monster_weight_1 + monster_weight_2 + monster_weight_3 + row_slot.value16 + row_slot.value17 )
                {
                    result_index = 6;
                }

                if (0 <= result_index && room_kind.Length > result_index)
                {
                    // An all-zero weight set leaves result_index at -1, and the reel falls to
                    // BO_HAZURE in the else branch.
                    lot_result[i] = room_kind[result_index];
                }
                else
                {
                    lot_result[i] = MapData.RoomKind.BO_HAZURE;
                }
            }
        }

        // Returns the field itself, not a copy.
        return lot_result;
	}

	/// <summary>
	/// Returns at once. Callers wait on IsFinished. When the reel Animators exist, _reels must hold
	/// at least three entries, since indices 0, 1 and 2 are read.
	/// </summary>
	public void StartSlot(int _change_room_dir, MapData.RoomKind[] _reels)
	{
		StartCoroutine (startSlot(_change_room_dir, _reels));
	}

	/// <summary>
	/// Sound handle from se110, set by playStartSe and cleared by the first playStopSe that runs
	/// after it.
	/// </summary>
	AudioSource se110_audio;

    /// <summary>
    /// The timeline after activation runs as follows. Sound starts at 0.2 s and the entry clip at
    /// once. The left reel is set at 0 s, the center at 0.3 s and the right at 0.6 s, followed by a
    /// 2.0 s hold, the exit clip and 0.2 s more, about 2.8 s in all. If anim_root is null nothing
    /// yields, so the coroutine completes within StartCoroutine and is_finished is already true
    /// when StartSlot returns.
    /// </summary>
    IEnumerator startSlot(int _change_room_dir, MapData.RoomKind[] _reels)
	{
		is_finished = false;

		if (null != go_camera_root) {
			go_camera_root.SetActive(true);
			if (null != go_slot_root) {
				go_slot_root.SetActive (true);

				if (null != go_slot) {
					go_slot.SetActive (true);

					if(null != anim_root)
					{
						StartCoroutine(playStartSe(0.2f));

						// Directions 1 to 4 choose an entry clip. Any other value plays
						// "IdleCenter" here and no exit clip later.
						switch(_change_room_dir)
						{
						case 1:
							anim_root.Play("A InFromBottom");
							break;
						case 2:
							anim_root.Play("B InFromLeft");
							break;
						case 3:
							anim_root.Play("C InFromTop");
							break;
						case 4:
							anim_root.Play("D InFromRight");
							break;
						default:
							anim_root.Play("IdleCenter");
							break;
						}
						
						// リール回転アニメーション設定
						int[] _reel_anim_index = new int[_reels.Length];
						// Converts each kind to the reel's integer parameter. This order differs
						// from room_kind in Lottery, and kinds not listed keep the array default
						// 0, the same value as BO_HAZURE.
						for (int i=0; i<_reels.Length; ++i)
						{
							switch( _reels[i] )
							{
							case MapData.RoomKind.BO_HAZURE:
								_reel_anim_index[i] = 0;
								break;
							case MapData.RoomKind.BO_SWORD:
								_reel_anim_index[i] = 1;
								break;
							case MapData.RoomKind.BO_MAGIC_BOOK:
								_reel_anim_index[i] = 2;
								break;
							case MapData.RoomKind.BO_BOW:
								_reel_anim_index[i] = 3;
								break;
							case MapData.RoomKind.BO_SHIELD:
								_reel_anim_index[i] = 4;
								break;
							case MapData.RoomKind.BO_ORB:
								_reel_anim_index[i] = 5;
								break;
							case MapData.RoomKind.BO_GUTS:
								_reel_anim_index[i] = 6;
								break;
							default:
								break;
							}
						}
						
						if(null != anim_reel_L)
						{
							anim_reel_L.SetInteger("New Int", _reel_anim_index[0]);
							// The stop sound is scheduled 1.0 s after each reel is set, so the
							// three sounds land at 1.0 s, 1.3 s and 1.6 s.
							StartCoroutine(playStopSe(1.0f, _reel_anim_index[0]));
						}
						
						yield return new WaitForSeconds(0.3f);
						
						if(null != anim_reel_C)
						{
							anim_reel_C.SetInteger("New Int", _reel_anim_index[1]);
							StartCoroutine(playStopSe(1.0f, _reel_anim_index[1]));
						}
						
						yield return new WaitForSeconds(0.3f);
						
						if(null != anim_reel_R)
						{
							anim_reel_R.SetInteger("New Int", _reel_anim_index[2]);
							StartCoroutine(playStopSe(1.0f, _reel_anim_index[2]));
						}
						
						// Leaves the result on screen before the exit clip plays.
						yield return new WaitForSeconds(2.0f);
						
						switch(_change_room_dir)
						{
						case 1:
							anim_root.Play("A OutToTop");
							break;
						case 2:
							anim_root.Play("B OutToRight");
							break;
						case 3:
							anim_root.Play("C OutToBottom");
							break;
						case 4:
							anim_root.Play("D OutToLeft");
							break;
						default:
							break;
						}
						
						// Gives the exit clip time to run before the slot is hidden.
						yield return new WaitForSeconds(0.2f);
					}
					
					//ポスト処理
					go_slot.SetActive (false);
				}
				//ポスト処理
				go_slot_root.SetActive (false);
			}
			// The camera is hidden even when go_slot_root was null.
			go_camera_root.SetActive (false);
		}
		
		// Set even when nothing was shown, so a caller waiting on IsFinished always gets released.
		is_finished = true;
	}

	IEnumerator playStopSe(float _interval, int _result)
	{
		// Waits first, so that the se110 handle set by playStartSe at 0.2 s exists by the time the
		// first stop runs at 1.0 s.
		yield return new WaitForSeconds (_interval);
		
		// Only the first stop finds the handle and stops it. Later calls skip this because the
		// field has been cleared.
		if (null != se110_audio) {
			SoundUtil.soundUtil.StopSe(se110_audio);
			se110_audio = null;
		}
		
		// Animator value 0 (BO_HAZURE or an unmapped kind) plays se112. Every other value plays
		// se111.
		if (_result == 0) {
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se112, false);
		} else {
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se111, false);
		}
	}

	IEnumerator playStartSe(float _interval)
	{
		yield return new WaitForSeconds (_interval);
		
		SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se109, false);
		// Keeps the handle so the first reel stop can end this sound.
		se110_audio = SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se110, false);
	}

	//-------------------------------
	struct _item_count
	{
		/// <summary>
		/// Item group key, as chosen in ItemChangeLottery, paired with how many qualifying floor
		/// items fall in that group.
		/// </summary>
		public int id;
		public int count;
		
		public _item_count(int _id, int _count)
		{
			id = _id;
			count = _count;
		}
	}

	/// <summary>
	/// Counts the room's floor items by group, ranks the groups by count, and draws two different
	/// groups by rank weight. Those groups fill reels 0 and 2, and reel 1 stays BO_HAZURE. Unlike
	/// Lottery, the result goes into a new array and lot_result is left alone.
	/// </summary>
	public MapData.RoomKind[] ItemChangeLottery(string _quest_id, Seq_Adventure.RoomData _room_data)
	{
		MapData.RoomKind[] room_kind = new MapData.RoomKind[7]
		{
			MapData.RoomKind.BO_GUTS,
			MapData.RoomKind.BO_ORB,
			MapData.RoomKind.BO_SWORD,
			MapData.RoomKind.BO_BOW,
			MapData.RoomKind.BO_MAGIC_BOOK,
			MapData.RoomKind.BO_SHIELD,
			MapData.RoomKind.BO_HAZURE,
		};
		
		// Returned unchanged as all BO_HAZURE when no group qualifies or a draw fails.
		MapData.RoomKind[] result_room_kind = new MapData.RoomKind[3]
		{
			MapData.RoomKind.BO_HAZURE,
			MapData.RoomKind.BO_HAZURE,
			MapData.RoomKind.BO_HAZURE,
		};
		
		int index = -1;
		int index2 = -1;
		
		// 数を調べる
		List<_item_count> item_count = new List<_item_count> ();
		foreach( Seq_Adventure.RoomFloorPanel floor in _room_data.floor_panels )		//部屋ごとに
		{
			Seq_Adventure.RoomFloorItem fitem = floor.item;
			
			// Ids 1000 to 1003 are tallied together under 1000, so at most six groups exist. All
			// other ids are skipped.
			switch(fitem.item_id)			//アイテムの種類ごとに
			{
			case 1000:
			case 1001:
			case 1002:
			case 1003:
				{
					// An item counts only when its kind equals its state.
					if( fitem.kind == fitem.state )
					{
						int find_index = item_count.FindIndex( data => (data.id == 1000) );
						if( 0 > find_index )
						{
							item_count.Add( new _item_count(1000, 1 ) );
						}
						else
						{
							// _item_count is a struct, so the list entry is replaced with a new
							// value instead of being incremented in place.
							item_count[find_index] = new _item_count( item_count[find_index].id, item_count[find_index].count + 1 );
						}
					}
					
					break;
				}
			case 500:
				{
					if( fitem.kind == fitem.state )
					{
						int find_index = item_count.FindIndex( data => (data.id == 500) );
						if( 0 > find_index )
						{
							item_count.Add( new _item_count(500, 1 ) );
						}
						else
						{
							item_count[find_index] = new _item_count( item_count[find_index].id, item_count[find_index].count + 1 );
						}
					}
					
					break;
				}
			case 200:
				{
					if( fitem.kind == fitem.state )
					{
						int find_index = item_count.FindIndex( data => (data.id == 200) );
						if( 0 > find_index )
						{
							item_count.Add( new _item_count(200, 1 ) );
						}
						else
						{
							item_count[find_index] = new _item_count( item_count[find_index].id, item_count[find_index].count + 1 );
						}
					}
					
					break;
				}
			case 100:
				{
					if( fitem.kind == fitem.state )
					{
						int find_index = item_count.FindIndex( data => (data.id == 100) );
						if( 0 > find_index )
						{
							item_count.Add( new _item_count(100, 1 ) );
						}
						else
						{
							item_count[find_index] = new _item_count( item_count[find_index].id, item_count[find_index].count + 1 );
						}
					}
					
					break;
				}
			case 300:
				{
					if( fitem.kind == fitem.state )
					{
						int find_index = item_count.FindIndex( data => (data.id == 300) );
						if( 0 > find_index )
						{
							item_count.Add( new _item_count(300, 1 ) );
						}
						else
						{
							item_count[find_index] = new _item_count( item_count[find_index].id, item_count[find_index].count + 1 );
						}
					}
					
					break;
				}
			case 400:
				{
					if( fitem.kind == fitem.state )
					{
						int find_index = item_count.FindIndex( data => (data.id == 400) );
						if( 0 > find_index )
						{
							item_count.Add( new _item_count(400, 1 ) );
						}
						else
						{
							item_count[find_index] = new _item_count( item_count[find_index].id, item_count[find_index].count + 1 );
						}
					}
					
					break;
				}
			default:
				break;
			}
		}


		// Sorts by descending count. List.Sort is not stable, so groups with equal counts may come
		// out in any order.
		item_count.Sort( (a,b) => b.count - a.count );

		// With one group, it is used. With two, the second-ranked group is taken. With three or
		// more, the draw below runs.
		if (item_count.Count == 1) {
			index = 0;
		} else if (item_count.Count == 2) {
			index = 1;
		} else {
			
			// Weights by rank, with rank 0 at weight 0, so the most common group is never drawn
			// once there are three or more groups. With three groups the weights are 0, 80 and 10
			// out of 90: draws 1..80 pick rank 1 and 81..90 pick rank 2. With no groups the total
			// is 0, Range(1,1) gives 1, nothing matches and index stays -1.
			int[] array = new int[]{ 0, 80, 10, 5, 3, 2, 0 };
			int[] weight = new int[7];
			int total_weight = 0;
			
			for (int i = 0; i < item_count.Count; ++i) {
				weight [i] = array [i];
				
				total_weight += weight [i];
			}
			
			int lot_value = UnityEngine.Random.Range (1, total_weight + 1);
			
			if (lot_value <= weight [0]) {
				index = 0;
			} else if (lot_value <= weight [0] + weight [1]) {
				index = 1;
			} else if (lot_value <= weight [0] + weight [1] + weight [2]) {
				index = 2;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3]) {
				index = 3;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3] + weight [4]) {
				index = 4;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3] + weight [4] + weight [5]) {
				index = 5;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3] + weight [4] + weight [5] + weight [6]) {
				index = 6;
			}
		}
		
		// Empty-room case: all three reels stay BO_HAZURE.
		if (0 > index) {
			//結果を返す
			return result_room_kind;
		}
		
		// With one group the second pick equals the first, so reels 0 and 2 show the same kind.
		if (item_count.Count == 1) {
			index2 = 0;
		} else {
			// The first pick's rank is zeroed so the two picks differ. With three groups and index
			// 1, the weights are 80, 0 and 5 out of 85: draws 1..80 give rank 0 and 81..85 give
			// rank 2. With two groups and index 1, rank 0 is certain.
			int[] array = new int[]{ 80, 10, 5, 3, 2, 0, 0 };
			int[] weight = new int[7];
			int total_weight = 0;
			
			for (int i = 0; i < item_count.Count; ++i) {
				if (i == index) {
					weight [i] = 0;
				} else {
					weight [i] = array [i];
				}
				
				total_weight += weight [i];
			}
			
			int lot_value = UnityEngine.Random.Range (1, total_weight + 1);
			
			if (lot_value <= weight [0]) {
				index2 = 0;
			} else if (lot_value <= weight [0] + weight [1]) {
				index2 = 1;
			} else if (lot_value <= weight [0] + weight [1] + weight [2]) {
				index2 = 2;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3]) {
				index2 = 3;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3] + weight [4]) {
				index2 = 4;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3] + weight [4] + weight [5]) {
				index2 = 5;
			} else if (lot_value <= weight [0] + weight [1] + weight [2] + weight [3] + weight [4] + weight [5] + weight [6]) {
				index2 = 6;
			} 
		}
		
		if (0 > index2) {
			//結果を返す
			return result_room_kind;
		}
		
		int slot_index = 0;
		// Maps a group id to a room_kind index: 500 to BO_GUTS, 1000 to BO_ORB, 200 to BO_SWORD,
		// 300 to BO_BOW, 400 to BO_MAGIC_BOOK and 100 to BO_SHIELD.
		if(item_count[index].id == 500)		//1段目
		{
			slot_index = 0;
		}
		else if(item_count[index].id == 1000)
		{
			slot_index = 1;
		}
		else if(item_count[index].id == 200)
		{
			slot_index = 2;
		}
		else if(item_count[index].id == 300)
		{
			slot_index = 3;
		}
		else if(item_count[index].id == 400)
		{
			slot_index = 4;
		}
		else if(item_count[index].id == 100)
		{
			slot_index = 5;
		}
		else
		{
			slot_index = 6;
		}
		
		int slot_index2 = 0;
		// Same mapping, applied to the second pick.
		if(item_count[index2].id == 500)		//3段目
		{
			slot_index2 = 0;
		}
		else if(item_count[index2].id == 1000)
		{
			slot_index2 = 1;
		}
		else if(item_count[index2].id == 200)
		{
			slot_index2 = 2;
		}
		else if(item_count[index2].id == 300)
		{
			slot_index2 = 3;
		}
		else if(item_count[index2].id == 400)
		{
			slot_index2 = 4;
		}
		else if(item_count[index2].id == 100)
		{
			slot_index2 = 5;
		}
		else
		{
			slot_index2 = 6;
		}
		
		// slot_index is always 0 to 6 here, so the table lookup is taken. The first pick goes to
		// the left reel and the second to the right.
		if (0 <= slot_index && room_kind.Length > slot_index) {
			result_room_kind [0] = room_kind [slot_index];
		} else {
			result_room_kind [0] = MapData.RoomKind.BO_HAZURE;
		}
		if (0 <= slot_index2 && room_kind.Length > slot_index2) {
			result_room_kind [2] = room_kind [slot_index2];
		} else {
			result_room_kind [2] = MapData.RoomKind.BO_HAZURE;
		}

        return result_room_kind;
	}

	/// <summary>
	/// Returns at once, like StartSlot. Only _reels[0] and _reels[2] are read, and the array must
	/// hold at least three entries.
	/// </summary>
	public void StartItemChangeSlot(int _change_room_dir, MapData.RoomKind[] _reels)
	{
		StartCoroutine (startItemChangeSlot(_change_room_dir, _reels));
	}

	/// <summary>
	/// Same flow as startSlot, but on the second prefab and its _2 Animators. The center reel is
	/// never set. The two 0.3 s waits keep the right reel on the same 0.6 s offset used in
	/// startSlot.
	/// </summary>
	IEnumerator startItemChangeSlot(int _change_room_dir, MapData.RoomKind[] _reels)
	{
		is_finished = false;
		
		if (null != go_camera_root) {
			go_camera_root.SetActive(true);
			if (null != go_slot_root) {
				go_slot_root.SetActive (true);
				
				if (null != go_slot_2) {
					go_slot_2.SetActive (true);
					
					// Unlike startSlot, the start sound is scheduled before the null check on
					// anim_root_2, so it plays even when that Animator is missing.
					StartCoroutine(playStartSe(0.2f));
					
					if(null != anim_root_2)
					{
						switch(_change_room_dir)
						{
						case 1:
							anim_root_2.Play("A InFromBottom");
							break;
						case 2:
							anim_root_2.Play("B InFromLeft");
							break;
						case 3:
							anim_root_2.Play("C InFromTop");
							break;
						case 4:
							anim_root_2.Play("D InFromRight");
							break;
						default:
							anim_root_2.Play("IdleCenter");
							break;
						}
						
						// リール回転アニメーション設定
						int[] _reel_anim_index = new int[_reels.Length];
						for (int i=0; i<_reels.Length; ++i)
						{
							switch( _reels[i] )
							{
							case MapData.RoomKind.BO_HAZURE:
								_reel_anim_index[i] = 0;
								break;
							case MapData.RoomKind.BO_SWORD:
								_reel_anim_index[i] = 1;
								break;
							case MapData.RoomKind.BO_MAGIC_BOOK:
								_reel_anim_index[i] = 2;
								break;
							case MapData.RoomKind.BO_BOW:
								_reel_anim_index[i] = 3;
								break;
							case MapData.RoomKind.BO_SHIELD:
								_reel_anim_index[i] = 4;
								break;
							case MapData.RoomKind.BO_ORB:
								_reel_anim_index[i] = 5;
								break;
							case MapData.RoomKind.BO_GUTS:
								_reel_anim_index[i] = 6;
								break;
							default:
								break;
							}
						}
						
						if(null != anim_reel_L_2)
						{
							anim_reel_L_2.SetInteger("New Int", _reel_anim_index[0]);
							StartCoroutine(playStopSe(1.0f, _reel_anim_index[0]));
						}
						
						yield return new WaitForSeconds(0.3f);
						
						yield return new WaitForSeconds(0.3f);
						
						if(null != anim_reel_R_2)
						{
							anim_reel_R_2.SetInteger("New Int", _reel_anim_index[2]);
							StartCoroutine(playStopSe(1.0f, _reel_anim_index[2]));
						}
						
						yield return new WaitForSeconds(2.0f);
						
						switch(_change_room_dir)
						{
						case 1:
							anim_root_2.Play("A OutToTop");
							break;
						case 2:
							anim_root_2.Play("B OutToRight");
							break;
						case 3:
							anim_root_2.Play("C OutToBottom");
							break;
						case 4:
							anim_root_2.Play("D OutToLeft");
							break;
						default:
							break;
						}
						
						yield return new WaitForSeconds(0.2f);
					}
					
					//ポスト処理
					go_slot_2.SetActive (false);
				}
				//ポスト処理
				go_slot_root.SetActive (false);
			}
			go_camera_root.SetActive (false);
		}
		
		// Released on every path, as in startSlot.
		is_finished = true;
	}

	//----------------------------------------
	void debug_log_out()
	{
		// Collects the local transforms of the camera root, slot root and go_slot, plus the camera
		// settings, into one log entry. Values stay zero for any object that is null.
		Vector3 camera_pos = Vector3.zero;
		Vector3 camera_rot = Vector3.zero;
		Vector3 camera_scl = Vector3.zero;
		float camera_fov = 0;
		float camera_far = 0;
		float camera_near = 0;
		Rect camera_rect = new Rect();
		if(null != go_camera_root)
		{
			camera_pos = go_camera_root.transform.localPosition;
			camera_rot = new Vector3(go_camera_root.transform.localRotation.eulerAngles.x, go_camera_root.transform.localRotation.eulerAngles.y, go_camera_root.transform.localRotation.eulerAngles.z);
			camera_scl = go_camera_root.transform.localScale;
			// When go_camera_root is non-null, it must carry a Camera. Otherwise GetComponent
			// returns null and the next line throws.
			Camera camera = go_camera_root.GetComponent<Camera>();
			camera_fov = camera.fieldOfView;
			camera_far = camera.farClipPlane;
			camera_near = camera.nearClipPlane;
			camera_rect = camera.rect;
		}
		
		Vector3 slot_root_pos = Vector3.zero;
		Vector3 slot_root_rot = Vector3.zero;
		Vector3 slot_root_scl = Vector3.zero;
		if(null != go_slot_root)
		{
			slot_root_pos = go_slot_root.transform.localPosition;
			slot_root_rot = new Vector3(go_slot_root.transform.localRotation.eulerAngles.x, go_slot_root.transform.localRotation.eulerAngles.y, go_slot_root.transform.localRotation.eulerAngles.z);
			slot_root_scl = go_slot_root.transform.localScale;
		}
		
		Vector3 slot_pos = Vector3.zero;
		Vector3 slot_rot = Vector3.zero;
		Vector3 slot_scl = Vector3.zero;
		if(null != go_slot)
		{
			slot_pos = go_slot.transform.localPosition;
			slot_rot = new Vector3(go_slot.transform.localRotation.eulerAngles.x, go_slot.transform.localRotation.eulerAngles.y, go_slot.transform.localRotation.eulerAngles.z);
			slot_scl = go_slot.transform.localScale;
		}
		
		// The "f" format prints each float in fixed-point notation.
		Debug.Log(
			" ------Slot info-------\n" +
			"        ------Camera info-------\n" +
			"        camera_pos:        x=" + camera_pos.x.ToString("f") + " y=" + camera_pos.y.ToString("f") + " z=" + camera_pos.z.ToString("f") + "\n" +
			"        camera_rot:        x=" + camera_rot.x.ToString("f") + " y=" + camera_rot.y.ToString("f") + " z=" + camera_rot.z.ToString("f") + "\n" +
			"        camera_scl:        x=" + camera_scl.x.ToString("f") + " y=" + camera_scl.y.ToString("f") + " z=" + camera_scl.z.ToString("f") + "\n" +
			"        camera_fov:       " + camera_fov.ToString("f") + "\n" +
			"        camera_far:       " + camera_far.ToString("f") + "\n" +
			"        camera_near:      " + camera_near.ToString("f") + "\n" +
			"        camera_view_rect:  x=" + camera_rect.x.ToString("f") + " y=" + camera_rect.y.ToString("f") + " width=" + camera_rect.width.ToString("f") + " height=" + camera_rect.height.ToString("f") + "\n" +
			"        ------Slot root info-------\n" +
			"        slot_root_pos:     x=" + slot_root_pos.x.ToString("f") + " y=" + slot_root_pos.y.ToString("f") + " z=" + slot_root_pos.z.ToString("f") + "\n" +
			"        slot_root_rot:     x=" + slot_root_rot.x.ToString("f") + " y=" + slot_root_rot.y.ToString("f") + " z=" + slot_root_rot.z.ToString("f") + "\n" +
			"        slot_root_scl:     x=" + slot_root_scl.x.ToString("f") + " y=" + slot_root_scl.y.ToString("f") + " z=" + slot_root_scl.z.ToString("f") + "\n" +
			"        ------Slot info-------\n" +
			"        slot_pos:     x=" + slot_pos.x.ToString("f") + " y=" + slot_pos.y.ToString("f") + " z=" + slot_pos.z.ToString("f") + "\n" +
			"        slot_rot:     x=" + slot_rot.x.ToString("f") + " y=" + slot_rot.y.ToString("f") + " z=" + slot_rot.z.ToString("f") + "\n" +
			"        slot_scl:     x=" + slot_scl.x.ToString("f") + " y=" + slot_scl.y.ToString("f") + " z=" + slot_scl.z.ToString("f") + "\n"
			);
	}
}
