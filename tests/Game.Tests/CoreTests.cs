/*
 * Parses a small CSV into HeroData.ConfigRow objects through CSVUtil.ToObject, then saves
 * SystemSaveDataManager values and purchase records, clears its cached static copy, and reads
 * everything back.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class CoreTests
{
	[Fact]
	public void CsvHeaderRowFillsTheRowFieldsByName()
	{
		// The quoted first cell keeps its comma, the blank middle line yields no row (two rows
		// from three lines), unknown_column is read without being checked, and the empty last cell
		// of the first row must come back as an empty string.
		string csv =
			"name,meat_recover_time,shield_eff,quest_category_bg,unknown_column,default_map_position\r\n" +
			"\"Alex, the hero\",300,1.25,[3,5,7],x,\r\n" +
			"\r\n" +
			"Bob,60,0.5,[],y,A1\r\n";
		List<HeroData.ConfigRow> rows = CSVUtil.ToObject<HeroData.ConfigRow>(csv);
		Assert.Equal(2, rows.Count);
		Assert.Equal("Alex, the hero", rows[0].name);
		Assert.Equal(300, rows[0].meat_recover_time);
		Assert.Equal(1.25f, rows[0].shield_eff);
		// The unquoted bracketed cell stays one raw string with its commas, so the parser must
		// treat brackets like quotes when it splits.
		Assert.Equal("[3,5,7]", rows[0].quest_category_bg);
		Assert.Equal(string.Empty, rows[0].default_map_position);
		Assert.Equal(60, rows[1].meat_recover_time);
		Assert.Equal("A1", rows[1].default_map_position);
	}

	[Fact]
	public void SystemDataAndPurchaseRecordsSurviveSaveAndLoad()
	{
		SystemSaveDataManager.SaveUserId(123, 456, "ABC");
		SystemSaveDataManager.SaveGameRound(2);
		SystemSaveDataManager.SaveEndingPending(1);
		SystemSaveDataManager.SavePurchaseInfo("gem_1", string.Empty, "signed_a", "sig_a", 10, 120);
		SystemSaveDataManager.SavePurchaseInfo("gem_2", string.Empty, "signed_b", "sig_b", 50, 480);

		// 次の起動: キャッシュを捨てて PlayerPrefs から読み直す
		typeof(SystemSaveDataManager).GetField("system_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// These values can only come from stored data, since the reflection step left the cache
		// empty.
		Assert.Equal(123, SystemSaveDataManager.SystemData.user_id);
		Assert.Equal(456, SystemSaveDataManager.SystemData.user_id2);
		Assert.Equal("ABC", SystemSaveDataManager.SystemData.user_id3);
		Assert.Equal(2, SystemSaveDataManager.SystemData.game_round);
		Assert.Equal(1, SystemSaveDataManager.SystemData.ending_comm_pending);

		// Deleting by the signed data string removes only gem_1's record, and gem_2 keeps its gem
		// count of 50 and price of 480.
		SystemSaveDataManager.DeletePurchaseInfo_android("signed_a");
		var list = SystemSaveDataManager.LoadPurchaseInfoList().info_list;
		Assert.Single(list);
		Assert.Equal("gem_2", list[0].product_id);
		Assert.Equal(50, list[0].gem_count);
		Assert.Equal(480, list[0].price);
		// This clears the second record as well, so the purchase list this test filled ends up
		// empty, while the ids and round stay saved.
		SystemSaveDataManager.DeletePurchaseInfo_android("signed_b");
	}
}
