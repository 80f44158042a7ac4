// The match maps (the map IDs of MatchBaseData_2.0: Map_City, Map_Forest) with their HUD and dialogs, the
// prefabs those load, and the battle dialog the Menu opens.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterMatch()
	{
		RegisterCharacters();
		Prefab<GoToBattleDialog>("GoToBattleDialog");
		Prefab<ListMapItem>("GoToBattleDialog/ListMapItem");
		Prefab<ListGameModeItem>("GoToBattleDialog/ListGameModeItem");
		Prefab<ListPlayerInGameMatchItem>("Match/ListPlayerInGameMatchItem", item => item.rankSprites = RankSprites());
		Prefab<ListPlayerInMatchOverItem>("Match/ListPlayerInMatchOverItem", item => item.rankSprites = RankSprites());
		Prefab<RandomBonusRewardItem>("Match/RandomBonusRewardItem", card =>
		{
			Wire(card.gameObject, card.OpenByPlayer);
			card.gameObject.AddComponent<Animator>();
			card.assignObjects.rewardItem = RewardItemChild(card.gameObject);
		});
		foreach (string alert in new[] { "KilledEnemyAlert", "WereKilledEnemyAlert" })
		{
			Prefab<KilledEnemyAndDeadAlert>(alert, item => item.gameObject.AddComponent<Animation>());
		}
		foreach (string log in new[] { "MatchEventLog_KilledEnemy", "MatchEventLog_PlayerJoinedLeftMatch" })
		{
			Resources.RegisterPrefab(log, () => Child(new GameObject(log), "Content").AddComponent<Text>().transform.parent.gameObject);
		}
		Resources.RegisterPrefab("ItemIcon", () => Child(new GameObject("ItemIcon"), "Icon").AddComponent<Image>().transform.parent.gameObject);
		Prefab<ItemInMatchUI>("ItemInMatchUI", button =>
		{
			Child(button.gameObject, "ItemMarkInMap");
			button.gameObject.AddComponent<Animator>();
		});
		foreach (string map in new[] { "Map_City", "Map_Forest" })
		{
			SceneManager.RegisterScene(map, MatchMap);
		}
	}

	static Sprite[] RankSprites()
	{
		return new[] { Resources.Load<Sprite>("rank_1_icon"), Resources.Load<Sprite>("rank_2_icon") };
	}

	// A reward's look: under RewardIcon, one icon for each kind of reward the match hands out.
	static RewardItem RewardItemChild(GameObject parent)
	{
		GameObject item = Child(parent, "RewardItem");
		GameObject icons = Child(item, "RewardIcon");
		foreach (string kind in new[] { "CurrencyIcon", "ItemIcon", "BuffItemIcon", "GunFragBox", "SecondWeaponFragsBox", "GemstoneChest" })
		{
			Child(Child(icons, kind), "Icon").AddComponent<Image>();
		}
		Child(icons.transform.Find("BuffItemIcon").gameObject, "Value").AddComponent<Text>();
		Child(icons, "FragsIcon").AddComponent<FragsIcon>();
		Child(icons, "GemstoneIcon").AddComponent<GemstoneIcon>();
		return item.AddComponent<RewardItem>();
	}

	// What every fighting map holds: the ground, the sticks and the camera on the player.
	static CameraPlayerController Arena()
	{
		Common();
		var ground = Add<BoxCollider>("Terrain");
		ground.tag = "Terrain";
		ground.center = new Vector3(0, -0.5f, 0);
		ground.size = new Vector3(60, 1, 60);
		Add<JoystickController>("JoystickController");
		return Add<CameraPlayerController>("PlayerCamera");
	}

	// A map: its spawn area and marks, the HUD, the dialogs and the match.
	static void MatchMap()
	{
		MapGround();
		new GameObject("OverHeadPosition").transform.position = new Vector3(0, 12, 0);

		var hud = Add<UIMatchController>("UIMatchController");
		hud.assignObjects.listPlayerInGameMatchItem = Resources.Load<GameObject>("Match/ListPlayerInGameMatchItem");
		hud.assignObjects.respawningRoot.AddComponent<Animator>();
		hud.assignObjects.textAlert.AddComponent<Animator>();
		Child(hud.assignObjects.textAlert, "Text").AddComponent<Text>();
		GameObject powerUp = Child(hud.gameObject, "PowerUpButton");
		powerUp.AddComponent<Animator>();
		Wire(powerUp, powerUp.AddComponent<PowerUpButtonController>().OnClick);
		Add<WeaponSelectionDialog>("WeaponSelectionDialog", hud.transform);
		new GameObject("MatchEventsLog", typeof(PhotonView), typeof(MatchEventsLog)).transform.SetParent(hud.transform, false);

		var ready = Add<ReadyDialog>("ReadyDialog");
		ready.gameObject.AddComponent<Animator>();
		ready.assignObjects.listPlayerItem = Resources.Load<GameObject>("Match/ListPlayerInMatchOverItem");
		EndDialogs().assignObjects.listPlayerItem = ready.assignObjects.listPlayerItem;

		new GameObject("MatchController", typeof(PhotonView), typeof(MatchController));
	}

	// What every match map holds: the arena, its centre and walkable area, the minimap.
	static void MapGround(float size = 10)
	{
		Arena();
		new GameObject("CenterPoint");
		Add<AstarPath>("AstarPath").walkableArea = new Bounds(Vector3.zero, new Vector3(size, 1, size));
		Add<MapCanvasController>("MapCanvas");
		Add<MiniMapGUI>("MiniMap");
		Add<FPSDisplay>("FPSDisplay");
	}

	// The bonus cards and the match-over dialog with the player's character.
	static MatchOverDialog EndDialogs()
	{
		Add<PickRandomBonusRewardDialog>("PickRandomBonusRewardDialog").assignObjects.randomBonusRewardItem = Resources.Load<GameObject>("Match/RandomBonusRewardItem");
		var matchOver = Add<MatchOverDialog>("MatchOverDialog");
		matchOver.gameObject.AddComponent<Animator>();
		Object.Instantiate(Resources.Load<GameObject>("CharacterInMenu"), Child(matchOver.gameObject, "Main").transform);
		return matchOver;
	}
}
