using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using TutorialID = TutorialDataController.TutorialID;

public class RewardTests
{
	readonly string folder;

	public RewardTests()
	{
		folder = GameRun.NewSaveFolder();
	}

	/// <summary>
	/// Every tutorial is marked done, so no tutorial step is running in these tests.
	/// </summary>
	static readonly TutorialID[] tutorials = { TutorialID.Tutorial_Training, TutorialID.Tutorial_UpgradeGun, TutorialID.Tutorial_GetGunFrags,
		TutorialID.Tutorial_BreakthroughGun, TutorialID.Tutorial_UpgradeSecondWeapon, TutorialID.Tutorial_GetSecondWeaponFrags,
		TutorialID.Tutorial_BreakthroughSecondWeapon, TutorialID.Tutorial_FindMatch, TutorialID.Tutorial_SelectGemstoneToSet,
		TutorialID.Tutorial_GetGemstone, TutorialID.Tutorial_FindTeamInZombieMatch };

	// A new player with the tutorials done, back on the Menu as a restart brings it.
	static void NewPlayerInMenu(string name = "Hero")
	{
		GameRun.NewGuest();
		GameRun.SetName(name);
		foreach (TutorialID id in tutorials) Singleton<TutorialDataController>.Instance.DoneTutorial(id);
		Restart();
	}

	static void Restart()
	{
		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		GameRun.Wait(1f);
		// Dialogs shown on entering the menu are closed, so later lookups reach the menu itself.
		DialogController.CloseAllDialogs();
	}

	// The server's clock moved to now plus the given time, as the next start reads it.
	void SetServerClock(TimeSpan ahead)
	{
		// The clock is merged into the save folder's PlayFab.json, keeping any other keys already
		// in it.
		string file = Path.Combine(folder, "PlayFab.json");
		JObject state = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
		state["Clock"] = DateTime.UtcNow.Add(ahead);
		Directory.CreateDirectory(folder);
		File.WriteAllText(file, state.ToString());
	}

	static T Show<T>(string dialogName) where T : DialogController
	{
		return DialogController.Show(dialogName).GetComponent<T>();
	}

	static int Gold => Singleton<CurrencyController>.Instance.Gold;
	static int Gem => Singleton<CurrencyController>.Instance.Gem;

	[Fact]
	public void DailyLoginAndOnlineGiftsAreGrantedOnceADay()
	{
		NewPlayerInMenu();
		GameRun.Find<UIMenuController>().GiftCenterButtonOnClick();
		var giftCenter = GameRun.Find<GiftCenterDialog>();
		giftCenter.ClaimDailyLoginReward();
		// The day 1 login reward is 100 gold: 1000 up to 1100.
		Assert.Equal(1100, Gold);
		// A second login claim, and an online gift not yet due, must give nothing.
		giftCenter.ClaimDailyLoginReward();
		giftCenter.ClaimDailyOnlineGift("DailyGift_01");
		Assert.Equal(1100, Gold);
		// After 300 seconds the gift is due and pays 100 once: 1200.
		GameRun.Wait(300f);
		giftCenter.ClaimDailyOnlineGift("DailyGift_01");
		giftCenter.ClaimDailyOnlineGift("DailyGift_01");
		Assert.Equal(1200, Gold);

		Restart();
		GameRun.Find<UIMenuController>().GiftCenterButtonOnClick();
		// Same server day after a restart: the login reward is not given again.
		GameRun.Find<GiftCenterDialog>().ClaimDailyLoginReward();
		Assert.Equal(1200, Gold);

		// The next server day: the day-2 login reward, and the online gifts again.
		SetServerClock(TimeSpan.FromDays(1));
		Restart();
		GameRun.Find<UIMenuController>().GiftCenterButtonOnClick();
		GameRun.Find<GiftCenterDialog>().ClaimDailyLoginReward();
		// Day 2 pays 5 gems: 50 up to 55.
		Assert.Equal(55, Gem);
		Assert.Empty(Singleton<GiftCenterDataController>.Instance.dataOnServer.listDailyOnlineGiftClaimedID);
	}

