// The Menu scene and the prefabs its panels load.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static void RegisterMenu()
	{
		RegisterWeapons();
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
				var show = new GameObject(root);
				Child(show, "ShowingObjectRoot");
				Child(show, "Effect");
				Child(show, "Spotlight").AddComponent<Light>();
			}
			var menu = Add<UIMenuController>("UIMenuController");
			menu.assignObjects.panels.gun.AddComponent<GunPanelController>();
			menu.assignObjects.panels.secondWeapon.AddComponent<SecondWeaponPanelController>();
			menu.assignObjects.panels.character.AddComponent<CharacterPanelController>();
			menu.assignObjects.energyButton = Add<ButtonController>("energyButton", menu.transform);
			Add<GemstoneDialog>("GemstoneDialog", menu.transform);
			AddRewardPanels(menu);
		});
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
