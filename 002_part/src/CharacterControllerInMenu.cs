using UnityEngine;
using ExtensionPlugins;

// The player's character as the menu (and the match results) show it: its skin, and its default weapon in hand.
public class CharacterControllerInMenu : MonoBehaviour
{
	GameObject gunRoot;
	GameObject swordRoot;
	GameObject axeRoot;
	Animator animator;

	void Awake()
	{
		gunRoot = gameObject.GetChildByName("GunRoot", true);
		swordRoot = gameObject.GetChildByName("SwordRoot", true);
		axeRoot = gameObject.GetChildByName("AxeRoot", true);
		animator = GetComponentInChildren<Animator>(true);
	}

	// The menu puts a new CharacterInMenu on each change of the equipment, so each one dresses itself.
	void Start()
	{
		SetCharacter();
	}

	public void SetCharacter()
	{
		CharacterDataController.CharacterData characterData = Singleton<CharacterDataController>.Instance.currentCharacterData;

		// An empty skin ID is the skin in use.
		Singleton<CharacterSkinDataController>.Instance.SetCharacterSkin(gameObject, string.Empty, false, true);

		string weaponName = "Gun";
		string weaponID = characterData.EquippedGunID;
		GameObject weaponRoot = gunRoot;
		if (characterData.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
		{
			weaponID = characterData.EquippedSecondWeaponID;
			if (weaponID.Contains("Sword"))
			{
				weaponName = "Sword";
				weaponRoot = swordRoot;
			}
			else
			{
				weaponName = "Axe";
				weaponRoot = axeRoot;
			}
		}

		// Only the root of the weapon in hand is shown, holding that weapon.
		SetWeaponRootActive(gunRoot, weaponRoot == gunRoot);
		SetWeaponRootActive(swordRoot, weaponRoot == swordRoot);
		SetWeaponRootActive(axeRoot, weaponRoot == axeRoot);
		if (weaponRoot != null)
		{
			weaponRoot.ClearAllChilds();
			GameObject pfWeapon = Resources.Load<GameObject>(weaponID);
			if (pfWeapon != null)
			{
				GameObject weapon = weaponRoot.AddChild(pfWeapon);
				weapon.transform.localPosition = Vector3.zero;
			}
		}

		// The idle pose of the weapon in hand, named as in the match: "Base-Gun-Idle".
		if (animator != null)
		{
			animator.Play("Base-" + weaponName + "-Idle", 0);
		}
	}

	void SetWeaponRootActive(GameObject root, bool isActive)
	{
		if (root != null)
		{
			root.SetActive(isActive);
		}
	}
}
