/*
 * Drives a gemstone slot or gemstone tile. SetInfo draws an empty slot styled for one gemstone
 * type. Set fills that slot with a specific gemstone's icon, level, quantity and upgrade alert.
 * Selection is exclusive across the scene: clicking one controller clears the highlight of every
 * GemstoneController it can find. RemoveGemstone takes the gemstone out of its slot in the data
 * controller and turns the view back into an empty slot of the same type.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ExtensionPlugins;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class GemstoneController : MonoBehaviour
{
	public GemstoneDataController.GemstoneData gemstoneData;
	public GemstoneDataController.GemstoneType gemstoneType;
	/// <summary>
	/// Callback given to the last SetInfo or Set. It is invoked with this controller after a click
	/// that is allowed to go through.
	/// </summary>
	Action<GemstoneController> onClick;

	ObscuredBool enableInteractive = true;
	/// <summary>
	/// True only while a gemstone is assigned through Set. RemoveGemstone does nothing while it is
	/// false.
	/// </summary>
	public ObscuredBool isSet = false;

	public ObscuredString gemstoneID;

	[System.Serializable]
	public class AssignObjects
	{
		public GameObject imageRoot;
		
		public Image bg;
		public Image bgSelected;
		public Image mainIcon;
		
		public GameObject levelRoot;
		public Text levelGemstoneMain;
		public Text levelGemstoneExtraAttack;
		public Text levelGemstoneExtraBase;
		
		public Text quantity;
		
		public GameObject upgradeableAlert;
		
		[HideInInspector]
		public Text levelTextUsing;
	}
	public AssignObjects assignObjects = new AssignObjects();

	/// <summary>
	/// Resets the view to an empty slot: level, highlight, icon, quantity and alert are hidden.
	/// Then the type decides scale, background sprites and which of the three level texts becomes
	/// levelTextUsing. Main slots are drawn 10% larger than the two extra types.
	/// </summary>
	public void SetInfo (GemstoneDataController.GemstoneType gemstoneType, bool enableInteractive = true, Action<GemstoneController> onClick = null)
	{
		this.gemstoneType = gemstoneType;
		this.enableInteractive = enableInteractive;
		this.onClick = onClick;
		
		assignObjects.levelRoot.gameObject.SetActive(false);
		assignObjects.bgSelected.gameObject.SetActive(false);
		assignObjects.mainIcon.gameObject.SetActive(false);
		assignObjects.levelGemstoneMain.gameObject.SetActive(false);
		assignObjects.levelGemstoneExtraBase.gameObject.SetActive(false);
		assignObjects.levelGemstoneExtraAttack.gameObject.SetActive(false);
		
		assignObjects.quantity.gameObject.SetActive(false);
		
		assignObjects.upgradeableAlert.SetActive(false);
		
		if (gemstoneType == GemstoneDataController.GemstoneType.Main)
		{
			assignObjects.imageRoot.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			assignObjects.levelTextUsing = assignObjects.levelGemstoneMain;
			assignObjects.bg.sprite = Resources.Load<Sprite>("Gemstone_Main_BG");
			assignObjects.bgSelected.sprite = Resources.Load<Sprite>("Gemstone_Main_BG_Selected");
			assignObjects.levelGemstoneMain.gameObject.SetActive(true);
		}
		else if (gemstoneType == GemstoneDataController.GemstoneType.ExtraAttack)
		{
			assignObjects.imageRoot.transform.localScale = new Vector3(1f, 1f, 1f);
			assignObjects.levelTextUsing = assignObjects.levelGemstoneExtraAttack;
			assignObjects.bg.sprite = Resources.Load<Sprite>("Gemstone_ExtraAttack_BG");
			assignObjects.bgSelected.sprite = Resources.Load<Sprite>("Gemstone_ExtraAttack_BG_Selected");
			assignObjects.levelGemstoneExtraAttack.gameObject.SetActive(true);
		}
		else if (gemstoneType == GemstoneDataController.GemstoneType.ExtraBase)
		{
			assignObjects.imageRoot.transform.localScale = new Vector3(1f, 1f, 1f);
			assignObjects.levelTextUsing = assignObjects.levelGemstoneExtraBase;
			assignObjects.bg.sprite = Resources.Load<Sprite>("Gemstone_ExtraBase_BG");
			assignObjects.bgSelected.sprite = Resources.Load<Sprite>("Gemstone_ExtraBase_BG_Selected");
			assignObjects.levelGemstoneExtraBase.gameObject.SetActive(true);
		}

		// A non-interactive slot also hides its background, not just its button handling.
		assignObjects.bg.gameObject.SetActive(enableInteractive);
		GetComponent<ButtonController>().enabled = enableInteractive;
	}

	public void Set(
		GemstoneDataController.GemstoneData gemstoneData, 
		bool enableInteractive = true, 
		bool showQuantity = false, 
		bool showAlertIfCanUpgrade = false, 
		Action<GemstoneController> onClick = null)
	{
		isSet = true;
		this.gemstoneData = gemstoneData;
		this.enableInteractive = enableInteractive;
		gemstoneType = gemstoneData.Type;
		this.onClick = onClick;

		// Set relies on SetInfo to choose levelTextUsing from the gemstone's type before the level
		// is written into it.
		SetInfo(gemstoneType, enableInteractive, onClick);
		assignObjects.mainIcon.sprite = Resources.Load<Sprite>(gemstoneData.BaseID);
		assignObjects.mainIcon.gameObject.SetActive(true);

		assignObjects.bgSelected.gameObject.SetActive(false);

		assignObjects.levelTextUsing.text = gemstoneData.Level.ToString();
		assignObjects.levelRoot.SetActive(true);

		assignObjects.quantity.gameObject.SetActive(showQuantity);
		assignObjects.quantity.text = "x" + gemstoneData.Quantity;
		
		assignObjects.bg.gameObject.SetActive(enableInteractive);
		GetComponent<ButtonController>().enabled = enableInteractive;
		
		if (showAlertIfCanUpgrade)
		{
			// The alert appears when the owned quantity covers the next upgrade's price, so 5
			// copies against a price of 4 show it, and 3 do not.
			if (gemstoneData.Quantity >= gemstoneData.PriceForNextUpgrade)
			{
				assignObjects.upgradeableAlert.SetActive(true);
			}
			else
			{
				assignObjects.upgradeableAlert.SetActive(false);
			}
		}
		else
		{
			assignObjects.upgradeableAlert.SetActive(false);
		}
	}

	public void OnClick()
	{
		if (enableInteractive == false)
		{
			return;
		}
		// Any of the three slot-selection tutorial steps that is showing is hidden, and then the
		// select-gemstone step is offered.
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_SelectGemstoneSlotToSet_Main, true, false);
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_SelectGemstoneSlotToSet_ExtraAttack, true, false);
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_SelectGemstoneSlotToSet_ExtraBase, true, false);

		TutorialController.CheckAndShowTutorial(TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet);

		Selected();

		if (onClick != null)
		{
			onClick(this);
		}
	}
	
	public void Selected ()
	{
		// Every GemstoneController in the scene is deselected first, this one included, and only
		// then is this one highlighted.
		foreach (var item in FindObjectsOfType<GemstoneController>())
		{
			item.Deselected ();
		}
		
		assignObjects.bgSelected.gameObject.SetActive(true);
	}
	
	public void Deselected ()
	{
		// The null check lets Deselected skip controllers whose highlight image is not assigned.
		if (assignObjects.bgSelected != null)
		{
			assignObjects.bgSelected.gameObject.SetActive(false);
		}
	}

	public void RemoveGemstone()
	{
		if (isSet == false)
		{
			return;
		}
		// The slot is cleared by the gemstone's ID before the local reference is dropped. The view
		// is then rebuilt as an interactive empty slot that keeps its type and click callback.
		Singleton<GemstoneDataController>.Instance.RemoveGemstoneFromSlot(gemstoneData.ID);
		gemstoneData = null;
		isSet = false;
		SetInfo(gemstoneType, true, onClick);
	}
}
