using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionPlugins;

// The shop, opened on the category named in parameters[0]: gem packs for money, gold packs, items and buff items for gems.
public class ShopDialog : DialogController
{
	public enum CategoryType
	{
		Gem,
		Gold,
		Items,
		BuffItems
	}

	[Serializable]
	public class AssignObjects
	{
		[Serializable]
		public class Tabs
		{
			public GameObject gem;
			public GameObject gold;
			public GameObject items;
			public GameObject buffItems;
		}

		public GameObject listRoot;
		public GameObject goButton;
		// Each tab's "selected" look.
		public Tabs selectedTabs = new Tabs();
	}
	public AssignObjects assignObjects = new AssignObjects();

	const string LISTCURRENCYPACKITEMPATH = "ShopDialog/ListCurrenyPackItem";
	const string GOLDPACKITEMPATH = "ShopDialog/GoldPackItem";
	const string ITEMITEMPATH = "ShopDialog/ItemItem";
	const string BUFFITEMITEMPATH = "ShopDialog/BuffItemItem";

	Action onGo;

	public override void OnShowDialog()
	{
		CategoryType category = CategoryType.Items;
		if (parameters != null && parameters.Length > 0)
		{
			Enum.TryParse(parameters[0], out category);
		}
		ShowGoButton(false);
		SetCategory(category);
	}

	// For the category tabs: the category's name, e.g. "Gold".
	public void CategoryButtonOnClick(string categoryName)
	{
		CategoryType category;
		if (Enum.TryParse(categoryName, out category))
		{
			SetCategory(category);
		}
	}

	public void SetCategory(CategoryType category)
	{
		assignObjects.selectedTabs.gem.SetActive(category == CategoryType.Gem);
		assignObjects.selectedTabs.gold.SetActive(category == CategoryType.Gold);
		assignObjects.selectedTabs.items.SetActive(category == CategoryType.Items);
		assignObjects.selectedTabs.buffItems.SetActive(category == CategoryType.BuffItems);

		assignObjects.listRoot.ClearAllChilds();
		switch (category)
		{
			case CategoryType.Gem:
				foreach (CurrencyController.CurrencyPack pack in GetCurrencyPacks(CurrencyController.GEMCODE))
				{
					ListCurrenyPackItem item = AddItem<ListCurrenyPackItem>(LISTCURRENCYPACKITEMPATH);
					if (item != null)
					{
						item.Set(pack);
					}
				}
				break;
			case CategoryType.Gold:
				foreach (CurrencyController.CurrencyPack pack in GetCurrencyPacks(CurrencyController.GOLDCODE))
				{
					GoldPackItem item = AddItem<GoldPackItem>(GOLDPACKITEMPATH);
					if (item != null)
					{
						item.Set(pack);
					}
				}
				break;
			case CategoryType.Items:
				foreach (ItemDataController.ItemData itemData in Singleton<ItemDataController>.Instance.listItem)
				{
					ItemItem item = AddItem<ItemItem>(ITEMITEMPATH);
					if (item != null)
					{
						item.Set(itemData.ID);
					}
				}
				break;
			case CategoryType.BuffItems:
				foreach (ItemDataController.BuffItemData buffItemData in Singleton<ItemDataController>.Instance.listBuffItem)
				{
					BuffItemItem item = AddItem<BuffItemItem>(BUFFITEMITEMPATH);
					if (item != null)
					{
						item.Set(buffItemData.ID);
					}
				}
				break;
		}
	}

	// Gem packs are bought with money in the store, gold packs with gems.
	List<CurrencyController.CurrencyPack> GetCurrencyPacks(string currencyCode)
	{
		return Singleton<CurrencyController>.Instance.baseData.ListCurrencyPack.FindAll(x => x.CurrencyCode == currencyCode);
	}

	T AddItem<T>(string prefabPath) where T : Component
	{
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			Debug.LogWarning("No prefab " + prefabPath);
			return null;
		}
		return assignObjects.listRoot.AddChild(prefab).GetComponent<T>();
	}

	// Before a zombie match the shop offers its buff items, and Go carries on to the match.
	public void ShowGoButton(bool isShow, Action onGo = null)
	{
		this.onGo = onGo;
		assignObjects.goButton.SetActive(isShow);
		// The zombie match tutorial points at Go until the player has started a match.
		if (isShow && !Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_FindTeamInZombieMatch))
		{
			TutorialController.Show(TutorialDataController.TutorialID.Tutorial_GoToMatch);
		}
	}

	public void GoButtonOnClick()
	{
		if (onGo != null)
		{
			onGo();
		}
	}
}
