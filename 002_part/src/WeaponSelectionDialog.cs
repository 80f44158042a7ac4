using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

// The in-match weapon picker: lists the guns or the melee weapons the player owns and arms the local
// character with the one chosen, for this match only.
public class WeaponSelectionDialog : MonoBehaviour
{
    [Serializable]
    public class AssignObjects
    {
        public GameObject main;
        public GameObject listWeaponRoot;
        public GameObject weaponItem;
        public Image currentGunIcon;
        public Image currentSecondWeaponIcon;
    }
    public AssignObjects assignObjects = new AssignObjects();

    public GameContrants.WeaponTypes weaponType;
    public List<string> listWeaponID = new List<string>();

    /// <summary>
    /// Null when no MatchController exists. Every caller checks it before use.
    /// </summary>
    private CharacterControllerInMatch characterController
    {
        get { return MatchController.Instance != null ? MatchController.Instance.characterController : null; }
    }

    // After the local character appears: the HUD shows its weapons and the list is closed.
    public void Set()
    {
        // The list closes first, so it is hidden even when there is no character to show.
        Close();
        if (characterController == null)
        {
            return;
        }

        // The sprite is named "<weapon ID>_Icon". A missing resource leaves the image with no
        // sprite.
        assignObjects.currentGunIcon.sprite = Resources.Load<Sprite>(characterController.data.EquippedGunID + "_Icon");
        assignObjects.currentSecondWeaponIcon.sprite = Resources.Load<Sprite>(characterController.data.EquippedSecondWeaponID + "_Icon");
    }

    // Opens the list of the owned weapons of that type; one entry per weapon, named by its ID.
    public void Show(GameContrants.WeaponTypes weaponType)
    {
        this.weaponType = weaponType;
        // The IDs and the entries are cleared together, so listWeaponID always matches the entries
        // shown. Select relies on this.
        listWeaponID.Clear();
        assignObjects.listWeaponRoot.ClearAllChilds();

        if (weaponType == GameContrants.WeaponTypes.Gun)
        {
            foreach (GunDataController.GunData gunData in Singleton<GunDataController>.Instance.GetListGunDataBought())
            {
                AddWeaponItem(gunData.ID, gunData.Name);
            }
        }
        else
        {
            foreach (SecondWeaponDataController.SecondWeaponData secondWeaponData in Singleton<SecondWeaponDataController>.Instance.GetListSecondWeaponBought())
            {
                AddWeaponItem(secondWeaponData.ID, secondWeaponData.Name);
            }
        }

        assignObjects.main.SetActive(true);
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().Play("ShowWeaponSelectionDialog");
        }
        Singleton<AudioController>.Instance.PlaySound("snd_showHide", -1, true);
    }

    // An entry chosen: the character takes that weapon (and switches to its type) at once.
    public void Select(string weaponID)
    {
        CharacterControllerInMatch character = characterController;
        // The choice is rejected, and the dialog only closes, in these cases: an ID not in the
        // current list (such as an entry left from an earlier list), no character, a dead
        // character, or one holding or throwing an item.
        if (!listWeaponID.Contains(weaponID) || character == null ||
            character.action == CharacterControllerInMatch.Actions.Dead ||
            character.status.HoldingItem || character.status.ThrowingItem)
        {
            Close();
            return;
        }

        // The slot written depends on the type from the last Show, not on the ID itself.
        if (weaponType == GameContrants.WeaponTypes.Gun)
        {
            character.data.EquippedGunID = weaponID;
        }
        else
        {
            character.data.EquippedSecondWeaponID = weaponID;
        }
        character.SetWeapon(weaponType);
        Singleton<AudioController>.Instance.PlaySound("snd_equiped", -1, true);

        // Refreshes the HUD icons from the new data and closes the list.
        Set();
    }

    public void Close()
    {
        assignObjects.main.SetActive(false);
    }

    private void AddWeaponItem(string weaponID, string weaponName)
    {
        // Added before the button exists, so Select accepts this ID when its button is clicked.
        listWeaponID.Add(weaponID);

        GameObject item = assignObjects.listWeaponRoot.AddChild(assignObjects.weaponItem);
        item.name = weaponID;
        item.SetActive(true);

        GameObject icon = item.GetChildByName("Icon", true);
        if (icon != null && icon.GetComponent<Image>() != null)
        {
            icon.GetComponent<Image>().sprite = Resources.Load<Sprite>(weaponID + "_Icon");
        }
        GameObject nameText = item.GetChildByName("Name", true);
        if (nameText != null && nameText.GetComponent<Text>() != null)
        {
            nameText.GetComponent<Text>().text = weaponName;
        }
        if (item.GetComponent<Button>() != null)
        {
            // The lambda captures this call's weaponID, so each button selects its own weapon.
            item.GetComponent<Button>().onClick.AddListener(() => Select(weaponID));
        }
    }
}
