/*
 * Drives the dungeon heads-up display. A lazily created singleton finds the HUD object under the
 * RootMain anchor, and Init switches on one of two item-count panels depending on whether the
 * dungeon is random, caching the UILabels found in that panel. SetStatus, SetOrbCount and
 * SetStepCount then write counts from TeacherData and TowerData into those labels.
 * SetStepCountGuide places a step counter over a floor panel, and the Get...Icon methods return
 * the label objects. Init must run before the setters and getters, because it fills only the
 * labels of the chosen mode and the others stay null.
 */
using UnityEngine;

public class DungeonHUD : MonoBehaviour
{
	//="----------------------------------private-------------------------------------------";

    private GameObject anchor;
    private GameObject PanelDungeon;
    private GameObject HUD;
    private GameObject go_items_count;

	private UILabel label_count_orb;
	private UILabel label_count_gem;
	private UILabel label_count_hammer;
	private UILabel label_count_key_A;
	private UILabel label_count_key_B;
	private UILabel label_count_key_C;
	private UILabel label_count_step1;
	private UILabel label_count_step2;
    private UILabel label_count_heart;

    /// <summary>
    /// Shared instance, assigned either by Awake or by the dungeonHUD accessor.
    /// </summary>
    static DungeonHUD _dungeonHUD;
	/// <summary>
	/// Starts as true until Init overwrites it; every setter and getter below branches on this
	/// flag.
	/// </summary>
	bool is_random_dungeon = true;



	/// <summary>
	/// On first use, walks RootMain/Anchor/PanelDungeon/HUD and reuses the DungeonHUD already on
	/// HUD, or adds one if there is none.
	/// </summary>
	public static DungeonHUD dungeonHUD
	{
		get
		{
			if (_dungeonHUD == null)
			{
                GameObject anchor        = Util.Find("RootMain", "Anchor");
                GameObject PanelDungeon  = Util.Find(anchor, "PanelDungeon", true);
                GameObject HUD           = Util.Find(PanelDungeon, "HUD", true);
                _dungeonHUD              = HUD.GetComponent<DungeonHUD>();
                if (_dungeonHUD == null) 
					_dungeonHUD = HUD.AddComponent<DungeonHUD>();
			}
			return _dungeonHUD;
		}
	}

	void Awake()
	{
        _dungeonHUD = this;

        anchor          = Util.Find("RootMain", "Anchor");
        PanelDungeon    = Util.Find(anchor, "PanelDungeon", true);
        HUD             = Util.Find(PanelDungeon, "HUD", true);

        // Integer division sets the vertical offset: with Screen.height 1080, (540 - 320) * -1
        // gives y = -220, while x is reset to 0 and z is kept.
        HUD.transform.localPosition = new Vector3(0.0f, (Screen.height / 2 - 320) * -1, HUD.transform.localPosition.z);
	}

	public void Init (bool _is_random_dungeon)
	{
		is_random_dungeon = _is_random_dungeon;
		// Fixed-dungeon branch: hides ItemsCount, shows ItemsCountMindDungeon and caches its three
		// key labels, hammer and gem, so the step, orb and heart labels stay null here.
		if (!is_random_dungeon) 
		{
			GameObject _items_count = Util.Find ("PanelTower/HUD/Panel_Far/UnderHUDs", "ItemsCount");
			_items_count.SetActive (false);
			go_items_count = Util.Find ("PanelTower/HUD/Panel_Far/UnderHUDs", "ItemsCountMindDungeon");
			go_items_count.SetActive (true);
			_items_count = Util.Find (go_items_count, "Label_countKey_A", true);
			label_count_key_A = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countKey_B", true);
			label_count_key_B = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countKey_C", true);
			label_count_key_C = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countHammer", true);
			label_count_hammer = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countGem", true);
			label_count_gem = _items_count.GetComponent<UILabel> ();
		}
		else 
		{
			// Random-dungeon branch: the reverse swap, caching the step, orb, hammer and single
			// key labels.
			GameObject _items_count = Util.Find ("PanelTower/HUD/Panel_Far/UnderHUDs", "ItemsCountMindDungeon");
			_items_count.SetActive (false);
			go_items_count = Util.Find ("PanelTower/HUD/Panel_Far/UnderHUDs", "ItemsCount");
			go_items_count.SetActive (true);
			_items_count = Util.Find (go_items_count, "Label_step1", true);
			label_count_step1 = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_step2", true);
			label_count_step2 = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countOrb", true);
			label_count_orb = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countHammer", true);
			label_count_hammer = _items_count.GetComponent<UILabel> ();
			_items_count = Util.Find (go_items_count, "Label_countKey", true);
			label_count_key_A = _items_count.GetComponent<UILabel> ();
            // The heart count reuses the same UILabel as the key, so SetStatus writes
            // BigHeartCount into it and GetHeartCountIcon returns the same object as
            // GetKeyCountIcon.
            label_count_heart = label_count_key_A;
		}
	}

