using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A new player's way into a match from the Menu, as the Host plays it, and the steps a test takes inside it.
public static class MatchRun
{
	public static void ToMenu()
	{
		GameRun.NewSaveFolder();
		GameRun.NewGuest();
		GameRun.SetName("Hero");
		GameRun.Find<UITrainingController>().FinishTraining();
		GameRun.Until(() => GameRun.InScene("Menu"));
	}

	public static MatchController QuickMatch(string mode = "FreeKilling")
	{
		ToMenu();
		return FindMatch(mode);
	}

	public static MatchController FindMatch(string mode = "FreeKilling")
	{
		GameRun.Find<UIMenuController>().ShowMatchSettings();
		Object.FindObjectsOfType<ListMapItem>().First(item => item.mapData.ID == "Map_City").OnClick();
		Object.FindObjectsOfType<ListGameModeItem>().First(item => item.gameModeData.ID == mode).OnClick();
		GameRun.Find<GoToBattleDialog>().FindMatchButtonOnClick();
		return InMatch();
	}

	public static MatchController InMatch()
	{
		// Waits until both the match and the player's character exist; the short wait after lets
		// the match settle before a test moves anything.
		GameRun.Until(() => MatchController.Instance != null && MatchController.Instance.characterController != null);
		GameRun.Wait(0.1f);
		return MatchController.Instance;
	}

	// The bots stop where they are sent: the first one 6 units in front of the player, the others far off.
	public static CharacterControllerInMatch StillBot(MatchController match, float x = 0, float z = 6)
	{
		// ListPlayer is refreshed first, so bots that joined late are included.
		match.GetListPlayer();
		// bots[0] below needs at least one AI player in the match.
		CharacterControllerInMatch[] bots = match.ListPlayer.Where(p => p.useAI).ToArray();
		foreach (CharacterControllerInMatch bot in bots)
		{
			// Every bot is frozen, set to level 1 and parked at (40, 0, 40), so only the chosen
			// one is near the player.
			bot.GetComponent<CharacterAIController>().canControl = false;
			bot.transform.position = new Vector3(40, 0, 40);
			bot.data.Level = 1;
		}
		// With the player at the origin, the default target sits 6 units straight ahead along z.
		match.characterController.transform.position = Vector3.zero;
		bots[0].transform.position = new Vector3(x, 0, z);
		return bots[0];
	}

	// The player holds the attack stick toward the target until it is dead.
	public static void ShootDead(CharacterControllerInMatch target)
	{
		// Only x and z of the player-to-target vector go to the stick.
		Vector3 aim = target.transform.position - MatchController.Instance.characterController.transform.position;
		JoystickController.Instance.AttackDown(aim.x, aim.z);
		// Up to 20 seconds; the stick is released whether or not the target died.
		GameRun.Until(() => target.action == CharacterControllerInMatch.Actions.Dead, 20f);
		JoystickController.Instance.AttackUp();
	}

	public static void PlayOut(MatchController match)
	{
		// One second left ends the match almost at once; the bonus reward dialog's main object
		// shows when it is over.
		match.remainingTimeOfThisMatch = 1;
		GameRun.Until(() => GameRun.Find<PickRandomBonusRewardDialog>().assignObjects.main.activeSelf);
	}
}

