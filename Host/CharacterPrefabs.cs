// The characters of a match and what they shoot, throw, drop and show over their heads: the prefabs the fight loads.
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterCharacters()
	{
		// The online variants put PhotonView first, then SmoothMovement, then the controllers.
		// Character adds them in that order.
		CharacterPrefab("CharacterInMatchOffline", typeof(CharacterControllerInMatch));
		CharacterPrefab("CharacterAIInMatchOffline", typeof(CharacterControllerInMatch), typeof(CharacterAIController));
		CharacterPrefab("CharacterInMatchOnline", typeof(PhotonView), typeof(SmoothMovement), typeof(CharacterControllerInMatch));
		CharacterPrefab("CharacterAIInMatchOnline", typeof(PhotonView), typeof(SmoothMovement), typeof(CharacterControllerInMatch), typeof(CharacterAIController));
		Resources.RegisterPrefab("CharacterMesh", () =>
		{
			var meshes = new GameObject("CharacterMesh");
			foreach (string mesh in new[] { "MicroMale_Smooth", "MicroFemale_Smooth", "MicroFemalJeans_Smooth", "MicroFemalJeansDoublePigtail_Smooth", "MicroMaleElf_Smooth", "MicroMaleHalloween_Smooth", "MicroMaleSanta_Smooth", "MicroMaleSnowman_Smooth", "MicroMaleWizard_Smooth" })
			{
				// Each mesh name gets its own child, holding an empty mesh of that name.
				Child(meshes, mesh).AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = mesh };
			}
			return meshes;
		});
		Resources.RegisterPrefab("CharacterUIGameplayElement", () =>
		{
			var ui = new GameObject("CharacterUIGameplayElement");
			GameObject info = Child(ui, "PlayerInfo");
			Child(info, "HealthBarForceground").AddComponent<Image>();
			Child(info, "PlayerName").AddComponent<Text>();
			Child(ui, "Emoji");
			GameObject alert = Child(ui, "Alert");
			// Each alert shows its own name as text, so which alert is active can be read on
			// screen.
			foreach (string name in new[] { "UsingMagnetAlert", "SlowMovementAlert", "LockedTargetByRocket" }) Label(Child(alert, name));
			return ui;
		});
		Resources.RegisterPrefab("CharacterEmoji", () => new GameObject("CharacterEmoji", typeof(Image), typeof(Animation)));
		for (int i = 1; i <= 4; i++)
		{
			// "0" + i gives the names Bullet_Gun_01 to Bullet_Gun_04.
			Resources.RegisterPrefab("Bullet_Gun_0" + i, () =>
			{
				var bullet = new GameObject("Bullet", typeof(Rigidbody));
				var hitArea = bullet.AddComponent<SphereCollider>();
				// A trigger, not a solid collider, with a 0.2 radius hit area.
				hitArea.isTrigger = true;
				hitArea.radius = 0.2f;
				bullet.AddComponent<BulletController>();
				return bullet;
			});
			Resources.RegisterPrefab("MuzzleSplash_Gun_0" + i, () => new GameObject("MuzzleSplash"));
		}
		Resources.RegisterPrefab("Eff_BloodExplosion_1", () => new GameObject("Eff_BloodExplosion_1"));
		foreach (string effect in new[] { "Eff_PowerUpCharacter", "Eff_Heal", "Eff_Shield", "Eff_CharacterShowUp", "Eff_BombExplosion", "Eff_RocketExplosion", "Eff_PickItem" })
		{
			// Each loop pass has its own effect variable, so every prefab is built with its own
			// name.
			Resources.RegisterPrefab(effect, () => Label(new GameObject(effect, typeof(Animator))));
		}
		Resources.RegisterPrefab("Item_Bomb", () =>
		{
			var bomb = new GameObject("Item_Bomb");
			var blastArea = bomb.AddComponent<CapsuleCollider>();
			blastArea.isTrigger = true;
			// The bomb's trigger reaches 3 units from its centre.
			blastArea.radius = 3f;
			Child(bomb, "Main").AddComponent<SimpleRotate>();
			bomb.AddComponent<ItemBombController>();
			return bomb;
		});
		Prefab<ItemRocketController>("Item_Rocket");
		Resources.RegisterPrefab("ItemShowInMatch", () =>
		{
			var item = new GameObject("ItemShowInMatch");
			PickArea(item, Vector3.zero);
			Child(item, "Icon").AddComponent<Image>();
			Child(item, "Main").AddComponent<SimpleRotate>();
			item.AddComponent<ItemShowInMatchController>();
			return item;
		});
		// A coin is dropped 4 units up (DropGold) and lies on the ground: there its Main and its pick area are.
		Resources.RegisterPrefab("GoldDrop", () =>
		{
			var gold = new GameObject("GoldDrop");
			// Dropped 4 up, Main lands at ground level and the pick area sits 1 unit above it (-3
			// against -4).
			Child(gold, "Main").transform.localPosition = new Vector3(0, -4, 0);
			PickArea(gold, new Vector3(0, -3, 0));
			gold.AddComponent<GoldDropController>();
			return gold;
		});
	}

	// An effect or alert shows its name while it is up (it has no art here), so `screen` tells when it plays.
	static GameObject Label(GameObject shown)
	{
		shown.AddComponent<Text>().text = shown.name;
		return shown;
	}

	static void PickArea(GameObject item, Vector3 center)
	{
		var area = item.AddComponent<SphereCollider>();
		area.isTrigger = true;
		area.center = center;
	}

	public static void CharacterPrefab(string name, params Type[] components)
	{
		Resources.RegisterPrefab(name, () => Character(name, components));
	}

	// A character: its model, weapon and item roots, head marker and melee hit area, collider, agent and animator;
	// the components given (PhotonView, the controllers) are added in that order.
	static GameObject Character(string name, params Type[] components)
	{
		var character = new GameObject(name);
		character.tag = "Player";
		Child(character, "Model").AddComponent<SkinnedMeshRenderer>();
		Child(character, "Root");
		GameObject weaponRoot = Child(character, "WeaponRoot");
		// The weapon sits 1 unit up and 0.6 units forward. The Gun, Sword and Axe roots are
		// children of it.
		weaponRoot.transform.localPosition = new Vector3(0, 1, 0.6f);
		foreach (string root in new[] { "GunRoot", "SwordRoot", "AxeRoot" }) Child(weaponRoot, root);
		Child(character, "EffectRoot");
		Child(character, "ItemRoot");
		Child(character, "LockedTarget").AddComponent<Animator>();
		GameObject melee = Child(character, "SecondWeaponCollider");
		var meleeArea = melee.AddComponent<SphereCollider>();
		meleeArea.isTrigger = true;
		// The melee trigger's centre is 1.2 units ahead. With radius 1.3 it reaches 2.5 units in
		// front of the character.
		meleeArea.center = new Vector3(0, 1, 1.2f);
		meleeArea.radius = 1.3f;
		melee.AddComponent<DetectCollision>();
		character.AddComponent<Animator>().runtimeAnimatorController = CharacterAnimations();
		character.AddComponent<AudioSource>();
		var body = character.AddComponent<CharacterController>();
		body.center = new Vector3(0, 1, 0);
		character.AddComponent<NavMeshAgent>();
		character.AddComponent<MapMarker>();
		// The given components are added last. Their Awake runs with the model, colliders, agent
		// and animator already in place.
		foreach (Type component in components) character.AddComponent(component);
		// A bot's target is set in play, not in the prefab.
		CharacterAIController bot = character.GetComponent<CharacterAIController>();
		// Clears any target the AI component holds, so every bot prefab starts without one.
		if (bot != null) bot.target = null;
		return character;
	}

	// The clips CharacterControllerInMatch plays, by their names; it waits a clip's length before it takes the next action.
	static RuntimeAnimatorController CharacterAnimations()
	{
		var controller = new RuntimeAnimatorController();
		controller.emptyStates.Add("No-Animation");
		Action<string, float, bool> clip = (name, length, loop) => controller.clips.Add(new AnimationClip { name = name, length = length, isLooping = loop });
		foreach (string weapon in new[] { "Gun", "Sword", "Axe" })
		{
			foreach (string layer in new[] { "Base-", "Upper-" })
			{
				// Per weapon: 2 layers × 5 clips plus 5 Base attack combos make 15 clips. Three
				// weapons and the 2 throw clips make 47 in all.
				clip(layer + weapon + "-Idle", 1f, true);
				clip(layer + weapon + "-Run", 0.6f, true);
				clip(layer + weapon + "-Attack", 0.3f, false);
				clip(layer + weapon + "-GetHit", 0.5f, false);
				clip(layer + weapon + "-Dead", 1f, false);
			}
			for (int i = 1; i <= 5; i++) clip("Base-" + weapon + "-Attack-" + i, 0.5f, false);
		}
		clip("Upper-Idle-ThrowItem", 1f, true);
		clip("Upper-Throw-ThrowItem", 0.7f, false);
		// Only Base runs get the event, so each 0.6 s run cycle fires FootStep once, at 0.3 s,
		// never twice from the Upper layer.
		foreach (AnimationClip run in controller.clips.FindAll(c => c.name.StartsWith("Base-") && c.name.EndsWith("-Run")))
		{
			run.AddEvent(new AnimationEvent { time = 0.3f, functionName = "FootStep" });
		}
		return controller;
	}
}
