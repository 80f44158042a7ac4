using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LoginTests
{
	public LoginTests()
	{
		// Each test starts on a new save folder, so no player saved by another test is logged in
		// here.
		GameRun.NewSaveFolder();
	}

	[Fact]
	public void GuestLoginLoadsEverythingAndAsksForAName()
	{
		GameRun.Start();
		GameRun.Wait(0.2f);
		GameRun.Find<PrivacyPolicyDialog>().AgreeButtonOnClick();
		var login = GameRun.Find<UILoginController>();
		login.LoginWithCustomID();
		// separateLoaded is private, so it is read by reflection.
		FieldInfo loaded = typeof(UILoginController).GetField("separateLoaded", BindingFlags.NonPublic | BindingFlags.Instance);
		bool[] flags = null;
		// The flags are re-read on every poll, so the array checked below is the one seen when the
		// name scene arrived.
		Assert.True(GameRun.Until(() => { flags = (bool[])loaded.GetValue(login); return GameRun.InScene("FirstSetCharacterInfo"); }));
		// Every one of the 18 separate loads must be done by the time the name screen shows.
		Assert.Equal(18, flags.Length);
		Assert.All(flags, Assert.True);
	}

	[Fact]
	public void SecondLoginScreenLoadsWhatTheMenuNeeds()
	{
		GameRun.Start("LoginNew");
		GameRun.Wait(0.2f);
		GameRun.Find<UILoginControllerNew>().LoginWithCustomID();
		Assert.True(GameRun.Until(() => GameRun.InScene("FirstSetCharacterInfo")));
		Assert.Equal(50, (int)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies);
		Assert.NotEmpty(Singleton<ZombieMatchDataController>.Instance.baseData.ListLevelData);
	}

	[Fact]
	public void NameRulesRefuseEmptyTooLongAndTaken()
	{
		GameRun.NewGuest();
		GameRun.SetName("Hero");
		Assert.True(GameRun.InScene("Map_Training"));

		// Clearing PlayerPrefs makes the next guest a different player, while "Hero" stays taken
		// by the first.
		PlayerPrefs.DeleteAll();
		GameRun.NewGuest();
		var screen = GameRun.Find<UIFirstSetCharacterInfoController>();
		GameRun.SetName("   ");
		Assert.Equal("Enter your nick name", screen.txt_alert.text);
		// 16 letters is refused as too long.
		GameRun.SetName("ABCDEFGHIJKLMNOP");
		Assert.Equal("Nick name is too long", screen.txt_alert.text);
		GameRun.SetName("Hero");
		Assert.Equal("Nick name already taken", screen.txt_alert.text);
		Assert.True(GameRun.InScene("FirstSetCharacterInfo"));
	}

	[Fact]
	public void SecondStartLogsInByItselfAsTheSamePlayer()
	{
		GameRun.NewGuest();
		GameRun.SetName("Hero");
		Singleton<TutorialDataController>.Instance.DoneTutorial(TutorialDataController.TutorialID.Tutorial_Training);
		// Gives the tutorial mark time to save before the restart reads it.
		GameRun.Wait(0.5f);

		GameRun.Start();
		Assert.True(GameRun.Until(() => GameRun.InScene("Menu")));
		Assert.Equal("Hero", (string)Singleton<CharacterDataController>.Instance.currentCharacterData.Name);
	}
}