	[Fact]
	public void FacebookShareAndInviteGiveTheirGiftPackOnceAServerDay()
	{
		// The server's day is not the device's: the gifts must follow the server's.
		SetServerClock(TimeSpan.FromDays(1));
		NewPlayerInMenu();
		GameRun.Find<UIMenuController>().GiftCenterButtonOnClick();
		var panel = GameRun.Find<FacebookGiftPanel>();
		foreach (Action claim in new Action[] { panel.Share, panel.InviteFriends })
		{
			claim();
			Assert.True(GameRun.Until(() => GameRun.Find<OpenGiftPackDialog>() != null));
			var giftPack = GameRun.Find<OpenGiftPackDialog>();
			giftPack.OpenButtonOnClick();
			// The opened pack shows at least one reward.
			Assert.True(giftPack.assignObjects.listRewardGrid.transform.childCount > 0);
			giftPack.Close();
			GameRun.Wait(0.1f);
		}
		Assert.False(panel.isCanShare);
		Assert.False(panel.isCanInviteFriends);
		Restart();
		Assert.False(Singleton<GiftCenterDataController>.Instance.IsCanGetShareFacebookGift());
		Assert.False(Singleton<GiftCenterDataController>.Instance.IsCanGetInviteFriendsGift());
	}

	[Fact]
	public void TreasureChestOpensWhenItsTimeHasComeAndRestartsItsTimer()
	{
		NewPlayerInMenu();
		var panel = GameRun.Find<OpenTreasureChestPanel>();
		int gold = Gold, gem = Gem;
		// Seeded so that the chest's two rewards are gold and gem, and both checks below count.
		UnityEngine.Random.InitState(5);
		panel.openButton.OnClick();
		Assert.True(GameRun.Until(() => GameRun.Find<CongratulationDialog>() != null));
		var rewards = GameRun.Find<CongratulationDialog>().listReward;
		Assert.Equal(new[] { "Gold", "Gem" }, rewards.Select(x => (string)x.RewardID));
		Assert.Equal(gold + rewards.Where(x => x.RewardID == "Gold").Sum(x => (int)x.Quantity), Gold);
		Assert.Equal(gem + rewards.Where(x => x.RewardID == "Gem").Sum(x => (int)x.Quantity), Gem);
		// The chest timer restarts at 3600 seconds, with 10 seconds of slack.
		Assert.InRange(TreasureChestController.GetTimeRemaining(), 3590, 3600);
		Assert.Equal(1, (int)Singleton<AchievementDataController>.Instance.GetAchievementItemDataOnServer("Achievement_OpenTreasureChest").ProgressValue);

		// Counting down, after a restart too: the tap does nothing.
		Restart();
		GameRun.Wait(1f);
		gold = Gold;
		GameRun.Find<OpenTreasureChestPanel>().openButton.OnClick();
		GameRun.Wait(3f);
		Assert.Equal(gold, Gold);
		Assert.Null(GameRun.Find<CongratulationDialog>());

		// 61 minutes is past the chest's one-hour timer.
		SetServerClock(TimeSpan.FromMinutes(61));
		Restart();
		GameRun.Wait(1f);
		GameRun.Find<OpenTreasureChestPanel>().openButton.OnClick();
		Assert.True(GameRun.Until(() => GameRun.Find<CongratulationDialog>() != null));
	}

