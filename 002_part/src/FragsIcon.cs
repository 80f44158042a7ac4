/*
 * Fills a fragment icon from an item ID whose underscore-separated parts carry a category word, a
 * key and a number. IDs containing "Gun" are looked up in the gun data, and IDs containing "Sword"
 * or "Axe" in the second-weapon data. The icon sprite, a tiered background and optional detail
 * texts are taken from that lookup. Any other ID only records the ID and applies the scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ExtensionPlugins;
using CodeStage.AntiCheat.ObscuredTypes;

public class FragsIcon : MonoBehaviour
{
	ObscuredString itemID;

	[Serializable]
	public class AssignObjects
	{
		public Text fragsName;
		public Text quantity;
		public Text total;
		public Image itemIcon;
		public Image bg;
	}
	public AssignObjects assignObjects = new AssignObjects();

	void Awake ()
	{
	}

	/// <summary>
	/// A uniform scale is applied on every call, whatever the ID. showDetail and quantity only
	/// affect the three detail texts.
	/// </summary>
	public void Set(string itemID, bool showDetail = false, int quantity = 1, float scale = 1)
	{
		this.itemID = itemID;
		transform.localScale = new Vector3(scale, scale, scale);

		// "Gun" is tested first, so an ID that also contains "Sword" or "Axe" still takes the gun
		// branch.
		if (itemID.Contains("Gun"))
		{
			// Parts 1 and 2 of the ID are rejoined with "_" to form the gun lookup key. The same
			// key plus "_Icon" names the icon sprite resource.
			string idStringFormatted = itemID.Split('_')[1] + "_" + itemID.Split('_')[2];
			var gunData = Singleton<GunDataController>.Instance.GetGunDataByID(idStringFormatted);

			assignObjects.itemIcon.sprite = Resources.Load<Sprite>(itemID.Split('_')[1] + "_" + itemID.Split('_')[2] + "_Icon");
			// Every four gun numbers share one background tier. For example, number 6 gives index
			// 5, then 5 / 4 = 1, which loads "bg_square_icon_2". Numbers 1 to 4 give tier 0 both
			// through the guard and through the integer division.
			int index = int.Parse(itemID.Split('_')[2]) - 1;
			int indexBg = 0;
			if (index >= 4)
			{
				indexBg = index / 4;
			}
			assignObjects.bg.sprite = Resources.Load<Sprite>("bg_square_icon_" + (indexBg + 1));
			
			if (showDetail)
			{
				assignObjects.fragsName.gameObject.SetActive(true);
				assignObjects.quantity.gameObject.SetActive(true);
				assignObjects.total.gameObject.SetActive(true);
				assignObjects.fragsName.text = gunData.Name + " Frags";
				assignObjects.quantity.text = "x" + quantity;
				// An unlocked gun shows only its fragment count. A locked gun shows count/price,
				// the fragments needed to unlock it.
				if (gunData.IsUnlocked)
				{
					assignObjects.total.text = "Total: " + gunData.Frags;
				}
				else
				{
					assignObjects.total.text = "Total: " + gunData.Frags + "/" + gunData.Price;
				}
			}
			else if (assignObjects.fragsName != null)
			{
				assignObjects.fragsName.gameObject.SetActive(false);
				assignObjects.quantity.gameObject.SetActive(false);
				assignObjects.total.gameObject.SetActive(false);
			}
		}
		else if (itemID.Contains("Sword") || itemID.Contains("Axe"))
		{
			string idStringFormatted = itemID.Split('_')[1] + "_" + itemID.Split('_')[2];
			var weaponData = Singleton<SecondWeaponDataController>.Instance.GetSecondWeaponDataByID(idStringFormatted);

			assignObjects.itemIcon.sprite = Resources.Load<Sprite>(itemID.Split('_')[1] + "_" + itemID.Split('_')[2] + "_Icon");
			// Swords and axes use tiers of two numbers instead of four. For example, number 5
			// gives index 4, then 4 / 2 = 2, which loads "bg_square_icon_3".
			int index = int.Parse(itemID.Split('_')[2]) - 1;
			int indexBg = 0;
			if (index >= 2)
			{
				indexBg = index / 2;
			}
			assignObjects.bg.sprite = Resources.Load<Sprite>("bg_square_icon_" + (indexBg + 1));

			if (showDetail)
			{
				assignObjects.fragsName.gameObject.SetActive(true);
				assignObjects.quantity.gameObject.SetActive(true);
				assignObjects.total.gameObject.SetActive(true);
				assignObjects.fragsName.text = weaponData.Name + " Frags";
				assignObjects.quantity.text = "x" + quantity;
				if (weaponData.IsUnlocked)
				{
					assignObjects.total.text = "Total: " + weaponData.Frags;
				}
				else
				{
					assignObjects.total.text = "Total: " + weaponData.Frags + "/" + weaponData.Price;
				}
			}
			else if (assignObjects.fragsName != null)
			{
				assignObjects.fragsName.gameObject.SetActive(false);
				assignObjects.quantity.gameObject.SetActive(false);
				assignObjects.total.gameObject.SetActive(false);
			}
		}
	}


}
