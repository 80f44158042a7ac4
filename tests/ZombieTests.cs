using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The zombie mode from the Menu's level picker, as the Host plays it.
public static class ZombieRun
{
	public static ZombieMatchSelectionDialog Picker(string levelID)
	{
		GameRun.Find<UIMenuController>().ShowZombieMatchDialog();
		var picker = GameRun.Find<ZombieMatchSelectionDialog>();
		// The level is chosen by clicking its button; First throws if no button carries this
		// LevelID.
		Object.FindObjectsOfType<ZombieLevelSelectionButton>().First(button => button.levelData.LevelID == levelID).OnClick();
		return picker;
	}

	// Solo through the shop's Go, up to the end of the countdown.
	public static ZombieMatchController Solo(string levelID = "Zombie_Level_Forest")
	{
		MatchRun.ToMenu();
		Picker(levelID).GoToSolo();
		GameRun.Find<ShopDialog>().GoButtonOnClick();
		return Started();
	}

	public static ZombieMatchController Started()
	{
		// The controller can exist before the countdown ends, so this also waits for the Started
		// status.
		GameRun.Until(() => GameRun.Find<ZombieMatchController>() != null && MatchController.status == MatchController.Status.Started);
		return GameRun.Find<ZombieMatchController>();
	}

	public static BulletDataController.BulletData Shot(CharacterControllerInMatch shooter, float damage, float critRoll = 100, float dodgeRoll = 100)
	{
		// Rolls of 100 leave a hit plain, with no critical and no dodge. The tests pass 0 to force
		// either.
		return new BulletDataController.BulletData { PlayerShotID = shooter.data.ID, Damage = damage, Critical = 5, Accuracy = 100, RandomNumberForCritical = critRoll, RandomNumberForDodge = dodgeRoll };
	}

	// A zombie of the level placed beside the player, once it has risen.
	public static ZombieController Beside(ZombieMatchController match, string zombieID, int level = 1)
	{
		match.InitZombie(zombieID, level, match.characterController.transform.position + new Vector3(1, 0, 0));
		// Relies on InitZombie appending the new zombie to the end of listZombieAlive.
		ZombieController zombie = match.listZombieAlive.Last();
		// Shots are only aimed at zombies that have finished spawning, as in ClearAll.
		GameRun.Until(() => !zombie.status.isSpawning);
		return zombie;
	}

	// The player's shots finish each zombie that has risen until the level ends; the number killed.
	public static int ClearAll(ZombieMatchController match)
	{
		// A set, so a zombie still listed on a later poll while dying is counted once.
		var killed = new HashSet<ZombieController>();
		GameRun.Until(() =>
		{
			// Works on a copy, so a kill that removes a zombie from the live list doesn't break
			// the enumeration.
			foreach (ZombieController zombie in match.listZombieAlive.Where(z => !z.status.isSpawning).ToList())
			{
				zombie.HitByPlayerBullet(Shot(match.characterController, 1000));
				killed.Add(zombie);
			}
			return MatchController.status == MatchController.Status.Over;
		}, 120);
		return killed.Count;
	}

	public static int Progress(string achievementID)
	{
		var progress = Singleton<AchievementDataController>.Instance.GetAchievementItemDataOnServer(achievementID);
		// No server record yet counts as 0 progress.
		return progress == null ? 0 : (int)progress.ProgressValue;
	}
}

