/*
 * Drives the login screen by logging in through PlayFab, either with Facebook or as a guest with a
 * custom ID, then loading all player data before choosing the first scene. A login type saved in
 * PlayerPrefs after an earlier success makes Start log in again without a button press. After
 * login, a version check that returns false leads, through geo data, to LoadData. LoadData runs a
 * sequential chain of nine steps that each advance the loading bar, alongside twenty independent
 * loads that each set one flag in separateLoaded. Go leaves the scene only once every flag is set,
 * polling every second if some are still pending.
 */
using System;
using ExtensionPlugins;
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILoginControllerNew : MonoBehaviour
{
	public Image loadingForceground;

	/// <summary>
	/// Target fill for the loading bar. Update moves the visible fill toward this value rather than
	/// jumping to it.
	/// </summary>
	public float loadingAmount;

	/// <summary>
	/// Passed to the Photon connect call in LoadData.
	/// </summary>
	public static bool isReconnect;

	public GameObject loginButtons;

	public GameObject loadingBar;

	private PlayFabManager.LoginType loginType;

	/// <summary>
	/// Static, so it is created once and shared by every instance. It only closes the loading
	/// dialog.
	/// </summary>
	private static Action onLoginFailed;

	/// <summary>
	/// One flag per independent load started in LoadData, indices 0 to 19. Go waits until every
	/// flag is true.
	/// </summary>
	private bool[] separateLoaded = new bool[20];

	private void Start()
	{
		loadingForceground.fillAmount = 0f;
		loadingBar.SetActive(false);
		loginButtons.SetActive(true);
		CheckLogin();
	}

	private void Update()
	{
		// Fill rises at 0.6 per second, so an empty-to-full bar takes about 1.7 s. Any overshoot
		// is clamped back to the target.
		if (loadingForceground.fillAmount < loadingAmount)
		{
			loadingForceground.fillAmount += Time.deltaTime * 0.6f;
		}
		if (loadingForceground.fillAmount > loadingAmount)
		{
			loadingForceground.fillAmount = loadingAmount;
		}
	}

	private void OnDestroy()
	{
		CancelInvoke();
	}

	private void CheckLogin()
	{
		// A stored value of 1 means an earlier login succeeded. Only "Facebook" as the saved type
		// chooses Facebook; anything else falls back to the guest login.
		bool isLoggedInBefore = PlayerPrefs.GetInt("isLoggedInBefore", 0) != 0;
		if (isLoggedInBefore)
		{
			string savedLoginType = PlayerPrefs.GetString("loggedInType", string.Empty);
			if (savedLoginType == PlayFabManager.LoginType.Facebook.ToString())
			{
				StartLogin(PlayFabManager.LoginType.Facebook);
			}
			else
			{
				StartLogin(PlayFabManager.LoginType.CustomID);
			}
		}
	}

	public void LoginWithCustomID()
	{
		StartLogin(PlayFabManager.LoginType.CustomID);
	}

	public void LoginWithFacebook()
	{
		StartLogin(PlayFabManager.LoginType.Facebook);
	}

	public void StartLogin(PlayFabManager.LoginType loginType = PlayFabManager.LoginType.Facebook)
	{
		this.loginType = loginType;
		loadingForceground.fillAmount = 0f;
		// Reuses an already open loading dialog instead of stacking a second one.
		if (UnityEngine.Object.FindObjectOfType<LoadingAlertDialog>() == null)
		{
			string message = ScriptLocalization.Get("LoginWithFacebook") + "...";
			if (loginType == PlayFabManager.LoginType.CustomID)
			{
				message = ScriptLocalization.Get("LoginAsGuest") + "...";
			}
			DialogController.ShowLoadingAlertDialog(message, false);
		}
		if (loginType == PlayFabManager.LoginType.Facebook)
		{
			// If the Facebook SDK is not ready, doLogin is retried every second. It cancels its
			// own repetition once FB.IsInitialized becomes true.
			if (!Facebook.Unity.FB.IsInitialized)
			{
				InvokeRepeating("doLogin", 1f, 1f);
			}
			else
			{
				doLogin();
			}
		}
		else
		{
			doLogin();
		}
	}

	private void doLogin()
	{
		if (loginType == PlayFabManager.LoginType.Facebook)
		{
			if (Facebook.Unity.FB.IsInitialized)
			{
				CancelInvoke("doLogin");
			}
			else
			{
				// Still waiting on the Facebook SDK, so this attempt is skipped and the repeating
				// invoke tries again.
				return;
			}
		}
		PlayFabManager instance = Singleton<PlayFabManager>.Instance;
		// On success, saves the login type for the next start, swaps the buttons for the loading
		// bar, and starts the server base data and the version check.
		Action onLoginSuccess = delegate
		{
			PlayerPrefs.SetInt("isLoggedInBefore", 1);
			PlayerPrefs.SetString("loggedInType", loginType.ToString());
			PlayerPrefs.Save();
			DialogController.CloseLoadingAlertDialog();
			loadingBar.SetActive(true);
			loginButtons.SetActive(false);
			Singleton<Master>.Instance.GetBaseDataOnServer();
			Singleton<VersionController>.Instance.CheckVersion(delegate(bool res)
			{
				// Loading continues only when the version check reports false.
				if (!res)
				{
					Singleton<GeoDataController>.Instance.GetGeoData(delegate
					{
						LoadData();
					});
				}
			});
		};
		if (onLoginFailed == null)
		{
			onLoginFailed = delegate
			{
				DialogController.CloseLoadingAlertDialog();
			};
		}
		instance.Login(onLoginSuccess, onLoginFailed, loginType);
	}

	private void LoadData()
	{
		// Flags are reset on each run, so a repeated load waits for all of its own callbacks.
		separateLoaded = new bool[20];
		Singleton<PlayFabManager>.Instance.GetPlayerProfile(delegate(GetPlayerProfileResult res)
		{
			IncreaseProgress();
			Singleton<PlayFabManager>.Instance.GetUserAccountInfo(delegate(PlayFab.ServerModels.GetUserAccountInfoResult accountInfo)
			{
				IncreaseProgress();
				// These loads run in parallel and only set their flag. The progress chain
				// below runs one step after another.
				Singleton<StatsDataController>.Instance.GetDataOnServer(delegate
				{
					separateLoaded[0] = true;
				});
				Singleton<GunDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[1] = true;
				});
				Singleton<SecondWeaponDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[2] = true;
				});
				Singleton<MiniGameDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[3] = true;
				});
				Singleton<IAPController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[4] = true;
				});
				Singleton<DailyQuestDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[5] = true;
				});
				Singleton<AchievementDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[6] = true;
				});
				Singleton<CharacterSkinDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[7] = true;
				});
				Singleton<RewardDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[8] = true;
				});
				Singleton<TutorialDataController>.Instance.GetDataOnServer(delegate
				{
					separateLoaded[9] = true;
				});
				Singleton<GiftCenterDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[10] = true;
				});
				Singleton<MatchDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[11] = true;
				});
				Singleton<CurrencyController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[12] = true;
				});
				Singleton<RankingDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[13] = true;
				});
				Singleton<NoticeDataController>.Instance.GetBaseDataOnServer(delegate
				{
					separateLoaded[14] = true;
				});
				Singleton<AdsController>.Instance.GetBaseDataOnServer(delegate
				{
					separateLoaded[15] = true;
				});
				Singleton<ZombieMatchDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[16] = true;
				});
				Singleton<ZombieDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[17] = true;
				});
				Singleton<GemstoneDataController>.Instance.GetAndSetData(delegate
				{
					separateLoaded[18] = true;
				});
				// Item data heads the sequential chain: Photon connect, last-login time, top-up,
				// VIP, daily online time, then character data.
				Singleton<ItemDataController>.Instance.GetAndSetData(delegate
				{
					IncreaseProgress();
					PhotonNetworkManager.Instance.Connect(delegate
					{
						IncreaseProgress();
						Singleton<StatsDataController>.Instance.SetLastLoginTime(delegate
						{
							IncreaseProgress();
							// Energy counts its recharge from the server time, known only from here on.
							Singleton<EnergyDataController>.Instance.GetAndSetData(delegate
							{
								separateLoaded[19] = true;
							});
							Singleton<TopUpDataController>.Instance.GetAndSetData(delegate
							{
								IncreaseProgress();
								Singleton<VIPDataController>.Instance.GetAndSetData(delegate
								{
									IncreaseProgress();
									Singleton<StatsDataController>.Instance.GetDailyOnlineTimeOnServer(delegate(int dailyOnlineTimeOnServer)
									{
										IncreaseProgress();
										Singleton<CharacterDataController>.Instance.GetAndSetData(delegate
										{
											IncreaseProgress();
											// Runs after all nine progress steps. If any
											// independent load is still pending, Go is polled
											// every second until the flags catch up.
											bool isLoaded = true;
											foreach (bool isPartLoaded in separateLoaded)
											{
												if (!isPartLoaded)
												{
													isLoaded = false;
												}
											}
											if (isLoaded)
											{
												Go();
											}
											else
											{
												InvokeRepeating("Go", 1f, 1f);
											}
										});
									});
								});
							});
						});
					}, null, isReconnect);
				});
			});
		});
	}

	/// <summary>
	/// Each call adds 1/totalTask to the target. With the default of 9, the steps LoadData takes,
	/// one step is about 0.111.
	/// </summary>
	private void IncreaseProgress(int totalTask = -1)
	{
		if (totalTask == -1)
		{
			totalTask = 9;
		}
		// The 1f keeps the division in floating point. Nine default calls bring the target up by
		// 1.
		loadingAmount += 1f / totalTask;
	}

	private void Go()
	{
		bool isLoaded = true;
		foreach (bool isPartLoaded in separateLoaded)
		{
			if (!isPartLoaded)
			{
				isLoaded = false;
			}
		}
		if (isLoaded)
		{
			// Stops the polling started in LoadData. When Go was called directly, nothing is
			// scheduled and the cancel has no effect.
			CancelInvoke("Go");
		}
		else
		{
			return;
		}
		Singleton<CharacterDataController>.Instance.SetData(true);
		Singleton<StatsDataController>.Instance.StartCountDailyOnlineTime();
		// A profile with no display name leads to the character setup scene. Otherwise ranking is
		// refreshed, and the training map loads until its tutorial is recorded as done.
		if (Singleton<PlayFabManager>.Instance.playerProfile.DisplayName == null)
		{
			SceneManager.LoadScene("FirstSetCharacterInfo");
		}
		else
		{
			Singleton<RankingDataController>.Instance.GetAndSetData();
			if (Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_Training))
			{
				SceneManager.LoadScene("Menu");
			}
			else
			{
				Master.currentGameMode = Master.GameMode.Training;
				SceneManager.LoadScene("Map_Training");
			}
		}
	}
}
