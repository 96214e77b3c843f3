using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameKit;

// Jobs 12-19: gacha, equipment, items and shop, gems, presents, medals; each from the room of a player past the tutorial.
public class ShopJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	/// <summary>A player past the tutorial with gems on the server: the app restarts and loads them at boot.</summary>
	static GameServer.User ToRoomWithGems(int gems)
	{
		GameServer.User u = ToRegisteredRoom();
		lock (GameHost.Server.State) u.Gem = gems;
		if (gems == 0) return u;
		Restart();
		Assert.Equal(gems, HeroData.userData.gem);
		return u;
	}

	/// <summary>The app starts again on its saves and the same server, through the title to the room.</summary>
	static void Restart()
	{
		GameHost.Reboot();
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea");
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000), "the room was not reached: " + Seq);
	}

	/// <summary>Opens a screen as its menu button does (the room talk that enables the bottom menu is job 4's).</summary>
	static void Open(string seq)
	{
		SequenceManager.Instance.CurSeq.ChangeSequence(seq);
		Assert.True(Until(() => Seq == seq && FadeManager.Instance.IsFinish, 600), "not opened: " + seq + ", at " + Seq);
	}

	[Fact]
	public void Job12_Gacha()
	{
		var u = ToRoomWithGems(1000);
		Open("GachaMenu");
		WebViewObject web = null;
		Assert.True(Until(() => (web = UnityEngine.Object.FindObjectOfType<WebViewObject>())?.url != null), Seq);
		Assert.NotEmpty(NwManager.Instance.GetCmd<NwCmdGachaGetBoxList>().boxList);
		// the page the web view shows links each gacha; a tap on the first (gems) sends its link to the game
		web.Follow(web.links[0].target);
		Tap("buttons2/singleButton");
		Assert.True(Until(() => Seq == "GachaAnim"), Seq);
		Assert.True(Until(() => Seq == "GachaResult", 3000), Seq);
		int[] drawn = NwManager.Instance.GetCmd<NwCmdGachaDo>().result_get_item_id;
		Assert.Single(drawn);
		lock (GameHost.Server.State) Assert.Equal(700, u.Gem);
		Assert.Equal(700, HeroData.userData.gem);
		Assert.Contains(ItemManager.getItemList(), r => r.item_id == drawn[0]);
		Assert.Empty(Host.Errors);
	}

	/// <summary>Taps the button of the list row (ButtonItem) labelled text.</summary>
	static void TapRow(string text)
	{
		ButtonItem row = null;
		Assert.True(Until(() => (row = UnityEngine.Object.FindObjectsOfType<ButtonItem>().LastOrDefault(b => b.label.text == text)) != null, 600), "no row " + text);
		Assert.True(NGUIHost.Click(row.button.gameObject), "the tap on " + text + " did nothing");
	}

	[Fact]
	public void Job16_ItemsAndShop()
	{
		var u = ToRoomWithGems(150);
		int meat = ItemManager.getMeatItemCnt();
		Open("Setting");
		TapRow("ショップ");
		ItemShopItem row = null;
		Assert.True(Until(() => (row = UnityEngine.Object.FindObjectsOfType<ItemShopItem>().FirstOrDefault(r => r.itemNameLabel.text == "冒険肉")) != null), "no shop list");
		Assert.Equal("価格：100ジェム", row.costLabel.text);
		Assert.True(NGUIHost.Click(row.button.button.gameObject));
		Tap("SystemMessageL_Money/buttons0");	// 購入する
		Assert.True(Until(() => ItemManager.getMeatItemCnt() == meat + 1), "no meat bought");
		lock (GameHost.Server.State) Assert.Equal(50, u.Gem);
		Assert.Equal(50, HeroData.userData.gem);

		// too few gems: the window offers the gem shop instead, and nothing is spent
		Assert.True(Until(() => SequenceManager.Instance.CurPopup is Pop_ItemShop));
		Assert.True(NGUIHost.Click(row.button.button.gameObject));
		Pop_SystemMessage window = null;
		Assert.True(Until(() => (window = SequenceManager.Instance.CurPopup as Pop_SystemMessage) != null && window.titleLabel.text != ""));
		Assert.StartsWith("ジェムが不足しています", window.titleLabel.text);
		Tap("SystemMessageL_Money/buttons1");	// キャンセル
		Assert.True(Until(() => SequenceManager.Instance.CurPopup is Pop_ItemShop));
		Assert.Equal(meat + 1, ItemManager.getMeatItemCnt());
		lock (GameHost.Server.State) Assert.Equal(50, u.Gem);
		Assert.Empty(Host.Errors);
	}

	/// <summary>In the gem shop: ジェム100個, then 購入する; the billing stand-in set paid or not first (a test's own call).</summary>
	static void BuyGem100(bool paid)
	{
		ItemShopItem row = null;
		Assert.True(Until(() => (row = UnityEngine.Object.FindObjectsOfType<ItemShopItem>().FirstOrDefault(r => r.itemNameLabel.text == "ジェム100個")) != null), "no gem shop");
		Message.PurchaseManager.TestSetNextPurchasePaid(paid);
		Assert.True(NGUIHost.Click(row.button.button.gameObject));
		Tap("SystemMessageL_Money/buttons0");	// 購入する
	}

	[Fact]
	public void Job17_BuyingGems()
	{
		var u = ToRoomWithGems(0);
		Open("Setting");
		TapRow("ショップ");
		ItemShopItem row = null;
		Assert.True(Until(() => (row = UnityEngine.Object.FindObjectsOfType<ItemShopItem>().FirstOrDefault(r => r.itemNameLabel.text == "冒険肉")) != null), "no shop list");
		Assert.True(NGUIHost.Click(row.button.button.gameObject));
		Tap("SystemMessageL_Money/buttons0");	// too few gems: 購入する opens the gem shop
		for (int paid = 0; paid < 2; paid++)
		{
			BuyGem100(paid == 1);
			Pop_SystemMessage window = null;
			Assert.True(Until(() => (window = SequenceManager.Instance.CurPopup as Pop_SystemMessage) != null && window.titleLabel.text != "" && !window.titleLabel.text.Contains("円")), "no answer");
			Assert.Equal(paid == 1 ? "ありがとう" : "購入不可", window.titleLabel.text);
			Tap("buttons0");	// 確認
			Assert.True(Until(() => HeroData.userData.gem == paid * 100, 600), "gems " + HeroData.userData.gem);
			lock (GameHost.Server.State) Assert.Equal(paid * 100, u.Gem);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PurchaseWhoseAnswerWasLostIsRecoveredAtBoot_AHandWrittenRecordGetsNothing()
	{
		var u = ToRoomWithGems(0);
		SystemSaveDataManager.SavePurchaseInfo("gem_500", "", "{\"productId\":\"gem_500\",\"orderId\":\"by-hand\"}", "", 500, 500);	// as the game writes a record
		Pop_ItemShop.PopupShopPage(true);	// the gacha menu's gem button
		BuyGem100(true);
		Assert.True(Until(() => NwManager.Instance.GetCmd<NwCmdPurchaseBuyGem>().IsConnecting()), "not sent");
		Restart();	// the app ends before the server's answer is read; the boot sends the waiting records again
		lock (GameHost.Server.State) Assert.Equal(100, u.Gem);
		Assert.Equal(100, HeroData.userData.gem);
		Assert.Empty(SystemSaveDataManager.LoadPurchaseInfoList().info_list);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job18_PresentBox()
	{
		var u = ToRoomWithGems(0);
		lock (GameHost.Server.State)
			foreach (int item in new[] { 7000, 1401 })
				u.Presents.Add(new GameServer.Present { Id = GameHost.Server.State.NextPresentId++, ItemId = item, Count = 1, Title = "おくりもの", Date = "2026/01/01 12:00:00" });
		((Seq_Room)SequenceManager.Instance.CurSeq).PresentButton();	// the room's present button
		Assert.True(Until(() => Seq == "PresentBox"), Seq);
		string ticket = ItemData.getRowData(7000).item_name;
		int tickets = ItemManager.getItemCount(7000);	// a new player's own one
		PresentListItem row = null;
		Assert.True(Until(() => (row = UnityEngine.Object.FindObjectsOfType<PresentListItem>().FirstOrDefault(r => r.itemNameLabel.text == ticket)) != null), "not listed");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PresentListItem>().Length);
		Assert.True(NGUIHost.Click(row.button.button.gameObject));	// 受信
		Assert.True(Until(() => ItemManager.getItemCount(7000) == tickets + 1), "not received");
		lock (GameHost.Server.State) Assert.Equal(1401, u.Presents.Single().ItemId);
		Assert.Contains(GameLog.GetLog(), l => l.EndsWith("プレゼントBOXからアイテム取得[ID=7000  1個]"));
		Assert.Contains(GameLog.GetLog(), l => l.EndsWith("アイテムBOXにアイテム追加[ID=7000  1個]"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job19_MedalTrade()
	{
		MedalData.ReSetReceiptedTotalBonus(new int[0]);	// a new install's (an earlier test in this process may have left its own)
		var u = ToRoomWithGems(0);
		QuestJobTests.EnterRun("A0002", 20);	// a run whose monsters drop medals (QuestJobTests.Job09)
		DungeonTests.Draw(2, 5, 2, 4, 2, 3, 2, 2, 1, 1, 0, 0);
		QuestJobTests.FightUntil(() => Seq == "QuestMap", "the golem's defeat did not end the run");
		QuestJobTests.TapUntil("window/next", () => Seq == "MyRoom");
		int medals = HeroData.userData.medal;
		Assert.True(medals >= 10, "the fights gave " + medals + " medals");	// the first total bonus (10) is reached
		((Seq_Room)SequenceManager.Instance.CurSeq).MedalButton();	// the room's medal button
		Seq_MedalTradeList trade = null;
		Assert.True(Until(() => (trade = SequenceManager.Instance.CurSeq as Seq_MedalTradeList) != null && !trade.blocker.activeSelf), Seq);
		var reached = MedalData.getReachingTotalBonus(true);
		foreach (var bonus in reached)
		{
			trade.BackButton();	// on the total bonus screen: receive each bonus reached, one at a time
			Assert.True(Until(() => !trade.blocker.activeSelf && MedalData.IsReceiptedTotalBonus(bonus)), "not received: " + bonus.total_id);
		}
		Assert.True(Until(() => trade.tradeList.tf.localPosition == Vector3.zero), "no trade list");
		lock (GameHost.Server.State) Assert.Equal(reached.Select(b => b.total_id), u.TotalBonus.OrderBy(id => id));
		Assert.Empty(MedalData.getReachingTotalBonus(true));	// received once: not offered again
		Assert.False(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Medal));

		MedalTradeListItem row = UnityEngine.Object.FindObjectsOfType<MedalTradeListItem>().First(r => r.itemNameLabel.text == ItemData.getRowData(1100).item_name);
		Assert.True(NGUIHost.Click(row.button.button.gameObject));	// 説明
		Tap("EquipDetail(Clone)/buttons1");	// 10枚と交換する
		Assert.True(Until(() => HeroData.userData.medal == medals - 10 && !(SequenceManager.Instance.CurPopup is Pop_ItemDetail)), "not traded");
		Assert.Contains(1100, ItemManager.getPresentIds());	// the traded item goes out with the next command
		Assert.True(Until(() => { lock (GameHost.Server.State) return u.Presents.Any(p => p.ItemId == 1100); }, 300), "the total bonus did not reach the present box");	// it went with this command
		Assert.Empty(Host.Errors);
	}

	/// <summary>Taps the icon (EquipIcon) showing the held item row.</summary>
	internal static void TapIcon(ItemManager.ItemRow row)
	{
		EquipIcon icon = null;
		Assert.True(Until(() => (icon = UnityEngine.Object.FindObjectsOfType<EquipIcon>().LastOrDefault(i => i.nowStatus == row && NGUIHost.CanTap(i.button.gameObject))) != null, 600), "no icon of " + row.item_id);
		Assert.True(NGUIHost.Click(icon.button.gameObject));
	}

	[Fact]
	public void Job13_EquipmentBoxAndChange()
	{
		ToRoomWithGems(0);
		ItemManager.ItemRow sword = ItemManager.addItem(10002, 1);	// as a gacha or present gives it
		ItemManager.ItemRow worn = ItemManager.getEquippingItem(ItemData.ITEM_KIND.EQ_WEAPON);
		int atk = HeroData.getAtk();
		Open("EquipChange");
		TapIcon(worn);
		Tap("EquipDetail(Clone)/buttons7");	// 装備変更する
		Assert.True(Until(() => Seq == "EquipBox"), Seq);
		ItemManager.ItemRow[] shown = null;
		Until(() => (shown = ((Seq_EquipBox)SequenceManager.Instance.CurSeq).itemGrid.GetComponentsInChildren<EquipIcon>()
			.Where(i => i.gameObject.activeSelf && i.nowStatus != null).Select(i => i.nowStatus).ToArray()).Length > 0, 60);
		Assert.Equal(new[] { sword, ItemManager.getItemList().First(r => r.item_id == 10057), worn }, shown);	// the weapons (a new player's 銅の剣 too), newest first
		TapIcon(sword);
		Tap("EquipDetail(Clone)/buttons1");	// このアイテムを装備する
		Assert.True(Until(() => Seq == "EquipChange"), Seq);
		Assert.Same(sword, ItemManager.getEquippingItem(ItemData.ITEM_KIND.EQ_WEAPON));
		Assert.Equal(atk - worn.nowAtk() + sword.nowAtk(), HeroData.getAtk());
		Assert.True(sword.nowAtk() > worn.nowAtk());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job14_EnhanceEvolveSell()
	{
		ToRoomWithGems(0);
		ItemManager.ItemRow worn = ItemManager.getEquippingItem(ItemData.ITEM_KIND.EQ_WEAPON);
		ItemManager.ItemRow sold = ItemManager.addItem(10001, 1), material = ItemManager.addItem(10001, 1);
		int orb = HeroData.userData.orb, money = sold.nowSellMoney();

		// sell: from the box, an item's 売る, then the seller's confirmation
		Seq_KoARoom.EquipBox();	// the KoA room's equipment box button
		TapIcon(sold);
		Tap("EquipDetail(Clone)/buttons6");	// 売る
		Assert.True(Until(() => SequenceManager.Instance.CurSeq is Seq_EquipSell sell && sell.haveOrb.text != ""), Seq);
		Tap("sellButton");
		Tap("MoneyCheck/buttons0");	// お願いします
		Assert.True(Until(() => HeroData.userData.orb == orb + money), "not paid");
		Assert.DoesNotContain(sold, ItemManager.getEquipList());

		// enhance the worn sword with the other one, from the KoA room's upgrade menu
		Open("KoARoom");
		TalkThrough("KoARoom");
		Tap("装備強化/button", 1200);
		Tap("EquipUpgradeMenu/buttonGrid/剣を強化する/button");
		TapIcon(worn);	// the box on swords
		Seq_EquipEnhance enhance = null;
		Assert.True(Until(() => (enhance = SequenceManager.Instance.CurSeq as Seq_EquipEnhance) != null && enhance.haveOrbLabel.text != ""), Seq);
		Host.Frames(30);	// a person taps once the screen has run a while
		Assert.True(NGUIHost.Click(enhance.itemGrid.GetComponentInChildren<EquipIcon>().button.gameObject));	// an empty material slot
		TapIcon(material);
		Tap("EquipBox/okButton");
		Assert.True(Until(() => (enhance = SequenceManager.Instance.CurSeq as Seq_EquipEnhance) != null && enhance.addExpLabel.text != "" && enhance.addExpLabel.text != "0"), Seq);
		int exp = worn.exp, add = int.Parse(enhance.addExpLabel.text), cost = worn.nowEnhanceCost(1);
		Host.SetRandomSeed(1);	// a plain success, not a great one
		Tap("EquipEnhance/okButton");
		Assert.True(Until(() => Seq == "EquipEnhanceResult"), Seq);
		Assert.Equal(exp + add, worn.exp);
		Assert.True(add > 0);
		Assert.Equal(orb + money - cost, HeroData.userData.orb);
		Assert.DoesNotContain(material, ItemManager.getEquipList());
		Tap("EquipEnhanceResult/okButton");
		Tap("EquipEnhance/backButton");	// the box on swords, then back to the menu
		Assert.True(Until(() => Seq == "EquipBox" && FadeManager.Instance.IsFinish), Seq);
		Tap("MenuBackGround/removeButton");
		Assert.True(Until(() => Seq == "EquipUpgradeMenu"), Seq);

		// evolve the sword, enhanced to its top level, with another wooden sword
		worn.addExp(1000);
		Assert.True(worn.IsMaxLevel());
		material = ItemManager.addItem(10001, 1);
		orb = HeroData.userData.orb;
		Open("EquipChange");
		Assert.True(Until(() => SequenceManager.Instance.CurSeq is Seq_EquipChange change && change.seriesName.text != ""));
		TapIcon(worn);
		Tap("EquipDetail(Clone)/buttons9");	// 進化させる
		Assert.True(Until(() => SequenceManager.Instance.CurSeq is Seq_EquipEvolution evo && evo.haveOrbLabel.text != ""), Seq);
		Tap("EquipEvolution/okButton");
		Assert.True(Until(() => Seq == "EquipEnhanceResult"), Seq);
		Assert.Equal(10002, ItemManager.getEquippingItem(ItemData.ITEM_KIND.EQ_WEAPON).item_id);	// the evolved sword, worn
		Assert.Equal(orb - 100, HeroData.userData.orb);
		Assert.DoesNotContain(material, ItemManager.getEquipList());
		Assert.DoesNotContain(worn, ItemManager.getEquipList());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job15_Libraries()
	{
		ToRoomWithGems(0);
		ItemManager.addItem(10002, 1);	// seen: as a gacha gives it
		EnemyData.Row slime = EnemyData.data_list.First(e => e.guide_flag != 0);
		Seq_MonsterLibrary.EncountMonster(slime);	// as a battle meets it
		SaveDataManager.saveStatus();
		Restart();

		Open("EquipLibrary");
		EquipIcon[] icons = null;
		Assert.True(Until(() => (icons = ((Seq_EquipLibrary)SequenceManager.Instance.CurSeq).itemGrid.GetComponentsInChildren<EquipIcon>()
			.Where(i => i.gameObject.activeSelf && i.nowMaster != null).ToArray()).Length > 0 && icons.All(i => i.button.enabled == (i.nowMaster.item_id is not (10003 or 10004))), 60),
			"seen swords open, the unseen ones a question");
		Assert.Equal(new[] { 10001, 10002, 10003, 10004, 10057 }, icons.Select(i => i.nowMaster.item_id));
		Assert.True(NGUIHost.Click(icons[1].button.gameObject));
		Assert.True(Until(() => SequenceManager.Instance.CurPopup is Pop_ItemDetail));
		SequenceManager.Instance.CurPopup.Close();

		Open("MonsterLibrary");
		MonsterIcon[] monsters = null;
		Assert.True(Until(() => (monsters = UnityEngine.Object.FindObjectsOfType<MonsterIcon>().Where(i => i.gameObject.activeInHierarchy && i.nowData != null).ToArray()).Length > 0, 60));
		Assert.Equal(new[] { "icon_mob001", "icon_item_99999", "icon_item_99999" }, monsters.OrderBy(m => m.nowData.guide_flag).Select(m => m.enemyTex.mainTexture.name));
		Assert.True(NGUIHost.Click(monsters.Single(m => m.nowData.monster_id == slime.monster_id).button.gameObject));
		Assert.True(Until(() => SequenceManager.Instance.CurPopup is Pop_MonsterDetail), "no detail of the slime");
		SequenceManager.Instance.CurPopup.Close();

		Open("EquipSeriesList");	// the equipment screen's series button
		string[] series = null;
		Assert.True(Until(() => (series = UnityEngine.Object.FindObjectsOfType<EquipSeriesListItem>().Select(r => r.itemNameLabel.text).ToArray()).Length == 2, 60));
		Assert.Equal(new[] { "はじまりセット", "鉄のセット" }, series.OrderBy(n => n));	// the iron set is named: its sword was seen
		Assert.Empty(Host.Errors);
	}
}
