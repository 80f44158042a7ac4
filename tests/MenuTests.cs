using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The Menu and its gun, second-weapon, character, gemstone and shop panels, as the Host builds them.
public class MenuTests
{
	/// <summary>
	/// Getters fetch the instance on every access, so after a restart they reach the current one.
	/// </summary>
	static GunDataController Guns { get { return Singleton<GunDataController>.Instance; } }
	static SecondWeaponDataController Seconds { get { return Singleton<SecondWeaponDataController>.Instance; } }
	static GemstoneDataController Gemstones { get { return Singleton<GemstoneDataController>.Instance; } }
	static CurrencyController Currency { get { return Singleton<CurrencyController>.Instance; } }
	static EnergyDataController Energy { get { return Singleton<EnergyDataController>.Instance; } }

	public MenuTests()
	{
		GameRun.NewSaveFolder();
	}

	// A new player past the training map, on the Menu.
	static UIMenuController InMenu()
	{
		GameRun.NewGuest();
		GameRun.SetName("Hero");
		Singleton<TutorialDataController>.Instance.DoneTutorial(TutorialDataController.TutorialID.Tutorial_Training);
		// Lets the tutorial mark save before the restart reads it.
		GameRun.Wait(0.5f);
		return Restart();
	}

	static UIMenuController Restart()
	{
		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		// Gives the menu a second to build before it is looked up.
		GameRun.Wait(1f);
		return GameRun.Find<UIMenuController>();
	}

	/// <summary>
	/// Collects log lines during the action and the 2.5 seconds after; the handler is removed in
	/// finally even when the action throws.
	/// </summary>
	static List<string> Log(Action act)
	{
		var lines = new List<string>();
		Action<string> add = lines.Add;
		Debug.onLog += add;
		try { act(); GameRun.Wait(2.5f); }
		finally { Debug.onLog -= add; }
		return lines;
	}

	// The owned gem of that ID in the gemstone page's list.
	static void Click(string id)
	{
		UnityEngine.Object.FindObjectsOfType<GemstoneInDetailController>().First(i => i.gemstoneData.ID == id).OnClick();
	}

	static int Quantity(string id)
	{
		GemstoneDataController.GemstoneData gemstone = Gemstones.GetGemstoneData(id);
		// A gem not owned counts as 0.
		return gemstone != null ? (int)gemstone.Quantity : 0;
	}

	static void CloseDialog<T>() where T : DialogController
	{
		GameRun.Find<T>().Close();
		// Lets the dialog finish closing before the next step.
		GameRun.Wait(0.5f);
	}

	[Fact]
	public void GunPanelUpgradesGetsFreeFragsBreaksThroughAndEquips()
	{
		UIMenuController menu = InMenu();
		Assert.Equal("Hero", menu.assignObjects.characterInfo.characterName.text);
		// A new player starts with 1000 gold and 50 gems.
		Assert.Equal("1000", menu.assignObjects.gold.text);
		Assert.Equal("50", menu.assignObjects.gem.text);
		menu.HomeToGunPanel();
		GameRun.Wait(2f);
		var panel = GameRun.Find<GunPanelController>();

		GameRun.Find<GunValueItem>().Upgrade();
		// One upgrade costs 100 gold.
		Assert.Equal("900", menu.assignObjects.gold.text);
		GameRun.Wait(1f);
		GameRun.Find<GetGunFragsPanel>().Show();
		List<string> log = Log(GameRun.Find<GunFragsBoxController>().OpenFree);
		// This free open must not go through an ad.
		Assert.DoesNotContain(log, l => l.Contains("Ad stand-in"));
		Assert.Equal(5, (int)Guns.GetGunDataByID("Gun_01").Frags);
		CloseDialog<CongratulationDialog>();

		panel.BreakthroughGun();
		GameRun.Wait(3f);
		// Touch stays blocked while the completed dialog is open and is released on closing it.
		Assert.True(TouchController.isBlockTouch);
		CloseDialog<BreakThroughGunCompletedDialog>();
		Assert.False(TouchController.isBlockTouch);
		Assert.Equal("+1", panel.gunDetailInfoObjects.txtBreakthroughTimes.text);
		panel.NextGun();
		panel.EquipGunButtonOnClick();
		GameRun.Wait(0.5f);

		Restart();
		GunDataController.GunData pistol = Guns.GetGunDataByID("Gun_01");
		// Only the first of the four upgrade counts was raised, once.
		Assert.Equal(new[] { 1, 0, 0, 0 }, pistol.UpgradedTimes.Select(t => (int)t));
		Assert.Equal(1, (int)pistol.BreakthroughTimes);
		// The breakthrough spent all five frags.
		Assert.Equal(0, (int)pistol.Frags);
		Assert.Equal(900, (int)Currency.Gold);
		Assert.Equal("Gun_02", (string)Guns.dataOnServer.EquippedGunID);
	}

