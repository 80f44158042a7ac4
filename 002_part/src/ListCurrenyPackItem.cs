/*
 * Shows a currency pack for sale and runs its in-app purchase. Set fills the labels and picks a
 * gem or gold icon from the pack's currency code. OnClick buys the SKU through IAPController. Once
 * that succeeds, it adds the pack value to the matching balance, closes the loading dialog and
 * shows a purchase-completed dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ListCurrenyPackItem : MonoBehaviour {
	[System.Serializable]
	public class AssignObjects {
		public Image icon;
		public Image currencyIcon;
		public Text packValue;
		public Text price;
		public Text description;
		public GameObject descriptionRoot;
	}
	public AssignObjects assignObjects = new AssignObjects();
	CurrencyController.CurrencyPack currencyPack;

	public void Set(CurrencyController.CurrencyPack currencyPack) {
		this.currencyPack = currencyPack;
		assignObjects.packValue.text = currencyPack.Value.ToString();
		assignObjects.price.text = "$" + currencyPack.Price.ToString();
		assignObjects.icon.sprite = Resources.Load<Sprite>(currencyPack.ID);

		// An empty description hides the whole description area instead of showing a blank box.
		if (currencyPack.Description.Length > 0) {
			assignObjects.descriptionRoot.SetActive(true);
			assignObjects.description.text = currencyPack.Description;
		} else {
			assignObjects.descriptionRoot.SetActive(false);
		}

		assignObjects.currencyIcon.sprite = Resources.Load<Sprite>(currencyPack.CurrencyCode == CurrencyController.GEMCODE ? "gem_icon" : "gold_icon");
	}

	public void OnClick() {
		Singleton<IAPController>.Instance.PurchaseProduct(currencyPack.SKU, () => {
			DialogController.ShowLoadingAlertDialog(ScriptLocalization.Get("Processing"));
			if (currencyPack.CurrencyCode == CurrencyController.GEMCODE) {
				Singleton<CurrencyController>.Instance.SetGem((int)Singleton<CurrencyController>.Instance.Gem + (int)currencyPack.Value, () => {
					DialogController.CloseLastDialog(() => {
						DialogController.Show("PurchaseCompletedDialog", new string[]{"gem_icon", currencyPack.Value.ToString()}).GetComponent<PurchaseCompletedDialog>().onCloseComplete = () => {
							// Runs once the completed dialog has closed. The pack value is added
							// to the top-up total, any open VIP dialog is refreshed, and the
							// first-top-up reward is granted if the server data still marks it as
							// pending.
							Singleton<TopUpDataController>.Instance.AddTopUpValue((int)currencyPack.Value);

							if (FindObjectOfType<VIPDialog>() != null) {
								FindObjectOfType<VIPDialog>().Set();
							}

							// When a congratulation dialog is already open, the first-top-up
							// rewards wait until that dialog closes; if none is open, they are
							// granted at once.
							if (FindObjectOfType<CongratulationDialog>() != null) {
								if (Singleton<TopUpDataController>.Instance.dataOnServer.IsFirstTopUp) {
									FindObjectOfType<CongratulationDialog>().onCloseComplete = () => {
										Singleton<TopUpDataController>.Instance.DoFirstTopUp();
										Singleton<RewardDataController>.Instance.GotRewards(Singleton<TopUpDataController>.Instance.baseData.FirstTopUp.ListReward);
									};
								}
							} else {
								if (Singleton<TopUpDataController>.Instance.dataOnServer.IsFirstTopUp) {
									Singleton<TopUpDataController>.Instance.DoFirstTopUp();
									Singleton<RewardDataController>.Instance.GotRewards(Singleton<TopUpDataController>.Instance.baseData.FirstTopUp.ListReward);
								}
							}

							if (FindObjectOfType<UIMenuController>() != null) {
								FindObjectOfType<UIMenuController>().CheckFirstTopUpAndTodayPack();
								FindObjectOfType<UIMenuController>().SetVIP();
							}
						};
					});
				});
			} else {
				// A gold pack only changes the gold balance and shows the completed dialog; top-up
				// and VIP tracking are left unchanged.
				Singleton<CurrencyController>.Instance.SetGold((int)Singleton<CurrencyController>.Instance.Gold + (int)currencyPack.Value, () => {
					DialogController.CloseLastDialog(() => {
						DialogController.Show("PurchaseCompletedDialog", new string[]{"gold_icon", currencyPack.Value.ToString()});
					});
				});
			}
		});
	}
}
