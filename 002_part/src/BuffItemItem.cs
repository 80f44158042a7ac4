using UnityEngine;
using UnityEngine.UI;

// A buff item in the shop: bought with gems, and switched on or off for the next matches.
public class BuffItemItem : MonoBehaviour {
	public Image itemIcon;
	public Text txtQuantity;
	public Text txtName;
	public Text txtDescription;
	public Text txtPrice;
	public GameObject btnBuy;
	public GameObject btnUse;
	public GameObject btnUnUse;

	public ItemDataController.BuffItemData buffItemData;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString itemID;

	// The icon, name and description are looked up by the item ID, as for the other items.
	public void Set(string itemID) {
		this.itemID = itemID;
		buffItemData = Singleton<ItemDataController>.Instance.GetBuffItemDataByID(itemID);
		itemIcon.sprite = Resources.Load<Sprite>(itemID + "_Icon");
		txtName.text = I2.Loc.ScriptLocalization.Get("Items/" + itemID + "_Name");
		txtQuantity.text = buffItemData.Quantity.ToString();

		string desc = I2.Loc.ScriptLocalization.Get("Items/" + itemID + "_Des");
		if (buffItemData.Parameters != null && buffItemData.Parameters.Length > 0) {
			desc = desc.Replace("<parameter[0]>", buffItemData.Parameters[0].ToString());
		}
		txtDescription.text = desc;
		txtPrice.text = buffItemData.Price.ToString();
		txtQuantity.color = buffItemData.Quantity > 0 ? GameContrants.Colors.Green : GameContrants.Colors.Red;

		// One in use is spent at each match; it can be switched on only while some are left.
		btnUse.SetActive(!buffItemData.IsUsing && buffItemData.Quantity > 0);
		btnUnUse.SetActive(buffItemData.IsUsing);
	}

	public void BuyButtonOnClick() {
		if (Singleton<CurrencyController>.Instance.Gem >= buffItemData.Price) {
			Singleton<AudioController>.Instance.PlaySound("snd_buy");
			Singleton<ItemDataController>.Instance.BuyBuffItem(buffItemData.ID);
			Set(itemID);
		} else {
			DialogController.Show("NotEnoughCurrencyDialog", new string[]{CurrencyController.GEMCODE});
		}
	}

	public void UseButtonOnClick() {
		if (buffItemData.Quantity <= 0) {
			return;
		}
		Singleton<AudioController>.Instance.PlaySound("snd_equiped");
		Singleton<ItemDataController>.Instance.UseItem(buffItemData.ID);
		Set(itemID);
	}

	public void UnUseButtonOnClick() {
		Singleton<ItemDataController>.Instance.UnUseItem(buffItemData.ID);
		Set(itemID);
	}
}