	// Times and days saved under one device culture read back the same under another (a day past 12 shows a day-first form).
	[Fact]
	public void SavedTimesReadTheSameUnderAnotherCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// Moves the server to day 13 or later, so a saved day cannot pass for a month; on the
			// 5th it moves 8 days ahead, and on or after the 13th not at all.
			SetServerClock(TimeSpan.FromDays(Math.Max(0, 13 - DateTime.UtcNow.Day)));
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			NewPlayerInMenu();
			GameRun.Find<OpenTreasureChestPanel>().openButton.OnClick();
			Assert.True(GameRun.Until(() => GameRun.Find<CongratulationDialog>() != null));
			DialogController.CloseAllDialogs();
			GameRun.Find<GunFragsBoxController>().OpenFree();
			Singleton<EnergyDataController>.Instance.UpdateEnergy(-10);
			GameRun.Wait(1f);
			GameRun.Find<UIMenuController>().GiftCenterButtonOnClick();
			GameRun.Find<GiftCenterDialog>().ClaimDailyLoginReward();

			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Restart();
			// 3500 to 3600 allows for the time spent since each timer started.
			Assert.InRange(TreasureChestController.GetTimeRemaining(), 3500, 3600);
			Assert.InRange((int)Singleton<GunDataController>.Instance.GetFragsBoxDataByID(GameRun.Find<GunFragsBoxController>().gunFragsBoxID).TimeRemainingToFreeOpen, 3500, 3600);
			Assert.InRange((int)Singleton<EnergyDataController>.Instance.dataOnServer.TimeRemainingToTheNextRecharge, 500, 600);
			Assert.False(Singleton<GiftCenterDataController>.Instance.IsCanGetDailyLoginReward());
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void DailyQuestFinishedByATreasureChestIsClaimedOnce()
	{
		NewPlayerInMenu();
		GameRun.Find<OpenTreasureChestPanel>().openButton.OnClick();
		Assert.True(GameRun.Until(() => GameRun.Find<CongratulationDialog>() != null));
		DialogController.CloseAllDialogs();
		int gold = Gold, gem = Gem;
		GameRun.Find<UIMenuController>().DailyQuestButtonOnClick();
		var dialog = GameRun.Find<DailyQuestsDialog>();
		// Each quest row reads ID, name, progress, reward and quantity.
		Assert.Contains("DailyQuest_OpenTreasurechest Open the treasure chest 1/1 Gem 3", dialog.assignObjects.listDailyQuest.text);

		// An unfinished quest and a second claim of a finished one give nothing; only 3 gems are
		// paid.
		dialog.Claim("DailyQuest_PlayMiniGame");
		dialog.Claim("DailyQuest_OpenTreasurechest");
		dialog.Claim("DailyQuest_OpenTreasurechest");
		GameRun.Wait(1f);
		Assert.Equal(gold, Gold);
		Assert.Equal(gem + 3, Gem);
		Restart();
		Assert.Equal(gem + 3, Gem);
		Assert.True(Singleton<DailyQuestDataController>.Instance.dataOnServer.ListDailyQuest.Find(x => x.ID == "DailyQuest_OpenTreasurechest").IsClaimed);
	}

	[Fact]
	public void LuckyWheelSpendsATicketAndGrantsThePrizeItStopsOn()
	{
		NewPlayerInMenu();
		var menu = GameRun.Find<UIMenuController>();
		var wheel = GameRun.Find<LuckyWheelController>();
		int gold = Gold;
		menu.MinigamesButtonOnClick();
		GameRun.Wait(0.1f);
		wheel.assignObjects.spinButton.OnClick();
		// With no ticket the spin takes nothing and gives nothing; 15 seconds lets any spin end.
		GameRun.Wait(15f);
		Assert.Equal(LuckyWheelController.Status.Idle, wheel.status);
		Assert.Equal(0, (int)Singleton<MiniGameDataController>.Instance.dataOnServer.MiniGameTickets);
		Assert.Equal(gold, Gold);

		GameRun.Find<MiniGamePanel>().Close();
		Singleton<MiniGameDataController>.Instance.AddTicket(1);
		menu.MinigamesButtonOnClick();
		GameRun.Wait(0.1f);
		wheel.assignObjects.spinButton.OnClick();
		Assert.Equal(LuckyWheelController.Status.Spining, wheel.status);
		Assert.True(GameRun.Until(() => GameRun.Find<CongratulationDialog>() != null));
		var prize = Assert.Single(GameRun.Find<CongratulationDialog>().listReward);
		// Tickets are back at 0 unless the prize was itself a ticket.
		Assert.Equal(prize.RewardID == "MiniGameTicket" ? (int)prize.Quantity : 0, (int)Singleton<MiniGameDataController>.Instance.dataOnServer.MiniGameTickets);
	}

