/*
 * Shows a gemstone icon with a level label. Set shows one exact level in the text for the
 * gemstone's type. SetGemstoneLevelInRange hides those typed texts and shows a single label with a
 * level or a level range.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class GemstoneIcon : MonoBehaviour
{
	public ObscuredString gemstoneID;

	[Serializable]
	public class AssignObjects
	{
		public Image gemstoneIcon;
		public GameObject levelRoot;
		public Text levelGemstoneMain;
		public Text levelGemstoneExtraAttack;
		public Text levelGemstoneExtraBase;
		public Text levelNotIdentity;
		
		[HideInInspector]
		public Text levelTextUsing;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public void Set (string gemstoneID, int level)
	{
		this.gemstoneID = gemstoneID;
		assignObjects.levelRoot.SetActive(true);
		assignObjects.levelNotIdentity.gameObject.SetActive(false);
		
		assignObjects.levelGemstoneMain.gameObject.SetActive(false);
		assignObjects.levelGemstoneExtraBase.gameObject.SetActive(false);
		assignObjects.levelGemstoneExtraAttack.gameObject.SetActive(false);
		
		assignObjects.gemstoneIcon.sprite = Resources.Load<Sprite>(gemstoneID);
		
		// The type is the second underscore-separated part of the ID, parsed as a GemstoneType
		// name. Enum.Parse throws if that part is missing or is not a member name, so the ID must
		// have at least two parts.
		GemstoneDataController.GemstoneType gemstoneType = (GemstoneDataController.GemstoneType)Enum.Parse(typeof(GemstoneDataController.GemstoneType), gemstoneID.Split("_"[0])[1]);
		
		if (gemstoneType == GemstoneDataController.GemstoneType.Main)
		{
			assignObjects.levelTextUsing = assignObjects.levelGemstoneMain;
			assignObjects.levelGemstoneMain.gameObject.SetActive(true);
		}
		else if (gemstoneType == GemstoneDataController.GemstoneType.ExtraAttack)
		{
			assignObjects.levelTextUsing = assignObjects.levelGemstoneExtraAttack;
			assignObjects.levelGemstoneExtraAttack.gameObject.SetActive(true);
		}
		else if (gemstoneType == GemstoneDataController.GemstoneType.ExtraBase)
		{
			assignObjects.levelTextUsing = assignObjects.levelGemstoneExtraBase;
			assignObjects.levelGemstoneExtraBase.gameObject.SetActive(true);
		}
		
		// levelTextUsing is set only by the branches above, so it is only up to date when the
		// parsed type is Main, ExtraAttack or ExtraBase.
		assignObjects.levelTextUsing.text = level.ToString();
	}
	
	public void SetGemstoneLevelInRange(string gemstoneID, int minLevel, int maxLevel)
	{
		this.gemstoneID = gemstoneID;
		assignObjects.levelRoot.SetActive(false);
		assignObjects.levelNotIdentity.gameObject.SetActive(true);
		
		assignObjects.gemstoneIcon.sprite = Resources.Load<Sprite>(gemstoneID);
		
		// A range that is empty or reversed shows only the minimum. For example, min 3 and max 3
		// gives "Lv 3", min 5 and max 3 gives "Lv 5", and min 3 and max 5 gives "Lv 3-5".
		if (maxLevel <= minLevel)
		{
			assignObjects.levelNotIdentity.text = "Lv " + minLevel;
		}
		else
		{
			assignObjects.levelNotIdentity.text = "Lv " + minLevel + "-" + maxLevel;
		}
	}
}
