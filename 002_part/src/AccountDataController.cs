/*
 * Holds the player's account, character and weapon data as serializable classes, and seeds a new
 * player's stored data. SetInfoFirstTime writes Character, then Guns, then Swords as JSON through
 * PlayFabManager. Each write starts from the callback passed to the previous one, so the keys are
 * saved in that order. GetData only asks PlayFabManager for the current inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;

public class AccountDataController : Singleton<AccountDataController>
{
	public AccountInfo accountInfo;
	public Character character;
	public Guns guns;
	public Swords swords;

	public void SetInfoFirstTime()
	{
		character = new Character();

		PlayFabManager.Instance.SetPlayerData("Character", JsonUtility.ToJson(character), delegate
		{
			// Guns and swords each start with one default entry whose ID is empty and whose
			// upgrades are zero.
			guns = new Guns();
			guns.ListGuns.Add(new Gun());

			PlayFabManager.Instance.SetPlayerData("Guns", JsonUtility.ToJson(guns), delegate
			{
				swords = new Swords();
				swords.ListSwords.Add(new Sword());

				PlayFabManager.Instance.SetPlayerData("Swords", JsonUtility.ToJson(swords), delegate
				{
					Debug.Log("Finish Add Fist data");

				});
			});
		});
	}

	public void GetData() {
		PlayFabManager.Instance.GetCurrentInventory();
	}



	/// <summary>
	/// JsonUtility only writes [Serializable] classes and their public fields, so these nested
	/// types need both.
	/// </summary>
	[Serializable]
	public class AccountInfo
	{
		public string ID = string.Empty;
		public string Name = string.Empty;
		public string Email = string.Empty;
		public string Address = string.Empty;
	}

	[Serializable]
	public class Character
	{
		/// <summary>
		/// A new character starts at level 1 with skin 1, and all of its upgrades at zero.
		/// </summary>
		public int Level = 1;
		public float EXP;
		public int CharacterSkin = 1;

		public int UpgradedHealth;
		public int UpgradedArmor;
		public int UpgradedDodge;
	}

	[Serializable]
	public class Guns
	{
		public List<Gun> ListGuns = new List<Gun>();
	}

	[Serializable]
	public class Gun
	{
		public string GunID = string.Empty;

		public int UpgradedDamage;
		public int UpgradedFireRate;
		public int UpgradedAccuracy;
		public int UpgradedCritical;
	}

	[Serializable]
	public class Swords
	{
		public List<Sword> ListSwords = new List<Sword>();
	}

	[Serializable]
	public class Sword
	{
		public string SwordID = string.Empty;

		public int UpgradedDamage;
		public int UpgradedAttackSpeed;
		public int UpgradedCritical;
	}
}
