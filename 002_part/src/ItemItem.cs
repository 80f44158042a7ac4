/*
 * Fills one shop row for an item and handles buying it with gems. Set gets the item's data by ID
 * from ItemDataController, loads its icon and localized text, and colours the quantity green when
 * above zero or red otherwise. BuyButtonOnClick checks the gem balance, buys through the same
 * controller, then calls Set again so the row shows the new quantity.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemItem : MonoBehaviour {
	public Image itemIcon;
	public Text txtQuantity;
	public Text txtName;
	public Text txtDescription;
	public Text txtPrice;
	public GameObject btnBuy;

	public ItemDataController.ItemData itemData;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString itemID;

	public void Set(string itemID) {
		this.itemID = itemID;
		itemData = Singleton<ItemDataController>.Instance.GetItemDataByID(itemID);
		itemIcon.sprite = Resources.Load<Sprite>(itemID + "_Icon");
		txtName.text = I2.Loc.ScriptLocalization.Get("Items/" + itemID + "_Name");
		txtQuantity.text = itemData.Quantity.ToString();

		string desc = string.Empty;
		if (itemData.Parameters.Length > 0) {
			desc = I2.Loc.ScriptLocalization.Get("Items/" + itemID + "_Des").Replace("<parameter[0]>", itemData.Parameters[0].ToString());
		} else {
			desc = I2.Loc.ScriptLocalization.Get("Items/" + itemID + "_Des");
		}

		txtDescription.text = desc;
		// Text of 25 or more characters gets a height of 43 and shorter text gets 30; the width
		// stays the same.
		if (txtDescription.text.Length >= 25) {
			txtDescription.GetComponent<RectTransform>().sizeDelta = new Vector2(txtDescription.GetComponent<RectTransform>().sizeDelta.x, 43);
		} else {
			txtDescription.GetComponent<RectTransform>().sizeDelta = new Vector2(txtDescription.GetComponent<RectTransform>().sizeDelta.x, 30);
		}
		txtPrice.text = itemData.Price.ToString();
		if (itemData.Quantity > 0) {
			txtQuantity.color = GameContrants.Colors.Green;
		} else {
			txtQuantity.color = GameContrants.Colors.Red;
		}
	}

	public void BuyButtonOnClick() {
		// Gems equal to the price are enough, so 100 gems buys a 100-gem item.
		if (Singleton<CurrencyController>.Instance.Gem >= itemData.Price) {
			Singleton<AudioController>.Instance.PlaySound("snd_buy");
			Singleton<ItemDataController>.Instance.BuyItem(itemData.ID);
			Set(itemID);
		} else {
			DialogController.Show("NotEnoughCurrencyDialog", new string[]{CurrencyController.GEMCODE});
			// gem not enough
		}
	}
}
