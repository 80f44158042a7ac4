/*
 * Shows one gun-fragment box with the fragments it can drop, plus either a paid open button or a
 * free one behind a cooldown, and performs the opening. Set looks up the box by ID and builds the
 * UI, and Update keeps the countdown text current. OpenByCurrency and OpenFree both end in Open,
 * which charges or checks the cooldown, grants one fragment reward and restarts the free timer. It
 * then chains the open-box panel, a congratulation dialog and a rebuild of the fragment list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ExtensionPlugins;
using I2.Loc;
using CodeStage.AntiCheat.ObscuredTypes;

#pragma warning disable 0414
#pragma warning disable 0162

public class GunFragsBoxController : MonoBehaviour
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image boxIcon;
		public Text name;
		public GameObject listGunFragsGrid;
		public Image bgOpenButton;
		public Text price;
		public Text timeToFreeOpen;
		public GameObject openButton;
		public GameObject openFreeButton;
		public Image currencyIcon;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public ObscuredString gunFragsBoxID;

	/// <summary>
	/// Looked up by ID from GunDataController's box list in Set; List.Find yields null when no box
	/// has that ID.
	/// </summary>
	GunDataController.FragsBoxData gunFragsBoxData;
	GameObject fragsBox;

	List<string> listGunFragsID = new List<string>();

	void Update()
	{
		// Rebuilt every frame so the countdown stays current, and Set again once it runs out so the
		// free button replaces the paid one. gunFragsBoxData is only assigned in Set, so Set must
		// run first.
		if (gunFragsBoxData.TimeToFree != -1 && gunFragsBoxData.TimeRemainingToFreeOpen <= 0 && assignObjects.openButton.activeSelf)
		{
			Set(gunFragsBoxID);
		}
		assignObjects.timeToFreeOpen.text = "<color=" + GameContrants.Colors.Red_Hex + ">" + ScriptLocalization.Get("Free in") + " " + Master.ConvertSecondsToHours((int)gunFragsBoxData.TimeRemainingToFreeOpen) + "</color>";
	}

	#region Main Methods
	public void Set(string gunFragsBoxID)
	{
		this.gunFragsBoxID = gunFragsBoxID;

		gunFragsBoxData = Singleton<GunDataController>.Instance.listFragsBox.Find(x => x.ID == gunFragsBoxID);

		assignObjects.boxIcon.sprite = Resources.Load<Sprite>(gunFragsBoxID + "_Icon");
		assignObjects.name.text = ScriptLocalization.Get(gunFragsBoxData.ID + "_Name");
		assignObjects.timeToFreeOpen.text = "<color=" + GameContrants.Colors.Red_Hex + ">" + ScriptLocalization.Get("Free in") + " " + Master.ConvertSecondsToHours((int)gunFragsBoxData.TimeRemainingToFreeOpen) + "</color>";
		assignObjects.price.text = gunFragsBoxData.Price.ToString();
		assignObjects.currencyIcon.sprite = Resources.Load<Sprite>(gunFragsBoxData.PriceCurrencyCode);

		assignObjects.listGunFragsGrid.ClearAllChilds();
		// The grid gets one FragsIcon per distinct fragment ID the box can drop.
		listGunFragsID = GetListFragsInGunFragsBox();

		GameObject preb = Resources.Load<GameObject>("FragsIcon");
		foreach (string fragsID in listGunFragsID)
		{
			assignObjects.listGunFragsGrid.AddChild(preb).GetComponent<FragsIcon>().Set(fragsID);
		}

		assignObjects.openButton.SetActive(false);
		assignObjects.openFreeButton.SetActive(false);
		// A TimeToFree of -1 marks a box with no free opening, so only the paid button shows and
		// the timer stays hidden. Otherwise a running cooldown shows the paid button with its
		// timer, and an expired one shows only the free button.
		if (gunFragsBoxData.TimeToFree != -1)
		{
			if (gunFragsBoxData.TimeRemainingToFreeOpen > 0)
			{
				assignObjects.openButton.SetActive(true);
				assignObjects.timeToFreeOpen.gameObject.SetActive(true);
			}
			else
			{
				assignObjects.openFreeButton.SetActive(true);
				assignObjects.timeToFreeOpen.gameObject.SetActive(false);
			}
		}
		else
		{
			assignObjects.openButton.SetActive(true);
			assignObjects.timeToFreeOpen.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Collects the distinct reward IDs from the box's random table in first-seen order; a table
	/// listing A, B, A gives A, B. Returns an empty list when no box data is set.
	/// </summary>
	public List<string> GetListFragsInGunFragsBox()
	{
		List<string> listFragsID = new List<string>();
		if (gunFragsBoxData != null)
		{
			foreach (RewardDataController.RandomRewardData.RewardDetail reward in gunFragsBoxData.RandomFragsData.ListRewardDetail)
			{
				string fragsID = reward.RewardID;

				if (listFragsID.Contains(fragsID) == false)
				{
					listFragsID.Add(fragsID);
				}
			}
		}

		return listFragsID;
	}

	public void OpenByCurrency()
	{
		Open();
	}

	public void OpenFree()
	{
		// During the fragment tutorial the box opens free at once, skipping the rewarded video.
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_GetGunFrags)
		{
			Open(isOpenFree:true);
			return;
		}

		if (Singleton<AdsController>.Instance.baseData.ShowAdsWhenOpenBox)
		{
			// The first callback opens the box and the second shows a failure alert; which one
			// runs is decided by AdsController.
			Singleton<AdsController>.Instance.ShowRewardedVideo(() => 
				{
					Open(isOpenFree:true);
				}, () => 
				{
					DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("WatchVideoFailed"), ScriptLocalization.Get("WatchVideoFailedToOpenBox"));
				});
		}
		else
		{
			Open(isOpenFree:true);
		}
	}

	public void Open(bool isOpenFree = false)
	{
		// The tutorial hint is hidden before any check, so it is gone even when the purchase then
		// fails.
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_GetGunFrags, true, true);

		if (isOpenFree == false)
		{
			if (Singleton<CurrencyController>.Instance.GetCurrencyByCode(gunFragsBoxData.PriceCurrencyCode) < gunFragsBoxData.Price)
			{
				DialogController.Show("NotEnoughCurrencyDialog", new string[] {gunFragsBoxData.PriceCurrencyCode});
				return;
			}

			Singleton<CurrencyController>.Instance.UpdateCurrencyByCode(gunFragsBoxData.PriceCurrencyCode, -(int)gunFragsBoxData.Price);
		}
		else
		{
			// Guards against a free open while the cooldown is still running; nothing is spent or
			// granted then.
			if (gunFragsBoxData.TimeRemainingToFreeOpen > 0)
			{
				return;
			}

			Singleton<LocalNotificationController>.Instance.SetOpenFreeGunFragsBoxNotification();
		}

		List<RewardDataController.RewardData> listFragsGot = Singleton<RewardDataController>.Instance.GetRandomRewards(gunFragsBoxData.RandomFragsData);

		// Until the breakthrough tutorial is done, the random roll is discarded and replaced by
		// frags for Gun_01, in the amount that gun's first breakthrough costs, and the gun panel
		// selects that gun.
		if (Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughGun) == false)
		{
			listFragsGot = new List<RewardDataController.RewardData>();
			listFragsGot.Add(new RewardDataController.RewardData() {RewardID = "GunFrags_Gun_01", Quantity = Singleton<GunDataController>.Instance.GetGunDataByID("Gun_01").FirstPriceBreakthrough});

			if (FindObjectOfType<GunPanelController>() != null)
			{
				FindObjectOfType<GunPanelController>().SetSelectedGun("Gun_01");
			}
		}

		// Only the first reward is applied. Its gun ID is rebuilt from the second and third
		// underscore-separated parts, so "GunFrags_Gun_01" becomes "Gun_01".
		Singleton<GunDataController>.Instance.AddGunFrags(listFragsGot[0].RewardID.ToString().Split('_')[1] + "_" + listFragsGot[0].RewardID.ToString().Split('_')[2], (int)listFragsGot[0].Quantity, true);

		// When the free cooldown had run out, the box's next free-open time is reset, whether this
		// open was free or paid.
		if (gunFragsBoxData.TimeRemainingToFreeOpen <= 0)
		{
			Singleton<GunDataController>.Instance.SetDateTimeToOpenGunFragsBoxFree(gunFragsBoxData.ID);
		}

		if (FindObjectOfType<GunPanelController>() != null)
		{
			FindObjectOfType<GunPanelController>().Set(true);
		}
		// The opening animation plays first, then the congratulation dialog; closing that dialog
		// closes the open-box panel and rebuilds the GetGunFragsPanel list.
		Singleton<OpenBoxPanel>.Instance.Show(gunFragsBoxID, gunFragsBoxData.Name, () =>
			{
				DialogController.ShowCongratulationDialog(CongratulationDialog.Type.GotWeaponFrags, listFragsGot, () =>
					{
						Singleton<OpenBoxPanel>.Instance.Close();

						FindObjectOfType<GetGunFragsPanel>().FirstSet();

						if (Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughGun) == false)
						{
							TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToGunManagerFromGetGunFrags);
						}
					});
			});
	}
	#endregion
}