	public void ShowItemCount(bool _show)
	{
		// Only the random-dungeon panel is toggled. In the other mode, the panel Init activated
		// stays visible.
		if (is_random_dungeon) 
		{
			go_items_count.SetActive (_show);
		}
	}

	void SetStepCount()
	{
		TeacherData.AdventureTeacherData teacher_data = TeacherData.adventureTeacherData;
		string _color = "[-]";
		Color __color = Color.white;
		// The check is strict, so stepNow equal to stepLimit keeps the default "[-]" and white.
		// With stepNow 12 and limit 10, both labels get the "[FF0000]" prefix and a red effect
		// color.
		if (teacher_data.stepNow > teacher_data.stepLimit) 
		{
			_color = "[FF0000]";
			__color = Color.red;
		} 
		label_count_step1.text = string.Format("{0}{1:d}", _color, teacher_data.stepNow);
		label_count_step1.effectColor = __color;
		label_count_step2.text = string.Format("{0}{1:d}", _color, teacher_data.stepLimit);
		label_count_step2.effectColor = __color;
	}

	/// <summary>
	/// Previews the step count as if _step_temp more steps were taken, shown beside the given floor
	/// panel.
	/// </summary>
	public void SetStepCountGuide(DungeonRoomFloorPanelController _dfpc, int _step_temp)
	{
		GameObject _my = Util.Find(gameObject, "StepCountGuide", true);

		GameObject o_tr = Util.Find(_my, "TR", true);
		GameObject o_br = Util.Find(_my, "BR", true);
		GameObject o_tl = Util.Find(_my, "TL", true);
		GameObject o_bl = Util.Find(_my, "BL", true);
		
		// The guide appears only in a random dungeon outside the bonus room. Every other path
		// deactivates it.
		if (Seq_Adventure.IsRandomDungeon && !Seq_Adventure.Instance.IsBonusRoom()) 
		{
			// position
			GameObject o_tr_s = Util.Find(o_tr, "Offset", true);
			o_tr_s.transform.localPosition = new Vector3(80, 80, o_tr_s.transform.localPosition.z);
            GameObject o_br_s = Util.Find(o_br, "Offset", true);
			o_br_s.transform.localPosition = new Vector3(80, -80, o_tr_s.transform.localPosition.z);
            GameObject o_tl_s = Util.Find(o_tl, "Offset", true);
			o_tl_s.transform.localPosition = new Vector3(-80, 80, o_tr_s.transform.localPosition.z);
            GameObject o_bl_s = Util.Find(o_bl, "Offset", true);
			o_bl_s.transform.localPosition = new Vector3(-80, -80, o_tr_s.transform.localPosition.z);
			
			// switch
			Camera dcam = null == Seq_Adventure.DungeonCamera ? null : Seq_Adventure.DungeonCamera.GetComponent<Camera>();

			if (null != dcam && null != _dfpc) 
			{
				_my.SetActive(true);

				// Maps the panel's world position through the dungeon camera to screen space, then
				// through the main camera back to world space, then into this HUD's local space.
				Vector3 _target_position = dcam.WorldToScreenPoint (_dfpc.transform.position);
				_target_position = main.Instance.main_camera.ScreenToWorldPoint (_target_position);
				_my.transform.localPosition = transform.InverseTransformPoint(_target_position);

				// Panels with PosX below 5 show the top-right label and the rest show the top-left
				// one. The bottom labels are hidden here but still get their text below.
				o_tr.gameObject.SetActive(5 > _dfpc.PosX);
				o_br.gameObject.SetActive (false);
				o_tl.gameObject.SetActive(5 <= _dfpc.PosX);
				o_bl.gameObject.SetActive (false);
				
				// count
				TeacherData.AdventureTeacherData teacher_data = TeacherData.adventureTeacherData;
				// With stepNow 8, _step_temp 3 and limit 10, the sum 11 exceeds 10, so each label
				// reads "[FF0000]11/10".
				string _take_color = (teacher_data.stepNow + _step_temp) > teacher_data.stepLimit ? "[FF0000]" : "[-]";
				UI_Utils.SetLabel(o_tr, "Count", string.Format("{0}{1:d}/{2:d}", _take_color, (teacher_data.stepNow + _step_temp), teacher_data.stepLimit));
				UI_Utils.SetLabel(o_br, "Count", string.Format("{0}{1:d}/{2:d}", _take_color, (teacher_data.stepNow + _step_temp), teacher_data.stepLimit));
				UI_Utils.SetLabel(o_tl, "Count", string.Format("{0}{1:d}/{2:d}", _take_color, (teacher_data.stepNow + _step_temp), teacher_data.stepLimit));
				UI_Utils.SetLabel(o_bl, "Count", string.Format("{0}{1:d}/{2:d}", _take_color, (teacher_data.stepNow + _step_temp), teacher_data.stepLimit));
			}
			else
			{
				_my.SetActive(false);
			}	
		}
        else
        {
            _my.SetActive(false);
        }
	}

