using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>DataManager loads the master data bundle from the CDN stand-in into the data classes.</summary>
public class MasterDataTests
{
	static DataManager Boot(int cdn_port)
	{
		Host.Reset();
		NwConfig.host_cdn = "127.0.0.1:" + cdn_port + "/";
		AssetBundleManager.version_list = new List<AssetBundleManager.VersionInfo>();
		GameObject go = new GameObject("main");
		go.AddComponent<SoundUtil>();
		return go.AddComponent<DataManager>();
	}

	static bool Run(DataManager dm, IEnumerator co)
	{
		bool done = false;
		dm.StartCoroutine(Then(dm, co, () => done = true));
		return Host.RunUntil(() => done, 5000);
	}

	static IEnumerator Then(DataManager dm, IEnumerator co, System.Action done)
	{
		yield return dm.StartCoroutine(co);
		done();
	}

	[Fact]
	public void MasterDataReachesItemQuestAndMapData()
	{
		var server = new GameServer.Server();
		int port = GameServer.Server.FreePort();
		server.Start(port);
		try
		{
			DataManager dm = Boot(port);
			Host.RegisterResource("Archive/Sound/SoundList", new TextAsset(File.ReadAllText(Path.Combine(server.DataDir, "SoundList.csv"))));
			Assert.True(Run(dm, dm.coMasterDataLoad()));
			Assert.False(dm.is_load_error);

			Assert.Equal("木の剣", ItemData.getRowData(10001).item_name);
			Assert.Equal(10002, ItemData.getArmsData(10001).evo_next);
			Assert.Equal(1, ItemData.getSeriesData(ItemData.getHelmData(30001).series).series);

			QuestData.Row quest = QuestData.getRowData("A0001");
			Assert.Equal(1, quest.area_id);
			Assert.Equal(5 * QuestData.DISTANCE_PER_TURN, quest.distance);
			Assert.NotNull(MapData.getRandomMap("A0002"));

			MapData.Dungeon dungeon = MapData.setLoadDungeon(quest.id, null);
			Assert.Equal(2, dungeon.floorData.Length);
			Assert.Equal(MapData.DoorKind.OPEN, dungeon.floorData[0].roomData[0].door[8].kind);
			Assert.Equal(MapData.RoomFloorPanelKind.STAIR_U, dungeon.floorData[0].roomData[1].floor_panels[27].panel_kind);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void MissingBundleSetsLoadError()
	{
		DataManager dm = Boot(GameServer.Server.FreePort());
		Assert.True(Run(dm, dm.co1stAssetBundleLoad()));
		Assert.True(dm.is_load_error);
	}
}