	// GunDataController re-set the panel on the equipped gun after each frags change, so a bought gun lost its selection.
	[Fact]
	public void BuyingAGunNeedsItsLevelThenKeepsTheBoughtGunSelected()
	{
		InMenu();
		var panel = GameRun.Find<GunPanelController>();
		Guns.AddGunFrags("Gun_03", 20);
		panel.SetSelectedGun("Gun_03");
		panel.BuyGunButtonOnClick();
		// 20 frags are not enough alone: the player's level is too low until the EXP below.
		Assert.Equal("Can not buy", GameRun.Find<ConfirmAlertDialog>().assignObjects.title.text);
		CloseDialog<ConfirmAlertDialog>();
		Assert.False((bool)Guns.GetGunDataByID("Gun_03").IsUnlocked);

		Singleton<CharacterDataController>.Instance.GotEXP(100);
		panel.BuyGunButtonOnClick();
		GameRun.Wait(1f);
		Assert.True((bool)Guns.GetGunDataByID("Gun_03").IsUnlocked);
		Assert.Equal(0, (int)Guns.GetGunDataByID("Gun_03").Frags);
		Assert.Equal("Gun_03", (string)panel.currentGunID);
		// The dialog opened by the purchase is given the bought gun's ID.
		Assert.Equal("Gun_03", DialogController.OpenDialogs().Last().parameters[0]);
	}

	[Fact]
	public void PaidBoxesTakeTheirPriceOrShowNotEnoughCurrency()
	{
		InMenu();
		var box = GameRun.Find<GunFragsBoxController>();
		box.OpenByCurrency();
		// The paid box costs 20 gems: 50 down to 30, and frags go to exactly one gun.
		Assert.Equal(30, (int)Currency.Gem);
		Assert.Equal(1, Guns.listGunData.Count(g => (int)g.Frags > 0));
		GameRun.Wait(2.5f);
		CloseDialog<CongratulationDialog>();

		// 10 gems are too few for the chest, so nothing is taken and no gem is added.
		Currency.SetGem(10);
		GameRun.Find<GemstoneChestSelect>().OpenChestByCurrency();
		DialogController dialog = DialogController.OpenDialogs().Last();
		Assert.Equal("NotEnoughCurrencyDialog", dialog.name);
		Assert.Equal(CurrencyController.GEMCODE, dialog.parameters[0]);
		Assert.Equal(10, (int)Currency.Gem);
		Assert.Empty(Gemstones.listGemstoneOwns);
	}

	// The breakthrough went into the shown stats only, looked up the gun's dialog, and the bought weapon's item as a gun's.
	[Fact]
	public void SecondWeaponPanelBreaksThroughIntoItsStatsAndBuysAWeapon()
	{
		UIMenuController menu = InMenu();
		menu.HomeToSecondWeaponPanel();
		GameRun.Wait(2f);
		var panel = GameRun.Find<SecondWeaponPanelController>();
		GameRun.Find<SecondWeaponValueItem>().Upgrade();
		Assert.Equal(900, (int)Currency.Gold);
		GameRun.Wait(1f);
		GameRun.Find<GetSecondWeaponFragsPanel>().Show();
		List<string> log = Log(GameRun.Find<SecondWeaponFragsBoxController>().OpenFree);
		Assert.DoesNotContain(log, l => l.Contains("Ad stand-in"));
		Assert.Equal(5, (int)Seconds.GetSecondWeaponDataByID("Sword_01").Frags);
		CloseDialog<CongratulationDialog>();

		panel.BreakthroughSecondWeapon();
		GameRun.Wait(3f);
		CloseDialog<BreakThroughSecondWeaponCompletedDialog>();
		Assert.False(TouchController.isBlockTouch);
		Assert.Equal("+1", panel.secondWeaponDetailInfoObjects.txtBreakthroughTimes.text);
		SecondWeaponDataController.SecondWeaponData.ValueDetail damage = Seconds.GetSecondWeaponDataByID("Sword_01").Damage;
		// Final must equal Base + Upgrade + Breakthrough, to two decimals.
		Assert.Equal((float)damage.Base + (float)damage.Upgrade + (float)damage.Breakthrough, (float)damage.Final, 2);
		Assert.True((float)damage.Breakthrough > 0);

		Singleton<CharacterDataController>.Instance.GotEXP(100);
		Seconds.AddSecondWeaponFrags("Sword_02", 20);
		panel.SetSelectedSecondWeapon("Sword_02");
		panel.BuySecondWeaponButtonOnClick();
		panel.EquipSecondWeaponButtonOnClick();
		GameRun.Wait(1f);
		Restart();
		Assert.True((bool)Seconds.GetSecondWeaponDataByID("Sword_02").IsUnlocked);
		Assert.Equal("Sword_02", (string)Seconds.dataOnServer.EquippedSecondWeaponID);
		Assert.Equal(1, (int)Seconds.GetSecondWeaponDataByID("Sword_01").BreakthroughTimes);
	}