	public void SetStatus()
	{
		TeacherData.AdventureTeacherData teacher_data = TeacherData.adventureTeacherData;
		TowerData.HeroState hero_state = TowerData.getHeroState();

		// Fixed mode maps keyCount to label C, keyIronCount to B and keyMindCount to A, and takes
		// the gem count from hero_state.
		if (!is_random_dungeon) 
		{
			label_count_key_C.text = string.Format("{0:d}", teacher_data.keyCount);
			label_count_key_B.text = string.Format("{0:d}", teacher_data.keyIronCount);
			label_count_key_A.text = string.Format("{0:d}", teacher_data.keyMindCount);
			label_count_hammer.text = string.Format("{0:d}", teacher_data.hammerCount);

			label_count_gem.text = string.Format("{0:d}", hero_state.gemCount);
		} 
		else 
		{
			label_count_orb.text = string.Format ("{0:d}", hero_state.orbCount);
			label_count_hammer.text = string.Format ("{0:d}", teacher_data.hammerCount);
            label_count_heart.text = string.Format("{0:d}", teacher_data.BigHeartCount);

			// Random mode also refreshes the two step labels.
			SetStepCount ();
		}
	}

	public void SetOrbCount(int _count)
	{
		// Has no effect outside random mode, where the orb label is never cached.
		if (is_random_dungeon)
		{
			label_count_orb.text = _count.ToString();
		}
	}

	public GameObject GetOrbCountIcon()
	{
		return label_count_orb.gameObject;
	}

	public GameObject GetHammerCountIcon()
	{
		return label_count_hammer.gameObject;
	}

	/// <summary>
	/// In fixed mode, kinds 1, 2 and 3 map to labels C, B and A, and any other kind returns null.
	/// In random mode the kind is ignored and the single key label is returned.
	/// </summary>
	public GameObject GetKeyCountIcon(int _key_kind)
	{
		GameObject _count_icon = null;
		if (!is_random_dungeon) 
		{
			switch(_key_kind)
			{
			case 1:
				_count_icon = label_count_key_C.gameObject;
				break;
			case 2:
				_count_icon = label_count_key_B.gameObject;
				break;
			case 3:
				_count_icon = label_count_key_A.gameObject;
				break;
			}
		}
		else 
		{
			_count_icon = label_count_key_A.gameObject;
		}
		return _count_icon;
	}

	/// <summary>
	/// The step label is cached only by the random-dungeon branch of Init.
	/// </summary>
	public GameObject GetStepCountIcon()
	{
		return label_count_step1.gameObject;
	}

    public GameObject GetHeartCountIcon()
    {
       return label_count_heart.gameObject;
    }

}