	[Fact]
	public void GoldAndGemEarnedRaiseTheirAchievementsButSpendingAndTheInitialAmountsDoNot()
	{
		NewPlayerInMenu();
		// An achievement with no record counts as 0.
		Func<string, int> progress = id => (int)(Singleton<AchievementDataController>.Instance.GetAchievementItemDataOnServer(id)?.ProgressValue ?? 0);
		Assert.Equal(0, progress("Achievement_EarnGold"));
		Assert.Equal(0, progress("Achievement_EarnGem"));

		Singleton<RewardDataController>.Instance.GotRewards(new System.Collections.Generic.List<RewardDataController.RewardData> {
			new RewardDataController.RewardData { RewardID = "Gold", Quantity = 250 }, new RewardDataController.RewardData { RewardID = "Gem", Quantity = 7 } });
		// Spending lowers no achievement, and the starting 1000 gold and 50 gems were never
		// counted.
		Singleton<CurrencyController>.Instance.UpdateCurrencyByCode(CurrencyController.GOLDCODE, -100);
		GameRun.Wait(0.5f);
		Restart();
		Assert.Equal(250, progress("Achievement_EarnGold"));
		Assert.Equal(7, progress("Achievement_EarnGem"));
	}

	[Fact]
	public void AchievementStepIsClaimedOnceCompletedAndRanksBringTheirBonuses()
	{
		NewPlayerInMenu();
		var achievements = Singleton<AchievementDataController>.Instance;
		var dialog = Show<AchievementDialog>("AchievementDialog");
		// Not yet complete, so the claim gives no EXP.
		dialog.Claim("Achievement_OpenTreasureChest");
		Assert.Equal(0, (int)achievements.dataOnServer.CurrentAchievementEXP);

		achievements.IncreaseProgressAchievement("Achievement_OpenTreasureChest", 3);
		// Claimed twice, paid once: 1 ticket and 10 EXP, and the next step needs 6.
		dialog.Claim("Achievement_OpenTreasureChest");
		dialog.Claim("Achievement_OpenTreasureChest");
		Assert.Equal(1, (int)Singleton<MiniGameDataController>.Instance.dataOnServer.MiniGameTickets);
		Assert.Equal(10, (int)achievements.dataOnServer.CurrentAchievementEXP);
		Assert.Equal(6, (int)achievements.GetAchievementItemData("Achievement_OpenTreasureChest").RequirementValue);

		float health = Singleton<CharacterDataController>.Instance.currentCharacterData.MaxHealth;
		// 10 + 40 EXP lift the rank to 2, which raises max health.
		Assert.True(achievements.GotEXP(40));
		Assert.Equal(2, (int)achievements.dataOnServer.CurrentAchievementRank);
		Assert.True(Singleton<CharacterDataController>.Instance.currentCharacterData.MaxHealth > health);
		Restart();
		// The instance is fetched again after the restart.
		achievements = Singleton<AchievementDataController>.Instance;
		Assert.Equal(2, (int)achievements.dataOnServer.CurrentAchievementRank);
		Assert.Equal(2, (int)achievements.GetAchievementItemDataOnServer("Achievement_OpenTreasureChest").Step);

		// Each rank above the second adds IncreaseValue to the first bonus.
		achievements.baseData.BonusBaseData.Health.IncreaseValue = 1f;
		achievements.dataOnServer.CurrentAchievementRank = 4;
		achievements.SetBonusData();
		Assert.Equal(4f, (float)achievements.baseData.BonusBaseData.Health.FinalValue);

		// A fractional percentage grows by its own formula on a comma-decimal device too: 100, 110.5, 111.6.
		var item = achievements.GetAchievementItemBaseData("Achievement_OpenTreasureChest");
		item.FirstRequirementValue = 100;
		item.IncreaseValueAfterComplete = 10.5f;
		CultureInfo culture = CultureInfo.CurrentCulture;
		// A culture that writes 10.5 as "10,5".
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { achievements.IncreaseStepAchievement("Achievement_OpenTreasureChest"); }
		finally { CultureInfo.CurrentCulture = culture; }
		Assert.Equal(111, (int)achievements.GetAchievementItemData("Achievement_OpenTreasureChest").RequirementValue);
	}