	// The alert read the gun's breakthrough cap.
	[Fact]
	public void SecondWeaponBreakthroughAlertStopsAtItsOwnCap()
	{
		InMenu();
		var panel = GameRun.Find<SecondWeaponPanelController>();
		// With a cap of 1, one breakthrough reaches it and the alert must go off.
		Seconds.baseData.MaxBreakthroughTimes = 1;
		Seconds.AddSecondWeaponFrags("Sword_01", 20);
		panel.SetSelectedSecondWeapon("Sword_01");
		Assert.True(panel.alerts.breakthroughAlert.activeSelf);
		Seconds.BreakthroughSecondWeapon("Sword_01");
		panel.SetSelectedSecondWeapon("Sword_01");
		Assert.False(panel.alerts.breakthroughAlert.activeSelf);
	}

	// The second weapon's box and the gemstone chest skipped the ad outside their tutorial step and forced it inside.
	[Fact]
	public void FreeBoxesShowTheAdOutsideTheirTutorialStepOnly()
	{
		InMenu();
		TutorialController.Show(TutorialDataController.TutorialID.Tutorial_GetSecondWeaponFrags);
		Assert.DoesNotContain(Log(GameRun.Find<SecondWeaponFragsBoxController>().OpenFree), l => l.Contains("Ad stand-in"));
		CloseDialog<CongratulationDialog>();
		Assert.Contains(Log(GameRun.Find<GemstoneChestSelect>().OpenChestFree), l => l.Contains("Ad stand-in"));
		Assert.Single(Gemstones.listGemstoneOwns);
	}

	// The skin's price was taken twice.
	[Fact]
	public void CharacterPanelUpgradesWithPointsAndBuysAndWearsASkin()
	{
		UIMenuController menu = InMenu();
		Singleton<CharacterDataController>.Instance.GotEXP(100);
		// 120 gems; the skin costs 50, leaving the 70 checked after the restart.
		Currency.SetGem(120);
		menu.HomeToCharacterPanel();
		GameRun.Wait(2f);
		var panel = GameRun.Find<CharacterPanelController>();
		float health = Singleton<CharacterDataController>.Instance.currentCharacterData.MaxHealth;
		panel.UpgradeHealth();
		Assert.True(Singleton<CharacterDataController>.Instance.currentCharacterData.MaxHealth > health);
		// The one health upgrade spends every point.
		Assert.Equal(0, (int)Singleton<CharacterDataController>.Instance.dataOnServer.Points);

		panel.NextSkin();
		panel.BuySkinButtonOnClick();
		panel.UseSkinButtonOnClick();
		GameRun.Wait(0.5f);
		Assert.Equal("Archer Girl MAT", GameRun.Find<CharacterControllerInMenu>().transform.Find("Model").GetComponent<SkinnedMeshRenderer>().sharedMaterial.name);
		Restart();
		Assert.Equal(70, (int)Currency.Gem);
		Assert.Equal("CharacterSkin_02", (string)Singleton<CharacterSkinDataController>.Instance.dataOnServer.UsedCharacterSkinID);
	}

	// The AI's level came from the default 1, not from the player's.
	[Fact]
	public void AnAIOpponentIsLeveledFromThePlayersLevel()
	{
		InMenu();
		var characters = Singleton<CharacterDataController>.Instance;
		characters.GotEXP(3000);
		int level = characters.currentCharacterData.Level;
		Assert.True(level > 5);
		// An AI's level stays within 2 of the player's.
		Assert.InRange((int)characters.GetCharacterDataForAI().Level, level - 2, level + 2);
	}

