using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
	static BulletDataController.BulletData Shot(float damage, float critRoll = 100, float dodgeRoll = 100)
	{
		// Rolls default to 100, a plain hit against the 5 critical chance; a roll of 0 gives the
		// critical or the dodged case.
		return new BulletDataController.BulletData { PlayerShotID = MatchController.Instance.characterController.data.ID, PlayerTeam = -1, Damage = damage, Critical = 5, Accuracy = 100, RandomNumberForCritical = critRoll, RandomNumberForDodge = dodgeRoll };
	}

	[Fact]
	public void ShotKillsCreditsTheKillerDropsGoldAndTheDeadRespawn()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		CharacterControllerInMatch bot = MatchRun.StillBot(match);
		// A shot sent with no positions starts at the gun's own muzzle.
		me.weapon.Gun.Shoot(new Vector3[0], 100, 100);
		MatchRun.ShootDead(bot);

		Assert.Equal(1, (int)me.data.Stats.Kills);
		Assert.Equal(1, (int)bot.data.Stats.Dead);
		// One kill earns 10 experience and 20 gold.
		Assert.Equal(10f, (float)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
		Assert.Equal(20f, (float)Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned);
		Assert.Equal(bot.data.Name, GameRun.Find<KilledEnemyAndDeadAlert>().assignObjects.enemyName.text);
		Assert.NotEmpty(Object.FindObjectsOfType<GoldDropController>());

		JoystickController.Instance.Move(0, 1);
		// Walking up picks up the dropped gold, lifting the match gold above the 20 from the kill.
		Assert.True(GameRun.Until(() => Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned > 20f, 12f));
		JoystickController.Instance.Release();

		// The dead bot must come back within 6 s, at full health, on a spawn point and with its
		// collider on again.
		Assert.True(GameRun.Until(() => bot.action != CharacterControllerInMatch.Actions.Dead, 6f));
		Assert.Equal((float)bot.data.MaxHealth, (float)bot.data.CurrentHealth);
		Assert.Contains(bot.transform.position, match.listSpawnPoint.Select(p => new Vector3(p.x, p.y, p.z)));
		Assert.True(bot.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void WeaponSwitchInAMatchKeepsKillsHealthAndEnergy()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		MatchRun.ShootDead(MatchRun.StillBot(match));
		// Odd values that a rebuilt character would not have, to show the switch keeps them.
		me.data.CurrentHealth = 160;
		me.data.CurrentEnergy = 37;

		GameRun.Find<UIMatchController>().ChangeDefaultWeaponButtonOnClick();
		Assert.Equal(GameContrants.WeaponTypes.SecondWeapon, me.data.DefaultWeapon);
		Assert.Equal(1, (int)me.data.Stats.Kills);
		Assert.Equal(160f, (float)me.data.CurrentHealth);
		Assert.Equal(37, (int)me.data.CurrentEnergy);
	}

	[Fact]
	public void DamageIsCutByArmourThenCriticalAndDodgeActOnThatHitAlone()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch bot = MatchRun.StillBot(match);
		bot.data.MaxHealth = bot.data.CurrentHealth = 1000;
		bot.data.Armor = 100;
		bot.data.Dodge = 0;

		BulletDataController.BulletData swing = Shot(100);
		bot.HitByPlayerBullet(swing);
		// Armour 100 cuts the 100 damage to 90: 1000 to 910.
		Assert.Equal(910f, (float)bot.data.CurrentHealth);
		// A critical doubles the armour-cut hit: 180, so 910 to 730.
		bot.HitByPlayerBullet(Shot(100, critRoll: 0));
		Assert.Equal(730f, (float)bot.data.CurrentHealth);
		// A dodge halves it: 45, so 730 to 685.
		bot.HitByPlayerBullet(Shot(100, dodgeRoll: 0));
		Assert.Equal(685f, (float)bot.data.CurrentHealth);
		// The hit leaves the bullet's own damage as it was.
		Assert.Equal(100f, swing.Damage);

		// With a shield up the next hit takes nothing.
		bot.GetShield(5);
		bot.HitByPlayerBullet(Shot(100));
		Assert.Equal(685f, (float)bot.data.CurrentHealth);
	}

	[Fact]
	public void HealIsOfTheHealedOnesMaxHealthAndBotsHealBelowHalfOfIt()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch bot = MatchRun.StillBot(match);
		bot.data.MaxHealth = 300;
		bot.data.CurrentHealth = 100;
		bot.GetHeal(30);
		// 30 is a share of the healed one's max health: 30% of 300 is 90, so 100 to 190.
		Assert.Equal(190f, (float)bot.data.CurrentHealth);

		// 140 is below half of 300, so once the bot may act it uses the health item it picks up.
		bot.data.CurrentHealth = 140;
		ItemShowInMatchController.SpawnItem("Item_Health", bot.transform.position);
		bot.GetComponent<CharacterAIController>().canControl = true;
		Assert.True(GameRun.Until(() => bot.data.CurrentHealth > 140f, 2f));
		Assert.Equal(0, (int)bot.data.ItemsHaving.Find(item => item.ID == "Item_Health").Quantity);
	}

	[Fact]
	public void PowerUpFillsFromDamageRaisesTheStatsForItsTimeThenPutsThemBack()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		CharacterControllerInMatch bot = MatchRun.StillBot(match);
		bot.data.MaxHealth = bot.data.CurrentHealth = 5000;
		var button = GameRun.Find<PowerUpButtonController>();
		JoystickController.Instance.AttackDown(0, 1);
		// Energy fills from damage dealt, so holding the attack on the tough bot charges it.
		Assert.True(GameRun.Until(() => me.data.CurrentEnergy >= me.data.MaxEnergyToPowerUp, 10f));
		JoystickController.Instance.AttackUp();
		Assert.Equal(1f, button.energyProgressBar.fillAmount);

		float maxHealth = me.data.MaxHealth, armor = me.data.Armor, gunDamage = me.weapon.Gun.gunData.Damage.Final;
		button.OnClick();
		// The power-up raises max health and armour by 1.4 times.
		Assert.Equal(maxHealth * 1.4f, (float)me.data.MaxHealth, 3);
		Assert.Equal(armor * 1.4f, (float)me.data.Armor, 3);
		GameRun.Wait(2.5f);
		// Halfway through the wait the bar is about half full, so it drains over about 5 s.
		Assert.InRange(button.energyProgressBar.fillAmount, 0.45f, 0.55f);
		// Health 1 lets one shot kill, to show a kill during the power-up still counts.
		bot.data.CurrentHealth = 1;
		MatchRun.ShootDead(bot);
		GameRun.Wait(2.5f);

		Assert.False(me.status.UsingPowerUp);
		Assert.Equal(maxHealth, (float)me.data.MaxHealth);
		Assert.Equal(armor, (float)me.data.Armor);
		Assert.Equal(1, (int)me.data.Stats.Kills);
		Assert.Equal(gunDamage, (float)me.weapon.Gun.gunData.Damage.Final);
	}

	[Fact]
	public void BombThrownSidewaysLandsAndHurtsTheOthersInItsBlastButNotTheThrower()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		MatchRun.StillBot(match, 40, 40);
		CharacterAIController[] bots = Object.FindObjectsOfType<CharacterAIController>();
		match.CreateAIPlayer(false);
		CharacterAIController victim = Object.FindObjectsOfType<CharacterAIController>().Except(bots).Single();
		GameRun.Wait(0.1f);
		victim.canControl = false;
		me.transform.position = new Vector3(1, 0, 2);
		victim.transform.position = new Vector3(3.5f, 0, 2);
		ItemShowInMatchController.SpawnItem("Item_Bomb", me.transform.position);
		GameRun.Wait(4f);

		CharacterControllerInMatch hurt = victim.GetComponent<CharacterControllerInMatch>();
		float myHealth = me.data.CurrentHealth, victimHealth = hurt.data.CurrentHealth;
		CharacterControllerInMatch beyond = bots[0].GetComponent<CharacterControllerInMatch>();
		beyond.transform.position = new Vector3(10, 0, 2);
		float beyondHealth = beyond.data.CurrentHealth;
		ItemButton.Press("Item_Bomb", 720, 360);
		GameRun.Wait(0.5f);
		// The thrown bomb's path stays between -0.1 and 3.1 in height.
		Assert.All(GameRun.Find<ItemBombController>().forThrowableItem.throwMovementPoints, point => Assert.InRange(point.y, -0.1f, 3.1f));
		GameRun.Wait(3f);
		Assert.Null(GameRun.Find<ItemBombController>());
		Assert.Equal(myHealth, (float)me.data.CurrentHealth);
		// The victim in the blast loses 60; the thrower and the bot moved out to x 10 lose
		// nothing.
		Assert.Equal(victimHealth - 60, (float)hurt.data.CurrentHealth);
		Assert.Equal(beyondHealth, (float)beyond.data.CurrentHealth);
		Assert.Equal(0, (int)Singleton<ItemDataController>.Instance.GetItemDataByID("Item_Bomb").Quantity);
	}

	[Fact]
	public void SwitchedToTheSwordThePlayerHitsTheBotInReach()
	{
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		CharacterControllerInMatch bot = MatchRun.StillBot(match, 0, 1.5f);
		GameRun.Find<UIMatchController>().ChangeDefaultWeaponButtonOnClick();
		Assert.Equal(GameContrants.WeaponTypes.SecondWeapon, me.data.DefaultWeapon);
		Assert.IsType<SwordController>(me.weapon.SecondWeapon);

		float health = bot.data.CurrentHealth;
		JoystickController.Instance.AttackDown(0, 1);
		// The attack is held long enough for a sword swing to land on the bot 1.5 away.
		GameRun.Wait(0.6f);
		JoystickController.Instance.AttackUp();
		Assert.True(bot.data.CurrentHealth < health);
	}

	[Fact]
	public void PickedItemsActAndAreUsedUp()
	{
		// Seeded so that no item the match spawns on its own lands where the magnet pulls it in.
		UnityEngine.Random.InitState(3);
		MatchController match = MatchRun.QuickMatch();
		CharacterControllerInMatch me = match.characterController;
		CharacterControllerInMatch bot = MatchRun.StillBot(match, 0, 3);
		foreach (string item in new[] { "Item_Health", "Item_Magnet", "Item_Rocket" })
		{
			ItemShowInMatchController.SpawnItem(item, me.transform.position);
			GameRun.Wait(0.1f);
		}
		me.data.CurrentHealth = 50;
		ItemButton.Press("Item_Health");
		// The health item gives 50 to 110.
		Assert.Equal(110f, (float)me.data.CurrentHealth);
		ItemButton.Press("Item_Magnet");
		Assert.True(me.status.UsingMagnet);
		float health = bot.data.CurrentHealth;
		ItemButton.Press("Item_Rocket", 640, 250);
		Assert.True(bot.lockedTarget.activeSelf);
		GameRun.Wait(3f);
		// The locked rocket takes 80 from the bot.
		Assert.Equal(health - 80, (float)bot.data.CurrentHealth);
		Assert.All(Singleton<ItemDataController>.Instance.listItem.Where(item => item.ID == "Item_Health" || item.ID == "Item_Magnet" || item.ID == "Item_Rocket"), item => Assert.Equal(0, (int)item.Quantity));
	}

	[Fact]
	public void TrainingMapOpensForANewPlayerAndItsFinishIsSaved()
	{
		// A new save folder makes a new player, for whom the training map opens.
		GameRun.NewSaveFolder();
		GameRun.NewGuest();
		GameRun.SetName("Hero");
		Assert.True(GameRun.InScene("Map_Training"));
		var trainee = GameRun.Find<CharacterControllerInTraining>();
		Assert.Equal("Hero", trainee.playerNameTxt.text);
		Assert.Equal(5, Object.FindObjectsOfType<ItemInMatchUI>().Length);
		JoystickController.Instance.Move(1, 0);
		GameRun.Wait(1f);
		Assert.True(trainee.transform.position.x > 0.5f);
		// The camera trails the running character, so its head-up element sits right of the centre.
		Assert.True(trainee.uiRoot.anchoredPosition.x > 0);

		GameRun.Find<UITrainingController>().FinishTraining();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		// After a restart the game opens Menu, not training, and the 1200 gold comes back from the
		// save.
		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		Assert.Equal(1200, (int)Singleton<CurrencyController>.Instance.Gold);
	}
}
