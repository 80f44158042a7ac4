/*
 * Runs the main menu scene. On load it disconnects from Photon and resets the ranking-reward
 * flags. It finds the three 3D showcase slots (character, gun, second weapon) by name, fills the
 * header with currency, energy, VIP and character info, and then queues the tutorial, top-up,
 * notice and rating checks. Moving between home and the three manager panels depends on
 * panels.current: a HomeTo* method runs only while it is null, plays a camera animation, and
 * reveals its panel after a fixed delay, while GoToHome reverses this, clears current and rebuilds
 * the showcase model that was being edited. Most other buttons open a named dialog through
 * DialogController or call Show on a panel found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

public class UIMenuController : Singleton<UIMenuController>
{
	/// <summary>
	/// Groups the references set in the inspector, apart from showRoot, which is filled at runtime.
	/// </summary>
	[System.Serializable]
	public class AssignObjects
	{
		/// <summary>
		/// The three manager panels that the camera flies to from the home screen.
		/// </summary>
		[System.Serializable]
		public class Panels
		{
			public GameObject gun;
			public GameObject secondWeapon;
			public GameObject character;

			/// <summary>
			/// The panel that is open or being opened; it is null on the home screen, and every
			/// HomeTo* method refuses to run unless it is null.
			/// </summary>
			[HideInInspector]
			public GameObject current;
		}

		/// <summary>
		/// One Show slot per showcase; AssignShowRoot fills all three from the scene hierarchy by
		/// name.
		/// </summary>
		[System.Serializable]
		public class ShowRoot
		{
			public Show Character = new Show();
			public Show Gun = new Show();
			public Show SecondWeapon = new Show();
		}

		[System.Serializable]
		public class Show
		{
			public GameObject ParentRoot;
			public GameObject ShowingObjectRoot;
			public GameObject EffectRoot;
			public GameObject ObjectShowing;
			public Light Light;
		}

		[System.Serializable]
		public class CharacterInfo
		{
			public Image characterIcon;
			public Text characterName;
			public Text characterLevel;
			public Image characterEXPProgress;
			public Image achievementRankIcon;
		}

		public Panels panels;

		public GameObject upperUI;
		public GameObject middleUI;
		public GameObject bottomUI;
		public GameObject characterBaseInfo;
		public GameObject buttons;
		public GameObject settingButton;


		public Camera camera;
		/// <summary>
		/// Start overwrites this with the Animator found on camera, so any value set in the
		/// inspector is replaced.
		/// </summary>
		public Animator animatorCamera;
		public Animator animatorPointLight;

		public Text gem;
		public Text gold;
		public Image energyBar;
		public Text energyValue;
		/// <summary>
		/// Shown only while energy is below maximum and a recharge is counting down; see SetEnergy.
		/// </summary>
		public Text energyTimeRemaininRecharge;
		public GameObject energyAddButtonIcon;

		/// <summary>
		/// Enabled and disabled by SetEnergy together with energyAddButtonIcon.
		/// </summary>
		public ButtonController energyButton;

		public GameObject titleRoot;
		public Text titlePanel;
		public Text vipLevel;

		/// <summary>
		/// Hidden from the inspector because Awake fills it through AssignShowRoot.
		/// </summary>
		[HideInInspector]
		public ShowRoot showRoot = new ShowRoot();

		public GameObject changeDefaultWeaponRoot;
		public GameObject changeDefaultWeaponGunIcon;
		public GameObject changeDefaultWeaponSecondWeaponIcon;

		public GameObject firstTopUpButton;
		public GameObject todayPackButton;

		public CharacterInfo characterInfo;

		/// <summary>
		/// Layers 0, 1 and 2 hold the upper, middle and bottom UI animations that ShowUI plays.
		/// </summary>
		public Animator animator;

		/// <summary>
		/// Moved in Awake on narrower screens, and later read by CheckTutorial to place the
		/// match-settings tutorial beside it.
		/// </summary>
		public RectTransform goToMatchPVPButton;

		public GameObject freeGemButton;
	}

	/// <summary>
	/// Upper, Middle and Bottom take the values 0, 1 and 2, which ShowUI uses directly as animator
	/// layer indices. All is -1, which is not a layer, so ShowUI expands it into three separate
	/// plays.
	/// </summary>
	public enum UIPart
	{
		All = -1,
		Upper,
		Middle,
		Bottom
	}

	/// <summary>
	/// Static, so the value belongs to the class rather than to one menu instance. CheckNotices
	/// acts only while it is true and sets it to false afterwards, so notices are shown once until
	/// something sets the flag again.
	/// </summary>
	public static bool checkNotice;

	public AssignObjects assignObjects = new AssignObjects();

	/// <summary>
	/// Runs before Start, so the showcase slots and alert state are ready before SetShows and the
	/// other Start steps use them.
	/// </summary>
	void Awake()
	{
		// At aspect 1.6 or less (16:10 is 1.6, 4:3 is about 1.33) the PVP button moves to a fixed
		// anchored position, while wider screens such as 16:9 (about 1.78) keep the inspector
		// position. This must happen before CheckTutorial copies the button's position.
		if (assignObjects.camera.aspect <= 1.6f)
		{
			assignObjects.goToMatchPVPButton.anchoredPosition = new Vector2(339.1f, 187.2f);
		}

		PhotonNetwork.Disconnect();
		// Both reward flags are cleared first so that CheckCanGetRankingRewards recomputes them
		// from a known state.
		Singleton<RankingDataController>.Instance.isCanGetRankingRewardsPVP = false;
		Singleton<RankingDataController>.Instance.isCanGetRankingRewardsZombie = false;
		Singleton<RankingDataController>.Instance.CheckCanGetRankingRewards();	

		// AssignShowRoot has to come before HideAllAlert, because the alert methods read each
		// slot's ParentRoot and Light.
		AssignShowRoot();
		HideAllAlert();
	}

	void Start()
	{
		// Counts menu openings; this counter is separate from the PlayerPrefs counter kept by
		// CheckShowTopUpDialog.
		++Singleton<StatsDataController>.Instance.OpenMenuTimes;

		Singleton<AntiCheatController>.Instance.DetectIAPHackingApp();

		Singleton<AudioController>.Instance.PlayBackgroundMusic("msc_menu", 0.7f);

		ShowAllPanels();

		ShowUI();
		// Replaces the inspector reference with the Animator on the menu camera, which every
		// HomeTo* method and GoToHome play.
		assignObjects.animatorCamera = assignObjects.camera.GetComponent<Animator>();

		SetShows();

		SetDefautWeaponIcon();

		assignObjects.characterBaseInfo.SetActive(true);
		assignObjects.changeDefaultWeaponRoot.SetActive(false);
		assignObjects.titleRoot.SetActive(false);

		SetCharacterBaseInfo();

		SetVIP();

		// Marks the home screen so that the HomeTo* navigation buttons are accepted.
		assignObjects.panels.current = null;

		// Refreshes the energy display every second, starting at once, so the recharge countdown
		// keeps ticking.
		InvokeRepeating("SetEnergy", 0.0f, 1.0f);

		// After 0.5 s every Collider in the scene is disabled, then the checks run in order. The
		// top-up, notice and rating checks act only when TutorialController.currentTutorialID is
		// None, so they are placed after CheckTutorial.
		this.WaitAndDo(0.5f, () =>
		{
			var colliders = FindObjectsOfType<Collider>();
			foreach (var collider in colliders)
				collider.enabled = false;

			CheckTutorial();
			CheckShowTopUpDialog();
			CheckNotices();
			CheckRating();
		});

		SetCurrency();
		Singleton<AdsController>.Instance.CheckAndShowAdsInMenu();
		CheckAndShowFreeGemButton();
	}

	public void SetCurrency()
	{
		assignObjects.gem.text = Singleton<CurrencyController>.Instance.Gem.ToString();
		assignObjects.gold.text = Singleton<CurrencyController>.Instance.Gold.ToString();
	}

	/// <summary>
	/// Checks tutorial groups in a fixed order: gun, second weapon, character points, match,
	/// gemstone, zombie match. It returns true at the first group that has an unfinished step and,
	/// when isShowTutorial is true, shows that group's entry tutorial. It returns false when every
	/// group is done, and with isShowTutorial false it works as a plain query. Example: if the gun
	/// steps are done but GetSecondWeaponFrags is not, it shows Tutorial_ShowSecondWeaponManager,
	/// returns true and never looks at the later groups.
	/// </summary>
	public static bool CheckTutorial(bool isShowTutorial = true)
	{
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeGun)
		|| !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_GetGunFrags)
		|| !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughGun)
		)
		{
			if (isShowTutorial)
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowGunManager);
			return true;
		}

		if (
			!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeSecondWeapon)
			|| !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_GetSecondWeaponFrags)
			|| !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon)
		)
		{
			if (isShowTutorial)
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowSecondWeaponManager);
			return true;
		}

		// The character group only counts when there are points to spend; with 0 points it is
		// skipped, even if the upgrade tutorial is not done, and the check falls through to the
		// match group.
		if (Singleton<CharacterDataController>.Instance.dataOnServer.Points>0&& !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeCharacterPoint))
		{
			if (isShowTutorial)
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowCharacterManager);
			return true;
		}

		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_FindMatch))
		{
			if (isShowTutorial)
			{
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowMatchSettings);
				// The tutorial object is found by the scene name that equals the enum value's
				// ToString, so that object has to keep exactly that name.
				var go = GameObject.Find(TutorialDataController.TutorialID.Tutorial_ShowMatchSettings.ToString());
				Debug.Log(go);
				var main = go.GetChildByName("Main",false);
				Debug.Log(main);
				
				// This method is static, so it reaches the menu through the singleton and places
				// the tutorial's Main element 594 units left of the PVP button at the same height.
				// Example: after Awake's move to (339.1, 187.2), Main ends up at (-254.9, 187.2).
				main.GetComponent<RectTransform>().anchoredPosition = new Vector2(Singleton<UIMenuController>.Instance.assignObjects.goToMatchPVPButton.anchoredPosition.x-594f,
					Singleton<UIMenuController>.Instance.assignObjects.goToMatchPVPButton.anchoredPosition.y);
			}
			return true;
		}

		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet)
			|| !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_GetGemstone))
		{
			if (isShowTutorial)
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowGemstonePanel);
			return true;
		}

		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_FindTeamInZombieMatch))
		{
			if (isShowTutorial)
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowZombieMatchSelection);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Shows current energy as "current/max" and as a bar fill. Example: 3 of 5 gives "3/5" and a
	/// fill of 0.6. The countdown text, add icon and energy button appear only while energy is
	/// below maximum and the time to the next recharge is above 0; otherwise all three are hidden
	/// or disabled.
	/// </summary>
	private void SetEnergy()
	{
		assignObjects.energyValue.text = Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies
		+ "/" + Singleton<EnergyDataController>.Instance.baseData.MaxEnergies;
		assignObjects.energyBar.fillAmount = (float)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies
		/ (float)Singleton<EnergyDataController>.Instance.baseData.MaxEnergies;

		assignObjects.energyTimeRemaininRecharge.text = Master.ConvertSecondsToMinutes(Singleton<EnergyDataController>.Instance.dataOnServer.TimeRemainingToTheNextRecharge);

		if (Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies < Singleton<EnergyDataController>.Instance.baseData.MaxEnergies
			&& Singleton<EnergyDataController>.Instance.dataOnServer.TimeRemainingToTheNextRecharge > 0)
		{
			assignObjects.energyTimeRemaininRecharge.gameObject.SetActive(true);
			assignObjects.energyAddButtonIcon.SetActive(true);
			assignObjects.energyButton.enabled = true;
		}
		else
		{
			assignObjects.energyTimeRemaininRecharge.gameObject.SetActive(false);
			assignObjects.energyAddButtonIcon.SetActive(false);
			assignObjects.energyButton.enabled = false;
		}
	}

	/// <summary>
	/// For each showcase, looks up the parent root by name, then its ShowingObjectRoot, Effect and
	/// Spotlight children, and keeps the spotlight's Light component for the alert methods. It also
	/// sets the top-up and today-pack buttons, so that happens during Awake as well.
	/// </summary>
	void AssignShowRoot()
	{
		assignObjects.showRoot.Character.ParentRoot = ExtensionPlugins.Extension.GetChildByName(null, "CharacterShowRoot");
		assignObjects.showRoot.Character.ShowingObjectRoot = ExtensionPlugins.Extension.GetChildByName(assignObjects.showRoot.Character.ParentRoot, "ShowingObjectRoot");
		assignObjects.showRoot.Character.EffectRoot = Extension.GetChildByName(assignObjects.showRoot.Character.ParentRoot, "Effect");
		assignObjects.showRoot.Character.Light = ExtensionPlugins.Extension.GetChildByName(assignObjects.showRoot.Character.ParentRoot, "Spotlight").GetComponent<Light>();

		assignObjects.showRoot.Gun.ParentRoot = ExtensionPlugins.Extension.GetChildByName(null, "GunShowRoot");
		assignObjects.showRoot.Gun.ShowingObjectRoot = ExtensionPlugins.Extension.GetChildByName(assignObjects.showRoot.Gun.ParentRoot, "ShowingObjectRoot");
		assignObjects.showRoot.Gun.EffectRoot = Extension.GetChildByName(assignObjects.showRoot.Gun.ParentRoot, "Effect");
		assignObjects.showRoot.Gun.Light = ExtensionPlugins.Extension.GetChildByName(assignObjects.showRoot.Gun.ParentRoot, "Spotlight").GetComponent<Light>();

		assignObjects.showRoot.SecondWeapon.ParentRoot = ExtensionPlugins.Extension.GetChildByName(null, "SecondWeaponShowRoot");
		assignObjects.showRoot.SecondWeapon.ShowingObjectRoot = ExtensionPlugins.Extension.GetChildByName(assignObjects.showRoot.SecondWeapon.ParentRoot, "ShowingObjectRoot");
		assignObjects.showRoot.SecondWeapon.EffectRoot = Extension.GetChildByName(assignObjects.showRoot.SecondWeapon.ParentRoot, "Effect");
		assignObjects.showRoot.SecondWeapon.Light = ExtensionPlugins.Extension.GetChildByName(assignObjects.showRoot.SecondWeapon.ParentRoot, "Spotlight").GetComponent<Light>();

		CheckFirstTopUpAndTodayPack();
	}

	/// <summary>
	/// A VIP level of 0 shows just "VIP"; any other level is appended, for example 3 gives "VIP 3".
	/// </summary>
	public void SetVIP()
	{
		assignObjects.vipLevel.text = Singleton<VIPDataController>.Instance.dataOnServer.CurrentVIP != 0 ?
			"VIP " + Singleton<VIPDataController>.Instance.dataOnServer.CurrentVIP : "VIP";
	}

	/// <summary>
	/// The first top-up button stays visible while IsFirstTopUp is true, and the today-pack button
	/// stays visible until today's pack has been taken.
	/// </summary>
	public void CheckFirstTopUpAndTodayPack()
	{
		assignObjects.firstTopUpButton.SetActive(Singleton<TopUpDataController>.Instance.dataOnServer.IsFirstTopUp);
		assignObjects.todayPackButton.SetActive(!Singleton<TopUpDataController>.Instance.IsGotTodayPack());
	}

	/// <summary>
	/// Rebuilds all three showcase models from the currently equipped data.
	/// </summary>
	public void SetShows()
	{
		SetCharacterShow();
		SetGunShow();
		SetSecondWeaponShow();
	}

	/// <summary>
	/// Clears the slot and then adds a fresh instance of the Resources prefab "CharacterInMenu", so
	/// repeated calls never stack models.
	/// </summary>
	public void SetCharacterShow()
	{
		ExtensionPlugins.Extension.ClearAllChilds(assignObjects.showRoot.Character.ShowingObjectRoot);
		GameObject characterInMenu = ExtensionPlugins.Extension.AddChild(assignObjects.showRoot.Character.ShowingObjectRoot,
			Resources.Load<GameObject>("CharacterInMenu"), 1f);
		assignObjects.showRoot.Character.ObjectShowing = characterInMenu;
	}

	/// <summary>
	/// The prefab path is the equipped gun ID, so every gun ID needs a Resources prefab of that
	/// name carrying a GunController, which is flagged as being in the menu.
	/// </summary>
	public void SetGunShow()
	{
		ExtensionPlugins.Extension.ClearAllChilds(assignObjects.showRoot.Gun.ShowingObjectRoot);
		GameObject gunInMenu = ExtensionPlugins.Extension.AddChild(assignObjects.showRoot.Gun.ShowingObjectRoot,
			Resources.Load<GameObject>(Singleton<CharacterDataController>.Instance.currentCharacterData.EquippedGunID), -1f);
		assignObjects.showRoot.Gun.ObjectShowing = gunInMenu;

		gunInMenu.GetComponent<GunController>().isInMenu = true;
	}

	/// <summary>
	/// Works like SetGunShow, but for the equipped second weapon ID and without touching any
	/// component on the model.
	/// </summary>
	public void SetSecondWeaponShow()
	{
		ExtensionPlugins.Extension.ClearAllChilds(assignObjects.showRoot.SecondWeapon.ShowingObjectRoot);
		GameObject secondWeaponInMenu = ExtensionPlugins.Extension.AddChild(assignObjects.showRoot.SecondWeapon.ShowingObjectRoot,
			Resources.Load<GameObject>(Singleton<CharacterDataController>.Instance.currentCharacterData.EquippedSecondWeaponID), -1f);
		assignObjects.showRoot.SecondWeapon.ObjectShowing = secondWeaponInMenu;
	}

	/// <summary>
	/// Builds sprite paths from data: the icon is "&lt;skin ID&gt;_Icon", and the rank icon is
	/// "achievement_rank_&lt;rank&gt;_icon", for example rank 2 gives "achievement_rank_2_icon".
	/// The EXP bar fill is CurrentEXP divided by MaxEXP.
	/// </summary>
	public void SetCharacterBaseInfo()
	{
		assignObjects.characterInfo.characterName.text = Singleton<CharacterDataController>.Instance.currentCharacterData.Name;
		assignObjects.characterInfo.characterLevel.text = Singleton<CharacterDataController>.Instance.currentCharacterData.Level.ToString();
		assignObjects.characterInfo.characterIcon.sprite = Resources.Load<Sprite>
			(Singleton<CharacterDataController>.Instance.currentCharacterData.CharacterSkinID + "_Icon");
		assignObjects.characterInfo.characterEXPProgress.fillAmount = (float)Singleton<CharacterDataController>.Instance.currentCharacterData.CurrentEXP
			/ (float)Singleton<CharacterDataController>.Instance.currentCharacterData.MaxEXP;
		assignObjects.characterInfo.achievementRankIcon.sprite = Resources.Load<Sprite>("achievement_rank_" + Singleton<AchievementDataController>.Instance.dataOnServer.CurrentAchievementRank
			+ "_icon");
	}

	/// <summary>
	/// If the match-settings tutorial step is active, it is hidden and the find-match step follows
	/// 0.5 s later, over the dialog. The dialog opens in every case.
	/// </summary>
	public void ShowMatchSettings()
	{
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_ShowMatchSettings)
		{
			TutorialController.HideCurrentTutorial();
			this.WaitAndDo(0.5f, () =>
			{
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_FindMatch);
			});
		}

		DialogController.Show("GoToBattleDialog");
	}

	/// <summary>
	/// Hides the zombie-match tutorial step before the selection dialog opens.
	/// </summary>
	public void ShowZombieMatchDialog()
	{
		TutorialController.CheckAndHide
			(TutorialDataController.TutorialID.Tutorial_ShowZombieMatchSelection);
		DialogController.Show("ZombieMatchSelectionDialog");
	}

	/// <summary>
	/// With animation, it plays "&lt;Show|Hide&gt;&lt;Part&gt;UIMenu" on the layer equal to the
	/// part's value; for example ShowUI(false, UIPart.Bottom) plays "HideBottomUIMenu" on layer 2.
	/// Without animation it toggles GameObjects directly: All changes only upperUI and bottomUI,
	/// and Middle changes nothing.
	/// </summary>
	public void ShowUI(bool isShow = true, UIPart part = UIPart.All, bool usingAnimation = true)
	{
		if (usingAnimation)
		{
			string showOrHide = isShow ? "Show" : "Hide";
			string partString = part.ToString();
			if (part == UIPart.All)
			{
				assignObjects.animator.Play(showOrHide + "UpperUIMenu", 0);
				assignObjects.animator.Play(showOrHide + "MiddleUIMenu", 1);
				assignObjects.animator.Play(showOrHide + "BottomUIMenu", 2);
			}
			else
				assignObjects.animator.Play(showOrHide + partString + "UIMenu", (int)part);
		}
		else
		{
			switch (part)
			{
				case UIPart.All:
					{
						assignObjects.upperUI.SetActive(isShow);
						assignObjects.bottomUI.SetActive(isShow);

						break;
					}
				case UIPart.Upper:
					{
						assignObjects.upperUI.SetActive(isShow);
						break;
					}

				case UIPart.Middle:
					{
						break;
					}

				case UIPart.Bottom:
					{
						assignObjects.bottomUI.SetActive(isShow);
						break;
					}
			}
		}
	}

	/// <summary>
	/// Activates the panel objects; they become visible later through their own Animator "Show"
	/// state.
	/// </summary>
	void ShowAllPanels(bool isShow = true)
	{
		assignObjects.panels.gun.SetActive(isShow);
		assignObjects.panels.secondWeapon.SetActive(isShow);
		assignObjects.panels.character.SetActive(isShow);
	}

	/// <summary>
	/// Setting current before the 1.2 s wait makes repeated taps during the camera move return
	/// early. After the wait it switches the header to title mode, shows only the upper UI and
	/// plays the panel's Show. After a further 0.4 s it lets GunPanelController run its own
	/// tutorial check.
	/// </summary>
	public void HomeToGunPanel()
	{
		if (assignObjects.panels.current != null) return;

		ShowUI(false);
		HideAllAlert();
		assignObjects.panels.current = assignObjects.panels.gun;

		assignObjects.animatorCamera.Play("HomeToGun");
		TutorialController.Hide(TutorialDataController.TutorialID.Tutorial_ShowGunManager);

		this.WaitAndDo(1.2f, () =>
		{
			assignObjects.titlePanel.text = "Guns";
			assignObjects.characterBaseInfo.SetActive(false);
			assignObjects.settingButton.SetActive(false);
			assignObjects.titleRoot.SetActive(true);
			ShowUI(true, UIPart.Upper);
			assignObjects.panels.current.GetComponent<Animator>().enabled = true;
			assignObjects.panels.current.GetComponent<Animator>().Play("Show");

			this.WaitAndDo(0.4f, () =>
			{
				FindObjectOfType<GunPanelController>().CheckTutorial();
			});
		});
	}

	/// <summary>
	/// Follows the same sequence and timing as HomeToGunPanel, using the second-weapon panel and
	/// camera clip.
	/// </summary>
	public void HomeToSecondWeaponPanel()
	{
		if (assignObjects.panels.current != null) return;

		ShowUI(false);
		HideAllAlert();
		assignObjects.panels.current = assignObjects.panels.secondWeapon;

		assignObjects.animatorCamera.Play("HomeToSecondWeapon");
		TutorialController.Hide(TutorialDataController.TutorialID.Tutorial_ShowSecondWeaponManager);

		this.WaitAndDo(1.2f, () =>
		{
			assignObjects.characterBaseInfo.SetActive(false);
			assignObjects.settingButton.SetActive(false);
			assignObjects.titleRoot.SetActive(true);
			assignObjects.titlePanel.text = "Second Weapon";
			ShowUI(true, UIPart.Upper);
			assignObjects.panels.current.GetComponent<Animator>().enabled = true;
			assignObjects.panels.current.GetComponent<Animator>().Play("Show");

			this.WaitAndDo(0.4f, () =>
			{
				FindObjectOfType<SecondWeaponPanelController>().CheckTutorial();
			});
		});
	}

	/// <summary>
	/// Uses a shorter 0.8 s camera wait. If the character-manager tutorial is still current 0.4 s
	/// after the panel shows, it moves on to the upgrade-character-point step.
	/// </summary>
	public void HomeToCharacterPanel()
	{
		if (assignObjects.panels.current != null) return;

		ShowUI(false);
		HideAllAlert();
		assignObjects.panels.current = assignObjects.panels.character;

		assignObjects.animatorCamera.Play("HomeToCharacter");
		TutorialController.Hide(TutorialDataController.TutorialID.Tutorial_ShowCharacterManager);

		this.WaitAndDo(0.8f, () =>
		{
			assignObjects.characterBaseInfo.SetActive(false);
			assignObjects.settingButton.SetActive(false);
			assignObjects.titleRoot.SetActive(true);
			assignObjects.titlePanel.text = "Character";
			ShowUI(true, UIPart.Upper);
			assignObjects.panels.current.GetComponent<Animator>().enabled = true;
			assignObjects.panels.current.GetComponent<Animator>().Play("Show");

			this.WaitAndDo(0.4f, () =>
			{
				if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_ShowCharacterManager)
					TutorialController.Show(TutorialDataController.TutorialID.Tutorial_UpgradeCharacterPoint);
			});
		});
	}

	/// <summary>
	/// Needs panels.current to be set, because it plays Hide on that panel straight away. The
	/// origin flags are read from current before the delayed action, which clears current and then
	/// refreshes only the showcase that was being edited. Alerts and the tutorial chain are checked
	/// again once home is restored.
	/// </summary>
	public void GoToHome()
	{
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_BackToHomeMenu)
		{
			TutorialController.HideCurrentTutorial();
		}

		assignObjects.panels.current.GetComponent<Animator>().Play("Hide");

		bool isFromCharacter = false;
		bool isFromGun = false;
		bool isFromSecondWeapon = false;

		float delayTime = 1.3f;

		ShowUI(false);

		if (assignObjects.panels.current == assignObjects.panels.gun)
		{
			isFromGun = true;
			assignObjects.animatorCamera.Play("GunToHome");
		}
		else
			if (assignObjects.panels.current == assignObjects.panels.secondWeapon)
		{
			isFromSecondWeapon = true;
			assignObjects.animatorCamera.Play("SecondWeaponToHome");
		}
		else
			if (assignObjects.panels.current == assignObjects.panels.character)
		{
			isFromCharacter = true;
			assignObjects.animatorCamera.Play("CharacterToHome");

			// Coming back from the character panel waits 1.3 - 0.4 = 0.9 s instead of 1.3 s, in
			// line with its shorter outbound wait.
			delayTime = delayTime - 0.4f;
		}

		this.WaitAndDo(delayTime, () =>
		{
			assignObjects.titleRoot.SetActive(false);
			assignObjects.characterBaseInfo.SetActive(true);
			assignObjects.settingButton.SetActive(true);
			// Clearing current opens navigation to the HomeTo* methods again.
			assignObjects.panels.current = null;
			ShowUI();
			Singleton<AlertController>.Instance.CheckGun();
			Singleton<AlertController>.Instance.CheckSecondWeapon();
			Singleton<AlertController>.Instance.CheckCharacter();

			if (isFromCharacter)
				Singleton<CharacterSkinDataController>.Instance.SetCharacterSkin
					(FindObjectOfType<CharacterControllerInMenu>().gameObject, string.Empty, false, true);
			// The gun model is rebuilt because the equipped gun may have changed inside the panel,
			// and the panel's selection is reset to the equipped gun.
			if (isFromGun)
			{
				SetGunShow();
				FindObjectOfType<GunPanelController>().SetSelectedGun
					(Singleton<CharacterDataController>.Instance.currentCharacterData.EquippedGunID);
			}

			if (isFromSecondWeapon)
			{
				SetSecondWeaponShow();
				FindObjectOfType<SecondWeaponPanelController>().SetSelectedSecondWeapon
					(Singleton<CharacterDataController>.Instance.currentCharacterData.EquippedSecondWeaponID);
			}

			CheckTutorial();
		});
	}

	public void GemButtonOnClick()
	{
		DialogController.Show("TopUpDialog");
	}

	public void GoldButtonOnClick()
	{
		// ShopDialog takes a tab argument: the gold button passes "Gold", and ShopButtonOnClick
		// passes "Items".
		DialogController.Show("ShopDialog", new string[] { "Gold" });
	}

	/// <summary>
	/// After the data changes, both the character showcase and the toggle icon are rebuilt so they
	/// match the new default weapon.
	/// </summary>
	public void ChangeDefaultWeapon()
	{
		Singleton<CharacterDataController>.Instance.ChangeDefaultWeapon(true, true);
		SetCharacterShow();
		SetDefautWeaponIcon();
	}

	/// <summary>
	/// Exactly one of the two icons is active; any default weapon type other than Gun shows the
	/// second-weapon icon.
	/// </summary>
	public void SetDefautWeaponIcon()
	{
		if (Singleton<CharacterDataController>.Instance.currentCharacterData.DefaultWeapon
			== GameContrants.WeaponTypes.Gun)
		{
			assignObjects.changeDefaultWeaponGunIcon.SetActive(true);
			assignObjects.changeDefaultWeaponSecondWeaponIcon.SetActive(false);
		}
		else
		{
			assignObjects.changeDefaultWeaponGunIcon.SetActive(false);
			assignObjects.changeDefaultWeaponSecondWeaponIcon.SetActive(true);
		}
	}

	public void GiftCenterButtonOnClick()
	{
		DialogController.Show("GiftCenterDialog");
	}

	public void MinigamesButtonOnClick()
	{
		FindObjectOfType<MiniGamePanel>().Show();
	}

	public void DailyQuestButtonOnClick()
	{
		DialogController.Show("DailyQuestsDialog");
	}

	public void AchievementButtonOnClick()
	{
		DialogController.Show("AchievementDialog");
	}

	public void ShopButtonOnClick()
	{
		DialogController.Show("ShopDialog", new string[] { "Items" });
	}

	public void ShowVIPDialog()
	{
		DialogController.Show("VIPDialog");
	}

	public void ShowSettingsDialog()
	{
		DialogController.Show("SettingsDialog");
	}

	public void ShowTopUpDialog()
	{
		DialogController.Show("TopUpDialog");
	}

	public void ShowFirstTopUpPanel()
	{
		FindObjectOfType<FirstTopUpPanel>().Show();
	}

	public void ShowTodayPackPanel()
	{
		FindObjectOfType<TodayPackPanel>().Show();
	}

	public void ShowTreasureChestPanel()
	{
		FindObjectOfType<OpenTreasureChestPanel>().Show();
	}

	public void ShowRankingDialog()
	{
		DialogController.Show("RankingDialog");
	}

	public void ShowGemstonePanel()
	{
		FindObjectOfType<GemstoneDialog>().Show();
	}

	/// <summary>
	/// Until the "RatedGame" preference is non-zero, this shows the rating dialog when the
	/// played-match count is above 0, is a multiple of the configured interval, and no tutorial is
	/// active. Example: with an interval of 5 it appears after 5, 10, 15 matches.
	/// </summary>
	public void CheckRating()
	{
		bool isRated = PlayerPrefs.GetInt("RatedGame",0)!=0;
		if (!isRated && Singleton<StatsDataController>.Instance.PlayedMatchTimes > 0
			&& Singleton<StatsDataController>.Instance.PlayedMatchTimes % Singleton<Master>.Instance.gameInfo.timesLevelCompleteToShowRatingDialog == 0
			&& TutorialController.currentTutorialID == TutorialDataController.TutorialID.None)
		{
			DialogController.Show("RateGameDialog");
		}
	}

	/// <summary>
	/// Each notice is skipped if its region is non-empty and does not match the player's country
	/// code (compared in lower case), or if it is inactive. Every remaining notice opens its own
	/// NoticeDialog while no tutorial is running. The flag is then cleared whether or not anything
	/// was shown.
	/// </summary>
	public void CheckNotices()
	{
		if (!checkNotice) return;

		if (Singleton<NoticeDataController>.Instance.notices.listNotice.Count > 0)
		{
			foreach (NoticeDataController.Notice notice in Singleton<NoticeDataController>.Instance.notices.listNotice)
			{
				if (notice.Region != string.Empty &&
					Singleton<CharacterDataController>.Instance.currentCharacterData.CountryCode.ToString().ToLower()
					!= notice.Region.ToString().ToLower())
					continue;

				if (!notice.IsActive)
					continue;

				if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.None)
					DialogController.Show("NoticeDialog",
					new string[] { notice.Content, notice.ImageLink, notice.AccessLink }, null, hideTopUpDialog: true);
			}
		}

		checkNotice = false;
	}

	public void ShowBuyEnergyDialog()
	{
		DialogController.Show("BuyEnergyDialog");
	}

	/// <summary>
	/// Stops all three showcase alert animations and resets their spotlights, using the slots that
	/// AssignShowRoot filled.
	/// </summary>
	public void HideAllAlert()
	{
		ShowAlertGun(false);
		ShowAlertSecondWeapon(false);
		ShowAlertCharacter(false);
	}

	/// <summary>
	/// Showing plays the gun root's Animation. Hiding stops it and sets the spotlight back to
	/// intensity 50. The second-weapon and character versions below follow the same pattern.
	/// </summary>
	public void ShowAlertGun(bool isShow = true)
	{
		if (isShow)
		{
			assignObjects.showRoot.Gun.ParentRoot.GetComponent<Animation>().Play();
		}
		else
		{
			assignObjects.showRoot.Gun.ParentRoot.GetComponent<Animation>().Stop();
			assignObjects.showRoot.Gun.Light.intensity = 50;
		}
	}

	public void ShowAlertSecondWeapon(bool isShow = true)
	{
		if (isShow)
		{
			assignObjects.showRoot.SecondWeapon.ParentRoot.GetComponent<Animation>().Play();
		}
		else
		{
			assignObjects.showRoot.SecondWeapon.ParentRoot.GetComponent<Animation>().Stop();
			assignObjects.showRoot.SecondWeapon.Light.intensity = 50;
		}
	}

	public void ShowAlertCharacter(bool isShow = true)
	{
		if (isShow)
		{
			assignObjects.showRoot.Character.ParentRoot.GetComponent<Animation>().Play();
		}
		else
		{
			assignObjects.showRoot.Character.ParentRoot.GetComponent<Animation>().Stop();
			assignObjects.showRoot.Character.Light.intensity = 50;
		}
	}

	/// <summary>
	/// The counter in PlayerPrefs goes up and is saved on every call, even when nothing is shown.
	/// The first top-up panel appears only with no tutorial active, the feature switched on, the
	/// first top-up unused, a count of at least the minimum, and a count that is a multiple of the
	/// interval. Example: a minimum of 3 and an interval of 2 shows it on the 4th, 6th and 8th
	/// openings.
	/// </summary>
	public void CheckShowTopUpDialog()
	{
		int timesMenuShowed = PlayerPrefs.GetInt("timesMenuShowed", 0);
		++timesMenuShowed;
		PlayerPrefs.SetInt("timesMenuShowed", timesMenuShowed);
		PlayerPrefs.Save();

		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.None
			&& Singleton<Master>.Instance.gameInfo.showFirstTopUpDialog
			&& Singleton<TopUpDataController>.Instance.dataOnServer.IsFirstTopUp
			&& timesMenuShowed >= Singleton<Master>.Instance.gameInfo.minTimesToShowTopUpDialog
			&& timesMenuShowed % Singleton<Master>.Instance.gameInfo.timesToShowTopUpDialog == 0
			)
		{
			ShowFirstTopUpPanel();
		}
	}

	/// <summary>
	/// The free-gem button's visibility follows the ads configuration flag.
	/// </summary>
	public void CheckAndShowFreeGemButton()
	{
		assignObjects.freeGemButton.SetActive(Singleton<AdsController>.Instance.baseData.ShowGetFreeGemOfferWallButton);
	}

	public void ShowGetFreeGemDialog()
	{
		DialogController.Show("GetFreeGemDialog");
	}
}
