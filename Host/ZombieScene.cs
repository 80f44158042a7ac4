// The zombie mode: the level picker and its prefabs, the zombie maps (the MapIDs of ZombieMatchBaseData) with their
// HUD and dialogs, the players, and the zombies the waves load from the "Zombie" bundle (Resources "Zombie/<id>").
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterZombie()
	{
		Prefab<DialogController>("BuyEnergyDialog");
		Prefab<ZombieMatchSelectionDialog>("ZombieMatchSelectionDialog", dialog =>
		{
			foreach (string mode in Enum.GetNames(typeof(ZombieMatchDataController.DifficultMode)))
			{
				GameObject button = Child(dialog.gameObject, mode);
				var title = Child(button, "title").AddComponent<Text>();
				title.text = mode;
				dialog.assignObjects.difficultModeButtons.Add(new ZombieMatchSelectionDialog.AssignObjects.DifficultModeButton { title = title, activeIcon = Child(button, "activeIcon"), lockIcon = Label(Child(button, "lockIcon")) });
			}
			Nest(dialog.assignObjects.unlockAtLevel);
			Wire(Label(Child(dialog.assignObjects.buttons, "SoloButton")), dialog.GoToSolo);
			Wire(Label(Child(dialog.assignObjects.buttons, "TeamButton")), dialog.GoToFindTeam);
		});
		Prefab<ZombieLevelSelectionButton>("ZombieLevelSelectionButton", button => Label(button.assignObjects.lockIcon));
		Prefab<GemstoneIcon>("GemstoneIcon");
		Prefab<ListPlayerInZombieMatchItem>("ListPlayerInZombieMatchItem");
		CharacterPrefab("CharacterInZombieMatch", typeof(CharacterControllerInMatch));
		CharacterPrefab("CharacterAIInZombieMatch", typeof(CharacterControllerInMatch), typeof(CharacterAIControllerInZombieMatch));
		Resources.RegisterPrefab("ZombieUIGameplayElenemt", () =>
		{
			var ui = new GameObject("ZombieUIGameplayElenemt");
			GameObject bar = Child(Child(ui, "HealthBars"), "HealthBar_1");
			Child(Child(bar, "Bar"), "HealthBarForceground").AddComponent<Image>();
			Child(bar, "HealthIndex").AddComponent<Text>();
			Child(ui, "HealthLostRoot");
			GameObject alerts = Child(ui, "AlertRoot");
			foreach (string alert in new[] { "SlowMovementAlert", "LockedTargetByRocket" }) Label(Child(alerts, alert));
			return ui;
		});
		Resources.RegisterPrefab("HealthLost", () =>
		{
			var lost = new GameObject("HealthLost");
			var animation = lost.AddComponent<Animation>();
			for (int i = 1; i <= 2; i++) animation.AddClip(new AnimationClip { name = "HealthLostZombie_" + i, length = 1f }, "HealthLostZombie_" + i);
			Child(lost, "HealthLost").AddComponent<Text>();
			return lost;
		});
		Resources.RegisterPrefab("Eff_BloodPuddle", () => new GameObject("Eff_BloodPuddle"));
		// A spit and a tornado reach their range ahead at once (nothing here flies them).
		Resources.RegisterPrefab("Zombie/Spit", () => HitArea(new GameObject("Spit"), new Vector3(0, 0, 5), 5f));
		Resources.RegisterPrefab("Zombie/Tornado", () => HitArea(new GameObject("Tornado"), new Vector3(0, 0, 4), 4f));
		foreach (string id in new[] { "Zombie_01", "Zombie_02", "Zombie_11", "Zombie_12", "Zombie_13", "Zombie_14", "Zombie_15" })
		{
			Resources.RegisterPrefab("Zombie/" + id, () => Zombie(id));
		}
		foreach (string map in new[] { "Map_Zombie_Forest", "Map_Zombie_City", "Map_Zombie_Desert" })
		{
			SceneManager.RegisterScene(map, ZombieMap);
		}
	}

	// A zombie map: the ground, the HUD, the countdown, the end dialogs and the match.
	static void ZombieMap()
	{
		MapGround(30);
		new GameObject("OverheadPosition").transform.position = new Vector3(0, 12, 0);
		var hud = Add<ZombieUIMatchController>("ZombieUIMatchController").assignObjects;
		hud.waveAlertText.transform.SetParent(hud.waveAlert.transform, false);
		hud.textAlertText.transform.SetParent(hud.textAlert.transform, false);
		hud.respawningRemainingTime.transform.SetParent(hud.respawningRoot.transform, false);
		Label(hud.gameCompletedAlert);
		Label(hud.gameOverAlert);
		new GameObject("ReadyAlert", typeof(Animation), typeof(ReadyAlert));
		EndDialogs().assignObjects.listPlayerItemInZombieMatch = Resources.Load<GameObject>("ListPlayerInZombieMatchItem");
		new GameObject("ZombieMatchController", typeof(ZombieMatchController));
	}

	// A trigger that tells its owner what it touched (DetectCollision).
	static GameObject HitArea(GameObject area, Vector3 center, float radius)
	{
		var sphere = area.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.center = center;
		sphere.radius = radius;
		area.AddComponent<DetectCollision>();
		return area;
	}

	// A zombie: body, agent, marker and animator with the clips and events of its kind, its melee hit area, and
	// Zombie_14's spit and healing magic or Zombie_15's tornado.
	static GameObject Zombie(string id)
	{
		var zombie = new GameObject(id);
		zombie.tag = "Zombie";
		zombie.layer = LayerMask.NameToLayer("Zombie");
		foreach (string part in new[] { "Main", "OtherObjects", "Model" }) Child(zombie, part);
		HitArea(Child(zombie, "MeleeAttackCollider"), new Vector3(0, 1, 1), 1.2f);
		Child(zombie, "LockedTarget").AddComponent<Animator>();
		var body = zombie.AddComponent<SphereCollider>();
		body.center = new Vector3(0, 1, 0);
		body.radius = 1f;
		// A kinematic body, so the players' swords and the zombie's own hit areas meet what they touch.
		zombie.AddComponent<Rigidbody>().isKinematic = true;
		zombie.AddComponent<NavMeshAgent>();
		zombie.AddComponent<AudioSource>();
		zombie.AddComponent<MapMarker>();
		var clips = new RuntimeAnimatorController();
		zombie.AddComponent<Animator>().runtimeAnimatorController = clips;
		Action<string, float, string> clip = (name, length, evt) =>
		{
			var c = new AnimationClip { name = name, length = length, isLooping = name == "Idle" || name == "Run" };
			if (evt != null) c.AddEvent(new AnimationEvent { time = length / 2, functionName = evt });
			clips.clips.Add(c);
		};
		clip("Spawn", 1f, null);
		clip("Idle", 1f, null);
		clip("Run", 0.6f, null);
		clip("GetHit", 0.4f, null);
		clip("Die", 1f, null);
		ZombieController controller;
		if (id == "Zombie_14")
		{
			var spitter = zombie.AddComponent<Zombie_14>();
			clip("Attack1", 0.8f, "ShootBullet");
			clip("Attack2_Healing", 1.2f, "EnableHealingMagic");
			clips.clips[clips.clips.Count - 1].AddEvent(new AnimationEvent { time = 1.1f, functionName = "DisableHealingMagic" });
			spitter.pfBullet = Resources.Load<GameObject>("Zombie/Spit");
			spitter.bulletPosition.localPosition = new Vector3(0, 1, 0.5f);
			spitter.healingMagic.AddComponent<ParticleSystem>();
			var healArea = spitter.healingMagic.AddComponent<CapsuleCollider>();
			healArea.isTrigger = true;
			healArea.radius = 3f;
			spitter.healingMagic.SetActive(false);
			controller = spitter;
		}
		else if (id == "Zombie_15")
		{
			var raiser = zombie.AddComponent<Zombie_15>();
			clip("Attack1", 0.8f, "EnableMeleeAttackCollider");
			clip("Attack2", 1f, "CreateTornado");
			clip("RaiseMinion", 1.5f, "RaiseMinions");
			raiser.pfTornado = Resources.Load<GameObject>("Zombie/Tornado");
			raiser.tornadoPosition.localPosition = new Vector3(0, 1, 0.5f);
			controller = raiser;
		}
		else
		{
			controller = zombie.AddComponent<ZombieController>();
			clip("Attack1", 0.8f, "EnableMeleeAttackCollider");
		}
		controller.zombieID = id;
		// The target is found in play, not held by the prefab.
		controller.currentTarget = null;
		return zombie;
	}
}