	// A gem won again reset its stack to the new quantity.
	[Fact]
	public void GemstonesComeFromChestsGoIntoSlotsReachTheGunAndUpgrade()
	{
		UIMenuController menu = InMenu();
		menu.ShowGemstonePanel();
		GameRun.Wait(0.5f);
		var dialog = GameRun.Find<GemstoneDialog>();
		dialog.ShowGetGemstonePanel();
		GameRun.Wait(1f);
		Assert.DoesNotContain(Log(GameRun.Find<GemstoneChestSelect>().OpenChestFree), l => l.Contains("Ad stand-in"));
		CloseDialog<CongratulationDialog>();
		Assert.Single(Gemstones.listGemstoneOwns);

		// The level 1 damage gem and the level 2 gem an upgrade turns it into.
		const string id = "Gemstone_Main_Damage_1_-1", upgraded = "Gemstone_Main_Damage_2_-1";
		int owned = Quantity(id), upgradedOwned = Quantity(upgraded);
		Gemstones.AddGemstone(id);
		Gemstones.AddGemstone(id);
		// Two adds of one ID stack on the existing quantity, adding 2.
		Assert.Equal(owned + 2, Quantity(id));
		GameRun.Wait(0.1f);
		GameRun.Find<GemstoneController>().OnClick();
		GameRun.Wait(0.1f);
		Click(id);
		// Gun_01 damage is 20; the gem in its slot makes it 21, and removing it gives 20 back.
		Assert.Equal(21f, (float)Guns.GetGunDataByID("Gun_01").Damage.Final, 2);
		dialog.RemoveSelectedGemstone();
		Assert.Equal(20f, (float)Guns.GetGunDataByID("Gun_01").Damage.Final, 2);

		dialog.ShowGemstonePage();
		GameRun.Wait(0.1f);
		Click(id);
		dialog.UpgradeSelectedGemstone();
		GameRun.Wait(0.5f);
		Restart();
		// The upgrade takes the two gems added above and gives one of the next level.
		Assert.Equal(owned, Quantity(id));
		Assert.Equal(upgradedOwned + 1, Quantity(upgraded));
	}

	// A failed load (not logged in, or no base data) or ranking lookup calls onFail, once each.
	[Fact]
	public void DataLoadErrorsCallOnFail()
	{
		GameRun.Start();
		int failed = 0;
		Action fail = () => failed++;
		Gemstones.GetDataOnServer(null, fail);
		Energy.GetDataOnServer(null, fail);
		var ranking = Singleton<RankingDataController>.Instance;
		ranking.CheckCanGetRankingRewards(null, fail);
		ranking.GetListPlayerRankingByPositions(RankingDataController.RankingType.TotalKills, new[] { 0, 50 }, null, fail);
		// The data folder points at a new, empty temp folder, so the base data loads fail; it is
		// restored in finally.
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N")));
		try
		{
			Singleton<ItemDataController>.Instance.GetAndSetData(null, fail);
			Singleton<CharacterDataController>.Instance.GetAndSetData(null, fail);
			Singleton<CharacterSkinDataController>.Instance.GetAndSetData(null, fail);
			Seconds.GetAndSetData(null, fail);
			Guns.GetAndSetData(null, fail);
			Gemstones.GetAndSetData(null, fail);
			Energy.GetAndSetData(null, fail);
		}
		finally { Environment.SetEnvironmentVariable("GAME_DATA_DIR", data); }
		// 11 failures: 4 calls above plus 7 in the try.
		GameRun.Until(() => failed == 11, 1f);
		Assert.Equal(11, failed);
	}

