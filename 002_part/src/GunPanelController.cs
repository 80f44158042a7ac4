/*
 * Drives the gun selection panel: it builds a scrolling list of guns with unlocked ones first,
 * shows details for the selected gun, and handles buying, equipping and breakthrough upgrades.
 * SetSelectedGun is the hub that most actions end in. It moves the highlight, swaps the 3D gun
 * model in the menu's show root, redraws the detail area, sets a new scroll target for Update to
 * slide toward, and refreshes the alert badges. currentGunData, currentGunID and
 * currentSelectedGunItemIndex are the shared selection state that every handler reads. Awake must
 * run before Set, because Set relies on the cached grid and item prefab.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GunPanelController : MonoBehaviour
{
	/// <summary>
	/// Scene references for the detail area of the selected gun. SetGunDetailInfo switches these on
	/// and off according to whether the gun is locked and how far its breakthrough has gone.
	/// </summary>
	[Serializable]
	public class GunDetailInfoObjects
	{
		/// <summary>
		/// For an unlocked gun, the breakthrough button shows together with either equip or
		/// equipped. For a locked gun, buy is the only one of these that shows.
		/// </summary>
		[Serializable]
		public class Buttons
		{
			public GameObject btnBuy;

			public GameObject btnEquip;

			public GameObject btnEquiped;

			public GameObject btnBreakthrough;

			public GameObject btnMaxLevel;

			public GameObject fragsRequire;

			public GameObject max;
		}

		public Text txtGunName;

		public GameObject goValuesRoot;

		public GameObject pfvalueItem;

		public Text txtBreakthroughTimes;

		public FragsRequire fragsRequireToUnlock;

		public FragsRequire fragsRequireToBreakthrough;

		public Text txtUnlockAtLevelAlert;

		public Text txtUnlockAtLevelVale;

		public GameObject blackPanel;

		public Buttons buttons = new Buttons();
	}

	/// <summary>
	/// Badge objects that CheckAlert turns on or off each time the selection changes or the data
	/// changes.
	/// </summary>
	[Serializable]
	public class Alerts
	{
		public GameObject getFreeFragsAlert;

		public GameObject breakthroughAlert;

		public GameObject unlockGunAlert;
	}

	public GameObject main;

	private GameObject listGunsGrid;

	private GameObject pfListGunItem;

	private GameObject currentSelectedGunItem;

	/// <summary>
	/// Position of the selected item in listGunItemsByIndex. NextGun and PrevGun keep it within 0
	/// to Count-1.
	/// </summary>
	private int currentSelectedGunItemIndex;

	public ObscuredString currentGunID;

	public GunDataController.GunData currentGunData;

	public GunDataController.GunData gunDataBeforeBreakthrough;

	public GunDetailInfoObjects gunDetailInfoObjects;

	public GameObject goStatus;

	public Text txtStatus;

	public Color[] colorsTitleOfValue;

	private ObscuredInt buyPrice;

	private ObscuredInt upgradePrice;

	public Alerts alerts = new Alerts();

	public Animator animator;

	/// <summary>
	/// Keyed by gun ID. Holds the same GameObjects as listGunItemsByIndex, and SetListGuns rebuilds
	/// both together.
	/// </summary>
	private Dictionary<string, GameObject> listGunItems = new Dictionary<string, GameObject>();

	private Dictionary<int, GameObject> listGunItemsByIndex = new Dictionary<int, GameObject>();

	/// <summary>
	/// Anchored x that Update slides the grid toward while selectChanged is true.
	/// </summary>
	private float newListGunGridPositionX;

	private bool selectChanged;

	/// <summary>
	/// Grid x captured once in Awake. Every scroll target is computed as an offset from it.
	/// </summary>
	private float firstListGunGridPositionX;

	private void Awake()
	{
		// Cached here because Start calls Set, and SetListGuns needs both the grid and the item
		// prefab to be ready.
		listGunsGrid = Extension.GetChildByName(base.gameObject, "ListGunsGrid", false);
		pfListGunItem = Resources.Load<GameObject>("GunPanel/ListGunItem");
		animator = GetComponent<Animator>();
		gunDetailInfoObjects.blackPanel.SetActive(false);
		firstListGunGridPositionX = listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x;
		newListGunGridPositionX = firstListGunGridPositionX;
	}

	private void Start()
	{
		Set();
		// The animator and main content stay off until Show turns the animator back on and plays
		// the show clip.
		GetComponent<Animator>().enabled = false;
		main.SetActive(false);
	}

	public void Set(bool isBegin = true)
	{
		SetListGuns();
		// When isBegin is true, the character's equipped gun is selected. When it is false,
		// currentGunID is selected again after the list has been rebuilt.
		string gunID = !isBegin ? ((string)currentGunID) : ((string)Singleton<CharacterDataController>.Instance.currentCharacterData.EquippedGunID);
		SetSelectedGun(gunID);
		SetStatus(string.Empty);
	}

	private void Update()
	{
		if (selectChanged)
		{
			// Slides the grid at 1000 units per second toward the target and snaps to it once it
			// passes. Example: x 0, target -265, deltaTime 0.02 gives 20 units per frame, so it
			// lands on the target after about 14 frames.
			if (listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x > newListGunGridPositionX)
			{
				listGunsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x - 1000f * Time.deltaTime, listGunsGrid.GetComponent<RectTransform>().anchoredPosition.y);
				if (listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x <= newListGunGridPositionX)
				{
					listGunsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(newListGunGridPositionX, listGunsGrid.GetComponent<RectTransform>().anchoredPosition.y);
					selectChanged = false;
				}
			}
			else
			{
				if (listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x < newListGunGridPositionX)
				{
					listGunsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x + 1000f * Time.deltaTime, listGunsGrid.GetComponent<RectTransform>().anchoredPosition.y);
					if (listGunsGrid.GetComponent<RectTransform>().anchoredPosition.x >= newListGunGridPositionX)
					{
						listGunsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(newListGunGridPositionX, listGunsGrid.GetComponent<RectTransform>().anchoredPosition.y);
						selectChanged = false;
					}
				}
			}
		}
	}

	private void AssignObjects()
	{
	}

	public void Show()
	{
		animator.enabled = true;
		animator.Play("Show");
	}

	public void Hide()
	{
		animator.enabled = true;
		animator.Play("GunToHome");
	}

	public void CheckTutorial()
	{
		// The checks run in order and only the first pending tutorial is shown. Both the upgrade
		// case and the breakthrough case show Tutorial_SelectGun.
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeGun))
		{
			TutorialController.Show(TutorialDataController.TutorialID.Tutorial_SelectGun, -1f, -1f);
			return;
		}
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_GetGunFrags))
		{
			TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowGetGunFrags, -1f, -1f);
			return;
		}
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughGun))
		{
			TutorialController.Show(TutorialDataController.TutorialID.Tutorial_SelectGun, -1f, -1f);
		}
	}

	public void CheckAlert()
	{
		// Both gun badges are cleared first, so each turns on only if its condition below is met.
		// The free-frags badge is set on every call.
		alerts.breakthroughAlert.SetActive(false);
		alerts.unlockGunAlert.SetActive(false);
		if (Singleton<GunDataController>.Instance.IsCanOpenAnyFragsBox())
		{
			alerts.getFreeFragsAlert.SetActive(true);
		}
		else
		{
			alerts.getFreeFragsAlert.SetActive(false);
		}
		if (currentGunData != null)
		{
			if (!currentGunData.IsUnlocked)
			{
				if ((int)currentGunData.Frags >= (int)currentGunData.Price)
				{
					alerts.unlockGunAlert.SetActive(true);
				}
			}
			else
			{
				ObscuredInt frags = currentGunData.Frags;
				ObscuredInt priceBreakthrough = Singleton<GunDataController>.Instance.GetPriceBreakthrough(currentGunID);
				if ((int)frags >= (int)priceBreakthrough)
				{
					alerts.breakthroughAlert.SetActive(true);
				}
			}
			// A MaxBreakthroughTimes of -1 is treated as no cap. Example: with a cap of 5 and
			// BreakthroughTimes of 5, the badge is hidden even when there are enough frags.
			if (alerts.breakthroughAlert.activeSelf && (int)Singleton<GunDataController>.Instance.baseData.MaxBreakthroughTimes != -1)
			{
				if ((int)currentGunData.BreakthroughTimes >= (int)Singleton<GunDataController>.Instance.baseData.MaxBreakthroughTimes)
				{
					alerts.breakthroughAlert.SetActive(false);
				}
			}
		}
	}

	private void SetListGuns()
	{
		// Two passes over listGunData put unlocked guns first. The index carries over between the
		// passes, so the keys run 0..n-1 with no gaps. A duplicate gun ID would make Add throw.
		listGunItems.Clear();
		listGunItemsByIndex.Clear();
		listGunsGrid.ClearAllChilds();
		int index = 0;
		foreach (GunDataController.GunData gunData in Singleton<GunDataController>.Instance.listGunData)
		{
			if (gunData.IsUnlocked)
			{
				GameObject gunItem = listGunsGrid.AddChild(pfListGunItem, -1f);
				gunItem.GetComponent<ListGunItem>().Set(gunData.ID);
				listGunItems.Add(gunData.ID, gunItem);
				listGunItemsByIndex.Add(index, gunItem);
				index++;
			}
		}
		foreach (GunDataController.GunData gunData in Singleton<GunDataController>.Instance.listGunData)
		{
			if (!gunData.IsUnlocked)
			{
				GameObject gunItem = listGunsGrid.AddChild(pfListGunItem, -1f);
				// The extra false argument marks the item as locked. The first pass calls the
				// one-argument overload instead.
				gunItem.GetComponent<ListGunItem>().Set(gunData.ID, false);
				listGunItems.Add(gunData.ID, gunItem);
				listGunItemsByIndex.Add(index, gunItem);
				index++;
			}
		}
	}

	public void SetSelectedGun(string gunID)
	{
		// Clears every highlight before setting the new one, so at most one item is ever
		// highlighted.
		foreach (GameObject gunItem in listGunItems.Values)
		{
			gunItem.GetComponent<ListGunItem>().SetSelected(false);
		}
		// gunID has to be a key in listGunItems, otherwise the indexer throws
		// KeyNotFoundException.
		listGunItems[gunID].GetComponent<ListGunItem>().SetSelected(true);
		currentSelectedGunItem = listGunItems[gunID];
		// Reverse lookup from the item to its index. Both dictionaries hold the same objects, so a
		// match is always found here.
		currentSelectedGunItemIndex = listGunItemsByIndex.FirstOrDefault((KeyValuePair<int, GameObject> x) => x.Value == currentSelectedGunItem).Key;
		currentGunData = Singleton<GunDataController>.Instance.GetGunDataByID(gunID);
		currentGunID = gunID;
		// Removes the previous gun model before loading the prefab named by the gun ID, then flags
		// the new model as shown in the menu.
		Singleton<UIMenuController>.Instance.assignObjects.showRoot.Gun.ShowingObjectRoot.ClearAllChilds();
		Singleton<UIMenuController>.Instance.assignObjects.showRoot.Gun.ShowingObjectRoot.AddChild(Resources.Load<GameObject>(gunID)).GetComponent<GunController>().isInMenu = true;
		SetGunDetailInfo();
		// The first two items need no scrolling. Example: index 5 gives stepCount 3, so the target
		// is firstX - 795. For index 0 or 1, the target is left unchanged.
		if (currentSelectedGunItemIndex >= 2)
		{
			int stepCount = currentSelectedGunItemIndex - 2;
			newListGunGridPositionX = firstListGunGridPositionX - 265 * stepCount;
			selectChanged = true;
		}
		CheckAlert();
	}

	public void NextGun()
	{
		// Stops at the last item. PrevGun stops at index 0 in the same way.
		if (currentSelectedGunItemIndex >= listGunItems.Count - 1)
		{
			return;
		}
		currentSelectedGunItemIndex++;
		SetSelectedGun(listGunItemsByIndex[currentSelectedGunItemIndex].GetComponent<ListGunItem>().gunID);
	}

	public void PrevGun()
	{
		if (currentSelectedGunItemIndex <= 0)
		{
			return;
		}
		currentSelectedGunItemIndex--;
		SetSelectedGun(listGunItemsByIndex[currentSelectedGunItemIndex].GetComponent<ListGunItem>().gunID);
	}

	private void ScrollViewFocusOnGun()
	{
	}

	public void SetGunDetailInfo()
	{
		buyPrice = currentGunData.Price;
		gunDetailInfoObjects.txtGunName.text = currentGunData.Name;
		gunDetailInfoObjects.txtBreakthroughTimes.text = "+" + currentGunData.BreakthroughTimes.ToString();
		// All five buttons are hidden first, so only the ones chosen below end up visible.
		// btnMaxLevel stays hidden on every path.
		gunDetailInfoObjects.buttons.btnBuy.SetActive(false);
		gunDetailInfoObjects.buttons.btnEquip.SetActive(false);
		gunDetailInfoObjects.buttons.btnBreakthrough.SetActive(false);
		gunDetailInfoObjects.buttons.btnEquiped.SetActive(false);
		gunDetailInfoObjects.buttons.btnMaxLevel.SetActive(false);
		if (currentGunData.IsUnlocked)
		{
			gunDetailInfoObjects.buttons.btnBuy.SetActive(false);
			gunDetailInfoObjects.buttons.btnBreakthrough.SetActive(true);
			gunDetailInfoObjects.txtUnlockAtLevelAlert.gameObject.SetActive(false);
			if (currentGunData.ID == Singleton<GunDataController>.Instance.dataOnServer.EquippedGunID)
			{
				gunDetailInfoObjects.buttons.btnEquiped.SetActive(true);
				gunDetailInfoObjects.buttons.btnEquip.SetActive(false);
			}
			else
			{
				gunDetailInfoObjects.buttons.btnEquiped.SetActive(false);
				gunDetailInfoObjects.buttons.btnEquip.SetActive(true);
			}
			ObscuredInt priceBreakthrough = Singleton<GunDataController>.Instance.GetPriceBreakthrough(currentGunData.ID);
			gunDetailInfoObjects.fragsRequireToBreakthrough.Set("GunFrags_" + (string)currentGunData.ID, currentGunData.Frags, priceBreakthrough);
		}
		else
		{
			gunDetailInfoObjects.buttons.btnBuy.SetActive(true);
			gunDetailInfoObjects.buttons.btnEquip.SetActive(false);
			gunDetailInfoObjects.buttons.btnBreakthrough.SetActive(false);
			gunDetailInfoObjects.buttons.btnEquiped.SetActive(false);
			// The level hint appears only while the character is below LevelRequire. It matches
			// the check that BuyGunButtonOnClick repeats.
			if ((int)Singleton<CharacterDataController>.Instance.currentCharacterData.Level < (int)currentGunData.LevelRequire)
			{
				gunDetailInfoObjects.txtUnlockAtLevelAlert.gameObject.SetActive(true);
				gunDetailInfoObjects.txtUnlockAtLevelVale.text = currentGunData.LevelRequire.ToString();
			}
			else
			{
				gunDetailInfoObjects.txtUnlockAtLevelAlert.gameObject.SetActive(false);
			}
			gunDetailInfoObjects.fragsRequireToUnlock.Set("GunFrags_" + (string)currentGunData.ID, currentGunData.Frags, currentGunData.Price);
		}
		// Rebuilds the stat rows each time: ValueType 0 to 3 in turn, then an Ability row with
		// index 4.
		gunDetailInfoObjects.goValuesRoot.ClearAllChilds();
		int row = 0;
		while (row < 4)
		{
			gunDetailInfoObjects.goValuesRoot.AddChild(gunDetailInfoObjects.pfvalueItem).GetComponent<GunValueItem>().Set((GunDataController.ValueType)row, currentGunData);
			row++;
		}
		gunDetailInfoObjects.goValuesRoot.AddChild(gunDetailInfoObjects.pfvalueItem).GetComponent<GunValueItem>().Set("Ability", currentGunData.Ability, currentGunData.OtherParameters, 4);
		// With no cap, breakthrough always stays clickable. Otherwise, reaching the cap disables
		// the button and shows the max marker in place of the frags cost.
		if ((int)Singleton<GunDataController>.Instance.baseData.MaxBreakthroughTimes == -1)
		{
			gunDetailInfoObjects.buttons.btnBreakthrough.GetComponent<ButtonController>().enabled = true;
			gunDetailInfoObjects.buttons.fragsRequire.SetActive(true);
			gunDetailInfoObjects.buttons.max.SetActive(false);
		}
		else
		{
			if ((int)currentGunData.BreakthroughTimes >= (int)Singleton<GunDataController>.Instance.baseData.MaxBreakthroughTimes)
			{
				gunDetailInfoObjects.buttons.btnBreakthrough.GetComponent<ButtonController>().enabled = false;
				gunDetailInfoObjects.buttons.fragsRequire.SetActive(false);
				gunDetailInfoObjects.buttons.max.SetActive(true);
			}
			else
			{
				gunDetailInfoObjects.buttons.btnBreakthrough.GetComponent<ButtonController>().enabled = true;
				gunDetailInfoObjects.buttons.fragsRequire.SetActive(true);
				gunDetailInfoObjects.buttons.max.SetActive(false);
			}
		}
	}

	public void BreakthroughGun()
	{
		// Hides the breakthrough tutorial before any early return, so it is cleared even when the
		// gun is already capped.
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_BreakthroughGun, true, true);
		if ((int)Singleton<GunDataController>.Instance.baseData.MaxBreakthroughTimes != -1)
		{
			if ((int)currentGunData.BreakthroughTimes >= (int)Singleton<GunDataController>.Instance.baseData.MaxBreakthroughTimes)
			{
				return;
			}
		}
		ObscuredInt priceBreakthrough = Singleton<GunDataController>.Instance.GetPriceBreakthrough(currentGunData.ID);
		if ((int)currentGunData.Frags >= (int)priceBreakthrough)
		{
			TouchController.BlockTouch(true);
			Singleton<UIMenuController>.Instance.assignObjects.animatorCamera.Play("GunToCenterGun");
			animator.Play("Hide");
			Singleton<UIMenuController>.Instance.ShowUI(false, UIMenuController.UIPart.Upper, true);
			// Keeps a copy of the gun data from before the upgrade in a public field, before
			// GunDataController changes it.
			gunDataBeforeBreakthrough = (GunDataController.GunData)currentGunData.CloneObject();
			// Timeline: after 0.6 s the black panel and charge effect start, after a further 1.6 s
			// the explosion plays and the details refresh, and 0.5 s later the completion dialog
			// opens. Touch stays blocked until that dialog closes.
			this.WaitAndDo(0.6f, delegate
			{
				gunDetailInfoObjects.blackPanel.SetActive(true);
				gunDetailInfoObjects.blackPanel.GetComponent<Animator>().Play("ShowBlackPanel");
				SetStatus(ScriptLocalization.Get("Upgrading"));
				GameObject rechargeEffect = EffectController.CreateEffect("Eff_UpgradeRecharge", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.Gun.EffectRoot, 1.2f);
				Singleton<AudioController>.Instance.PlaySound("snd_upgrading", -1f, true);
				this.WaitAndDo(1.6f, delegate
				{
					UnityEngine.Object.Destroy(rechargeEffect);
					Singleton<AudioController>.Instance.PlaySound("snd_breakthrough", -1f, true);
					EffectController.CreateEffect("Eff_UpgradeExplosion", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.Gun.EffectRoot, 0.9f);
					// By this point the upgrade applied at the end of the 0.6-second step has
					// taken effect, so the refresh shows the new BreakthroughTimes and frags.
					SetSelectedGun(currentGunData.ID);
					this.WaitAndDo(0.5f, delegate
					{
						SetStatus(string.Empty);
						DialogController.Show("BreakThroughGunCompletedDialog", null, null, false, 1f, false);
						// Closing the dialog undoes the setup from the start of the sequence: it
						// unblocks touch, moves the camera back, shows the panel, the upper UI and
						// the black panel exit.
						UnityEngine.Object.FindObjectOfType<BreakThroughGunCompletedDialog>().onCloseComplete = delegate
						{
							TouchController.BlockTouch(false);
							Singleton<UIMenuController>.Instance.assignObjects.animatorCamera.Play("CenterGunToGun");
							animator.Play("Show");
							Singleton<UIMenuController>.Instance.ShowUI(true, UIMenuController.UIPart.Upper, true);
							gunDetailInfoObjects.blackPanel.GetComponent<Animator>().Play("HideBlackPanel");
							this.WaitAndDo(0.7f, delegate
							{
								if (UIMenuController.CheckTutorial())
								{
									TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToHomeMenu);
								}
							});
						};
					});
				});
				// The data change runs inside the 0.6-second callback, after the nested timers are
				// scheduled. CheckAlert then re-evaluates the badges using the new frags count.
				Singleton<GunDataController>.Instance.BreakthroughGun(currentGunData.ID);
				CheckAlert();
			});
		}
		else
		{
			// When frags are short, confirming closes the alert and opens the panel for getting
			// gun frags.
			DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Not enough frags"), ScriptLocalization.Get("AlertDialog/Not enough frags content"), true, true, delegate
			{
				UnityEngine.Object.FindObjectOfType<ConfirmAlertDialog>().CloseImmediately();
				UnityEngine.Object.FindObjectOfType<GetGunFragsPanel>().Show();
			});
		}
	}

	public void BuyGunButtonOnClick()
	{
		// The level requirement is checked before frags, so a gun that is too high level shows the
		// level dialog even when there are enough frags.
		if ((int)currentGunData.LevelRequire > (int)Singleton<CharacterDataController>.Instance.currentCharacterData.Level)
		{
			DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Can not buy"), ScriptLocalization.Get("AlertDialog/Can not buy gun content"), true, false, null, null, "Ok", "No");
		}
		else
		{
			if ((int)currentGunData.Frags >= (int)currentGunData.Price)
			{
				Singleton<GunDataController>.Instance.BuyGun(currentGunData.ID);
				CheckAlert();
				// The list item is redrawn in its unlocked look but keeps its current position.
				// The unlocked-first ordering is only restored the next time SetListGuns runs.
				listGunItems[currentGunData.ID].GetComponent<ListGunItem>().Set(currentGunData.ID);
				EffectController.CreateEffect("Eff_Bought", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.Gun.EffectRoot, 1.3f);
				Singleton<AudioController>.Instance.PlaySound("snd_buy", -1f, true);
				SetSelectedGun(currentGunData.ID);
				this.WaitAndDo(0.5f, delegate
				{
					SetStatus(string.Empty);
					TouchController.BlockTouch(false);
					Singleton<UIMenuController>.Instance.SetCharacterShow();
					DialogController.Show("BuyGunCompleteDialog", new string[1]
					{
						currentGunData.ID
					}, null, true, 1.4f, false);
				});
			}
			else
			{
				DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Not enough frags"), ScriptLocalization.Get("AlertDialog/Not enough frags content"), true, true, delegate
				{
					UnityEngine.Object.FindObjectOfType<ConfirmAlertDialog>().CloseImmediately();
					UnityEngine.Object.FindObjectOfType<GetGunFragsPanel>().Show();
				});
			}
		}
	}

	public void EquipGunButtonOnClick()
	{
		// SetSelectedGun runs after EquipGun, so the equip and equipped buttons swap according to
		// the updated EquippedGunID.
		Singleton<AudioController>.Instance.PlaySound("snd_equiped", 1.5f, true);
		Singleton<GunDataController>.Instance.EquipGun(currentGunData.ID);
		SetSelectedGun(currentGunData.ID);
		Singleton<CharacterDataController>.Instance.SetData(true);
		Singleton<UIMenuController>.Instance.SetCharacterShow();
	}

	public void SetStatus(string text)
	{
		// Only an empty string hides the status. null does not equal string.Empty, so it shows the
		// object with null text.
		if (text == string.Empty)
		{
			goStatus.SetActive(false);
			return;
		}
		goStatus.SetActive(true);
		txtStatus.text = text;
	}
}