	[Fact]
	public void LeaderboardsShowEachBoardsValueAndRankingRewardsAreClaimedOnce()
	{
		NewPlayerInMenu("First");
		var stats = Singleton<StatsDataController>.Instance;
		stats.dataOnServer.TotalKills = 5;
		stats.dataOnServer.TotalScores = 30;
		stats.SaveDataOnServer();

		// A second guest on the same save folder, so both players are on the boards.
		PlayerPrefs.DeleteAll();
		NewPlayerInMenu("Second");
		stats = Singleton<StatsDataController>.Instance;
		stats.dataOnServer.TotalKills = 3;
		stats.SaveDataOnServer();
		var ranking = Singleton<RankingDataController>.Instance;
		ranking.CheckCanGetRankingRewards();
		GameRun.Wait(0.5f);

		var dialog = Show<RankingDialog>("RankingDialog");
		GameRun.Wait(0.5f);
		Assert.Equal(new[] { "#1 First 5", "#2 Second 3" }, Rows(dialog));
		Assert.Equal("#2", dialog.assignObjects.myRanking.assignObjects.rankIndex.text);
		dialog.Show(RankingDataController.RankingType.TotalScores);
		GameRun.Wait(0.5f);
		Assert.Equal("#1 First 30", Rows(dialog)[0]);
		// The second player has no score on this board, so no rank is shown.
		Assert.Equal("N/A", dialog.assignObjects.myRanking.assignObjects.rankIndex.text);

		dialog.Show(RankingDataController.RankingType.TotalKills);
		int gem = Gem;
		dialog.ClaimButtonOnClick();
		dialog.ClaimButtonOnClick();
		// The ranking reward is 30 gems, paid once for two clicks.
		Assert.Equal(gem + 30, Gem);
		Restart();
		Assert.False(Singleton<RankingDataController>.Instance.isCanGetRankingRewardsPVP);
	}

	static string[] Rows(RankingDialog dialog)
	{
		return dialog.assignObjects.listRoot.GetComponentsInChildren<RankingPlayerItem>()
			.Select(x => x.assignObjects.rankIndex.text + " " + x.assignObjects.playerName.text + " " + x.assignObjects.value.text).ToArray();
	}

