/*
 * Shows one gold pack for sale and, on purchase, trades gems for gold: the pack's Price is charged
 * in gems and its Value is credited as gold.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoldPackItem : MonoBehaviour 
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image goldPackIcon;
		public Text packName;
		public Text goldValue;
		public Text price;
	}
	public AssignObjects assignObjects = new AssignObjects();

	CurrencyController.CurrencyPack currencyPack;
	public CurrencyController.CurrencyPack goldPack;

	#region Main Methods
	public void Set(CurrencyController.CurrencyPack goldPack)
	{
		this.goldPack = goldPack;

		// The icon sprite is loaded from Resources under the pack's ID.
		assignObjects.goldPackIcon.sprite = Resources.Load<Sprite>(goldPack.ID);
		assignObjects.packName.text = goldPack.DisplayName;
		assignObjects.goldValue.text = goldPack.Value.ToString();
		assignObjects.price.text = goldPack.Price.ToString();
	}

	public void OnBuyClick()
	{
		if (Singleton<CurrencyController>.Instance.Gem >= goldPack.Price)
		{
			Singleton<AudioController>.Instance.PlaySound("snd_buy");

			Singleton<CurrencyController>.Instance.Gold += goldPack.Value;

			Singleton<CurrencyController>.Instance.Gem -= int.Parse(goldPack.Price.ToString());
		}
		else
		{
			// With too few gems nothing is charged, and the dialog is given the gem currency code.
			DialogController.Show("NotEnoughCurrencyDialog", new string[] {CurrencyController.GEMCODE});
		}
	}
	#endregion
}
