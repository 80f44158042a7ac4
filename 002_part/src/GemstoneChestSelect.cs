/*
 * Displays one gemstone chest offer and opens it for currency or for free. Set picks the buttons
 * from the chest's free-open timer. Update keeps the countdown text current and calls Set again
 * when the timer runs out. OpenChest charges or checks the timer, adds the chest's gemstone,
 * restarts the free timer, plays the box animation and shows a congratulation dialog. The
 * open-box, gemstone dialog and get-gemstone panel objects are reached through singletons or scene
 * searches.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using System.Collections.Generic;

public class GemstoneChestSelect : MonoBehaviour
{
	/// <summary>
	/// The chest shown by the last Set call. Update and OpenChest both read its timer, price and
	/// ID.
	/// </summary>
	public GemstoneDataController.GemstoneChestData gemstoneChestData;

	[Serializable]
	public class AssignObjects
	{
		public UnityEngine.UI.Image chestIcon;
		public Text name;
		public Text description;
		public Text price;
		public Image priceCurrencyIcon;
		public Text timeToFree;
		public GameObject openButton;
		public GameObject openFreeButton;
	}
	public AssignObjects assignObjects = new AssignObjects();
	
	public void Set(GemstoneDataController.GemstoneChestData gemstoneChestData)
	{
		this.gemstoneChestData = gemstoneChestData;
		assignObjects.name.text = ScriptLocalization.Get(gemstoneChestData.Name);
		// GemstoneLevels[0] and [1] are shown as the lower and upper level of the gemstones this
		// chest can hold, so the array needs at least two entries.
		assignObjects.description.text = ScriptLocalization.Get("Gemstone") + " <color=#FFE800FF> Lv" + gemstoneChestData.GemstoneLevels[0] + "-" + gemstoneChestData.GemstoneLevels[1] + "</color>";
		assignObjects.price.text = gemstoneChestData.Price.ToString();
		assignObjects.chestIcon.sprite = Resources.Load<Sprite>(gemstoneChestData.ID + "_Icon");

		// Both buttons start hidden, and exactly one of them is turned on by the branch below.
		assignObjects.openButton.SetActive(false);
		assignObjects.openFreeButton.SetActive(false);

		assignObjects.timeToFree.text = "<color=" + GameContrants.Colors.Red_Hex + ">" + ScriptLocalization.Get("Free in") + " " + Master.ConvertSecondsToHours((int)gemstoneChestData.TimeRemainingToFreeOpen) + " </color>";
		assignObjects.priceCurrencyIcon.sprite = Resources.Load<Sprite>(gemstoneChestData.PriceCurrencyCode);

		// A TimeToFree of -1 marks a chest that is never free, so it always shows the paid button
		// and no countdown. Otherwise a positive remaining time shows the paid button with the
		// countdown, and zero or less shows the free button.
		if (gemstoneChestData.TimeToFree != -1)
		{
			if (gemstoneChestData.TimeRemainingToFreeOpen > 0)
			{
				assignObjects.openButton.SetActive(true);
				assignObjects.timeToFree.gameObject.SetActive(true);
			}
			else
			{
				assignObjects.openFreeButton.SetActive(true);
				assignObjects.timeToFree.gameObject.SetActive(false);
			}
		}
		else
		{
			assignObjects.openButton.SetActive(true);
			assignObjects.timeToFree.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The countdown text refreshes every frame. Once it runs out, Set runs again so the free
	/// button replaces the paid one.
	/// </summary>
	void Update()
	{
		// The activeSelf check makes Set run once at the moment the timer expires. After that the
		// free button is showing and the condition stays false.
		if (gemstoneChestData.TimeToFree != -1 && gemstoneChestData.TimeRemainingToFreeOpen <= 0 && assignObjects.openButton.activeSelf)
		{
			Set(gemstoneChestData);
		}
		assignObjects.timeToFree.text = "<color=" + GameContrants.Colors.Red_Hex + ">" + ScriptLocalization.Get("Free in") + " " + Master.ConvertSecondsToHours((int)gemstoneChestData.TimeRemainingToFreeOpen) + " </color>";
	}

	public void OpenChestByCurrency()
	{
		OpenChest();
	}

	public void OpenChestFree()
	{
		// Inside the get-gemstone tutorial step, the free chest opens directly. Outside it, the
		// ads setting decides whether a rewarded video must finish first.
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_GetGemstone)
		{
			OpenChest(true);
		}
		else if (Singleton<AdsController>.Instance.baseData.ShowAdsWhenOpenBox == true)
		{
			Singleton<AdsController>.Instance.ShowRewardedVideo(() => 
			{
				OpenChest(true);
			}, () =>
			{
				DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("WatchVideoFailed"), ScriptLocalization.Get("WatchVideoFailedToOpenBox"));
			});
		}
		else
		{
			OpenChest(true);
		}
	}

	public void OpenChest(bool isOpenFree = false)
	{
		// A paid opening needs a balance of at least Price in the chest's currency. With less, the
		// not-enough-currency dialog is shown and nothing else happens. With enough, the price is
		// subtracted as a negative update.
		if (isOpenFree == false)
		{
			Debug.Log(Singleton<CurrencyController>.Instance.GetCurrencyByCode(gemstoneChestData.PriceCurrencyCode));
			if (Singleton<CurrencyController>.Instance.GetCurrencyByCode(gemstoneChestData.PriceCurrencyCode) < gemstoneChestData.Price)
			{
				DialogController.Show("NotEnoughCurrencyDialog", new string[] { gemstoneChestData.PriceCurrencyCode });
				return;
			}
			Singleton<CurrencyController>.Instance.UpdateCurrencyByCode(gemstoneChestData.PriceCurrencyCode, -gemstoneChestData.Price);
		}
		else
		{
			// A free opening does nothing while the timer still has time left, which guards
			// against a stale click.
			if (gemstoneChestData.TimeRemainingToFreeOpen > 0)
			{
				return;
			}
			Singleton<LocalNotificationController>.Instance.SetOpenFreeGemstoneChestNotification();
		}

		// During the get-gemstone tutorial, the gemstone page is shown if a GemstoneDialog exists,
		// and that tutorial step is hidden before the rewards are granted.
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_GetGemstone)
		{
			if (FindObjectOfType<GemstoneDialog>() != null)
			{
				FindObjectOfType<GemstoneDialog>().ShowGemstonePage();
			}
			TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_GetGemstone, true, true);
		}

		List<RewardDataController.RewardData> listGemstone = Singleton<GemstoneDataController>.Instance.GetGemstoneFromChest(gemstoneChestData.ID);
		// Only the first entry of the chest's result list goes into the gemstone inventory. The
		// congratulation dialog below receives the whole list.
		Singleton<GemstoneDataController>.Instance.AddGemstone(listGemstone[0].RewardID, listGemstone[0].Quantity);

		// The free-open timer restarts whenever it had already run out, which includes a paid
		// opening made while the chest was free.
		if (gemstoneChestData.TimeRemainingToFreeOpen <= 0)
		{
			Singleton<GemstoneDataController>.Instance.SetDateTimeToOpenGemstoneChestFree(gemstoneChestData.ID);
		}

		// The callbacks nest: the box animation ends, the congratulation dialog opens, and closing
		// it closes the box panel, refreshes the get-gemstone panel and may start the tutorial
		// that leads back to the gemstone manager.
		Singleton<OpenBoxPanel>.Instance.Show(gemstoneChestData.ID, gemstoneChestData.Name, () =>
		{
			DialogController.ShowCongratulationDialog(CongratulationDialog.Type.GotGemstone, listGemstone, () =>
			{
				Singleton<OpenBoxPanel>.Instance.Close();
				FindObjectOfType<GetGemstonePanel>().FirstSet();
				if (Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet) == false)
				{
					TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToGemstoneManagerFromGetGemstone);
				}
			});
		});

		// This alert check runs right after the box panel is asked to show, not after the dialogs
		// close.
		if (FindObjectOfType<GemstoneDialog>() != null)
		{
			FindObjectOfType<GemstoneDialog>().CheckAlert();
		}
	}
}
