using System;
using UnityEngine;
using Xunit;

// Job 1: main.Start -> notice -> title -> boot against the game-server stand-in, as the player does it (GameHost).
public class BootTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	static bool Until(Func<bool> condition, int frames = 3000) => Host.RunUntil(condition, frames);

	[Fact]
	public void Job01_BootAndTitle()
	{
		GameHost.Boot();
		Assert.True(Until(() => GameHost.Find("SystemMessageL_Help/buttons1") != null, 300));
		Assert.Equal("FeeContentsDescription", SequenceManager.Instance.CurPrefabName);
		Assert.True(NGUIHost.Click(GameHost.Find("SystemMessageL_Help/buttons1")));
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "Title" && FadeManager.Instance.IsFinish, 300));

		Assert.True(NGUIHost.Click(GameHost.Find("Title/go_root/TapArea")));
		Assert.True(Until(() => GameHost.Find("NameEntry/okButton") != null));
		Assert.Equal("BootSequence", SequenceManager.Instance.CurPrefabName);
		Assert.Equal(GameServer.Server.ClientVersion, NwConfig.releaced_client_ver);
		Assert.False(main.dataManager.is_load_error);
		Assert.Equal("木の剣", ItemData.getRowData(10001).item_name);
		Assert.Equal(1, QuestData.getRowData("A0001").area_id);
		Assert.NotNull(MapData.getRandomMap("A0002"));
		Assert.True(Seq_Opening.is_first);

		NGUIHost.Type(GameHost.Find("NameEntry/input").GetComponent<UIInput>(), "ユウシャ");
		Assert.True(NGUIHost.Click(GameHost.Find("NameEntry/okButton")));
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "Opening", 600));
		Assert.Empty(Host.Errors);
	}
}
