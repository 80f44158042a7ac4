using UnityEngine;

// Turns the menu's gun, second-weapon and character alerts on when something there can be done.
public class AlertController : Singleton<AlertController>
{
	void Start()
	{
		CheckGun();
		CheckSecondWeapon();
		CheckCharacter();
	}

	// Gemstones count here too: their stats go into the guns, and the gemstone data refreshes
	// this alert when a chest becomes free or a gemstone is added.
	public void CheckGun()
	{
		UIMenuController menu = GetMenuAtHome();
		if (menu == null)
		{
			return;
		}

		GunDataController gunData = Singleton<GunDataController>.Instance;
		GemstoneDataController gemstoneData = Singleton<GemstoneDataController>.Instance;
		bool isShow = gunData.IsCanUnlockAnyGun()
			|| gunData.IsCanBreakthroughAnyGun()
			|| gunData.IsCanUpgradeGun()
			|| gunData.IsCanOpenAnyFragsBox()
			|| gemstoneData.IsCanOpenAnyGemstoneChest()
			|| gemstoneData.IsCanUpgradeAnyGemstone();

		menu.ShowAlertGun(isShow);
	}

	public void CheckSecondWeapon()
	{
		UIMenuController menu = GetMenuAtHome();
		if (menu == null)
		{
			return;
		}

		SecondWeaponDataController secondWeaponData = Singleton<SecondWeaponDataController>.Instance;
		bool isShow = secondWeaponData.IsCanUnlockAnySecondWeapon()
			|| secondWeaponData.IsCanBreakthroughAnySecondWeapon()
			|| secondWeaponData.IsCanUpgradeSecondWeapon()
			|| secondWeaponData.IsCanOpenAnyFragsBox();

		menu.ShowAlertSecondWeapon(isShow);
	}

	// The character alert means unspent points.
	public void CheckCharacter()
	{
		UIMenuController menu = GetMenuAtHome();
		if (menu == null)
		{
			return;
		}

		menu.ShowAlertCharacter(Singleton<CharacterDataController>.Instance.dataOnServer.Points > 0);
	}

	// Alerts show only on the home view: opening a panel hides them all.
	UIMenuController GetMenuAtHome()
	{
		UIMenuController menu = FindObjectOfType<UIMenuController>();
		if (menu == null || menu.assignObjects.panels.current != null)
		{
			return null;
		}
		return menu;
	}
}
