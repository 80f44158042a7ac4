using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using I2.Loc;

// The menu's gemstone page: the slots with the gems set in them, the gems owned, setting, removing and upgrading gems.
public class GemstoneDialog : MonoBehaviour
{
	[Serializable]
	public class AssignObjects
	{
		public GameObject gemstonePage;
		public GameObject mainSlotsRoot;
		public GameObject extraAttackSlotsRoot;
		public GameObject extraBaseSlotsRoot;
		public GameObject listGemstoneRoot;
		public GameObject emptyListAlert;

		public GameObject detailRoot;
		public GameObject gemstoneDetail;
		public GameObject upgradeButton;
		public Text upgradePrice;
		public GameObject removeButton;

		public Text totalScore;
		public Text totalValues;
	}

	[Serializable]
	public class Alerts
	{
		public GameObject getGemstoneAlert;
		public GameObject upgradeGemstoneAlert;
	}

	public AssignObjects assignObjects = new AssignObjects();
	public Alerts alerts = new Alerts();

	// The type of each slot; a gem set in slot i has Slot == i.
	public GemstoneDataController.GemstoneType[] slotTypes = new GemstoneDataController.GemstoneType[]
	{
		GemstoneDataController.GemstoneType.Main,
		GemstoneDataController.GemstoneType.ExtraAttack,
		GemstoneDataController.GemstoneType.ExtraAttack,
		GemstoneDataController.GemstoneType.ExtraBase,
		GemstoneDataController.GemstoneType.ExtraBase
	};

	/// <summary>
	/// Paths under Resources for the slot and list item prefabs.
	/// </summary>
	const string GEMSTONESLOTPATH = "GemstoneDialog/GemstoneController";
	const string GEMSTONEITEMPATH = "GemstoneDialog/GemstoneInDetailController";

