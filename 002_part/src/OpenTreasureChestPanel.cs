/*
 * Runs the treasure-chest panel. A once-a-second tick shows the countdown from
 * TreasureChestController, or enables the Open button once it reaches zero. Open plays a rewarded
 * video. On success it counts quest and achievement progress and plays the chest animation. After
 * 1.7 seconds it resets the timer and rolls and grants random rewards, and 0.3 seconds later it
 * shows them in a congratulation dialog. Touch stays blocked from the start of the sequence until
 * that dialog appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenTreasureChestPanel : MonoBehaviour {
	public Animation treasureChestAnimation;
	public Image treasureChestIcon;
	public GameObject openedEffect;
	public ButtonController openButton;
	public Text textOpenButton;
	public Text description;
	public GameObject blockTouch;
	public GiftCenterDataController.TreasureChestBaseData rewardData;

	void Awake() {
		treasureChestAnimation.Stop();
		openedEffect.SetActive(false);
		treasureChestIcon.sprite = Resources.Load<Sprite>("TreasureChest_Icon");
		rewardData = Singleton<GiftCenterDataController>.Instance.baseData.treasureChest;
		// The countdown tick starts at once and repeats every second until OnDestroy cancels it.
		InvokeRepeating("SetTimeRemaining", 0, 1);
		blockTouch.SetActive(false);

		string descriptionText = I2.Loc.LocalizationManager.GetTermTranslation("OpenTreasureChestDescription");
		// The [value] token in the localized text is replaced by the chest's MinutesToGet.
		descriptionText = descriptionText.Replace("[value]", Singleton<GiftCenterDataController>.Instance.baseData.treasureChest.MinutesToGet.ToString());
		description.text = descriptionText;
	}

	void OnDestroy() {
		CancelInvoke();
		StopAllCoroutines();
	}

	public void Show() {
		GetComponent<Animator>().Play("Show");
	}

	public void Close() {
		GetComponent<Animator>().Play("Close");
	}

	void SetTimeRemaining() {
		// Any time left above zero keeps the button disabled and shows the seconds as converted by
		// Master.ConvertSecondsToHours.
		if (Singleton<TreasureChestController>.Instance.timeRemaining > 0) {
			textOpenButton.text = Master.ConvertSecondsToHours((int)Singleton<TreasureChestController>.Instance.timeRemaining);
			openButton.enabled = false;
		} else {
			textOpenButton.text = I2.Loc.ScriptLocalization.Get("Open");
			openButton.enabled = true;
		}
	}

	public void Open() {
		Singleton<AdsController>.Instance.ShowRewardedVideo(() => {
			textOpenButton.text = I2.Loc.ScriptLocalization.Get("Opening");
			openButton.enabled = false;

			Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_OpenTreasurechest.ToString(), 1);
			Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_OpenTreasureChest.ToString(), 1);

			blockTouch.SetActive(true);
			openButton.gameObject.SetActive(false);
			treasureChestAnimation.Play();
			Singleton<AudioController>.Instance.PlaySound("snd_openGift", 1.8f);
			ExtensionPlugins.Extension.WaitAndDo(1.7f, () => {
				Singleton<TreasureChestController>.Instance.ResetTime();

				treasureChestIcon.sprite = Resources.Load<Sprite>("TreasureChest_Opened_Icon");
				treasureChestAnimation.Stop();
				openedEffect.SetActive(true);

				// Reward
				var listReward = Singleton<RewardDataController>.Instance.GetRandomRewards(rewardData);
				// The rewards are granted here, before the dialog opens, and the same list is
				// passed to the dialog to display.
				Singleton<RewardDataController>.Instance.GotRewards(listReward, false);

				ExtensionPlugins.Extension.WaitAndDo(0.3f, () => {
					treasureChestIcon.sprite = Resources.Load<Sprite>("TreasureChest_Icon");
					openedEffect.SetActive(false);
					blockTouch.SetActive(false);
					DialogController.Show("CongratulationDialog").GetComponent<CongratulationDialog>().Set(CongratulationDialog.Type.GotReward, listReward);
					openButton.gameObject.SetActive(true);
				}, this, true);
			}, this, true);
		}, () => {
			// When the video fails, nothing is opened or granted and only an alert is shown.
			DialogController.ShowConfirmAlertDialog("Load Video Failed!", "Check your internet connection. You need to watch video before open treasure chest.", true);
		});

		// The notification is scheduled one second after each Open call, whichever way the video
		// ends.
		Invoke("SetNotification", 1);
	}

	void SetNotification() {
		Singleton<LocalNotificationController>.Instance.SetOpenTreasureChestNotification();
	}
}
