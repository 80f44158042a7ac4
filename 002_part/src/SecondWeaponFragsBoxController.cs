/*
 * Shows one frags box: its icon, localized name, price with currency icon, a grid of the distinct
 * reward IDs it can drop, and either a paid or a free open button depending on a countdown. Set
 * looks the box up by ID in SecondWeaponDataController and builds all of this UI. Update relies on
 * the data Set stored; it refreshes the countdown text every frame and calls Set again once the
 * free timer runs out. OpenFree and OpenByCurrency both end in Open. Open charges currency or
 * checks the timer, rolls and grants the reward, restarts the free timer, then plays the open-box
 * and congratulation dialogs in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SecondWeaponFragsBoxController : MonoBehaviour
{
    /// <summary>
    /// ID of the box being shown. Update keeps it so it can rebuild the whole view with
    /// Set(fragsBoxID).
    /// </summary>
    public ObscuredString fragsBoxID;
    /// <summary>
    /// Entry from SecondWeaponDataController.listFragsBox whose ID matches fragsBoxID. It stays
    /// null until Set runs, and Find also leaves it null when no entry matches.
    /// </summary>
    SecondWeaponDataController.FragsBoxData fragsBoxData;
    #region Main
    public AssignObjects assignObjects = new AssignObjects();
    /// <summary>
    /// Distinct reward IDs shown in the grid, rebuilt on each call to Set.
    /// </summary>
    List<string> listGunFragsID = new List<string>();
    GameObject fragsBox;
    [System.Serializable]
    public class AssignObjects
    {
        public Image boxIcon;
        public Text name;
        public GameObject listFragsGrid;
        public Image bgOpenButton;
        public Text price;
        public Text timeToFreeOpen;
        public GameObject openButton;
        public GameObject openFreeButton;
        public Image currencyIcon;
    }

    void Update()
    {
        // Set again once the countdown runs out, so the free button replaces the paid one.
        if (fragsBoxData.TimeToFree != -1 && fragsBoxData.TimeRemainingToFreeOpen <= 0 && assignObjects.openButton.activeSelf)
        {
            Set(fragsBoxID);
        }
        // The remaining seconds are truncated to int before formatting, and the text is rewritten
        // every frame even while its object is hidden.
        this.assignObjects.timeToFreeOpen.text = "<color=" + GameContrants.Colors.Red_Hex + ">" + ScriptLocalization.Get("Free in") + " " + Master.ConvertSecondsToHours((int)fragsBoxData.TimeRemainingToFreeOpen) + "</color>";
    }
    #endregion

    public void Set(string fragsBoxID)
    {
        this.fragsBoxID = fragsBoxID;
        // Every later line in Set reads this entry, so the ID must exist in listFragsBox.
        this.fragsBoxData = Singleton<SecondWeaponDataController>.Instance.listFragsBox.Find(x => x.ID == fragsBoxID);
        // Sprites are loaded from Resources by name. The box icon is "<ID>_Icon", and the currency
        // icon below is named by the currency code itself.
        this.assignObjects.boxIcon.sprite = Resources.Load<Sprite>(fragsBoxID + "_Icon");
        this.assignObjects.name.text = ScriptLocalization.Get(fragsBoxData.ID + "_Name");
        this.assignObjects.timeToFreeOpen.text = "<color=" + GameContrants.Colors.Red_Hex + ">" + ScriptLocalization.Get("Free in") + " " + Master.ConvertSecondsToHours((int)fragsBoxData.TimeRemainingToFreeOpen) + "</color>";
        this.assignObjects.price.text = this.fragsBoxData.Price.ToString();
        this.assignObjects.currencyIcon.sprite = Resources.Load<Sprite>(fragsBoxData.PriceCurrencyCode);

        //Frags list
        this.assignObjects.listFragsGrid.ClearAllChilds();
        // The grid is cleared just above, so repeated calls to Set do not stack duplicate icons.
        listGunFragsID = GetListFragsInGunFragsBox();
        GameObject pf_fragsIcon = Resources.Load<GameObject>("FragsIcon");
        for (int i = 0; i < listGunFragsID.Count; i++)
        {
            FragsIcon fragsIcon = this.assignObjects.listFragsGrid.AddChild(pf_fragsIcon).GetComponent<FragsIcon>();
            fragsIcon.Set(listGunFragsID[i]);
        }

        //Open button
        this.assignObjects.openButton.SetActive(false);
        this.assignObjects.openFreeButton.SetActive(false);

        // A TimeToFree of -1 marks a box with no free opening, so only the paid button shows and
        // the countdown is hidden. Otherwise a positive remaining time shows the paid button
        // together with the "Free in" countdown, and zero or less shows the free button instead.
        // For example, TimeToFree 3600 with 120 seconds remaining gives the paid button plus the
        // countdown.
        if (fragsBoxData.TimeToFree != -1)
        {
            //Open Free
            if (fragsBoxData.TimeRemainingToFreeOpen > 0)
            {
                this.assignObjects.openButton.SetActive(true);
                this.assignObjects.timeToFreeOpen.gameObject.SetActive(true);
            }
            else
            {
                this.assignObjects.openFreeButton.SetActive(true);
                this.assignObjects.timeToFreeOpen.gameObject.SetActive(false);
            }
        }
        else
        {
            //Open and buy
            this.assignObjects.openButton.SetActive(true);
            this.assignObjects.timeToFreeOpen.gameObject.SetActive(false);
        }
    }

    public List<string> GetListFragsInGunFragsBox()
    {
        // Contains drops repeats, so a reward listed twice in ListRewardDetail appears once in the
        // grid. An empty list comes back when fragsBoxData is null.
        List<string> listGunFragsID = new List<string>();
        if (this.fragsBoxData != null)
        {
            foreach (var rewardDetail in this.fragsBoxData.RandomFragsData.ListRewardDetail)
            {
                string rewardID = rewardDetail.RewardID;

                if (!listGunFragsID.Contains(rewardID))
                {
                    listGunFragsID.Add(rewardID);
                }
            }
        }
        return listGunFragsID;
    }
    public void OpenByCurrency()
    {
        Open();
    }

    public void OpenFree()
    {
        // During the frags tutorial step the box opens free without asking for an ad.
        if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_GetSecondWeaponFrags)
        {
            Open(true);
        }
        else
        {
            // When ads are configured for box opening, Open runs only in the rewarded-video
            // success callback. If the video fails, a dialog is shown and nothing is granted.
            if (Singleton<AdsController>.Instance.baseData.ShowAdsWhenOpenBox)
            {
                Singleton<AdsController>.Instance.ShowRewardedVideo(() =>
                {
                    Open(true);
                }, () =>
                {
                    DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("WatchVideoFailed"), ScriptLocalization.Get("WatchVideoFailedToOpenBox"), true, false);
                });
            }
            else
            {
                Open(true);
            }
        }
    }
    public void Open(bool isOpenFree = false)
    {
        //Kiểm tra và tắt tutorial nếu có
        TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_GetSecondWeaponFrags, true, true);

        // On the paid path the balance is checked and Price deducted before any reward is rolled.
        // A short balance shows NotEnoughCurrencyDialog and returns with nothing changed. The free
        // path refuses while the timer is still running, and otherwise schedules the free-box
        // local notification.
        if (!isOpenFree)
        {
            if (Singleton<CurrencyController>.Instance.GetCurrencyByCode(fragsBoxData.PriceCurrencyCode) < fragsBoxData.Price)
            {
                DialogController.Show("NotEnoughCurrencyDialog", new string[] { fragsBoxData.PriceCurrencyCode });
                return;
            }

            Singleton<CurrencyController>.Instance.UpdateCurrencyByCode(fragsBoxData.PriceCurrencyCode, -fragsBoxData.Price);
        }
        else
        {
            if (fragsBoxData.TimeRemainingToFreeOpen > 0)
            {
                return;
            }

            Singleton<LocalNotificationController>.Instance.SetOpenFreeSecondWeaponFragsBoxNotification();
        }

        List<RewardDataController.RewardData> listFragsGot = Singleton<RewardDataController>.Instance.GetRandomRewards(fragsBoxData.RandomFragsData);

        //Nếu chưa hoàn thành tutorial breakthrough weapon thì cho mở trúng Frags Sword_01
        if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon))
        {
            // Until the breakthrough tutorial is done, the rolled rewards are replaced by a single
            // Sword_01 frags reward. Its quantity is that weapon's FirstPriceBreakthrough, and the
            // open panel also selects Sword_01.
            listFragsGot = new List<RewardDataController.RewardData> { new RewardDataController.RewardData{RewardID = "SecondWeaponFrags_Sword_01", Quantity = Singleton<SecondWeaponDataController>.Instance.GetSecondWeaponDataByID("Sword_01").FirstPriceBreakthrough}};
            if (FindObjectOfType<SecondWeaponPanelController>() != null)
            {
                FindObjectOfType<SecondWeaponPanelController>().SetSelectedSecondWeapon("Sword_01");
            }
        }

        // Only the first reward in the list is granted. Its ID is split on '_' and parts 1 and 2
        // are rejoined, so "SecondWeaponFrags_Sword_01" becomes "Sword_01". This expects IDs with
        // at least three underscore-separated parts.
        Singleton<SecondWeaponDataController>.Instance.AddSecondWeaponFrags(listFragsGot[0].RewardID.ToString().Split('_')[1] + "_" + listFragsGot[0].RewardID.ToString().Split('_')[2], (int)listFragsGot[0].Quantity);

        // The free timer restarts whenever it had already expired, and this includes a paid open
        // made after expiry.
        if (fragsBoxData.TimeRemainingToFreeOpen <= 0)
        {
            Singleton<SecondWeaponDataController>.Instance.SetDateTimeToOpenSecondWeaponFragsBoxFree(fragsBoxData.ID);
        }

        if (FindObjectOfType<SecondWeaponPanelController>() != null)
        {
            FindObjectOfType<SecondWeaponPanelController>().Set(true);
        }

        // The open-box panel runs first. Its callback shows the congratulation dialog, and closing
        // that dialog closes the panel and refreshes GetSecondWeaponFragsPanel. It also moves the
        // tutorial on if breakthrough is still unfinished.
        Singleton<OpenBoxPanel>.Instance.Show(this.fragsBoxID, fragsBoxData.Name, () =>
        {
            //Nhận frags gun box
            DialogController.ShowCongratulationDialog(CongratulationDialog.Type.GotWeaponFrags, listFragsGot, () =>
            {
                Singleton<OpenBoxPanel>.Instance.Close();
                FindObjectOfType<GetSecondWeaponFragsPanel>().FirstSet();

                //Nếu chưa hoàn thành tutorial breakthrough weapon thì cho sang bước tiếp theo
                if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon))
                {
                    TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToSecondWeaponManagerFromGetSecondWeaponFrags);
                }
            });
        });

    }
}
