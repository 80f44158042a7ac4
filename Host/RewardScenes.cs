// The Menu's gift, chest, mini game, ranking and shop parts, and the dialogs they open.
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void AddRewardPanels(UIMenuController menu)
	{
		var chest = Add<TreasureChestController>("TreasureChestController", menu.transform);
		chest.treasureChestButton = Add<ButtonController>("treasureChestButton", chest.transform);
		chest.treasureChestButton.onClick.AddListener(menu.ShowTreasureChestPanel);
		AddMiniGamePanel(menu.transform);
		With<FirstTopUpPanel>("FirstTopUpPanel", menu.transform, typeof(Animator)).assignObjects.pf_rewardItem = Resources.Load<GameObject>("RewardItemBig");
		With<TodayPackPanel>("TodayPackPanel", menu.transform, typeof(Animator)).assignObjects.pf_rewardItem = Resources.Load<GameObject>("RewardItemBig");
		var treasureChest = With<OpenTreasureChestPanel>("OpenTreasureChestPanel", menu.transform, typeof(Animator));
		treasureChest.openButton = Add<ButtonController>("openButton", treasureChest.transform);
		treasureChest.openButton.onClick.AddListener(treasureChest.Open);
	}

	// A component on a new object that also holds a component of another type (an Animator, an Image …).
	static T With<T>(string name, Transform parent, Type other) where T : Component
	{
		var go = new GameObject(name, other);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	// The lucky wheel's panel: ten slices turn with the rotation part, each with a RewardPosition, under an arrow.
	// Its Show clip refreshes the wheel as the wheel's enabling would (Set), so a ticket won meanwhile counts.
	static void AddMiniGamePanel(Transform parent)
	{
		var go = new GameObject("MiniGamePanel", typeof(Animator));
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		var show = new AnimationClip { name = "Show" };
		show.AddEvent(new AnimationEvent { functionName = "Set" });
		go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { clips = { show, new AnimationClip { name = "Close" } } };
		go.AddComponent<MiniGamePanel>();
		var wheel = go.AddComponent<LuckyWheelController>();
		var parts = wheel.assignObjects;
		parts.rotationPart.angularDrag = 1f;
		parts.pieces.transform.SetParent(parts.rotationPart.transform, false);
		for (int i = 0; i < 10; i++)
		{
			var slice = Child(parts.pieces, "Slice");
			slice.transform.localRotation = Quaternion.Euler(0f, 0f, 36f * i);
			Child(slice, "RewardPosition").transform.localPosition = new Vector3(0f, 100f, 0f);
		}
		parts.arrowPosition.localPosition = new Vector3(0f, 120f, 0f);
		parts.spinButton = With<ButtonController>("spinButton", go.transform, typeof(Image));
		parts.spinButton.onClick.AddListener(wheel.Spin);
		go.SetActive(true);
	}

	static void RegisterRewards()
	{
		RegisterRewardItem<RewardItem>("RewardItemBig");
		RegisterRewardItem<RewardItemInDailyLogin>("RewardItemInDailyLogin");
		Prefab<RankingPlayerItem>("RankingPlayerItem");
		Prefab<ListCurrenyPackItem>("ShopDialog/ListCurrenyPackItem");
		Prefab<GoldPackItem>("ShopDialog/GoldPackItem");
		Prefab<GiftCenterDialog>("GiftCenterDialog", d =>
		{
			// Each gift shows its button until it is claimed for the day, then its "done" one.
			var facebook = Add<FacebookGiftPanel>("FacebookGiftPanel", d.transform);
			Wire(Label(facebook.assignObjects.shareFacebook.shareButton), facebook.Share);
			Label(facebook.assignObjects.shareFacebook.sharedButton);
			Wire(Label(facebook.assignObjects.inviteFriends.inviteButton), facebook.InviteFriends);
			Label(facebook.assignObjects.inviteFriends.invitedButton);
			d.assignObjects.facebookGiftPanel = facebook;
		});
		Prefab<AchievementDialog>("AchievementDialog");
		Prefab<RankingDialog>("RankingDialog", d => d.assignObjects.myRanking = Add<RankingPlayerItem>("myRanking", d.transform));
		Prefab<NoticeDialog>("NoticeDialog");
		Prefab<GetFreeGemDialog>("GetFreeGemDialog");
		Prefab<TopUpDialog>("TopUpDialog");
		Prefab<VIPDialog>("VIPDialog");
		Prefab<SettingsDialog>("SettingsDialog", d =>
		{
			foreach (string[] language in new[] { new[] { "Vietnamese", "vi" }, new[] { "English", "en" } })
			{
				var item = With<LanguageItem>(language[0], d.transform, typeof(SetLanguage));
				item.languageName = language[0];
				item.languageCode = language[1];
				Label(item.assignObjects.tickIcon);
			}
		});
	}

	// A reward's look: under "RewardIcon" one icon for each kind of reward, the plain ones with an "Icon" image.
	static void RegisterRewardItem<T>(string path) where T : RewardItem
	{
		Resources.RegisterPrefab(path, () =>
		{
			var go = new GameObject(path);
			var icons = Child(go, "RewardIcon");
			foreach (string icon in new[] { "CurrencyIcon", "BuffItemIcon", "ItemIcon", "GiftPackIcon", "TicketIcon", "EXPIcon", "CharacterSkinIcon", "GunFragBox", "SecondWeaponFragsBox", "GunIcon", "SecondWeaponIcon", "GemstoneChest" })
			{
				Child(Child(icons, icon), "Icon").AddComponent<Image>();
			}
			Child(icons.transform.Find("BuffItemIcon").gameObject, "Value").AddComponent<Text>();
			Child(icons, "FragsIcon").AddComponent<FragsIcon>();
			Child(icons, "GemstoneIcon").AddComponent<GemstoneIcon>();
			go.AddComponent<T>();
			return go;
		});
	}
}