public class ZombieTests
{
	[Fact]
	public void SoloLevelRunsAllItsWavesToCompletionAndTheFiguresAreSaved()
	{
		ZombieMatchController match = ZombieRun.Solo();
		// Solo takes 5 energy; the team search below takes 3 and leaves 47.
		Assert.Equal(45, (int)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies);
		Assert.Equal("Wave 1", GameRun.Find<ZombieUIMatchController>().assignObjects.waveAlertText.text);
		// 3, then 2 and the 2 that come 11 s later in the last wave: the level waits for them.
		Assert.Equal(7, ZombieRun.ClearAll(match));
		Assert.True((bool)match.isVictory);
		int score = match.characterController.data.Stats.Score;

		var cards = GameRun.Find<PickRandomBonusRewardDialog>();
		Assert.True(GameRun.Until(() => cards.assignObjects.main.activeSelf, 5));
		GameRun.Find<RandomBonusRewardItem>().OpenByPlayer();
		var matchOver = GameRun.Find<MatchOverDialog>();
		// The gem text stays empty until the dialog has filled in the rewards.
		Assert.True(GameRun.Until(() => matchOver.assignObjects.gemEarn.text != "", 5));
		Assert.True(matchOver.assignObjects.victoryTitleRoot.activeSelf);
		Assert.Equal("5", matchOver.assignObjects.gemEarn.text);
		int exp = int.Parse(matchOver.assignObjects.expEarn.text);
		matchOver.MenuButtonOnClick();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));

		// Restarting shows the figures come back from saved data, not from what is held in memory.
		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		Assert.Equal(score, (int)Singleton<StatsDataController>.Instance.dataOnServer.TotalScores);
		Assert.Equal(exp, (int)Singleton<CharacterDataController>.Instance.dataOnServer.EXP);
		Assert.Equal(1, ZombieRun.Progress("Achievement_CompleteZombieLevelForest"));
	}

	[Fact]
	public void TimeRunningOutLosesTheLevelWithoutCountingItCompleted()
	{
		ZombieMatchController match = ZombieRun.Solo();
		// Two seconds left, so the clock runs out with zombies still standing.
		match.currentTime = 2;
		var matchOver = GameRun.Find<MatchOverDialog>();
		Assert.True(GameRun.Until(() => matchOver.assignObjects.gemEarn.text != "", 5));
		Assert.False(matchOver.assignObjects.victoryTitleRoot.activeSelf);
		Assert.False((bool)match.isVictory);
		Assert.False(GameRun.Find<PickRandomBonusRewardDialog>().assignObjects.main.activeSelf);
		// A loss still pays 1 gem against the 5 for a win.
		Assert.Equal("1", matchOver.assignObjects.gemEarn.text);
		Assert.Equal(0, ZombieRun.Progress("Achievement_CompleteZombieLevelForest"));
		matchOver.MenuButtonOnClick();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
	}

	[Fact]
	public void ALockedDifficultyHidesTheStartAndTooLittleEnergyOpensBuyEnergy()
	{
		MatchRun.ToMenu();
		ZombieMatchSelectionDialog picker = ZombieRun.Picker("Zombie_Level_City");
		picker.DifficultModeSelected(1);
		Assert.False(picker.assignObjects.buttons.activeSelf);
		Assert.Equal("2", picker.assignObjects.unlockAtLevel.text);
		Assert.True(picker.assignObjects.difficultModeButtons[1].lockIcon.activeSelf);
		picker.DifficultModeSelected(0);
		Assert.True(picker.assignObjects.buttons.activeSelf);

		// 4 energy: short of the solo cost (5), enough for a team (3).
		Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies = 4;
		picker.GoToSolo();
		// The buy-energy dialog opens on top and the picker stays open beneath it.
		Assert.Equal(new[] { "ZombieMatchSelectionDialog", "BuyEnergyDialog" }, DialogController.OpenDialogs().Select(d => d.name));
		picker.GoToFindTeam();
		Assert.NotNull(GameRun.Find<ShopDialog>());
	}

	[Fact]
	public void TeamSearchBringsAIAlliesMoreZombiesAndPaysOnlyTheLocalKiller()
	{
		MatchRun.ToMenu();
		// Seeded with 30 so the reset to 0 at match start can be seen.
		Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned = 30;
		ZombieRun.Picker("Zombie_Level_Forest").GoToFindTeam();
		GameRun.Find<ShopDialog>().GoButtonOnClick();
		Assert.Equal("Finding Team...", GameRun.Find<LoadingAlertDialog>().content.text);
		ZombieMatchController match = ZombieRun.Started();
		Assert.Equal(47, (int)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies);
		// Two AI allies make three players: two extras at 50% each double the wave.
		Assert.Equal(2, match.listPlayer.Count(p => p.useAI));
		// 50% more per extra player: 3 becomes 6 in the match's copy, the data keeps 3.
		Assert.Equal(6, (int)match.levelData.ListDetailData[0].ListZombieWave[0].ListSequence[0].Amount);
		Assert.Equal(3, (int)Singleton<ZombieMatchDataController>.Instance.baseData.ListLevelData[0].ListDetailData[0].ListZombieWave[0].ListSequence[0].Amount);
		Assert.Equal(0f, (float)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);

		CharacterControllerInMatch ally = match.listPlayer.First(p => p.useAI);
		ZombieRun.Beside(match, "Zombie_01", 3).HitByPlayerBullet(ZombieRun.Shot(ally, 1000));
		// An ally's kill earns the local player no EXP and drops no gold.
		Assert.Equal(0f, (float)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
		Assert.Empty(Object.FindObjectsOfType<GoldDropController>());
		ZombieRun.Beside(match, "Zombie_01", 3).HitByPlayerBullet(ZombieRun.Shot(match.characterController, 1000));
		// A level-3 Walker: EXP 5 raised 10% a level to 6, plus 3% of that for its level.
		Assert.Equal(6.18f, (float)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned, 3);
		Assert.Null(Singleton<ZombieDataController>.Instance.GetZombieDataWithLevel("Zombie_99", 3));
		Assert.NotEmpty(Object.FindObjectsOfType<GoldDropController>());
		// The ally's kill still counts toward the ally's own score.
		Assert.True(ally.data.Stats.Score > 0);
	}

	[Fact]
	public void OneSwingHitsEachZombieForTheSameDamageCutByItsArmour()
	{
		ZombieMatchController match = ZombieRun.Solo();
		ZombieController first = ZombieRun.Beside(match, "Zombie_02"), second = ZombieRun.Beside(match, "Zombie_02");
		BulletDataController.BulletData swing = ZombieRun.Shot(match.characterController, 50, critRoll: 0);
		first.HitByPlayerBullet(swing);
		second.HitByPlayerBullet(swing);
		// 50 doubled by the critical, less a fifth for the Brute's armour 100: 80 off its 120.
		Assert.Equal(40f, (float)first.data.CurrentHealth);
		Assert.Equal(40f, (float)second.data.CurrentHealth);
		// The critical isn't written back, so one bullet can be reused for every zombie it hits.
		Assert.Equal(50f, swing.Damage);
		first.HitByPlayerBullet(ZombieRun.Shot(match.characterController, 50, dodgeRoll: 0));
		// A dodge roll of 0 takes off only 20, not the 40 a plain hit would.
		Assert.Equal(20f, (float)first.data.CurrentHealth);
		// Score equals the damage dealt: 80 + 80 + 20.
		Assert.Equal(180, (int)match.characterController.data.Stats.Score);
	}

	[Fact]
	public void AZombieChasesHitsInMeleeAndTheDeadPlayerRespawns()
	{
		ZombieMatchController match = ZombieRun.Solo();
		CharacterControllerInMatch me = match.characterController;
		// At 4 health a single melee hit should be enough to kill.
		me.data.CurrentHealth = 4;
		ZombieController zombie = ZombieRun.Beside(match, "Zombie_01");
		Assert.Equal(me.gameObject, zombie.currentTarget);
		Assert.True(GameRun.Until(() => me.action == CharacterControllerInMatch.Actions.Dead, 5));
		Assert.Equal("Zombie_01", (string)me.lastHitByPlayerID);
		Assert.True(GameRun.Until(() => me.action != CharacterControllerInMatch.Actions.Dead, 6));
		Assert.Equal((float)me.data.MaxHealth, (float)me.data.CurrentHealth);
	}

	[Fact]
	public void TheSpitterSpitsAtThePlayerAndHealsAWoundedZombie()
	{
		ZombieMatchController match = ZombieRun.Solo("Zombie_Level_City");
		CharacterControllerInMatch me = match.characterController;
		ZombieController spitter = ZombieRun.Beside(match, "Zombie_14");
		Assert.True(GameRun.Until(() => me.data.CurrentHealth < me.data.MaxHealth, 2));
		Assert.Equal("Zombie_14", (string)me.lastHitByPlayerID);
		spitter.data.CurrentHealth = 50;
		// Half its 150 back once the spit's cooldown is over.
		Assert.True(GameRun.Until(() => spitter.data.CurrentHealth > 50f, 6));
		// 50 plus half of 150 gives 125.
		Assert.Equal(125f, (float)spitter.data.CurrentHealth);
	}

	[Fact]
	public void TheNecromancerRaisesMinionsAtItsTarget()
	{
		ZombieMatchController match = ZombieRun.Solo("Zombie_Level_Desert");
		ZombieController necromancer = ZombieRun.Beside(match, "Zombie_15", 2);
		// The necromancer and at least five minions.
		Assert.True(GameRun.Until(() => match.listZombieAlive.Count >= 6, 2));
		ZombieController[] minions = match.listZombieAlive.Where(z => z != necromancer).ToArray();
		Assert.All(minions, minion => Assert.Contains((string)minion.zombieID, new[] { "Zombie_11", "Zombie_12", "Zombie_13" }));
		// The minions take the necromancer's level.
		Assert.All(minions, minion => Assert.Equal(2, (int)minion.level));
	}
}
