// The Menu scene and the prefabs its panels load.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterMenu()
	{
		RegisterWeapons();
		RegisterMenuPrefabs();
		Resources.RegisterPrefab("CharacterInMenu", () =>
		{
			var go = new GameObject("CharacterInMenu");
			Child(go, "Model").AddComponent<SkinnedMeshRenderer>();
			go.AddComponent<Animator>();
			foreach (string root in new[] { "GunRoot", "SwordRoot", "AxeRoot" }) Child(go, root);
			go.AddComponent<CharacterControllerInMenu>();
			return go;
		});
		SceneManager.RegisterScene("Menu", () =>
		{
			Common();
			foreach (string root in new[] { "CharacterShowRoot", "GunShowRoot", "SecondWeaponShowRoot" })
			{
				var show = new GameObject(root, typeof(Animation));
				Child(show, "ShowingObjectRoot");
				Child(show, "Effect");
				Child(show, "Spotlight").AddComponent<Light>();
			}
			var menu = Add<UIMenuController>("UIMenuController");
			menu.assignObjects.camera.gameObject.AddComponent<Animator>();
			menu.assignObjects.titlePanel.transform.SetParent(menu.assignObjects.titleRoot.transform, false);
			var panels = menu.assignObjects.panels;
			foreach (GameObject panel in new[] { panels.gun, panels.secondWeapon, panels.character }) panel.AddComponent<Animator>();
			var gunPanel = panels.gun.AddComponent<GunPanelController>();
			var gun = gunPanel.gunDetailInfoObjects;
			WeaponPanel(panels.gun, "ListGunsGrid", gunPanel.txtStatus, gunPanel.goStatus, gun.blackPanel, gun.txtUnlockAtLevelVale, gun.txtUnlockAtLevelAlert);
			WeaponButtons(gun.buttons.btnBuy, gunPanel.BuyGunButtonOnClick, gun.buttons.btnEquip, gunPanel.EquipGunButtonOnClick, gun.buttons.btnBreakthrough, gunPanel.BreakthroughGun);
			gun.pfvalueItem = Resources.Load<GameObject>("GunPanel/GunValueItem");
			gun.fragsRequireToUnlock = Require(gun.buttons.btnBuy, "fragsRequireToUnlock");
			gun.fragsRequireToBreakthrough = Require(gun.buttons.fragsRequire, "fragsRequireToBreakthrough");
			var secondPanel = panels.secondWeapon.AddComponent<SecondWeaponPanelController>();
			var second = secondPanel.secondWeaponDetailInfoObjects;
			WeaponPanel(panels.secondWeapon, "ListSecondWeaponsGrid", secondPanel.txtStatus, secondPanel.goStatus, second.blackPanel, second.txtUnlockAtLevelVale, second.txtUnlockAtLevelAlert);
			WeaponButtons(second.buttons.btnBuy, secondPanel.BuySecondWeaponButtonOnClick, second.buttons.btnEquip, secondPanel.EquipSecondWeaponButtonOnClick, second.buttons.btnBreakthrough, secondPanel.BreakthroughSecondWeapon);
			second.pfvalueItem = Resources.Load<GameObject>("SecondWeaponPanel/SecondWeaponValueItem");
			second.fragsRequireToUnlock = Require(second.buttons.btnBuy, "fragsRequireToUnlock");
			second.fragsRequireToBreakthrough = Require(second.buttons.fragsRequire, "fragsRequireToBreakthrough");
			panels.character.AddComponent<CharacterPanelController>();
			menu.assignObjects.energyButton = Wire(Child(menu.gameObject, "energyButton"), menu.ShowBuyEnergyDialog);
			Wire(menu.assignObjects.firstTopUpButton, menu.ShowFirstTopUpPanel);
			Wire(menu.assignObjects.todayPackButton, menu.ShowTodayPackPanel);
			Wire(menu.assignObjects.settingButton, menu.ShowSettingsDialog);
			Wire(menu.assignObjects.freeGemButton, menu.ShowGetFreeGemDialog);
			var gunBoxes = Add<GetGunFragsPanel>("GetGunFragsPanel", menu.transform);
			gunBoxes.gameObject.AddComponent<Animator>();
			// The boxes scroll sideways and snap to whole cells.
			GameObject grid = gunBoxes.assignObjects.listGunFragsBoxGrid;
			grid.transform.SetParent(Child(gunBoxes.gameObject, "Scroll").AddComponent<ScrollRect>().transform, false);
			grid.AddComponent<GridLayoutGroup>();
			grid.AddComponent<GridSnap>();
			Add<GetSecondWeaponFragsPanel>("GetSecondWeaponFragsPanel", menu.transform).gameObject.AddComponent<Animator>();
			Add<GetGemstonePanel>("GetGemstonePanel", menu.transform).gameObject.AddComponent<Animator>();
			// The box opens on the panel's clip: its events lift the box, open it, and then the rewards show.
			var openBox = new AnimationClip { name = "OpenBoxPanel", length = 1f };
			openBox.AddEvent(new AnimationEvent { time = 0.3f, functionName = "PrepairToOpenBox" });
			openBox.AddEvent(new AnimationEvent { time = 0.8f, functionName = "OpenBox" });
			var controller = new RuntimeAnimatorController { clips = { openBox }, emptyStates = { "CloseOpenBoxPanel" } };
			Add<OpenBoxPanel>("OpenBoxPanel", menu.transform).gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
			var gemstones = Add<GemstoneDialog>("GemstoneDialog", menu.transform).assignObjects;
			gemstones.gemstoneDetail.transform.SetParent(gemstones.detailRoot.transform, false);
			GemstoneDetail(gemstones.gemstoneDetail.AddComponent<GemstoneInDetailController>());
			AddRewardPanels(menu);
		});
	}

	// The prefabs the Menu's panels and dialogs put up.
	static void RegisterMenuPrefabs()
	{
		Prefab<ListGunItem>("GunPanel/ListGunItem");
		Prefab<ListSecondWeaponItem>("SecondWeaponPanel/ListSecondWeaponItem");
		Prefab<GunValueItem>("GunPanel/GunValueItem", v =>
		{
			Wire(v.assignObjects.upgradeButton, v.Upgrade);
			Nest(v.assignObjects.upgradedTimes);
		});
		Prefab<SecondWeaponValueItem>("SecondWeaponPanel/SecondWeaponValueItem", v =>
		{
			v.assignObjects.upgradeButton = Wire(Child(v.gameObject, "upgradeButton"), v.Upgrade);
			Nest(v.assignObjects.upgradedTimes);
		});
		Prefab<GunFragsBoxController>("GunFragsBox", box => OpenButtons(box.assignObjects.openButton, box.OpenByCurrency, box.assignObjects.openFreeButton, box.OpenFree));
		Prefab<SecondWeaponFragsBoxController>("SecondWeaponFragsBox", box => OpenButtons(box.assignObjects.openButton, box.OpenByCurrency, box.assignObjects.openFreeButton, box.OpenFree));
		Prefab<FragsIcon>("FragsIcon");
		Prefab<GemstoneChestSelect>("GemstoneChestSelect", chest => OpenButtons(chest.assignObjects.openButton, chest.OpenChestByCurrency, chest.assignObjects.openFreeButton, chest.OpenChestFree));
		foreach (string box in new[] { "GunFragsBox_01", "GunFragsBox_02", "SecondWeaponFragsBox_01", "SecondWeaponFragsBox_02", "GemstoneChest_01", "GemstoneChest_02" })
		{
			Prefab<Animator>(box);
		}
		Prefab<GemstoneController>("GemstoneDialog/GemstoneController", g => Wire(g.gameObject, g.OnClick));
		Prefab<GemstoneInDetailController>("GemstoneDialog/GemstoneInDetailController", GemstoneDetail);
		foreach (string dialog in new[] { "BreakThroughGunCompletedDialog", "BreakThroughSecondWeaponCompletedDialog" })
		{
			Prefab<SecondWeaponValueItemAfterUpgraded>(dialog + "/SecondWeaponValueItemAfterUpgraded");
		}
		Prefab<BreakThroughGunCompletedDialog>("BreakThroughGunCompletedDialog");
		Prefab<BreakThroughSecondWeaponCompletedDialog>("BreakThroughSecondWeaponCompletedDialog");
		Prefab<DialogController>("BuyGunCompleteDialog");
		Prefab<DialogController>("NotEnoughCurrencyDialog");
		Prefab<ShopDialog>("ShopDialog");
		Prefab<ItemItem>("ShopDialog/ItemItem");
		Prefab<BuffItemItem>("ShopDialog/BuffItemItem");
		Prefab<DailyQuestsDialog>("DailyQuestsDialog");
	}

	// What both weapon panels hold alike: the list grid, the status box, the black panel, the level alert.
	static void WeaponPanel(GameObject panel, string grid, Text status, GameObject statusRoot, GameObject blackPanel, Text level, Text levelAlert)
	{
		Child(panel, grid);
		status.transform.SetParent(statusRoot.transform, false);
		blackPanel.AddComponent<Animator>();
		level.transform.SetParent(levelAlert.transform, false);
	}

	// A weapon panel's buy, equip and breakthrough buttons, which the panel shows by the weapon's state.
	static void WeaponButtons(GameObject buy, UnityAction onBuy, GameObject equip, UnityAction onEquip, GameObject breakthrough, UnityAction onBreakthrough)
	{
		Wire(buy, onBuy);
		Wire(equip, onEquip);
		Wire(breakthrough, onBreakthrough);
	}

	// A box's or chest's open buttons: for currency, and free once its time has come.
	static void OpenButtons(GameObject open, UnityAction onOpen, GameObject openFree, UnityAction onOpenFree)
	{
		Wire(open, onOpen);
		Wire(openFree, onOpenFree);
	}

	// A frags requirement with its icon, on the button that spends the frags.
	static FragsRequire Require(GameObject parent, string name)
	{
		var require = Add<FragsRequire>(name, parent.transform);
		require.fragsIcon = Add<FragsIcon>("fragsIcon", require.transform);
		return require;
	}

	// A gemstone in detail: a button holding a gemstone cell for each layout.
	static void GemstoneDetail(GemstoneInDetailController detail)
	{
		Wire(detail.gameObject, detail.OnClick);
		detail.assignObjects.horizontal.gemstoneController = Gemstone(detail.assignObjects.horizontal.root);
		detail.assignObjects.vertical.gemstoneController = Gemstone(detail.assignObjects.vertical.root);
	}

	// A gemstone cell: a button that selects it.
	static GemstoneController Gemstone(GameObject parent)
	{
		var gemstone = Add<GemstoneController>("gemstone", parent.transform);
		Wire(gemstone.gameObject, gemstone.OnClick);
		return gemstone;
	}

	// A text under a root of its own, which the row shows and hides.
	static void Nest(Component component)
	{
		component.transform.SetParent(Child(component.transform.parent.gameObject, component.name + "Root").transform, false);
	}

	// The weapons by ID, as the data names them: a gun has a Body and its bullet spawns.
	static void RegisterWeapons()
	{
		for (int i = 1; i <= 4; i++)
		{
			string id = "Gun_0" + i;
			Resources.RegisterPrefab(id, () =>
			{
				var gun = new GameObject(id);
				Child(gun, "Body").AddComponent<MeshRenderer>();
				Child(Child(gun, "BulletSpawns"), "BulletSpawn");
				gun.AddComponent<GunController>();
				return gun;
			});
		}
		for (int i = 1; i <= 3; i++)
		{
			Prefab<SwordController>("Sword_0" + i);
			Prefab<AxeController>("Axe_0" + i);
		}
	}

	public static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
