/*
 * Drives the login scene. After the privacy policy is accepted, it leaves a leftover Photon room
 * when reconnecting. It then logs in automatically with the method saved in PlayerPrefs, or waits
 * for a button press. doLogin runs a chain of callbacks: geo data, PlayFab login, saving the login
 * state, fetching all data, base server data, a version check, an asset bundle check and finally
 * LoadData. LoadData fetches every data controller, partly in sequence and partly in parallel,
 * marking finished branches in separateLoaded and raising loadingAmount. Go waits until every flag
 * is set, then loads character data and opens the nickname scene, the training map or the menu.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILoginController : Singleton<UILoginController>
{
    /// <summary>
    /// Fill image that Update moves toward loadingAmount.
    /// </summary>
    public Image loadingForceground;
    /// <summary>
    /// Target fill raised by IncreaseProgress. One full pass through the flow makes 30 steps of
    /// 1/32 each, so the target ends near 0.94 before the scene changes.
    /// </summary>
    public float loadingAmount;
    /// <summary>
    /// Static, so the value survives scene loads. When true at Start, a connected in-room Photon
    /// session is left.
    /// </summary>
    public static bool isReconnect = false;
    public GameObject loginButtons;
    public GameObject loadingBar;
    public GameObject downloadingAssetBar;
    public Image downloadingAssetForceground;
    public Text downloadingAssetTitle;
    public Text downloadingProgress;
    /// <summary>
    /// Remembered for doLogin, which InvokeRepeating calls by name without arguments.
    /// </summary>
    PlayFabManager.LoginType loginType;
    // Use this for initialization
    void Start()
    {
        loadingForceground.fillAmount = 0;
        loadingBar.SetActive(false);
        loginButtons.SetActive(true);
        downloadingAssetBar.SetActive(false);

        // Login is held back until the policy is accepted. The same three calls run either
        // straight away or from onAgreeCompleted.
        if (PrivacyPolicyDialog.CheckAgreePrivacyPolicy())
        {
			UIMenuController.checkNotice = true;
            CheckRelogin();
            CheckLogin();
        }
        else
        {
            DialogController.Show("PrivacyPolicyDialog");
            FindObjectOfType<PrivacyPolicyDialog>().onAgreeCompleted = () =>
            {
				UIMenuController.checkNotice = true;
                CheckRelogin();
                CheckLogin();
            };
        }
    }

    void Update()
    {
        if (loadingForceground.fillAmount < loadingAmount)
        {
            // The bar grows by 0.6 of its full length per second, so going from 0 to 0.5 takes
            // about 0.83 s. The check below clamps any overshoot from the last frame's step.
            loadingForceground.fillAmount += Time.deltaTime * 0.6f;
        }

        if (loadingForceground.fillAmount > loadingAmount)
        {
            loadingForceground.fillAmount = loadingAmount;
        }
    }

    void CheckRelogin()
    {
        if (isReconnect && PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            PhotonNetworkManager.Instance.LeaveRoom();
        }
    }

    void CheckLogin()
    {
        //Kiểm tra xem user đã đăng nhập lần nào hay chưa, nếu có thì tự động đăng nhập luôn không cần phải bấm nút nữa
        bool isLoggedInBefore = PlayerPrefs.GetInt("isLoggedInBefore", 0) != 0;
        // Any saved type other than "Facebook", including an empty string, falls back to CustomID.
        if (isLoggedInBefore)
        {
            string loginType = PlayerPrefs.GetString("loggedInType", string.Empty);

            if (loginType == PlayFabManager.LoginType.Facebook.ToString())
            {
                StartLogin(PlayFabManager.LoginType.Facebook);
            }
            else
            {
                StartLogin(PlayFabManager.LoginType.CustomID);
            }
        }
    }

    #region Login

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

        //Set lại giá trị loading amount để hiện loading từ 0
        this.loadingForceground.fillAmount = 0;

        //Hiện dialog login loading nếu nó bị ẩn
        if (FindObjectOfType<LoadingAlertDialog>() == null)
        {
            string message = ScriptLocalization.Get("LoginWithFacebook") + "...";
            if (loginType == PlayFabManager.LoginType.CustomID)
            {
                message = ScriptLocalization.Get("LoginAsGuest") + "...";
            }

            DialogController.ShowLoadingAlertDialog(message);
        }

        if (loginType == PlayFabManager.LoginType.Facebook)
        {
            if (FB.IsInitialized)
            {
                this.doLogin();
            }
            else
            {
                // While the Facebook SDK is not ready, doLogin is polled every second starting
                // after one second.
                this.InvokeRepeating("doLogin", 1, 1);
            }
        }
        else
        {
            this.doLogin();
        }
    }

    void doLogin()
    {
        // Once Facebook is ready, polling is cancelled and the login goes ahead. While it is not
        // ready, a Facebook login returns early and waits for the next poll. CustomID logins pass
        // straight through.
        if (loginType == PlayFabManager.LoginType.Facebook && FB.IsInitialized)
        {
            this.CancelInvoke("doLogin");
        }
        else
        {
            if (loginType == PlayFabManager.LoginType.Facebook)
            {
                return;
            }
        }

        Singleton<GeoDataController>.Instance.GetGeoData(() =>
        {
            //Login bằng PlayFab
            Singleton<PlayFabManager>.Instance.Login(() =>
            {
                //Lưu data về trạng thái đăng nhập
                PlayerPrefs.SetInt("isLoggedInBefore", 1);
                // Saved so that CheckLogin can log in again with the same method on the next
                // launch.
                PlayerPrefs.SetString("loggedInType", loginType.ToString());
                PlayerPrefs.Save();

                DialogController.CloseLoadingAlertDialog();

                this.downloadingAssetBar.SetActive(true);
                this.loginButtons.SetActive(false);
                this.loadingBar.SetActive(false);
                this.downloadingAssetTitle.gameObject.SetActive(false);
                this.downloadingProgress.text = ScriptLocalization.Get("CheckingAssetBundles");

                //Login xong và lấy data từ PlayFab
                Singleton<PlayFabManager>.Instance.GetAllData(() =>
                {
                    //Get version source mới nhất
                    Singleton<Master>.Instance.GetBaseDataOnServer(() =>
                    {
                        //Kiểm tra version
                        Singleton<VersionController>.Instance.CheckVersion((needUpdate) =>
                        {
                            //Nếu không có update mới => vào game
                            if (needUpdate == false)
                            {
                                //Check tải  asset bunddle
                                AssetBundleManager.Instance.GetBaseDataAndCheck(() =>
                                {
                                    this.loadingBar.SetActive(true);

                                    this.loginButtons.SetActive(false);
                                    this.downloadingAssetBar.SetActive(false);
                                    IncreaseProgress();

                                    LoadData();
                                }, null);
                            }
                        });
                    });
                });
            }, () =>
            {
                // On login failure only the loading dialog is closed. The login buttons are still
                // active, so the player can try again.
                DialogController.CloseLoadingAlertDialog();
            }, loginType);
        });
    }

    #endregion


    #region Load data

    /// <summary>
    /// One flag per independent load branch. LoadData replaces this array with 18 entries, indexes
    /// 0 to 17.
    /// </summary>
    bool[] separateLoaded = new bool[15];
    void LoadData()
    {
        Debug.Log("LoadData");
        // A fresh array clears flags left over from any earlier run.
        separateLoaded = new bool[18];
        IncreaseProgress();

        Singleton<PlayFabManager>.Instance.GetPlayerProfile(res =>
        {
            Debug.Log("GetPlayerProfile");
            IncreaseProgress();

            Singleton<PlayFabManager>.Instance.GetUserAccountInfo(res1 =>
            {
                Debug.Log("GetUserAccountInfo");
                IncreaseProgress();

                Singleton<StatsDataController>.Instance.SetLastLoginTime(() =>
                  {
                      IncreaseProgress();
                      Singleton<StatsDataController>.Instance.GetDataOnServer(() =>
                      {
                          IncreaseProgress();

                          Singleton<GiftCenterDataController>.Instance.GetAndSetData(() =>
                          {
                              IncreaseProgress();

                              Singleton<StatsDataController>.Instance.GetDailyOnlineTimeOnServer((dailyOnlineTimeOnServer) =>
                             {
                                 IncreaseProgress();
                                 // Two branches start here. Item, TopUp and VIP run in sequence,
                                 // and that chain ends by checking the flags. CharacterSkin, Gun,
                                 // SecondWeapon and MiniGame also run in sequence, and MiniGame
                                 // then starts 14 parallel loads that set flags 4 to 17.
                                 separateLoaded[0] = true;

                                 Singleton<ItemDataController>.Instance.GetAndSetData(() =>
                                 {
                                     IncreaseProgress();

                                     Singleton<TopUpDataController>.Instance.GetAndSetData(() =>
                                     {
                                         IncreaseProgress();

                                         Singleton<VIPDataController>.Instance.GetAndSetData(() =>
                                                {
                                                    IncreaseProgress();

                                                    // If this chain finishes last, Go runs directly.
                                                    // Otherwise Go is polled once a second until all 18
                                                    // flags are true. This chain sets no flag of its
                                                    // own.
                                                    bool isLoaded = true;
                                                    foreach (var isPartLoaded in separateLoaded)
                                                    {
                                                        if (isPartLoaded == false)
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

                                 Singleton<CharacterSkinDataController>.Instance.GetAndSetData(() =>
                                 {
                                     IncreaseProgress();
                                     Singleton<GunDataController>.Instance.GetAndSetData(() =>
                                       {
                                           IncreaseProgress();
                                           separateLoaded[1] = true;

                                           Singleton<SecondWeaponDataController>.Instance.GetAndSetData(() =>
                                           {
                                               IncreaseProgress();
                                               separateLoaded[2] = true;

                                               Singleton<MiniGameDataController>.Instance.GetAndSetData(() =>
                                               {
                                                   IncreaseProgress();
                                                   separateLoaded[3] = true;

                                                   Singleton<IAPController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[4] = true;
                                                   });

                                                   Singleton<DailyQuestDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[5] = true;
                                                   });

                                                   Singleton<AchievementDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[6] = true;
                                                   });

                                                   Singleton<RewardDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[7] = true;
                                                   });

                                                   Singleton<TutorialDataController>.Instance.GetDataOnServer(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[8] = true;
                                                   });

                                                   Singleton<MatchDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[9] = true;
                                                   });

                                                   Singleton<CurrencyController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[10] = true;
                                                   });

                                                   Singleton<RankingDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[11] = true;
                                                   });

                                                   Singleton<NoticeDataController>.Instance.GetBaseDataOnServer(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[12] = true;
                                                   });

                                                   Singleton<AdsController>.Instance.GetBaseDataOnServer(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[13] = true;
                                                   });

                                                   Singleton<ZombieMatchDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[14] = true;
                                                   });

                                                   Singleton<ZombieDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[15] = true;
                                                   });

                                                   Singleton<GemstoneDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[16] = true;
                                                   });

                                                   Singleton<EnergyDataController>.Instance.GetAndSetData(() =>
                                                   {
                                                       IncreaseProgress();
                                                       separateLoaded[17] = true;
                                                   });
                                               });
                                           });
                                       });
                                 });
                             });
                          });
                      });
                  });
            });
        });
    }

    /// <summary>
    /// With the default of 32 steps, each call adds 1/32, or 0.03125.
    /// </summary>
    void IncreaseProgress(int totalTask = -1)
    {
        if (totalTask == -1)
        {
            totalTask = 32;
        }
        loadingAmount += 1.0f / totalTask;
    }
    #endregion

    void Go()
    {
        // Go does nothing while any flag is false. The first call that finds every flag true
        // cancels the polling, so the steps after it run only once.
        bool isLoaded = true;
        foreach (var isPartLoaded in separateLoaded)
        {
            if (isPartLoaded == false)
            {
                isLoaded = false;
            }
        }
        if (isLoaded)
        {
            this.CancelInvoke("Go");
        }
        else
        {
            return;
        }

        //Get character data
        Singleton<CharacterDataController>.Instance.GetAndSetData(() =>
        {
            IncreaseProgress();

            //Sau khi set data local xong thì nhưng xử lý online time hange ngày mới
            Singleton<StatsDataController>.Instance.StartCountDailyOnlineTime();

            //Check xem có nickname hay chưa
            if (Singleton<PlayFabManager>.Instance.playerProfile.DisplayName == null)
            {
                //Nếu chưa có thì cho người chơi set trước
                SceneManager.LoadScene("FirstSetCharacterInfo");
            }
            else
            {
                //Lưu thông tin character lên mạng
                Singleton<CharacterDataController>.Instance.SetPublisherData(() =>
                 {
                     // Notifications are scheduled only on this path, after the publisher data has
                     // been saved.
                     Singleton<LocalNotificationController>.Instance.SetAllNotifications();

                     //Nếu chưa hoàn thành tutorial
                     if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_Training))
                     {
                         Master.currentGameMode = Master.GameMode.Training;
                         SceneManager.LoadScene("Map_Training");
                     }
                     else
                     {
                         SceneManager.LoadScene("Menu");
                     }
                 });
            }
        });
    }
}