	Animator animator;
	List<GemstoneController> slots = new List<GemstoneController>();
	/// <summary>
	/// -1 while no slot is selected.
	/// </summary>
	int selectedSlotIndex = -1;
	GemstoneDataController.GemstoneData selectedGemstone;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void Show()
	{
		// The menu's pointer at this page ends here; CheckTutorial shows the page's own step.
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_ShowGemstonePanel)
		{
			TutorialController.HideCurrentTutorial();
		}
		ShowGemstonePage();
		CheckAlert();
		PlayAnimation("Show");
		// The tutorial check waits 0.4 s after the show starts.
		this.WaitAndDo(0.4f, CheckTutorial);
	}

	public void Close()
	{
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_BackToHomeMenuFromGemstonePanel);
		PlayAnimation("Close");
		// Back home, the menu moves a new player on to the next step.
		this.WaitAndDo(0.7f, () =>
		{
			// Runs only while a menu is in the scene.
			if (FindObjectOfType<UIMenuController>() != null)
			{
				UIMenuController.CheckTutorial();
			}
		});
	}

	public void ShowGetGemstonePanel()
	{
		FindObjectOfType<GetGemstonePanel>().Show();
	}

	// Redraws the page from the data: slots, owned gems and totals, with nothing selected.
	public void ShowGemstonePage()
	{
		assignObjects.gemstonePage.SetActive(true);
		selectedSlotIndex = -1;
		selectedGemstone = null;
		SetSlots();
		SetListGemstone(null);
		SetDetail();
		SetTotals();
	}

	public void CheckAlert()
	{
		alerts.getGemstoneAlert.SetActive(Singleton<GemstoneDataController>.Instance.IsCanOpenAnyGemstoneChest());
		alerts.upgradeGemstoneAlert.SetActive(Singleton<GemstoneDataController>.Instance.IsCanUpgradeAnyGemstone());
	}

	// First the player gets a gem from a chest, then sets one into a free slot of its type.
	public void CheckTutorial()
	{
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_GetGemstone))
		{
			TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowGetGemstonePanel);
			return;
		}
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet))
		{
			// The first empty slot in slotTypes order that has an unset gem of its type gets the
			// step. E.g. with the main slot filled and an ExtraAttack gem owned, slot 1 shows the
			// ExtraAttack step.
			for (int i = 0; i < slotTypes.Length; i++)
			{
				if (GetGemstoneInSlot(i) == null
					&& Singleton<GemstoneDataController>.Instance.GetListGemstoneNotSetByType(slotTypes[i]).Count > 0)
				{
					TutorialController.Show(GetSelectSlotTutorialID(slotTypes[i]));
					return;
				}
			}
		}
	}

	TutorialDataController.TutorialID GetSelectSlotTutorialID(GemstoneDataController.GemstoneType type)
	{
		switch (type)
		{
			case GemstoneDataController.GemstoneType.ExtraAttack:
				return TutorialDataController.TutorialID.Tutorial_SelectGemstoneSlotToSet_ExtraAttack;
			case GemstoneDataController.GemstoneType.ExtraBase:
				return TutorialDataController.TutorialID.Tutorial_SelectGemstoneSlotToSet_ExtraBase;
			default:
				return TutorialDataController.TutorialID.Tutorial_SelectGemstoneSlotToSet_Main;
		}
	}

	void SetSlots()
	{
		slots.Clear();
		assignObjects.mainSlotsRoot.ClearAllChilds();
		assignObjects.extraAttackSlotsRoot.ClearAllChilds();
		assignObjects.extraBaseSlotsRoot.ClearAllChilds();
		GameObject pfSlot = Resources.Load<GameObject>(GEMSTONESLOTPATH);
		// Without the prefab, slots stays empty and SelectSlot ignores every index.
		if (pfSlot == null)
		{
			Debug.LogWarning("No prefab " + GEMSTONESLOTPATH);
			return;
		}
		for (int i = 0; i < slotTypes.Length; i++)
		{
			GemstoneController slot = GetSlotsRoot(slotTypes[i]).AddChild(pfSlot).GetComponent<GemstoneController>();
			// Added before the null check so slots[i] stays in line with slotTypes[i]; a slot
			// without a GemstoneController is a null entry that SelectSlot ignores.
			slots.Add(slot);
			if (slot == null)
			{
				continue;
			}
			GemstoneDataController.GemstoneData gemstoneInSlot = GetGemstoneInSlot(i);
			if (gemstoneInSlot != null)
			{
				slot.Set(gemstoneInSlot, true, false, false, OnSlotClick);
			}
			else
			{
				slot.SetInfo(slotTypes[i], true, OnSlotClick);
			}
		}
	}

	GameObject GetSlotsRoot(GemstoneDataController.GemstoneType type)
	{
		switch (type)
		{
			case GemstoneDataController.GemstoneType.ExtraAttack:
				return assignObjects.extraAttackSlotsRoot;
			case GemstoneDataController.GemstoneType.ExtraBase:
				return assignObjects.extraBaseSlotsRoot;
			default:
				return assignObjects.mainSlotsRoot;
		}
	}

	GemstoneDataController.GemstoneData GetGemstoneInSlot(int slotIndex)
	{
		return Singleton<GemstoneDataController>.Instance.listGemstoneSet.Find(gemstone => (int)gemstone.Slot == slotIndex);
	}

	// With a slot type, only the unset gems that fit it; without one, every unset gem.
	void SetListGemstone(GemstoneDataController.GemstoneType? type)
	{
		assignObjects.listGemstoneRoot.ClearAllChilds();
		List<GemstoneDataController.GemstoneData> listGemstone = type.HasValue
			? Singleton<GemstoneDataController>.Instance.GetListGemstoneNotSetByType(type.Value)
			: Singleton<GemstoneDataController>.Instance.listGemstoneNotSet;
		// The alert is set before the prefab check, so it holds even when no items can be built.
		assignObjects.emptyListAlert.SetActive(listGemstone.Count == 0);

		GameObject pfItem = Resources.Load<GameObject>(GEMSTONEITEMPATH);
		if (pfItem == null)
		{
			Debug.LogWarning("No prefab " + GEMSTONEITEMPATH);
			return;
		}
		foreach (GemstoneDataController.GemstoneData gemstoneData in listGemstone)
		{
			GemstoneInDetailController item = assignObjects.listGemstoneRoot.AddChild(pfItem).GetComponent<GemstoneInDetailController>();
			if (item != null)
			{
				item.Set(gemstoneData, true, OnListGemstoneClick);
			}
		}
	}

	// The selected slot's gem, or the selected owned gem, with what can be done to it.
	void SetDetail()
	{
		GemstoneDataController.GemstoneData gemstoneData = selectedGemstone;
		if (gemstoneData == null)
		{
			assignObjects.detailRoot.SetActive(false);
			return;
		}
		assignObjects.detailRoot.SetActive(true);
		GemstoneInDetailController detail = assignObjects.gemstoneDetail.GetComponent<GemstoneInDetailController>();
		if (detail != null)
		{
			detail.Set(gemstoneData, false);
		}

		// Slot -1 means the gem is not set in any slot.
		bool isSet = (int)gemstoneData.Slot != -1;
		assignObjects.removeButton.SetActive(isSet);
		// Only an unset stack can be upgraded: it spends copies of the gem, up to the highest level.
		bool isMaxLevel = (int)gemstoneData.Level >= (int)Singleton<GemstoneDataController>.Instance.baseData.MaxLevelGemstone;
		assignObjects.upgradeButton.SetActive(!isSet && !isMaxLevel);
		// When copies are short, the button stays visible but its ButtonController is off; e.g. 2
		// of 3 shows "2/3".
		SetButtonEnabled(assignObjects.upgradeButton, (int)gemstoneData.Quantity >= (int)gemstoneData.PriceForNextUpgrade);
		// The text is set even when the button is hidden.
		assignObjects.upgradePrice.text = gemstoneData.Quantity + "/" + gemstoneData.PriceForNextUpgrade;
	}

	void SetTotals()
	{
		GemstoneDataController gemstoneDataController = Singleton<GemstoneDataController>.Instance;
		assignObjects.totalScore.text = gemstoneDataController.GetTotalScore().ToString();

		GemstoneDataController.TotalValuesGet total = gemstoneDataController.totalValuesGet;
		List<string> lines = new List<string>();
		AddTotalLine(lines, "Damage", total.Damage, "%");
		AddTotalLine(lines, "Attack Speed", total.AttackSpeed, "%");
		AddTotalLine(lines, "Accuracy", total.Accuracy, "%");
		AddTotalLine(lines, "Critical", total.Critical, string.Empty);
		AddTotalLine(lines, "Health", total.Health, "%");
		AddTotalLine(lines, "Armor", total.Armor, "%");
		AddTotalLine(lines, "Move Speed", total.MoveSpeed, "%");
		AddTotalLine(lines, "Dodge", total.Dodge, string.Empty);
		assignObjects.totalValues.text = string.Join("\n", lines.ToArray());
	}

	void AddTotalLine(List<string> lines, string title, float value, string unit)
	{
		if (value > 0)
		{
			// Rounded to two places, e.g. 3.14159 shows "+3.14"; Critical and Dodge are passed
			// with no unit.
			lines.Add(ScriptLocalization.Get(title) + " <color=" + GameContrants.Colors.Green_Hex + ">+" + Math.Round(value, 2) + unit + "</color>");
		}
	}

	void OnSlotClick(GemstoneController slot)
	{
		// IndexOf gives -1 for a slot not in this list, which SelectSlot ignores.
		SelectSlot(slots.IndexOf(slot));
	}

	void SelectSlot(int slotIndex)
	{
		if (slotIndex < 0 || slotIndex >= slots.Count || slots[slotIndex] == null)
		{
			return;
		}
		selectedSlotIndex = slotIndex;
		slots[slotIndex].Selected();
		// An empty slot leaves selectedGemstone null, which hides the detail.
		selectedGemstone = GetGemstoneInSlot(slotIndex);
		SetListGemstone(slotTypes[slotIndex]);
		SetDetail();
	}

	// With a slot selected a gem of its type goes into it; otherwise the gem is shown in detail.
	void OnListGemstoneClick(GemstoneInDetailController item)
	{
		// A gem of another type, or a click with no slot selected, only shows its detail.
		if (selectedSlotIndex != -1 && item.gemstoneData.Type == slotTypes[selectedSlotIndex])
		{
			SetGemstoneToSelectedSlot(item.gemstoneData.ID);
		}
		else
		{
			selectedGemstone = item.gemstoneData;
			SetDetail();
		}
	}

	void SetGemstoneToSelectedSlot(string gemstoneID)
	{
		// Kept because ShowGemstonePage resets selectedSlotIndex to -1; SelectSlot then selects
		// the same slot again.
		int slotIndex = selectedSlotIndex;
		GemstoneDataController gemstoneDataController = Singleton<GemstoneDataController>.Instance;
		// A gem already in the slot goes back to the owned gems first, so its stack is read again after.
		GemstoneDataController.GemstoneData gemstoneInSlot = GetGemstoneInSlot(slotIndex);
		if (gemstoneInSlot != null)
		{
			gemstoneDataController.RemoveGemstoneFromSlot(gemstoneInSlot.ID);
		}
		// The gem is looked up by ID after the removal; if none is found, the slot is left empty.
		GemstoneDataController.GemstoneData gemstoneData = gemstoneDataController.GetGemstoneData(gemstoneID);
		if (gemstoneData != null)
		{
			gemstoneDataController.SetGemstoneToSlot(gemstoneData, slotIndex);
			Singleton<AudioController>.Instance.PlaySound("snd_equiped");
		}
		ShowGemstonePage();
		SelectSlot(slotIndex);
		CheckAlert();
	}

	public void RemoveSelectedGemstone()
	{
		if (selectedSlotIndex == -1 || GetGemstoneInSlot(selectedSlotIndex) == null)
		{
			return;
		}
		// Kept because ShowGemstonePage resets the selection.
		int slotIndex = selectedSlotIndex;
		Singleton<GemstoneDataController>.Instance.RemoveGemstoneFromSlot(GetGemstoneInSlot(slotIndex).ID);
		ShowGemstonePage();
		SelectSlot(slotIndex);
		CheckAlert();
	}

	public void UpgradeSelectedGemstone()
	{
		// The same conditions SetDetail shows the button under, so no route can upgrade a set,
		// maxed or short stack.
		if (selectedGemstone == null || (int)selectedGemstone.Slot != -1
			|| (int)selectedGemstone.Level >= (int)Singleton<GemstoneDataController>.Instance.baseData.MaxLevelGemstone
			|| (int)selectedGemstone.Quantity < (int)selectedGemstone.PriceForNextUpgrade)
		{
			return;
		}
		string newGemstoneID = Singleton<GemstoneDataController>.Instance.UpgradeGemstone(selectedGemstone.ID);
		// A string.Empty result leaves the page unchanged and plays no sound.
		if (newGemstoneID == string.Empty)
		{
			return;
		}
		Singleton<AudioController>.Instance.PlaySound("snd_upgraded");
		// The redraw clears both selections; only the upgraded gem is selected again, with no
		// slot.
		ShowGemstonePage();
		selectedGemstone = Singleton<GemstoneDataController>.Instance.GetGemstoneData(newGemstoneID);
		SetDetail();
		CheckAlert();
	}

	void SetButtonEnabled(GameObject button, bool isEnabled)
	{
		ButtonController buttonController = button.GetComponent<ButtonController>();
		if (buttonController != null)
		{
			buttonController.enabled = isEnabled;
		}
	}

	void PlayAnimation(string stateName)
	{
		if (animator != null)
		{
			// The animator is enabled before each play, so a disabled one still plays.
			animator.enabled = true;
			animator.Play(stateName);
		}
	}
}