	[Fact]
	public void NoticesShowOnEnteringTheMenu()
	{
		NewPlayerInMenu();
		// Started without Restart, which would close the notice dialog.
		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.Find<NoticeDialog>() != null));
		Assert.StartsWith("Welcome", GameRun.Find<NoticeDialog>().content.text);
	}

	[Fact]
	public void FreeGemButtonWatchesAnAdAndGrantsGems()
	{
		NewPlayerInMenu();
		var menu = GameRun.Find<UIMenuController>();
		Assert.True(menu.assignObjects.freeGemButton.activeSelf);
		menu.ShowGetFreeGemDialog();
		GameRun.Find<GetFreeGemDialog>().WatchVideoButtonOnClick();
		// The ad pays between 1 and 3 gems.
		Assert.InRange(Gem, 51, 53);
	}

	[Fact]
	public void StorePurchasesGrantOnlyWhenPaidAndPaidGemsRaiseTheVIPLevel()
	{
		NewPlayerInMenu();
		var menu = GameRun.Find<UIMenuController>();
		var topUp = Singleton<TopUpDataController>.Instance;
		GameRun.Find<TodayPackPanel>().Buy();
		menu.GemButtonOnClick();
		GameRun.Find<ListCurrenyPackItem>().OnClick();
		GameRun.Wait(0.5f);
		// Unpaid purchases grant nothing: gems stay at 50, the first top-up is still open and the
		// today pack is not got.
		Assert.Equal("Purchase failed", GameRun.Find<ConfirmAlertDialog>().assignObjects.title.text);
		Assert.Equal(50, Gem);
		Assert.True(topUp.dataOnServer.IsFirstTopUp);
		Assert.False(topUp.IsGotTodayPack());

		// Only the next purchase is paid.
		StandInStore.payNextPurchase = true;
		GameRun.Find<ListCurrenyPackItem>().OnClick();
		Assert.True(GameRun.Until(() => GameRun.Find<PurchaseCompletedDialog>() != null));
		// The pack gives 100 gems: 50 up to 150.
		Assert.Equal(150, Gem);
		GameRun.Find<PurchaseCompletedDialog>().Close();
		Assert.Equal(100, (int)topUp.dataOnServer.TotalTopUp);
		Assert.Equal("VIP 1", menu.assignObjects.vipLevel.text);
		Assert.False(topUp.dataOnServer.IsFirstTopUp);
		// The first top-up bonus adds 2000 gold and 50 gems once the dialog is closed: 3000 gold,
		// 200 gems.
		Assert.Equal(3000, Gold);
		Assert.Equal(200, Gem);
		Restart();
		Assert.Equal(1, (int)Singleton<VIPDataController>.Instance.dataOnServer.CurrentVIP);
	}

	[Fact]
	public void GoldPacksAreBoughtWithGems()
	{
		NewPlayerInMenu();
		GameRun.Find<UIMenuController>().GoldButtonOnClick();
		var packs = UnityEngine.Object.FindObjectsOfType<GoldPackItem>();
		packs[0].OnBuyClick();
		// The first pack trades 10 gems for 1000 gold; the second costs more than the 40 gems
		// left.
		Assert.Equal(2000, Gold);
		Assert.Equal(40, Gem);
		packs[1].OnBuyClick();
		Assert.Equal(40, Gem);
		Assert.NotNull(DialogController.OpenDialogs().Find(x => x.name == "NotEnoughCurrencyDialog"));
	}

	[Fact]
	public void ChoosingALanguageSwitchesTheTerms()
	{
		NewPlayerInMenu();
		GameRun.Find<UIMenuController>().ShowSettingsDialog();
		var rows = UnityEngine.Object.FindObjectsOfType<LanguageItem>();
		rows.First(x => x.languageName == "Vietnamese").OnClick();
		Assert.True(rows.First(x => x.languageName == "Vietnamese").assignObjects.tickIcon.activeSelf);
		Assert.StartsWith("Thêm kinh nghiệm", Show<VIPDialog>("VIPDialog").assignObjects.level.benefits.text);
		rows.First(x => x.languageName == "English").OnClick();
		Assert.StartsWith("Bonus EXP", Show<VIPDialog>("VIPDialog").assignObjects.level.benefits.text);
	}

	[Fact]
	public void RandomRewardsFollowTheirRatesAndZombieEXPCapsOnlyTheBonus()
	{
		GameRun.Start();
		var rewards = Singleton<RewardDataController>.Instance;
		var data = new RewardDataController.RandomRewardData
		{
			ListRewardDetail =
			{
				new RewardDataController.RandomRewardData.RewardDetail { RewardID = "Gold", Quantity = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] { 1 }, RatePick = 100 },
				new RewardDataController.RandomRewardData.RewardDetail { RewardID = "Gem", Quantity = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] { 1 }, RatePick = 0 },
			}
		};
		// With rates 100 and 0, all 3000 picks must be Gold.
		Assert.All(rewards.GetRandomRewards(data, 3000), x => Assert.Equal("Gold", (string)x.RewardID));

		// (5, 20) gives 6, (30, 1) gives 30.3 and (10, 200) gives 20.
		Assert.Equal(6f, (float)rewards.GetEXPKilledZombie(5, 20));
		Assert.Equal(30.3f, (float)rewards.GetEXPKilledZombie(30, 1), 3);
		Assert.Equal(20f, (float)rewards.GetEXPKilledZombie(10, 200));
	}
}
