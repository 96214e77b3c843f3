/*
 * Keeps the player's stats, currencies and meat stamina in one static Data object, derived from
 * level rows and a single config row parsed from CSV. loadLevelCSV and loadConfigCSV must run
 * before initStatus or newGame, which build or reset userData and then call applyLevel to copy the
 * level row's base stats. addExp raises the level through applyLevelUpParam, which nudges stats
 * toward the previous level's table values, and through CorrectMaxMeat. Meat stamina is tracked by
 * meat_timer, an absolute second count at which stamina will be full. The currency adders clamp to
 * gem_medal_orb_max and refresh the top status display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeroData : MonoBehaviour
{
	/// <summary>
	/// Shared upper clamp bound for the medal, orb and gem balances.
	/// </summary>
	public const int gem_medal_orb_max = 999999999;
	public class Data
	{
		public string name;
		public int level;
		public int peak_level;
		/// <summary> 生アタック </summary>
		public int atk;
		public int def;
		public int crt;
		public int weight;
		public int peak_weight;
		public int exp;
		public int hero_guts_max;
		public double guts;
		public int guts_max;
		public int meat_stamina;
		public int meat_max;
        public double meat_timer;
        public int meat_recover_time;
		public int arms;
		public int armor;
		public int shield;
		public int helm;
		public int medal;
		public int medal_total;
		public int orb;
		public int gem;
        public int item_capacity;
        public int item_timing_new_border;
        public int item_timing_next;
    }
  
	/// <summary>
	/// Null until initStatus assigns it, so every method that reads it needs that call first.
	/// </summary>
	public static Data userData;

	/// <summary>
	/// levelのCSV格納用変数。getでアクセスしたいのでリストではなく辞書にしました。
	/// </summary>
    private static Dictionary<int, LevelRow> levelData;  

    public class LevelRow
	{
        public int level;
        public int exp;
        public int hp;
        public int atk;
        public int def;
        public int crt;
        public int guts;
        public int weight;
    }
    
    /// <summary>
    /// Set from the first parsed row by loadConfigCSV; initStatus and GetMeatRecoverBaseTime read
    /// it.
    /// </summary>
    public static ConfigRow gameConfig;
    public class ConfigRow
    {
        public int meat_recover_time;
        public int item_capacity_max;
        public string default_map_position;
        public string quest_category_bg;
        public string quest_category_usemeat;
        public int enhance_great_per;
        public float shield_eff;
        public float boost_eff_5_on;
        public float boost_eff_10_on;
        public float boost_eff_20_on;
        public float boost_eff_5_off;
        public float boost_eff_10_off;
        public float boost_eff_20_off;
        public int item_change_rate_A;
        public int item_change_rate_B;
        public int item_need_orb;
        public int item_to_orb;
        public int bonus_room_bg_id;
        public float attack_fluctuation;
        public float defence_fluctuation;
        
        public string name;
        public int item_capacity;
        public int arms_item;
        public int shield_item;
        public int armor_item;
        public int helm_item;
        public string other_items;
        public int orb;
    }

    public class Equip
    {
        int arms;
        int armor;
    }
    /// <summary>
    /// Returns the seconds elapsed from DateTime tick zero to local now, giving an absolute clock
    /// value that can be compared with meat_timer.
    /// </summary>
    public static double getTime()
    {
        DateTime Gene = new DateTime(0);
        return (DateTime.Now - Gene).TotalSeconds;
    }
    /// <summary>
    /// Builds a fresh userData from config defaults. With _add_initial_item false, the starting
    /// equipment and other_items are skipped.
    /// </summary>
    public static void initStatus(bool _add_initial_item = true)
    {
        userData = new Data();
        userData.name = gameConfig.name;

        userData.level = 1;
        userData.meat_stamina = 5;
        userData.meat_max = 5;
        userData.arms = -1;
        userData.armor = -1;
        userData.shield = -1;
        userData.helm = -1;

        userData.item_capacity = gameConfig.item_capacity;

		if( _add_initial_item ) {

	        ItemManager.EquipWeapon = ItemManager.addItem(gameConfig.arms_item, 1);
	        ItemManager.EquipArmor = ItemManager.addItem(gameConfig.armor_item, 1);
	        ItemManager.EquipShield = ItemManager.addItem(gameConfig.shield_item, 1);
	        ItemManager.EquipHelm = ItemManager.addItem(gameConfig.helm_item, 1);

	        // other_items is a bracketed comma list, so "[3,7]" trims to "3,7" and adds items 3
	        // and 7. Empty entries are dropped, but a non-numeric entry makes int.Parse throw.
	        string[] items = gameConfig.other_items.Trim(new char[]{'[', ']'}).Split(new char[]{',', }, StringSplitOptions.RemoveEmptyEntries);

	        foreach (string s in items)
	        {
	            ItemManager.addItem(int.Parse(s), 1);
	        }
	    }

        // applyLevel needs userData.level set above and overwrites atk, def, crt, guts and weight
        // from the level 1 row.
        applyLevel();

        foreach (ItemManager.ItemRow i in ItemManager.getItemList())
        {
            i.Check();
        }

        FlagManager.SetOtherFlag(OtherFlagList.NewAlert_EquipBox, false);
        FlagManager.SetOtherFlag(OtherFlagList.NewAlert_ItemBox, false);

        userData.item_timing_new_border = userData.item_timing_next;
        // In debug mode this is forced to 180 seconds, the same rule GetMeatRecoverBaseTime
        // applies.
        userData.meat_recover_time = NwConfig.is_debug_mode ? 180 : gameConfig.meat_recover_time;
        // The full-recovery time is now plus one recover period per missing meat; with 5 of 5 meat
        // it equals now.
        userData.meat_timer = getTime() + (userData.meat_max - userData.meat_stamina) * GetMeatRecoverBaseTime();
        userData.orb = gameConfig.orb;
    }

    /// <summary>
    /// Resets level, exp and meat for a new game, while peak_weight and peak_level carry over from
    /// before.
    /// </summary>
    public static void newGame()
    {
        userData.level = 1;
        userData.exp = 0;
        userData.meat_stamina = 5;
        userData.meat_max = 5;
        userData.meat_timer = 0;

		// applyLevel overwrites peak_weight and peak_level, so they are saved here and restored
		// after it. Weight is also set to the saved peak rather than to the level 1 table value.
		int wp = userData.peak_weight;
		int pl = userData.peak_level;
        applyLevel();
		userData.weight = userData.peak_weight = wp;
		userData.peak_level = pl;

        userData.meat_timer = getTime() + (userData.meat_max - userData.meat_stamina) * GetMeatRecoverBaseTime();
    }

	/// <summary>
	/// Jumps straight to a level: exp becomes that level's threshold and base stats come from its
	/// row. An unknown level only logs a warning and leaves userData unchanged.
	/// </summary>
	public static void setLevel(int level)
	{
		LevelRow lvdata = getLevelData (level);
		if (lvdata == null) {
			Debug.LogWarning ("level.csv : level [" + level + "] is not found");
			return;
		}
		userData.peak_level = userData.level = level;
		userData.exp = lvdata.exp;
		applyLevel ();
	}

	/// <summary>
	/// Resets base stats to the level row's values. guts, guts_max and hero_guts_max all take
	/// row.guts, and the peak values follow the current level and weight.
	/// </summary>
	private static void applyLevel()
	{
        LevelRow row = getLevelData(userData.level);

		userData.peak_level = userData.level;
		userData.atk = row.atk;
		userData.def = row.def;
		userData.crt = row.crt;
        userData.guts = row.guts;
		userData.hero_guts_max = row.guts;
		userData.guts_max = row.guts;
		userData.weight = row.weight;
		userData.peak_weight = userData.weight;
	}

    /// <summary>
    /// Runs after the level is incremented, so row is the table entry for the level just left. Each
    /// stat grows faster when it lags that row and slower when it is ahead. For example, atk 40
    /// against row 46 is -6, giving +4; atk 52 is +6, giving +2; anything in between adds a random
    /// 2 to 4.
    /// </summary>
    private static void applyLevelUpParam()
    {
        LevelRow row = getLevelData(userData.level-1);
        int randRange;
        
        //アタック
        if(userData.atk < 298) {
            if(userData.atk - row.atk <= -5) {
                userData.atk = userData.atk + 4;
            }
            else if(5 <= userData.atk - row.atk ) {
                userData.atk = userData.atk + 2;
            }
            else {
                randRange = UnityEngine.Random.Range(2, 5);
                userData.atk = userData.atk + randRange;
            }
        }

        //ディフェンス
        if(userData.def < 298) {
            if(userData.def - row.def <= -5) {
                userData.def = userData.def + 4;
            }
            else if(5 <= userData.def - row.def ) {
                userData.def = userData.def + 2;
            }
            else {
                randRange = UnityEngine.Random.Range(2, 5);
                userData.def = userData.def + randRange;
            }
        }
        
        //クリティカル
        if(userData.crt < 100) {
            if(userData.crt - row.crt <= -3) {
                userData.crt = userData.crt + 3;
            }
            else if(3 <= userData.crt - row.crt) {
                userData.crt = userData.crt + 1;
            }
            else {
                // Integer Random.Range excludes its upper bound, so this adds 0, 1 or 2.
                randRange = UnityEngine.Random.Range(0, 3);
                userData.crt = userData.crt + randRange;
            }
        }
        
        //ガッツ
        if(userData.hero_guts_max < 298) {
            if(userData.hero_guts_max - row.guts <= -4) {
                userData.hero_guts_max = userData.hero_guts_max + 3;
            }
            else if(4 <= userData.hero_guts_max - row.guts) {
                userData.hero_guts_max = userData.hero_guts_max + 1;
            }
            else {
                randRange = UnityEngine.Random.Range(1, 4);
                userData.hero_guts_max = userData.hero_guts_max + randRange;
            }
        }
        // Guts is refilled to the new maximum on every level-up.
        userData.guts = userData.hero_guts_max;
        userData.guts_max = userData.hero_guts_max;
        
        // Weight only grows on levels beyond the previous peak, so regaining levels after newGame
        // does not add weight a second time.
        if(userData.peak_level < userData.level) {
            //ウエイト
            if(userData.weight < 255) {
                if(userData.weight - row.weight <= -4) {
                    userData.weight = userData.weight + 5;
                }
                else if(4 <= userData.weight - row.weight) {
                    userData.weight = userData.weight + 4;
                }
                else {
                    // Adds 4 or 5.
                    randRange = UnityEngine.Random.Range(4,6);
                    userData.weight = userData.weight + randRange;
                }
            }
            userData.peak_weight = userData.weight;
        }
    }
    /// <summary>
    /// Spends num meat when enough is held and returns false otherwise. From full stamina the timer
    /// restarts from now; while already recovering, num recover periods are added to the pending
    /// timer. For example, with 180 s periods, spending 1 of 5 from full sets the timer to now +
    /// 180.
    /// </summary>
    public static bool eatMeat(int num)
    {
        if (userData.meat_stamina >= num)
        {
            if (userData.meat_stamina == userData.meat_max)
            {
                userData.meat_stamina -= num;
                if (userData.meat_stamina > userData.meat_max)
                {
                    userData.meat_stamina = userData.meat_max;
                }
                userData.meat_timer = getTime() + (userData.meat_max - userData.meat_stamina) * GetMeatRecoverBaseTime();
                if (userData.meat_timer < 0)
                {
                    userData.meat_timer = 0;
                }
            }
			else {
                userData.meat_stamina -= num;
                if (userData.meat_stamina > userData.meat_max)
                {
                    userData.meat_stamina = userData.meat_max;
                }
                userData.meat_timer += num * GetMeatRecoverBaseTime();

                if (userData.meat_timer < 0)
                {
                    userData.meat_timer = 0;
                }
            }
            return true;
        }
        return false;
    }

	/// <summary>
	/// Filling to max clears the timer, meaning no recovery is pending.
	/// </summary>
	public static void RecoverMeatMax()
	{
		userData.meat_stamina = userData.meat_max;
		userData.meat_timer = 0;
	}

	/// <summary>
	/// Adds num meat, capped at meat_max, and pulls the full-recovery time earlier by num periods,
	/// never below zero.
	/// </summary>
	public static void RecoverMeat(int num)
	{
		userData.meat_stamina += num;
		if (userData.meat_stamina > userData.meat_max) {
			userData.meat_stamina = userData.meat_max;
		}
        userData.meat_timer -= num * GetMeatRecoverBaseTime();
        if (userData.meat_timer < 0) {
			userData.meat_timer = 0; 
		}
	}

	/// <summary>
	/// level.CSVのロード
	/// </summary>
    public static void loadLevelCSV(string csv)
	{
        levelData = new Dictionary<int, LevelRow>();
        List<LevelRow> l_loaded_list = CSVUtil.ToObject<HeroData.LevelRow>(csv);
        foreach (HeroData.LevelRow drData in l_loaded_list)
        {
            // Dictionary.Add throws on a repeated level value, so each level must appear only once
            // in the CSV.
            levelData.Add(drData.level, drData);
        }
    }

	/// <summary>
	/// level.csvから得られた情報を取得するGET
	/// </summary>
	public static LevelRow getLevelData(int level)
	{
		// Returns null for a level with no row; setLevel and addExp check for that.
		LevelRow RETURN=null;
		levelData.TryGetValue(level,out RETURN);
		return RETURN;
	}

    public static void loadConfigCSV(string csv)
    {
        List<ConfigRow> temp = CSVUtil.ToObject<HeroData.ConfigRow>(csv);
        // Only the first parsed row is used, and an empty CSV makes temp[0] throw.
        gameConfig = temp[0];
    }

    public static int GetMeatRecoverBaseTime() {
        return NwConfig.is_debug_mode ? 180 : gameConfig.meat_recover_time;
    }

    public static void addMedal(int count)
    {
        // Clamps the new balance to 0..gem_medal_orb_max, and only the gain actually applied
        // counts toward medal_total. For example, medal 999999990 plus 20 stores 999999999 and
        // adds 9 to the total.
        int newTotal = Mathf.Clamp(userData.medal + count , 0 , gem_medal_orb_max);
        int diff = newTotal - userData.medal;

        userData.medal = newTotal;
        if(0 <= diff) {
            userData.medal_total += diff;
        }

        // Sets the medal alert when MedalData reports any reached total bonus.
        if(MedalData.getReachingTotalBonus(true).Count > 0){
            FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Medal, true);
        }

		main.Instance.UpdateTopStatus ();
    }

    /// <summary>
    /// Converts orb items into orbs, each item worth its row's param1, so 3 items with param1 10
    /// add 30. A non-orb id only logs a warning, but the display still refreshes.
    /// </summary>
    public static void addOrb(int orb_count , int item_id)
    {
        ItemData.ITEM_KIND item_kind = ItemData.IdToKind(item_id);

        if (item_kind == ItemData.ITEM_KIND.ORB) {
            ItemData.Row item_data = ItemData.getRowData(item_id);
            userData.orb = Mathf.Clamp(userData.orb + item_data.param1 * orb_count, 0 , gem_medal_orb_max);
        } else {
            Debug.LogWarning("it is not orb!");
        }

		main.Instance.UpdateTopStatus ();
    }

	public static void addOrb(int count)
	{
		userData.orb = Mathf.Clamp(userData.orb + count, 0 , gem_medal_orb_max);
		main.Instance.UpdateTopStatus ();
	}

	public static void addGem(int count)
	{
		userData.gem = Mathf.Clamp(userData.gem + count , 0 , gem_medal_orb_max);
		main.Instance.UpdateTopStatus ();
	}

	public static void setGem(int count)
	{
		// Sets an absolute gem count, clamped the same way as addGem.
		userData.gem = Mathf.Clamp(count , 0 , gem_medal_orb_max);
		main.Instance.UpdateTopStatus ();
	}

	/// <summary>
	/// 経験値追加とレベルアップ処理。レベルアップした回数を返却。
	/// </summary>
    public static int addExp(int count)
	{
        userData.exp += count;

        LevelRow nextExp = getLevelData(userData.level+1);
        if(nextExp != null && userData.exp >= nextExp.exp) {
            userData.level++;
            applyLevelUpParam();
			// applyLevelUpParam runs first so it compares against the old peak_level before that
			// value is raised.
			if (userData.peak_level < userData.level) {
				userData.peak_level = userData.level;
			}

            // Meat capacity depends on level; stamina itself is not changed here.
            CorrectMaxMeat();

            return addExp(0) + 1;
        }
       	main.Instance.UpdateTopStatus ();
        return 0;
	}

    public static int getMaxGuts()
    {
        int max_guts = ItemManager.calcEquippingParamGuts(
            (ItemManager.ItemRow equip) => { return equip.nowGuts(); },
            (ItemData.SeriesData series) => { return series.guts; }
            );

        // Equipment guts is a percentage bonus: 20 on a base of 50 gives (1 + 0.2) * 50 = 60,
        // capped at 999.
        return Mathf.Min(999, (int)((1 + max_guts / 100f) * HeroData.userData.hero_guts_max));
    }

	public static int getAtk()
	{
		int atk = ItemManager.calcEquippingParam(
			(ItemManager.ItemRow equip) => { return equip.nowAtk(); },
			(ItemData.SeriesData series) => { return series.atk; });
		// Adds base atk to the sum ItemManager builds from item and series values, capped at 999.
		return Mathf.Min (999, atk + userData.atk);
	}

	public static int getDef()
	{
		int def = ItemManager.calcEquippingParam(
			(ItemManager.ItemRow equip) => { return equip.nowDef(); },
			(ItemData.SeriesData series) => { return series.def; });
		return Mathf.Min (999, def + userData.def);
	}

	public static float getCrt()
	{
		// Base critical rate as a percent: crt 100 gives (10 + 10) / 200 * 100 = 10, and crt 0
		// gives 5. It is passed to ItemManager as the starting value.
		float crit = (userData.crt * 0.1f + 10)/200f * 100f;
		float crt = ItemManager.calcEquippingParam(
			(ItemManager.ItemRow equip) => { return equip.nowCrt(); },
			(ItemData.SeriesData series) => { return series.crt; }, crit);
		return Mathf.Min (999f, crt);
	}

	public static int getNowWeight()
	{
		int weight = ItemManager.calcEquippingParam(
			(ItemManager.ItemRow equip) => { return equip.nowWeight(); },
			(ItemData.SeriesData series) => { return series.weight; });
		// Unlike atk and def, no base value is added; only the item sum is capped.
		return Mathf.Min (999, weight);
	}

	public static int getMaxWeight()
	{
		return Mathf.Min (999, userData.weight);
	}

	/// <summary>
	/// Same as getAtk but sums over the passed items instead of ItemManager's default source.
	/// </summary>
	public static int getAtk(List<ItemManager.ItemRow> items)
	{
		int atk = ItemManager.calcEquippingParam(items,
			(ItemManager.ItemRow equip) => { return equip.nowAtk(); },
			(ItemData.SeriesData series) => { return series.atk; });
		return Mathf.Min (999, atk + userData.atk);
	}

	public static int getDef(List<ItemManager.ItemRow> items)
	{
		int def = ItemManager.calcEquippingParam(items,
			(ItemManager.ItemRow equip) => { return equip.nowDef(); },
			(ItemData.SeriesData series) => { return series.def; });
		return Mathf.Min (999, def + userData.def);
	}

	public static int getNowWeight(List<ItemManager.ItemRow> items)
	{
		int weight = ItemManager.calcEquippingParam(items,
			(ItemManager.ItemRow equip) => { return equip.nowWeight(); },
			(ItemData.SeriesData series) => { return series.weight; });
		return Mathf.Min (999, weight);
	}

	/// <summary>
	/// Meat capacity steps with level: 5 below 15, 6 for 15 to 29, 7 for 30 to 39, and 8 from 40
	/// up.
	/// </summary>
	public static void CorrectMaxMeat() {
		if (15 > userData.level) {
			userData.meat_max = 5;
		} else if(30 > userData.level) {
			userData.meat_max = 6;
		} else if(40 > userData.level) {
			userData.meat_max = 7;
		}  else {
			userData.meat_max = 8;
		}
	}

}
