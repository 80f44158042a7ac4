/*
 * Drives the secondary-weapon selection panel. It builds a horizontal list of item widgets from
 * the data controller's weapon list, placing unlocked weapons before locked ones, and tracks one
 * selected entry. For that entry it fills the detail area, the action buttons and the alert
 * badges. Navigation, buying, equipping and breakthrough all go through SetSelectedSecondWeapon,
 * which refreshes the shared selection fields (ID, data, index) and then calls
 * SetSecondWeaponDetailInfo and CheckAlert. Update slides the list toward a target X chosen during
 * selection. Awake must locate the grid and prefab before Start calls Set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using System.Linq;
using I2.Loc;
using UnityEngine.UI;
using BoingKit;

public class SecondWeaponPanelController : MonoBehaviour
{
    /// <summary>
    /// Root object that Start hides after the first Set has built the list and selection.
    /// </summary>
    public GameObject main;

    /// <summary>
    /// Grid found by name in Awake; every list widget is created as its child, and Update slides it
    /// horizontally.
    /// </summary>
    GameObject listSecondWeaponsGrid;
    /// <summary>
    /// Item widgets keyed by weapon ID, filled only by SetListSecondWeapons; each ID is added with
    /// Dictionary.Add, so a duplicate ID in the data list would throw.
    /// </summary>
    Dictionary<string, GameObject> listSecondWeaponItems = new Dictionary<string, GameObject>();
    /// <summary>
    /// The same widgets keyed by display position: unlocked weapons take 0..k-1 and locked ones
    /// k..n-1, so this order can differ from the data list order.
    /// </summary>
    Dictionary<int, GameObject> listSecondWeaponItemsByIndex = new Dictionary<int, GameObject>();
    GameObject pfListSecondWeaponItem;
    GameObject currentSelectedSecondWeaponItem;
    /// <summary>
    /// Display position of the selected widget, used by Next/Prev for bounds and by
    /// SetSelectedSecondWeapon to compute the scroll target.
    /// </summary>
    int currentSelectedSecondWeaponItemIndex;//0...n-1
    /// <summary>
    /// ID of the selected weapon; Set(false) reselects it after the list is rebuilt.
    /// </summary>
    public ObscuredString currentSecondWeaponID;
    /// <summary>
    /// Data object for the selected weapon, fetched from the data controller on every selection and
    /// read by the detail, alert, buy, equip and breakthrough code.
    /// </summary>
    public SecondWeaponDataController.SecondWeaponData currentSecondWeaponData;

    /// <summary>
    /// Assigned from Master.CloneObject of the current data just before the data controller applies
    /// a breakthrough.
    /// </summary>
    public SecondWeaponDataController.SecondWeaponData secondWeaponDataBeforeBreakthrough;

    public SecondWeaponDetailInfoObjects secondWeaponDetailInfoObjects;

    [Serializable]
    public class SecondWeaponDetailInfoObjects
    {
        public Text txtSecondWeaponName;
        public GameObject goValuesRoot;
        public GameObject pfvalueItem;
        /// <summary>
        /// Shows the breakthrough count prefixed with "+", e.g. "+3".
        /// </summary>
        public Text txtBreakthroughTimes;
        public FragsRequire fragsRequireToUnlock;
        public FragsRequire fragsRequireToBreakthrough;
        public Text txtUnlockAtLevelAlert;
        public Text txtUnlockAtLevelVale;
        /// <summary>
        /// Hidden in Awake and faded in only during the breakthrough sequence.
        /// </summary>
        public GameObject blackPanel;

        [Serializable]
        public class Buttons
        {
            public GameObject btnBuy;
            public GameObject btnEquip;
            public GameObject btnEquiped;
            public GameObject btnBreakthrough;
            public GameObject btnMaxLevel;
            /// <summary>
            /// Shown together with an enabled breakthrough button while the cap is not reached;
            /// swapped with max once it is.
            /// </summary>
            public GameObject fragsRequire;
            public GameObject max;
        }
        public Buttons buttons = new Buttons();
    }

    /// <summary>
    /// Status area that SetStatus shows only while its text is non-empty.
    /// </summary>
    public GameObject goStatus;
    public Text txtStatus;
    public Color[] colorsTitleOfValue;
    /// <summary>
    /// Cached from the selected weapon's Price in SetSecondWeaponDetailInfo.
    /// </summary>
    ObscuredInt buyPrice;
    ObscuredInt upgradePrice;

    [Serializable]
    public class Alerts
    {
        /// <summary>
        /// Badge shown whenever the data controller reports that any frags box can be opened,
        /// regardless of the selection.
        /// </summary>
        public GameObject getFreeFragsAlert;
        /// <summary>
        /// Badge for an unlocked selection whose frags cover the next breakthrough, cleared again
        /// when the breakthrough cap is reached.
        /// </summary>
        public GameObject breakthroughAlert;
        /// <summary>
        /// Badge for a locked selection whose frags already cover its unlock price.
        /// </summary>
        public GameObject unlockSecondWeaponAlert;
    }
    public Alerts alerts = new Alerts();
    /// <summary>
    /// Fetched in Awake; plays the "Hide" and "Show" states around the breakthrough sequence.
    /// </summary>
    public Animator animator;

    /// <summary>
    /// Target X that Update slides the grid toward; it is only changed by SetSelectedSecondWeapon.
    /// </summary>
    float newListSecondWeaponGridPositionX;
    /// <summary>
    /// True while Update still has to move the grid; cleared when the grid reaches the target.
    /// </summary>
    bool selectChanged;
    /// <summary>
    /// Grid X recorded in Awake; every scroll target is an offset from this value.
    /// </summary>
    float firstListSecondWeaponGridPositionX;

    /// <summary>
    /// Gathers the grid, the item prefab and the animator, and records the grid's starting X so
    /// later scroll targets can be computed from it.
    /// </summary>
    void Awake()
    {
        listSecondWeaponsGrid = Extension.GetChildByName(gameObject, "ListSecondWeaponsGrid");
        pfListSecondWeaponItem = Resources.Load<GameObject>("SecondWeaponPanel/ListSecondWeaponItem");
        animator = GetComponent<Animator>();

        secondWeaponDetailInfoObjects.blackPanel.SetActive(false);
        // The target starts equal to the resting position, so no slide happens until a selection
        // sets a new target.
        firstListSecondWeaponGridPositionX = listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x;
        newListSecondWeaponGridPositionX = firstListSecondWeaponGridPositionX;
    }

    void Start()
    {
        // Builds the list and selects the character's equipped weapon (isBegin defaults to true).
        Set();
        GetComponent<Animator>().enabled = false;
        main.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the whole list, then selects either the character's equipped weapon (isBegin true)
    /// or the previously selected ID (false). The chosen ID must exist in the rebuilt list, because
    /// SetSelectedSecondWeapon indexes the dictionary directly and throws on a missing key.
    /// </summary>
    public void Set(bool isBegin = true)
    {
        SetListSecondWeapons();
        
        ObscuredString idSecondWeaponToSet = isBegin ? Singleton<CharacterDataController>.Instance.currentCharacterData.EquippedSecondWeaponID : currentSecondWeaponID;
        SetSelectedSecondWeapon(idSecondWeaponToSet);
        // The empty string hides the status area.
        SetStatus(string.Empty);
    }

    /// <summary>
    /// Slides the grid toward newListSecondWeaponGridPositionX at 1000 units per second. When a
    /// step passes the target, the grid is snapped exactly onto it and the flag is cleared. At 60
    /// fps each step is about 16.7 units, so one 265-unit shift takes roughly 16 frames, about a
    /// quarter second.
    /// </summary>
    void Update()
    {
        if (selectChanged)
        {
            // Grid is right of the target, so it moves left.
            if(listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x > newListSecondWeaponGridPositionX)
            {
                listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                    listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x - 1000 * Time.deltaTime,
                    listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.y
                );
                
                // Clamp step: without it the grid would overshoot and then bounce between the two
                // branches.
                if(listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x <= newListSecondWeaponGridPositionX)
                {
                    listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                        newListSecondWeaponGridPositionX,
                        listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.y
                    );

                    selectChanged = false;
                }
            }
            else if(listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x < newListSecondWeaponGridPositionX)
            {
                // Grid is left of the target, so it moves right; the clamp below mirrors the
                // left-moving branch.
                listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                    listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x + 1000 * Time.deltaTime,
                    listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.y
                );

                if (listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.x >= newListSecondWeaponGridPositionX)
                {
                    listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                        newListSecondWeaponGridPositionX,
                        listSecondWeaponsGrid.GetComponent<RectTransform>().anchoredPosition.y
                    );

                    selectChanged = false;
                }
            }
        }
    }

    void AssignObjects()
    {
        
    }

    /// <summary>
    /// Checks three tutorial steps in a fixed order and shows the tutorial for the first one that
    /// is not yet done, then stops. If all three are done, nothing is shown.
    /// </summary>
    public void CheckTutorial()
    {
        if(!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeSecondWeapon))
        {
            TutorialController.Show(TutorialDataController.TutorialID.Tutorial_SelectSecondWeapon);
            return;
        }

        if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_GetSecondWeaponFrags))
        {
            TutorialController.Show(TutorialDataController.TutorialID.Tutorial_ShowGetSecondWeaponFrags);
            return;
        }

        if(!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon))
        {
            TutorialController.Show(TutorialDataController.TutorialID.Tutorial_SelectSecondWeapon);
            return;
        }
    }

    public void CheckAlert()
    {
        // Both selection badges are reset first so that a badge from the previous selection never
        // stays lit.
        alerts.breakthroughAlert.SetActive(false);
        alerts.unlockSecondWeaponAlert.SetActive(false);

        //Kiểm tra có thể mở frags box hay không
        if(Singleton<SecondWeaponDataController>.Instance.IsCanOpenAnyFragsBox())
        {
            alerts.getFreeFragsAlert.SetActive(true);
        }
        else
        {
            alerts.getFreeFragsAlert.SetActive(false);
        }
        //hết

        if(currentSecondWeaponData != null)
        {
            // A locked weapon can only raise the unlock badge, and an unlocked one only the
            // breakthrough badge.
            if(!currentSecondWeaponData.IsUnlocked)
            {
                if (currentSecondWeaponData.Frags >= currentSecondWeaponData.Price)
                {
                    alerts.unlockSecondWeaponAlert.SetActive(true);
                }
            }
            else //ngược lại, kiểm tra có thể breakthrough súng đang được chọn hay không
            {
                // The breakthrough price is asked from the data controller per weapon ID instead
                // of being stored on the data object.
                if (currentSecondWeaponData.Frags >= Singleton<SecondWeaponDataController>.Instance.GetPriceBreakthrough(currentSecondWeaponID))//Nếu nhiều hơn hoặc bằng số frags cần để breakthrough thì hiện nút breakthrough
                {
                    alerts.breakthroughAlert.SetActive(true);
                }
            }

            // A cap of -1 means unlimited breakthroughs. Otherwise the badge is withdrawn at the
            // cap; for example, with a cap of 5 and 5 breakthroughs done, it is hidden even if the
            // frags are enough.
            if (alerts.breakthroughAlert.activeSelf)
            {
                if (Singleton<SecondWeaponDataController>.Instance.baseData.MaxBreakthroughTimes != -1)
                {
                    if (currentSecondWeaponData.BreakthroughTimes >= Singleton<SecondWeaponDataController>.Instance.baseData.MaxBreakthroughTimes)
                    {
                        alerts.breakthroughAlert.SetActive(false);
                    }
                }
            }
        }
        //Hết
    }

    /// <summary>
    /// Clears both lookups and all grid children, then makes two passes over the data list so
    /// unlocked weapons come first, each group keeping data-list order. Example: data [A locked, B
    /// unlocked, C locked] gives positions B=0, A=1, C=2.
    /// </summary>
    void SetListSecondWeapons()
    {
        listSecondWeaponItems.Clear();
        listSecondWeaponItemsByIndex.Clear();
        listSecondWeaponsGrid.ClearAllChilds();
        GameObject objectHolder;
        int index = 0;
        // The first pass adds the unlocked weapons; index keeps counting into the second pass so
        // positions stay contiguous.
        foreach (SecondWeaponDataController.SecondWeaponData item in Singleton<SecondWeaponDataController>.Instance.listSecondWeaponData)
        {
            if (item.IsUnlocked)
            {
                objectHolder = listSecondWeaponsGrid.AddChild(pfListSecondWeaponItem);
                // The second Set argument tells the widget whether the weapon is unlocked.
                objectHolder.GetComponent<ListSecondWeaponItem>().Set(item.ID, true);
                listSecondWeaponItems.Add(item.ID, objectHolder);
                listSecondWeaponItemsByIndex.Add(index, objectHolder);
                index++;
            }
        }

        foreach (SecondWeaponDataController.SecondWeaponData item in Singleton<SecondWeaponDataController>.Instance.listSecondWeaponData)
        {
            if (!item.IsUnlocked)
            {
                objectHolder = listSecondWeaponsGrid.AddChild(pfListSecondWeaponItem);
                objectHolder.GetComponent<ListSecondWeaponItem>().Set(item.ID, false);
                listSecondWeaponItems.Add(item.ID, objectHolder);
                listSecondWeaponItemsByIndex.Add(index, objectHolder);
                index++;
            }
        }
    }

    public void SetSelectedSecondWeapon(string secondWeaponID)
    {
        //Cho tất cả thành unselected
        foreach (var item in listSecondWeaponItems.Values)
        {
            // Every widget is deselected so exactly one ends up selected.
            item.GetComponent<ListSecondWeaponItem>().SetSelected(false);
        }
        //Hết

        //Set thành Selected
        listSecondWeaponItems[secondWeaponID].GetComponent<ListSecondWeaponItem>().SetSelected(true);
        //Hết

        //Gán giá trị currentData và currentGunID
        currentSelectedSecondWeaponItem = listSecondWeaponItems[secondWeaponID];
        currentSecondWeaponID = secondWeaponID;
        // Reverse lookup from widget to display position by a linear scan. The widget always comes
        // from the same rebuild, so a match is found.
        currentSelectedSecondWeaponItemIndex = listSecondWeaponItemsByIndex.Where(x => x.Value == currentSelectedSecondWeaponItem).FirstOrDefault().Key;
        // Data is looked up fresh each time, so a selection after buy or breakthrough picks up the
        // data controller's updated object.
        currentSecondWeaponData = Singleton<SecondWeaponDataController>.Instance.GetSecondWeaponDataByID(secondWeaponID);
        //hết

        //Hiển thị súng phía sau
        Singleton<UIMenuController>.Instance.assignObjects.showRoot.SecondWeapon.ShowingObjectRoot.ClearAllChilds();
        // The weapon ID is used directly as the Resources path of the 3D model shown behind the
        // panel; the previous model is cleared first.
        Singleton<UIMenuController>.Instance.assignObjects.showRoot.SecondWeapon.ShowingObjectRoot.AddChild(Resources.Load<GameObject>(secondWeaponID));
        //hết

        //Hiển thị thông tin chi tiết
        SetSecondWeaponDetailInfo();
        // Only positions 2 and above set a new target: each step past 2 shifts the grid 265 units
        // left, e.g. position 4 gives a target of first X minus 530. Positions 0 and 1 leave the
        // current target unchanged.
        if(currentSelectedSecondWeaponItemIndex >= 2)
        {
            int stt = currentSelectedSecondWeaponItemIndex - 2;
            newListSecondWeaponGridPositionX = firstListSecondWeaponGridPositionX - 265 * stt;
            selectChanged = true;
        }
        //Hết

        CheckAlert();
    }

    /// <summary>
    /// Chọn súng kế tiếp. Nếu súng ở vị trí cuối cùng trong danh sách thì không làm gì
    /// </summary>
    public void NextSecondWeapon()
    {
        // Bounds check against the item count keeps the position within 0..n-1 before the index
        // lookup below.
        if (currentSelectedSecondWeaponItemIndex >= listSecondWeaponItems.Count - 1) //Nếu súng đang chọn ở vị trí cuối cùng
        {
            return;
        }

        // Advances one display position and reselects by that widget's ID; SetSelectedSecondWeapon
        // then recomputes the same index from the lookup.
        currentSelectedSecondWeaponItemIndex++;
        SetSelectedSecondWeapon(listSecondWeaponItemsByIndex[currentSelectedSecondWeaponItemIndex].GetComponent<ListSecondWeaponItem>().secondWeaponID);
    }

    /// <summary>
    /// Chọn súng trước đó. Nếu súng ở vị trí đầu tiên trong danh sách thì không làm gì
    /// </summary>
    public void PrevSecondWeapon()
    {
        // At position 0 there is nothing before, so the call is a no-op.
        if (currentSelectedSecondWeaponItemIndex <= 0) //Nếu súng đang chọn ở vị trí đầu tiên
        {
            return;
        }

        // Steps back one display position and reselects through the ID stored on that widget.
        currentSelectedSecondWeaponItemIndex--;
        SetSelectedSecondWeapon(listSecondWeaponItemsByIndex[currentSelectedSecondWeaponItemIndex].GetComponent<ListSecondWeaponItem>().secondWeaponID);
    }

    void ScrollViewFocusOnSecondWeapon()
    {
        if (currentSelectedSecondWeaponItemIndex <= 2)
        {
            return;
        }

        Debug.Log(currentSelectedSecondWeaponItem.transform.position.x);

        SimpleMove.MoveTo(listSecondWeaponsGrid, new Vector3(currentSelectedSecondWeaponItem.transform.position.x, listSecondWeaponsGrid.transform.position.y, listSecondWeaponsGrid.transform.position.z), 10000);
    }

    /// <summary>
    /// Hiển thị thông tin chi tiết súng
    /// </summary>
    public void SetSecondWeaponDetailInfo()
    {
        // Shows the selected weapon's name, breakthrough count, action buttons, frag requirements,
        // level alert and stat rows. All five buttons are hidden first, and each branch then turns
        // on only the ones that match the weapon's state.
        buyPrice = currentSecondWeaponData.Price;
        
        secondWeaponDetailInfoObjects.txtSecondWeaponName.text = currentSecondWeaponData.Name;
        secondWeaponDetailInfoObjects.txtBreakthroughTimes.text = "+" + currentSecondWeaponData.BreakthroughTimes;
        secondWeaponDetailInfoObjects.buttons.btnBuy.SetActive(false);
        secondWeaponDetailInfoObjects.buttons.btnEquip.SetActive(false);
        secondWeaponDetailInfoObjects.buttons.btnBreakthrough.SetActive(false);
        secondWeaponDetailInfoObjects.buttons.btnEquiped.SetActive(false);
        secondWeaponDetailInfoObjects.buttons.btnMaxLevel.SetActive(false);
        if (currentSecondWeaponData.IsUnlocked) //Nếu súng đang được chọn hiển thị là đã mua
        {
            secondWeaponDetailInfoObjects.buttons.btnBuy.SetActive(false);
            secondWeaponDetailInfoObjects.buttons.btnBreakthrough.SetActive(true);
            secondWeaponDetailInfoObjects.txtUnlockAtLevelAlert.gameObject.SetActive(false);

            // The equipped check compares against the data controller's dataOnServer, whereas
            // Set(true) picks its initial selection from the character data.
            if (currentSecondWeaponData.ID == Singleton<SecondWeaponDataController>.Instance.dataOnServer.EquippedSecondWeaponID) //Nếu súng đang được chọn là súng đang trang bị
            {
                secondWeaponDetailInfoObjects.buttons.btnEquiped.SetActive(true);
                secondWeaponDetailInfoObjects.buttons.btnEquip.SetActive(false);
            }
            else
            {
                secondWeaponDetailInfoObjects.buttons.btnEquiped.SetActive(false);
                secondWeaponDetailInfoObjects.buttons.btnEquip.SetActive(true);
            }

            ObscuredInt priceBreakthrough = Singleton<SecondWeaponDataController>.Instance.GetPriceBreakthrough(currentSecondWeaponData.ID);
            // Frag display for breakthrough, keyed by "SecondWeaponFrags_" plus the ID, showing
            // owned frags against the breakthrough price.
            secondWeaponDetailInfoObjects.fragsRequireToBreakthrough.Set("SecondWeaponFrags_" + currentSecondWeaponData.ID, currentSecondWeaponData.Frags, priceBreakthrough);
        }
        else
        {
            // Locked weapon: only Buy is shown, and the frag display compares owned frags with the
            // unlock Price.
            secondWeaponDetailInfoObjects.buttons.btnBuy.SetActive(true);
            secondWeaponDetailInfoObjects.buttons.btnEquip.SetActive(false);
            secondWeaponDetailInfoObjects.buttons.btnBreakthrough.SetActive(false);
            secondWeaponDetailInfoObjects.buttons.btnEquiped.SetActive(false);

            // The level alert shows the required level only while the character is below it; the
            // Buy handler checks the same condition.
            if (Singleton<CharacterDataController>.Instance.currentCharacterData.Level < currentSecondWeaponData.LevelRequire)
            {
                secondWeaponDetailInfoObjects.txtUnlockAtLevelAlert.gameObject.SetActive(true);
                secondWeaponDetailInfoObjects.txtUnlockAtLevelVale.text = currentSecondWeaponData.LevelRequire.ToString();
            }
            else
            {
                secondWeaponDetailInfoObjects.txtUnlockAtLevelAlert.gameObject.SetActive(false);
            }
            Debug.Log("Set SetSecondWeaponDetailInfo : ");
            secondWeaponDetailInfoObjects.fragsRequireToUnlock.Set("SecondWeaponFrags_" + currentSecondWeaponData.ID, currentSecondWeaponData.Frags, currentSecondWeaponData.Price);
        }

        secondWeaponDetailInfoObjects.goValuesRoot.ClearAllChilds();
        // Rows are rebuilt on every call: four stat rows for ValueType 0..3, then one ability row
        // passed position 4.
        for (int i = 0; i < 4; i++)
        {
            SecondWeaponValueItem valueItem = secondWeaponDetailInfoObjects.goValuesRoot.AddChild(secondWeaponDetailInfoObjects.pfvalueItem).GetComponent<SecondWeaponValueItem>();
            valueItem.Set((SecondWeaponDataController.ValueType)i, currentSecondWeaponData);
        }

        SecondWeaponValueItem abilityValueItem = secondWeaponDetailInfoObjects.goValuesRoot.AddChild(secondWeaponDetailInfoObjects.pfvalueItem).GetComponent<SecondWeaponValueItem>();
        abilityValueItem.Set("Ability", currentSecondWeaponData.Ability, currentSecondWeaponData.OtherParameters, 4);

        // At the breakthrough cap the button's ButtonController is disabled and the frag
        // requirement is swapped for the max marker; with -1 (no cap) the button always stays
        // usable.
        if (Singleton<SecondWeaponDataController>.Instance.baseData.MaxBreakthroughTimes != -1)//-1 = không giới hạn nâng cấp
        {
            if (currentSecondWeaponData.BreakthroughTimes >= Singleton<SecondWeaponDataController>.Instance.baseData.MaxBreakthroughTimes)//Nếu đã nâng cấp quá số lần cho phép
            {
                secondWeaponDetailInfoObjects.buttons.btnBreakthrough.GetComponent<ButtonController>().enabled = false;
                secondWeaponDetailInfoObjects.buttons.fragsRequire.SetActive(false);
                secondWeaponDetailInfoObjects.buttons.max.SetActive(true);
            }
            else
            {
                secondWeaponDetailInfoObjects.buttons.btnBreakthrough.GetComponent<ButtonController>().enabled = true;
                secondWeaponDetailInfoObjects.buttons.fragsRequire.SetActive(true);
                secondWeaponDetailInfoObjects.buttons.max.SetActive(false);
            }
        }
        else
        {
            secondWeaponDetailInfoObjects.buttons.btnBreakthrough.GetComponent<ButtonController>().enabled = true;
            secondWeaponDetailInfoObjects.buttons.fragsRequire.SetActive(true);
            secondWeaponDetailInfoObjects.buttons.max.SetActive(false);
        }
    }

    /// <summary>
    /// Thực hiện đột phá súng được chọn
    /// </summary>
    public void BreakthroughSecondWeapon()
    {
        // Checks the cap and frags, then plays a timed sequence. At 0.6 s the black panel and
        // effects start, and the data controller applies the breakthrough. At 2.2 s the explosion
        // plays and the selection refreshes. At 2.7 s the completion dialog opens. Touch stays
        // blocked from the start until that dialog closes.
        TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon);

        if (Singleton<SecondWeaponDataController>.Instance.baseData.MaxBreakthroughTimes != -1)//-1 = không giới hạn nâng cấp
        {
            // At the cap the call returns silently, with no dialog.
            if (currentSecondWeaponData.BreakthroughTimes >= Singleton<SecondWeaponDataController>.Instance.baseData.MaxBreakthroughTimes)//Nếu đã nâng cấp quá số lần cho phép
            {
                return;
            }
        }

        ObscuredInt priceBreakthrough = Singleton<SecondWeaponDataController>.Instance.GetPriceBreakthrough(currentSecondWeaponData.ID);

        if (currentSecondWeaponData.Frags >= priceBreakthrough)
        {
            // Touch is blocked for the whole sequence and only unblocked in the dialog's close
            // callback below.
            TouchController.BlockTouch(true);

            Singleton<UIMenuController>.Instance.assignObjects.animatorCamera.Play("SecondWeaponToCenterSecondWeapon");
            animator.Play("Hide");
            Singleton<UIMenuController>.Instance.ShowUI(false, UIMenuController.UIPart.Upper);

            // Snapshot of the current data taken before the data controller changes it.
            secondWeaponDataBeforeBreakthrough = (SecondWeaponDataController.SecondWeaponData)Master.CloneObject(currentSecondWeaponData);

            Extension.WaitAndDo(0.6f, () =>
            {
                secondWeaponDetailInfoObjects.blackPanel.SetActive(true);
                secondWeaponDetailInfoObjects.blackPanel.GetComponent<Animator>().Play("ShowBlackPanel");
                SetStatus(ScriptLocalization.Get("Breakthroughing"));
                GameObject rechargeEffect = EffectController.CreateEffect("Eff_UpgradeRecharge", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.SecondWeapon.EffectRoot, 1.2f);
                Singleton<AudioController>.Instance.PlaySound("snd_upgrading");

                Extension.WaitAndDo(1.6f, () =>
                {
                    // Ends the recharge effect before the explosion effect is created at the same
                    // root.
                    Destroy(rechargeEffect);

                    Singleton<AudioController>.Instance.PlaySound("snd_breakthrough");
                    EffectController.CreateEffect("Eff_UpgradeExplosion", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.SecondWeapon.EffectRoot, 0.9f);

                    // Reselecting refreshes the details and badges with the post-breakthrough
                    // data, which was already applied when the outer 0.6 s callback ran.
                    SetSelectedSecondWeapon(currentSecondWeaponData.ID);

                    Extension.WaitAndDo(0.5f, () =>
                    {
                        SetStatus(string.Empty);


                        DialogController.Show("BreakThroughSecondWeaponCompletedDialog", null, null, false, 1f);

                        // The close callback is attached after Show by finding the dialog instance
                        // in the scene; it reverses the camera, panel and upper-UI changes made at
                        // the start.
                        FindObjectOfType<BreakThroughSecondWeaponCompletedDialog>().onCloseComplete = () =>
                        {
                            TouchController.BlockTouch(false);

                            Singleton<UIMenuController>.Instance.assignObjects.animatorCamera.Play("CenterSecondWeaponToSecondWeapon");
                            animator.Play("Show");
                            Singleton<UIMenuController>.Instance.ShowUI(true, UIMenuController.UIPart.Upper);
                            secondWeaponDetailInfoObjects.blackPanel.GetComponent<Animator>().Play("HideBlackPanel");


                            // 0.7 s after the panel returns, the back-to-home tutorial is shown if
                            // UIMenuController.CheckTutorial reports that it is due.
                            Extension.WaitAndDo(0.7f, () =>
                            {
                                if (UIMenuController.CheckTutorial())
                                {
                                    TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToHomeMenu);
                                }
                            }, this);
                        };
                    }, this);
                }, this);

                // Runs right after the 1.6 s timer is scheduled, so the data is updated well
                // before that timer's refresh.
                Singleton<SecondWeaponDataController>.Instance.BreakthroughSecondWeapon(currentSecondWeaponData.ID);
                // Alerts are recalculated immediately after the data controller applies the
                // breakthrough.
                CheckAlert();
            }, this);
        }
        else
        {
            // Not enough frags: the confirm dialog's Yes closes it immediately and opens the panel
            // for getting frags.
            DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Not enough frags"), ScriptLocalization.Get("AlertDialog/Not enough frags content"), true, true, () =>
            {
                FindObjectOfType<ConfirmAlertDialog>().CloseImmediately();
                FindObjectOfType<GetSecondWeaponFragsPanel>().Show();
            }, null, "Yes", "No");
        }
    }

    /// <summary>
    /// Thực hiện mua súng hiện đang được chọn
    /// </summary>
    public void BuySecondWeaponButtonOnClick()
    {
        // Unlocks the selected weapon with frags. The level requirement is checked before frags,
        // so a player with enough frags but too low a level only sees the "can not buy" dialog.
        if (currentSecondWeaponData.LevelRequire > Singleton<CharacterDataController>.Instance.currentCharacterData.Level)//Nếu cấp độ của người chơi không đủ để mua súng
        {
            DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Can not buy"), ScriptLocalization.Get("AlertDialog/Can not buy gun content"), true, false, null, null, "Ok", "No");
            return;
        }

        if (currentSecondWeaponData.Frags >= currentSecondWeaponData.Price)
        {
            // After the data controller records the purchase, the widget is re-Set as unlocked in
            // place; it keeps its position among the locked entries until the list is next
            // rebuilt.
            Singleton<SecondWeaponDataController>.Instance.BuySecondWeapon(currentSecondWeaponData.ID);

            listSecondWeaponItems[currentSecondWeaponData.ID].GetComponent<ListSecondWeaponItem>().Set(currentSecondWeaponData.ID, true);

            EffectController.CreateEffect("Eff_Bought", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.SecondWeapon.EffectRoot, 1.3f);
            Singleton<AudioController>.Instance.PlaySound("snd_buy");
            // Reselecting switches the detail area from the Buy state to the Equip/Breakthrough
            // state.
            SetSelectedSecondWeapon(currentSecondWeaponData.ID);
            // Half a second later the status is cleared, touch is unblocked, the character display
            // is refreshed, and the completion dialog opens with the weapon ID as its argument.
            Extension.WaitAndDo(0.5f, () =>
            {
                SetStatus(string.Empty);
                TouchController.BlockTouch(false);
                Singleton<UIMenuController>.Instance.SetCharacterShow();
                DialogController.Show("BuyGunCompleteDialog", new string[] { currentSecondWeaponData.ID }, null, true, 1.4f);
            }, this);
            CheckAlert();
        }
        else
        {
            // Yes opens the panel for getting frags; No does nothing.
            DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Not enough frags"), ScriptLocalization.Get("AlertDialog/Not enough frags content"), true, true, () =>
            {
                FindObjectOfType<GetSecondWeaponFragsPanel>().Show();
            }, null, "Yes", "No");
        }
    }

    /// <summary>
    /// Thực hiện trang bị súng hiện đang được chọn
    /// </summary>
    public void EquipSecondWeaponButtonOnClick()
    {
        // Plays a sound, marks the weapon as equipped in the data controller, then refreshes the
        // selection, the character data and the character display so they pick up the new
        // equipment.
        Singleton<AudioController>.Instance.PlaySound("snd_equiped", 1.5f);
        Singleton<SecondWeaponDataController>.Instance.EquipSecondWeapon(currentSecondWeaponData.ID);

        // Reselecting the same ID redraws the Equip/Equipped buttons from the data controller's
        // equipped ID.
        SetSelectedSecondWeapon(currentSecondWeaponData.ID);

        Singleton<CharacterDataController>.Instance.SetData(true);
        Singleton<UIMenuController>.Instance.SetCharacterShow();
    }

    /// <summary>
    /// Đặt hiển thị lên Upper UI
    /// </summary>
    public void SetStatus(string text)
    {
        // Only the empty string hides the status area; any other value, including null, shows it
        // and assigns that value as the text.
        if(text == string.Empty)
        {
            goStatus.SetActive(false);
        }
        else
        {
            goStatus.SetActive(true);
            txtStatus.text = text;
        }
    }
}
