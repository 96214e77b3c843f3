using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static GameKit;

// Jobs 20-28: news, phone, data transfer, invite and serial code, support form, opening/tutorial end/ending, debug menus, review and store.
public class ServiceJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();
	readonly ITestOutputHelper o;
	public ServiceJobTests(ITestOutputHelper o) { this.o = o; }

	/// <summary>The room after the tutorial: clearing quest A0003 ends it (as Pop_QuestResult does), FinishTutorial registers, then the room.</summary>
	static void ToRoomAfterTutorial()
	{
		ToRoom();
		FlagManager.SetOtherFlag(OtherFlagList.TutorialFinished, true);
		TutorialManager.Instance.AllFinishTutorial();
		Assert.True(Until(() => Seq == "FinishTutorial", 300));
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish && !TutorialManager.IsTutorial, 6000), "no room after the tutorial: " + Seq);
	}

	static T[] All<T>() where T : Component => Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

	void Dump() { o.WriteLine(Host.DescribeScene()); foreach (var e in Host.Errors) o.WriteLine("ERR " + e); }

	[Fact]
	public void Job26_OpeningTutorialEnding()
	{
		ToRoom();
		Assert.True(TutorialManager.IsTutorial);
		Assert.Equal(TutorialManager.SEQUENCE.DO_GACHA, TutorialManager.GetSequence);
		FlagManager.SetOtherFlag(OtherFlagList.TutorialFinished, true);
		TutorialManager.Instance.AllFinishTutorial();
		Assert.Equal(TutorialManager.PROGRESS.FINISH, TutorialManager.GetProgress);
		Assert.True(Until(() => Seq == "FinishTutorial", 300));
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000), "no room after the tutorial: " + Seq);
		Assert.False(TutorialManager.IsTutorial);
		Assert.Equal(TutorialManager.PROGRESS.COMPLETE, TutorialManager.GetProgress);

		int round = SystemSaveDataManager.SystemData.game_round;
		main.Instance.ToEnding(false);	// what clearing the last quest (A2208) does
		Assert.True(Until(() => Seq == "Ending", 600));
		Assert.True(Until(() => Seq == "Title", 30000), "the ending did not end: " + Seq);
		lock (GameHost.Server.State)
			Assert.Equal(round, GameHost.Server.State.LastEnding?.Round);
		Assert.Equal(1, SystemSaveDataManager.SystemData.select_new_game);
		Assert.Equal(0, SystemSaveDataManager.SystemData.ending_comm_pending);
		Dump();
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job20_News()
	{
		ToRoomAfterTutorial();
		Tap("MyRoom/noticeButton");
		NewsListItem[] items = null;
		Assert.True(Until(() => Seq == "NewsList" && (items = All<NewsListItem>()).Length > 0, 600), "no news list: " + Seq);
		Assert.Equal(new[] { "ガチャ追加のお知らせ", "メンテナンスのお知らせ", "サービス開始のお知らせ" }, items.Select(i => i.textLabel.text));
		Assert.All(items, i => Assert.True(i.newSprite.gameObject.activeSelf));
		Assert.True(NGUIHost.Click(items[1].button.gameObject));
		Assert.False(items[1].newSprite.gameObject.activeSelf);
		Assert.Equal(new[] { 2 }, Seq_NewsList.viewedNewsIds());
		Assert.Contains(All<WebViewObject>().SelectMany(w => w.loadedUrls), u => u.EndsWith("news/2"));
		Dump();
		Assert.Empty(Host.Errors);
	}
}