public class MatchTests
{
	[Fact]
	public void QuickMatchRunsToMatchOverAndItsFiguresAreSaved()
	{
		MatchController match = MatchRun.QuickMatch();
		Assert.Equal("Map_City", MatchController.currentMapID);
		// 50 at login minus 45 here: a quick match costs 5 energy.
		Assert.Equal(45, (int)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies);
		Assert.True(match.ListPlayer.Count >= 3);
		Assert.Equal("0", PhotonNetwork.room.CustomProperties["CurrentPlayers"]);
		MatchRun.ShootDead(MatchRun.StillBot(match));

		MatchRun.PlayOut(match);
		GameRun.Find<RandomBonusRewardItem>().OpenByPlayer();
		var matchOver = GameRun.Find<MatchOverDialog>();
		GameRun.Until(() => matchOver.assignObjects.goldEarn.text != "");
		Assert.True((bool)matchOver.isVictory);
		// One kill gives 12 EXP and 24 gold, i.e. 20 for the kill plus 20% for the first rank.
		Assert.Equal("12", matchOver.assignObjects.expEarn.text);
		Assert.Equal("24", matchOver.assignObjects.goldEarn.text);
		// Read after the rewards are in, so the restart below must bring back exactly these.
		int gold = Singleton<CurrencyController>.Instance.Gold, gem = Singleton<CurrencyController>.Instance.Gem;
		matchOver.ContinueButtonOnClick();
		// Gives the continue step time to finish before the menu button is pressed.
		GameRun.Wait(5f);
		matchOver.MenuButtonOnClick();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));

		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		Assert.Equal(gold, (int)Singleton<CurrencyController>.Instance.Gold);
		Assert.Equal(gem, (int)Singleton<CurrencyController>.Instance.Gem);
		Assert.Equal(12, (int)Singleton<CharacterDataController>.Instance.dataOnServer.EXP);
		Assert.Equal(1, (int)Singleton<StatsDataController>.Instance.dataOnServer.TotalKills);
	}

	[Fact]
	public void CancelledSearchStartsNoMatchAndAReadyCountdownStartsFromThreeEachTime()
	{
		MatchRun.ToMenu();
		GameRun.Find<UIMenuController>().ShowMatchSettings();
		GameRun.Find<GoToBattleDialog>().FindMatchButtonOnClick();
		GameRun.Find<LoadingAlertDialog>().CloseButtonOnClick();
		GameRun.Wait(5f);
		Assert.True(GameRun.InScene("Menu"));
		// A cancelled search costs no energy: still the 50 a new player has.
		Assert.Equal(50, (int)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies);

		MatchRun.FindMatch();
		GameRun.Find<UIMatchController>().ShowReadyAlert();
		Text countdown = GameRun.Find<ReadyDialog>().assignObjects.timeRemaining;
		Assert.Equal("3", countdown.text);
		// 1.1 seconds lets exactly one tick pass.
		GameRun.Wait(1.1f);
		Assert.Equal("2", countdown.text);
	}

	[Fact]
	public void RoomsTakeTheRequestedMapAndModeAndLeavingOneForgetsItsPlayers()
	{
		MatchRun.ToMenu();
		// Offline mode lets rooms be created without a server.
		PhotonNetwork.offlineMode = true;
		RoomManager.Instance.CreateRoom("Map_Forest", MatchController.GameMode.TeamDeathmatch);
		Assert.True(GameRun.Until(() => PhotonNetwork.inRoom));
		Assert.Equal("Map_Forest", PhotonNetwork.room.CustomProperties["MapID"]);
		Assert.Equal("TeamDeathmatch", PhotonNetwork.room.CustomProperties["GameMode"]);

		// An AI player is added to the room, so leaving must forget it for the next room to hold
		// only the player.
		RoomManager.Instance.GetComponent<PhotonView>().RPC("PlayerJoinedRoom", PhotonTargets.All, Master.ObjectToByteArray(Singleton<CharacterDataController>.Instance.GetCharacterDataForAI()));
		bool left = false;
		RoomManager.Instance.LeaveRoom(() => left = true);
		Assert.True(GameRun.Until(() => left));
		RoomManager.Instance.CreateRoom();
		Assert.True(GameRun.Until(() => PhotonNetwork.inRoom));
		Assert.Single(RoomManager.Instance.PlayersInThisRoom);
	}

	[Fact]
	public void KillsAfterAWeaponSwitchAndAPowerUpCountInTheMatchOverList()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		// Switched away and back, so the kill is made after two weapon switches.
		GameRun.Find<UIMatchController>().ChangeDefaultWeaponButtonOnClick();
		GameRun.Find<UIMatchController>().ChangeDefaultWeaponButtonOnClick();
		// Energy at the power-up threshold, so the button below takes effect.
		me.data.CurrentEnergy = me.data.MaxEnergyToPowerUp;
		GameRun.Find<PowerUpButtonController>().OnClick();
		MatchRun.ShootDead(MatchRun.StillBot(match));

		MatchRun.PlayOut(match);
		GameRun.Find<RandomBonusRewardItem>().OpenByPlayer();
		var matchOver = GameRun.Find<MatchOverDialog>();
		Assert.True(GameRun.Until(() => matchOver.assignObjects.goldEarn.text != ""));
		Assert.True((bool)matchOver.isVictory);
		Assert.Equal("1", matchOver.GetComponentsInChildren<ListPlayerInMatchOverItem>().First(row => row.characterData.ID == me.data.ID).killCount.text);
	}

	[Fact]
	public void PrivateMatchPlaysWithoutBotsAndAnUnknownRoomIsRefused()
	{
		MatchRun.ToMenu();
		// No room has this ID.
		MatchMatchingManager.JoinMatch("1234");
		Assert.True(GameRun.Until(() => GameRun.Find<ConfirmAlertDialog>() != null));
		Assert.Equal("Can not find a match with this ID.", GameRun.Find<ConfirmAlertDialog>().assignObjects.content.text);

		MatchMatchingManager.CreateMatch("secret");
		MatchController match = MatchRun.InMatch();
		Assert.False(PhotonNetwork.offlineMode);
		Assert.Equal("secret", PhotonNetwork.room.CustomProperties["Password"]);
		match.GetListPlayer();
		// A private match adds no bots: the creator is the only player.
		Assert.Single(match.ListPlayer);
		MatchRun.PlayOut(match);
		Assert.Equal("MatchOver", (string)RoomManager.Instance.roomProperties.Status);
	}

	[Fact]
	public void MatchOverCountsAnEXPBuffAndShowsTheBarInTheLevelItFills()
	{
		MatchRun.ToMenu();
		Singleton<ItemDataController>.Instance.AddBuffItem("BuffItem_Exp", 1, false);
		Singleton<ItemDataController>.Instance.UseItem("BuffItem_Exp");
		MatchController match = MatchRun.FindMatch();
		MatchRun.ShootDead(MatchRun.StillBot(match));
		// Set after the kill so this value, not the kill's, is what the match pays.
		Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned = 110;
		MatchRun.PlayOut(match);
		GameRun.Find<RandomBonusRewardItem>().OpenByPlayer();
		var matchOver = GameRun.Find<MatchOverDialog>();
		Assert.True(GameRun.Until(() => matchOver.assignObjects.expItemValueBonus.text == "+20%"));

		matchOver.ContinueButtonOnClick();
		// Polls up to 120 × 0.05 = 6 seconds while the bar is still in level 1; the shown EXP must
		// never pass the level's total.
		for (int i = 0; i < 120 && (int)matchOver.currentLevel == 1; i++)
		{
			GameRun.Wait(0.05f);
			string[] bar = matchOver.assignObjects.expDetail.text.Split('/');
			Assert.True(int.Parse(bar[0]) <= int.Parse(bar[1]), matchOver.assignObjects.expDetail.text);
		}
		Assert.Equal(2, (int)matchOver.currentLevel);
	}

	[Fact]
	public void DoubledRewardsRunTheBarIntoTheLevelTheyReach()
	{
		MatchController match = MatchRun.QuickMatch();
		// Doubling these 60 must put the saved level at 2 before the bar reaches it.
		Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned = 60;
		MatchRun.PlayOut(match);
		GameRun.Find<RandomBonusRewardItem>().OpenByPlayer();
		var matchOver = GameRun.Find<MatchOverDialog>();
		Assert.True(GameRun.Until(() => matchOver.assignObjects.expEarn.text == "60"));
		matchOver.x2RewardsButtonOnClick();
		Assert.Equal(2, (int)Singleton<CharacterDataController>.Instance.dataOnServer.Level);
		Assert.True(GameRun.Until(() => (int)matchOver.currentLevel == 2, 10f));
	}

	[Fact]
	public void TeamVictoryBonusRaisesGoldByTheGoldPercent()
	{
		MatchController match = MatchRun.QuickMatch("TeamDeathmatch");
		// Set before the kill so the bonus counts in this match.
		Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusGoldForVictory = 50;
		CharacterControllerInMatch bot = MatchRun.StillBot(match);
		// The player alone on team 1 and every bot on team 2, so the kill wins it for the player's
		// team: 20 × 1.2 = 24, then 24 × 1.5 = 36.
		match.ListPlayer.ForEach(player => player.data.Team = player == match.characterController ? 1 : 2);
		MatchRun.ShootDead(bot);
		MatchRun.PlayOut(match);
		GameRun.Find<RandomBonusRewardItem>().OpenByPlayer();
		var matchOver = GameRun.Find<MatchOverDialog>();
		Assert.True(GameRun.Until(() => matchOver.assignObjects.goldEarn.text != ""));
		// 20 for the kill, +20% for the first rank, then +50% for the team's victory.
		Assert.Equal("36", matchOver.assignObjects.goldEarn.text);
	}
}
