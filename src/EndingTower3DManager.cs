/*
 * Builds and drives the 3D walking scene for one of four ending parts. Static tables hold, per
 * part, the hero data, a list of field segments with their lengths and start offsets, and NPC
 * sets. Init1st picks one part's tables, expands each segment with landmark and background-belt
 * values from QuestData and TowerBgData, sums total_distance, and sets up the field and NPC
 * managers. Init, called afterwards, gives the field the 3D camera, gives the hero the part's
 * positions and total distance, and routes field scrolling to the NPC manager. HeroWalk,
 * HeroLookAround and ForwordScene then let a controller start, stop and advance the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndingTower3DManager : MonoBehaviour
{
	public const float METER_PER_SEC = 1f;
	public const float DISTANCE_PER_METER = 1f;

	/// <summary>
	/// Hero model name plus four positions, passed in start, default, final, clear order to
	/// TowerHeroManager.Positions in Init.
	/// </summary>
	public struct EndingCharaData
	{
		public string name;
		public float pos_start;
		public float pos_default;
		public float pos_final;
		public float pos_clear;
	}
	/// <summary>
	/// Chosen by Init1st and read by Init, so Init1st must run first.
	/// </summary>
	private EndingCharaData chara_data;

	/// <summary>
	/// One field segment. distance is added to total_distance, and start_offset is copied into the
	/// field's SettingData.
	/// </summary>
	public struct EndingFieldData
	{
		public string field_quest_id;
		public float distance;
		public float start_offset;
	}
	private EndingFieldData[] ending_field_data;

	/// <summary>
	/// Part 1 lists four NPC sets next to its four field segments, the first three empty. Part 4
	/// lists none.
	/// </summary>
	private TowerNPCManager.TowerNPCDatas[] ending_npc_data;

	// ヒーロー
	private static EndingCharaData ending_chara_data_1st = new EndingCharaData()
	{
		name = "H002",
		pos_start = 2.5f,
		pos_default = 2.5f,
		pos_final = 0.5f,
		pos_clear = -5.5f
	};
	private static EndingCharaData ending_chara_data_2nd = new EndingCharaData()
	{
		name = "H002",
		pos_start = 2f,
		pos_default = 2f,
		pos_final = 2f,
		pos_clear = -5.5f
	};
	/// <summary>
	/// Only name and pos_clear are set, so the start, default and final positions are 0.
	/// </summary>
	private static EndingCharaData ending_chara_data_3rd = new EndingCharaData()
	{
		name = "H001",
		pos_clear = -5.5f
	};
	private static EndingCharaData ending_chara_data_4th = new EndingCharaData()
	{
		name = "H001",
		pos_start = 2.5f,
		pos_default = 2.5f,
		pos_final = -1.5f,
		pos_clear = -5.5f
	};

	// フィールド
	private static EndingFieldData[] ending_field_data_1st = new EndingFieldData[]
	{
		new EndingFieldData()
		{
			field_quest_id = "A9001",
			distance = 11f,
			start_offset = 0f
		},
		new EndingFieldData()
		{
			field_quest_id = "A9002",
			distance = 10.5f,
			start_offset = 0f
		},
		new EndingFieldData()
		{
			field_quest_id = "A9003",
			distance = 16.0f,
			start_offset = 0f
		},
		new EndingFieldData()
		{
			field_quest_id = "A9004",
			distance = 11f,
			start_offset = 15f
		}
	};
	private static EndingFieldData[] ending_field_data_2nd = new EndingFieldData[]
	{
		new EndingFieldData()
		{
			field_quest_id = "A9005",
			distance = 10f,
			start_offset = 0f
		}
	};
	private static EndingFieldData[] ending_field_data_3rd = new EndingFieldData[]
	{
		new EndingFieldData()
		{
			field_quest_id = "A0004",
			distance = 2f,
			start_offset = 20f
		}
	};
	private static EndingFieldData[] ending_field_data_4th = new EndingFieldData[]
	{
		new EndingFieldData()
		{
			field_quest_id = "A9006",
			distance = 107f,
			start_offset = 0f
		}
	};

	// エネミー、NPC
	private static TowerNPCManager.TowerNPCDatas[] ending_npc_data_1st = new TowerNPCManager.TowerNPCDatas[]
	{
		new TowerNPCManager.TowerNPCDatas()
		{
			data = new TowerNPCManager.TowerNPCData[]
			{
			}
		},
		new TowerNPCManager.TowerNPCDatas()
		{
			data = new TowerNPCManager.TowerNPCData[]
			{
			}
		},
		new TowerNPCManager.TowerNPCDatas()
		{
			data = new TowerNPCManager.TowerNPCData[]
			{
			}
		},
		new TowerNPCManager.TowerNPCDatas()
		{
			data = new TowerNPCManager.TowerNPCData[]
			{
				new TowerNPCManager.TowerNPCData()
				{
					name = "H019",
					pos = new Vector3(0f, 0f, 13f),
					dir = 1
				}
			}
		}

	};
	private static TowerNPCManager.TowerNPCDatas[] ending_npc_data_2nd = new TowerNPCManager.TowerNPCDatas[]
	{
		new TowerNPCManager.TowerNPCDatas()
		{
			data = new TowerNPCManager.TowerNPCData[]
			{
				new TowerNPCManager.TowerNPCData()
				{
					name = "H019",
					pos = new Vector3(0f, 0f, 13f),
					dir = -1,
					walk_with_main_chara = true
				},
				new TowerNPCManager.TowerNPCData()
				{
					name = "H004",
					pos = new Vector3(0f, 0f, -1f),
					dir = 1
				},
				new TowerNPCManager.TowerNPCData()
				{
					name = "H007",
					pos = new Vector3(-0.6f, 0f, -1.8f),
					dir = 1
				},
				new TowerNPCManager.TowerNPCData()
				{
					name = "H008",
					pos = new Vector3(0f, 0f, -2.6f),
					dir = 1
				},
				new TowerNPCManager.TowerNPCData()
				{
					name = "H020",
					pos = new Vector3(-0.6f, 0f, -3.2f),
					dir = 1
				}
			}
		}
	};

	private static TowerNPCManager.TowerNPCDatas[] ending_npc_data_3rd = new TowerNPCManager.TowerNPCDatas[]
	{
		new TowerNPCManager.TowerNPCDatas()
		{
			data = new TowerNPCManager.TowerNPCData[]
			{
				new TowerNPCManager.TowerNPCData()
				{
					name = "H002",
					pos = new Vector3(0f, 0f, 30f),
					dir = -1
				}
			}
		},
	};
	private static TowerNPCManager.TowerNPCDatas[] ending_npc_data_4th = new TowerNPCManager.TowerNPCDatas[]
	{
	};

	public UnityEngine.Camera camera_tower3D = null;
	public TowerFieldManager tower_field_manager = null;
	public TowerHeroManager tower_hero_manager = null;
	public TowerNPCManager tower_npc_manager = null;
	private static EndingTower3DManager instance = null;
	public static EndingTower3DManager Instance { get { return instance; } }
	/// <summary>
	/// Mirrors the last HeroWalk argument. The setter changes only this flag, without starting or
	/// stopping the hero.
	/// </summary>
	private bool is_walking = false;
	public bool IsWalking { get{ return is_walking; } set { is_walking = value; } }
	/// <summary>
	/// Sum of the current part's segment distances, reset by Init1st. For part 1 it is 11 + 10.5 +
	/// 16 + 11 = 48.5.
	/// </summary>
	public float total_distance = 0f;
	
	// Use this for initialization
	void Awake()
	{
		instance = this;
		
		Vector3 scale = transform.localScale;
		scale.x *= main.ui2d_scale_inverse.x;
		scale.y *= main.ui2d_scale_inverse.y;
		scale.z *= main.ui2d_scale_inverse.z;
		transform.localScale = scale;
		
		
		var cameraAdventurePre = Resources.Load("Prefabs/Adventure/Tower/cameraTower3D");
		GameObject go_cameraAdventure = NGUITools.AddChild(this.gameObject, cameraAdventurePre as GameObject);
		if (null != go_cameraAdventure)
		{
			float screenScale = AspectLayout.CompareAspect;
			float areaScale = AspectLayout.CompareAspectFromArea(420);

			// Only on screens where CompareAspect is below 1, the camera moves down by (1 -
			// areaScale) * 4.52. For example, areaScale 0.9 gives y = -0.452.
			if (1.0f > screenScale)
			{
				float center = ((1.0f - areaScale) * -4.52f);
				go_cameraAdventure.transform.localPosition = new Vector3(go_cameraAdventure.transform.localPosition.x, center, go_cameraAdventure.transform.localPosition.z);
			}

			go_cameraAdventure = Util.Find(go_cameraAdventure, "camera@ProductionBase/Camera_640x420", true);
			if (null != go_cameraAdventure)
			{
				this.camera_tower3D = go_cameraAdventure.GetComponent<UnityEngine.Camera>();
				if (null != this.camera_tower3D)
				{
					// The clip planes are scaled by the same inverse x factor applied to this
					// transform's scale in the lines above.
					this.camera_tower3D.nearClipPlane *= main.ui2d_scale_inverse.x;
					this.camera_tower3D.farClipPlane *= main.ui2d_scale_inverse.x;
					// The field of view narrows by (1 - areaScale) * 2.1. For example, areaScale
					// 0.9 lowers it by 0.21 degrees.
					this.camera_tower3D.fieldOfView += (1.0f - areaScale) * -2.1f;
					this.camera_tower3D.transparencySortMode = TransparencySortMode.Orthographic;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public IEnumerator Init1st(int _part)
	{
		total_distance = 0f;
		// Any value other than 1, 2 or 3, including 0, falls through to part 4's tables.
		if (1 == _part)
		{
			chara_data = ending_chara_data_1st;
			ending_field_data = ending_field_data_1st;
			ending_npc_data = ending_npc_data_1st;
		}
		else if (2 == _part)
		{
			chara_data = ending_chara_data_2nd;
			ending_field_data = ending_field_data_2nd;
			ending_npc_data = ending_npc_data_2nd;
		}
		else if (3 == _part)
		{
			chara_data = ending_chara_data_3rd;
			ending_field_data = ending_field_data_3rd;
			ending_npc_data = ending_npc_data_3rd;
		}
		else
		{
			chara_data = ending_chara_data_4th;
			ending_field_data = ending_field_data_4th;
			ending_npc_data = ending_npc_data_4th;
		}
		
		List<TowerFieldManager.SettingData> field_datas = new List<TowerFieldManager.SettingData>();
		foreach (EndingFieldData efd in ending_field_data)
		{
			// The quest row and its background row are used without a check, so each
			// field_quest_id must exist in QuestData.
			QuestData.Row quest_data = QuestData.getRowData(efd.field_quest_id);
			TowerBgData.RowBg bg_data = TowerBgData.getRowBgData(quest_data.bg_id);
			
			TowerFieldManager.SettingData field_data = new TowerFieldManager.SettingData();
			
			field_data.quest_type = quest_data.quest_type;
			field_data.bg_id = quest_data.bg_id;
			field_data.distance = efd.distance;
			field_data.start_offset = efd.start_offset;
			
			field_data.lm1_id = quest_data.tower_lm1_id;
			field_data.lm2_id = quest_data.tower_lm2_id;
			field_data.lm3_id = quest_data.tower_lm3_id;
			field_data.lm4_id = quest_data.tower_lm4_id;
			
			field_data.lm1_size = quest_data.tower_lm1_layer;
			field_data.lm2_size = quest_data.tower_lm2_layer;
			field_data.lm3_size = quest_data.tower_lm3_layer;
			field_data.lm4_size = quest_data.tower_lm4_layer;
			
			field_data.lm1_pos_x = quest_data.tower_lm1_location;
			field_data.lm2_pos_x = quest_data.tower_lm2_location;
			field_data.lm3_pos_x = quest_data.tower_lm3_location;
			field_data.lm4_pos_x = quest_data.tower_lm4_location;
				
			field_data.lm1_offset = quest_data.tower_lm1_offset;
			field_data.lm1_scale = quest_data.tower_lm1_scale;
			field_data.lm2_offset = quest_data.tower_lm2_offset;
			field_data.lm2_scale = quest_data.tower_lm2_scale;
			field_data.lm3_offset = quest_data.tower_lm3_offset;
			field_data.lm3_scale = quest_data.tower_lm3_scale;
			field_data.lm4_offset = quest_data.tower_lm4_offset;
			field_data.lm4_scale = quest_data.tower_lm4_scale;
			
			field_data.belt_L0_speed = bg_data.L0_speed;
			field_data.belt_L1_speed = bg_data.L1_speed;
			field_data.belt_L2_speed = bg_data.L2_speed;
			field_data.belt_L3_speed = bg_data.L3_speed;
			field_data.belt_L4_speed = bg_data.L4_speed;

			field_datas.Add(field_data);
			// After the loop this holds the whole course length that the hero is later given.
			total_distance += field_data.distance;
		}
		
		GameObject go = Util.Find(this.gameObject, "Models/Field", true);
		if (null != go)
		{
			this.tower_field_manager = go.GetComponent<TowerFieldManager>();
			// The field manager's setup is awaited. The NPC manager's Init1st is a plain call.
			yield return StartCoroutine(tower_field_manager.Init1st(field_datas));
		}
		
		go = Util.Find(this.gameObject, "Models/Chara", true);
		if (null != go)
		{
			this.tower_npc_manager = go.GetComponent<TowerNPCManager>();
			// tower_npc_manager is assigned only here, and Init uses it, which is another reason
			// Init1st must come first.
			this.tower_npc_manager.Init1st(ending_npc_data);
		}
	}

	public void Init()
	{
		is_walking = false;

		GameObject go = Util.Find(this.gameObject, "Models/Field", true);
		if (null != go)
		{
			this.tower_field_manager = go.GetComponent<TowerFieldManager>();
			this.tower_field_manager.Init(this.camera_tower3D, -1);
		}
		go = Util.Find(this.gameObject, "Models/Chara", true);
		if (null != go)
		{
			this.tower_hero_manager = go.GetComponent<TowerHeroManager>();
			// The hero gets the part's model name, total_distance and the four positions. The
			// other arguments are fixed constants.
			this.tower_hero_manager.Init(chara_data.name, total_distance, false, new TowerHeroManager.Positions(chara_data.pos_start, chara_data.pos_default, chara_data.pos_final, chara_data.pos_clear), -1, true, true);
			// NPCs are placed from the field's current character offset. The scroll hook then
			// keeps them moving with the field.
			this.tower_npc_manager.Init(this.tower_field_manager.GetCharaOffSetPositionCurrent());
			tower_field_manager.SetOnScroll(new TowerFieldManager.OnScroll(tower_npc_manager.OnScroll));
		}
	}

	public void FieldPause(bool _do_pause)
	{
		// Ignored while PauseableObject.IsPauseGlobal is true.
		if(!PauseableObject.IsPauseGlobal)
			this.tower_field_manager.isScrollStop = _do_pause;
	}

	public void HeroWalk(bool _do_walk)
	{
		// Walking unpauses the field and stopping pauses it, so the scroll and the hero start and
		// stop together.
		FieldPause(!_do_walk);
		if(_do_walk)
		{
			this.tower_hero_manager.WalkStart();
		}
		else
		{
			this.tower_hero_manager.WalkStop();
		}

		this.is_walking = _do_walk;
	}

	public IEnumerator HeroLookAround(bool _is_move_stop)
	{
		// With _is_move_stop, the hero and field stop for the look-around and then always resume
		// walking. Otherwise only the walk animation pauses while the field keeps scrolling.
		if(_is_move_stop)
		{
			HeroWalk(false);
			yield return StartCoroutine(this.tower_hero_manager.LookAround());
			HeroWalk(true);
		}
		else
		{
			this.tower_hero_manager.WalkAnim(false);
			yield return StartCoroutine(this.tower_hero_manager.LookAround());
			this.tower_hero_manager.WalkAnim(true);
		}
	}

	public IEnumerator HeroSurprise()
	{
		yield return StartCoroutine(this.tower_hero_manager.Surprise());
	}

	public void ForwordScene(float _distance, float _distance_max)
	{
		//	距離を計算してシーン更新
		this.tower_field_manager.ForwordScroll(_distance, 1);
		// The field scroll and the hero both advance by the same _distance.
		this.tower_hero_manager.ForwordHero(_distance, _distance_max);
	}
}