	[Fact]
	public void ShopSellsItemsAndBuffItemsForGems()
	{
		UIMenuController menu = InMenu();
		menu.ShopButtonOnClick();
		var shop = GameRun.Find<ShopDialog>();
		GameRun.Find<ItemItem>().BuyButtonOnClick();
		// One item costs 5 gems: 50 down to 45.
		Assert.Equal(45, (int)Currency.Gem);
		Assert.Equal("1", GameRun.Find<ItemItem>().txtQuantity.text);

		shop.CategoryButtonOnClick("BuffItems");
		GameRun.Wait(0.1f);
		var buff = GameRun.Find<BuffItemItem>();
		buff.BuyButtonOnClick();
		buff.UseButtonOnClick();
		// 5 gems are too few for the buff item, and the restart shows none were taken.
		Currency.SetGem(5);
		buff.BuyButtonOnClick();
		Assert.Equal("NotEnoughCurrencyDialog", DialogController.OpenDialogs().Last().name);
		GameRun.Wait(0.5f);
		Restart();
		Assert.Equal(5, (int)Currency.Gem);
		Assert.Equal(1, (int)Singleton<ItemDataController>.Instance.GetItemDataByID("Item_Health").Quantity);
		Assert.True((bool)Singleton<ItemDataController>.Instance.GetBuffItemDataByID("BuffItem_Health").IsUsing);
	}

	[Fact]
	public void DefaultWeaponSwitchesAndAPanelReturnsHome()
	{
		UIMenuController menu = InMenu();
		menu.ChangeDefaultWeapon();
		GameRun.Wait(0.1f);
		Assert.True(menu.assignObjects.changeDefaultWeaponSecondWeaponIcon.activeSelf);
		Assert.Equal("Sword_01(Clone)", GameRun.Find<CharacterControllerInMenu>().transform.Find("SwordRoot").GetChild(0).name);

		menu.HomeToGunPanel();
		GameRun.Wait(2f);
		menu.GoToHome();
		GameRun.Wait(2f);
		Assert.Null(menu.assignObjects.panels.current);
		Assert.False(menu.assignObjects.titleRoot.activeSelf);
		Restart();
		Assert.Equal(GameContrants.WeaponTypes.SecondWeapon, Singleton<CharacterDataController>.Instance.currentCharacterData.DefaultWeapon);
	}

	[Fact]
	public void AnEnergyRechargeInTheSessionIsSavedWithTheTimeToTheNext()
	{
		InMenu();
		// 50 minus 10 is 40; one recharge after about 600 seconds gives 45.
		Energy.UpdateEnergy(-10);
		GameRun.Wait(605f);
		Assert.Equal(45, (int)Energy.dataOnServer.CurrentEnegies);
		int remaining = Energy.dataOnServer.TimeRemainingToTheNextRecharge;

		Restart();
		Assert.Equal(45, (int)Energy.dataOnServer.CurrentEnegies);
		// The remaining time survives the restart within 5 seconds either way.
		Assert.InRange((int)Energy.dataOnServer.TimeRemainingToTheNextRecharge, remaining - 5, remaining + 5);
	}

	[Fact]
	public void ASpendAfterARechargeFilledTheEnergyStartsTheCountdown()
	{
		InMenu();
		Energy.UpdateEnergy(-5);
		GameRun.Wait(605f);
		// The 45 left after the spend recharged back to the full 50.
		Assert.Equal(50, (int)Energy.dataOnServer.CurrentEnegies);
		Energy.UpdateEnergy(-5);
		GameRun.Wait(1f);
		// Spending from full starts a new countdown of about 600 seconds.
		Assert.InRange((int)Energy.dataOnServer.TimeRemainingToTheNextRecharge, 590, 600);

		Restart();
		Assert.Equal(45, (int)Energy.dataOnServer.CurrentEnegies);
		Assert.InRange((int)Energy.dataOnServer.TimeRemainingToTheNextRecharge, 590, 600);
		GameRun.Wait(600f);
		Assert.Equal(50, (int)Energy.dataOnServer.CurrentEnegies);
	}

	[Fact]
	public void GridSnapSnapsToAWholeCellAndEnlargesTheCentredChild()
	{
		InMenu();
		var snap = GameRun.Find<GridSnap>();
		// Children sit 100 apart; the root at -70 must snap to -100, centring child 1 (100 − 100 =
		// 0), which grows to 1.5 while the others stay at 1.
		for (int i = 0; i < snap.transform.childCount; i++) snap.transform.GetChild(i).localPosition = new Vector3(100f * i, 0, 0);
		snap.transform.localPosition = new Vector3(-70f, 0, 0);
		snap.touchUp();
		GameRun.Wait(1f);
		Assert.Equal(-100f, snap.transform.localPosition.x, 2);
		Assert.Equal(1.5f, snap.transform.GetChild(1).localScale.x, 2);
		Assert.Equal(1f, snap.transform.GetChild(0).localScale.x, 2);
	}
}
