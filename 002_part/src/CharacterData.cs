/*
 * Loads, derives and saves the local player's character stats, and generates matching opponent
 * stats for AI characters. GetAndSetData fetches the shared tuning values (BaseData) before the
 * per-player record (DataOnServer), because SetData needs both. SetData builds
 * currentCharacterData from base values plus upgrade counts, then applies skin, gun, second
 * weapon, gemstone and achievement bonuses in that order, each as a percentage of the running
 * total. It then copies the result into currentCharacterDataInMatch, where buff items are applied,
 * and hands that object to the live match character if one exists. Upgrades, experience gains and
 * default-weapon changes edit dataOnServer, rerun SetData and save.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

public class CharacterDataController : Singleton<CharacterDataController>
{
    /// <summary>
    /// Title-data key for the shared tuning values that are read into baseData.
    /// </summary>
    const string KEYBASEDATAONSERVER = "CharacterBaseData";
    /// <summary>
    /// Player-data key under which dataOnServer is read and written as JSON.
    /// </summary>
    const string KEYDATAONSERVER = "Character";
    /// <summary>
    /// Persisted per-player progress; SaveDataOnServer serializes this whole object, so any edit
    /// here is only kept once a save succeeds.
    /// </summary>
    public DataOnServer dataOnServer = new DataOnServer();
    /// <summary>
    /// Shared tuning values; SetData, GotEXP and the AI generator all read it, so it must be loaded
    /// before them.
    /// </summary>
    public BaseData baseData = new BaseData();
    /// <summary>
    /// Derived out-of-match stats; SetData replaces this object with a new instance on each call.
    /// </summary>
    public CharacterData currentCharacterData = new CharacterData();
    /// <summary>
    /// In-match copy of the stats plus items, buffs, team and rank; SetData fills it and may
    /// replace it with the live match character's data object.
    /// </summary>
    public CharacterDataInMatch currentCharacterDataInMatch = new CharacterDataInMatch();
    /// <summary>
    /// Becomes true at the end of the first completed SetData and is not reset anywhere here.
    /// </summary>
    public ObscuredBool isSetData = false;

    /// <summary>
    /// Runs base data, then player data, then SetData as a chain; the first failure calls onFail
    /// and stops, so onComplete runs only after both loads succeed.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                SetData();

                if (onComplete != null)
                    onComplete();
            }
            , () =>
            {
                if (onFail != null)
                    onFail();
            });
        }
        , () =>
        {
            if (onFail != null)
                onFail();
        });
    }

    /// <summary>
    /// Replaces baseData with the deserialized title data; on error baseData keeps its previous
    /// value and only onFail runs.
    /// </summary>
    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = json.DeserializeObject<BaseData>();

            if (onComplete != null)
                onComplete();
        }
        , (error) =>
        {
            if (onFail != null)
                onFail();
        });
    }

    /// <summary>
    /// Loads the player record; a "NoData" error is treated as a new player, for whom a default
    /// record is created and saved before completing.
    /// </summary>
    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            dataOnServer = res.DeserializeObject<DataOnServer>();

            // A stored level of 0 is raised to 1 because level feeds GetMaxEXPAtLevel as level -
            // 1.
            if (dataOnServer.Level == 0)
                dataOnServer.Level = 1;

            if (onComplete != null)
                onComplete();
        }
        , (error) =>
        {
            // New players get a default record with Gun as the default weapon; completion then
            // waits on the first save, and a failed save calls onFail.
            if (error == "NoData")
            {
                dataOnServer = new DataOnServer();
                dataOnServer.DefaultWeapon = GameContrants.WeaponTypes.Gun;

                SaveDataOnServer(() =>
                {
                    SetData();

                    if (onComplete != null)
                        onComplete();
                }
                , () =>
                {
                    if (onFail != null)
                        onFail();
                });
            }
            else
            {
                if (onFail != null)
                    onFail();
            }
        });
    }

    /// <summary>
    /// Writes the whole dataOnServer as JSON under the player key; callbacks are optional.
    /// </summary>
    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject()
        , () =>
        {
            if (onComplete != null)
                onComplete();
        }
        , () =>
        {
            // On failure a localized alert is shown before onFail runs, so callers that pass no
            // callbacks still surface the error.
            DialogController.ShowConfirmAlertDialog(I2.Loc.ScriptLocalization.Get("ActionFailed")
            , I2.Loc.ScriptLocalization.Get("ActionFailedContent"));

            if (onFail != null)
                onFail();
        });
    }

    /// <summary>
    /// isFromBegining true means a fresh start (full health, zero energy, items and stats copied
    /// from their controllers); false keeps in-match current health, energy, items and stats, and
    /// binds to the live match character's data.
    /// </summary>
    public void SetData(bool isFromBegining = true)
    {
        // The derived stats are rebuilt from scratch each call, so bonuses never accumulate across
        // repeated calls.
        currentCharacterData = new CharacterData();
        currentCharacterData.ID = PlayFabManager.Instance.playerProfile.PlayerId;
        currentCharacterData.Name = PlayFabManager.Instance.playerProfile.DisplayName;
        currentCharacterData.Level = dataOnServer.Level;
        currentCharacterData.CurrentEXP = dataOnServer.EXP;
        // Max EXP for the current level comes from FirstMaxEXP scaled by Master.IncreaseValues
        // over level - 1 steps, so level 1 uses zero steps; GetMaxEXPAtLevel uses the same
        // formula.
        currentCharacterData.MaxEXP = (int)Master.IncreaseValues(baseData.FirstMaxEXP, currentCharacterData.Level - 1, baseData.IncreasePercentEXPPerLevel);
        currentCharacterData.CurrentEnergy = 0;
        currentCharacterData.MaxEnergyToPowerUp = baseData.MaxEnergyToPowerUpInMatch;
        // Health and armor add a percentage-based increase from upgrade counts on top of the base
        // value, while dodge and move speed below add a flat amount per upgrade; with Dodge 2, 3
        // upgrades and 1 per upgrade, dodge is 5.
        currentCharacterData.MaxHealth = (float)baseData.Health + Master.IncreaseValues(baseData.Health, dataOnServer.UpgradedHealth, baseData.IncreasePercentHealthPerUpgrade);
        if (isFromBegining)
            currentCharacterData.CurrentHealth = currentCharacterData.MaxHealth;
        else
            currentCharacterData.CurrentHealth = currentCharacterDataInMatch.CurrentHealth;
        currentCharacterData.Armor = (float)baseData.Armor + Master.IncreaseValues(baseData.Armor, dataOnServer.UpgradedArmor, baseData.IncreasePercentArmorPerUpgrade);
        currentCharacterData.Dodge = (float)baseData.Dodge + dataOnServer.UpgradedDodge * baseData.IncreaseDodgePerUpgrade;
        currentCharacterData.MoveSpeed = (float)baseData.MoveSpeed + dataOnServer.UpgradedMoveSpeed * baseData.IncreaseMoveSpeedPerUpgrade;
        currentCharacterData.AchievementRank = Singleton<AchievementDataController>.Instance.dataOnServer.CurrentAchievementRank;
        currentCharacterData.CharacterSkinID = Singleton<CharacterSkinDataController>.Instance.dataOnServer.UsedCharacterSkinID;
        currentCharacterData.EquippedGunID = Singleton<GunDataController>.Instance.dataOnServer.EquippedGunID;
        currentCharacterData.EquippedSecondWeaponID = Singleton<SecondWeaponDataController>.Instance.dataOnServer.EquippedSecondWeaponID;
        currentCharacterData.DefaultWeapon = dataOnServer.DefaultWeapon;
        currentCharacterData.CountryCode = Singleton<GeoDataController>.Instance.geoData.countryCode;

        // Skin bonuses are percentages of the current totals; with MaxHealth 200 and BonusHeatlh
        // 10, health becomes 200 + 0.1 * 200 = 220. Zero or negative bonuses are skipped.
        var skinData = Singleton<CharacterSkinDataController>.Instance.GetDataByID(currentCharacterData.CharacterSkinID, false);
        if (skinData.BonusHeatlh > 0)
            currentCharacterData.MaxHealth += skinData.BonusHeatlh / 100f * currentCharacterData.MaxHealth;
        if (skinData.BonusArmor > 0)
            currentCharacterData.Armor += skinData.BonusArmor / 100f * currentCharacterData.Armor;
        if (skinData.BonusMoveSpeed > 0)
            currentCharacterData.MoveSpeed += skinData.BonusMoveSpeed / 100f * currentCharacterData.MoveSpeed;
        if (skinData.BonusDodge > 0)
            currentCharacterData.Dodge += skinData.BonusDodge / 100f * currentCharacterData.Dodge;

        // Each of these steps multiplies the running total, so the order matters; for example 220
        // health then a 5% achievement bonus gives 231, not 230.
        SetBonusByGun();
        SetBonusBySecondWeapon();
        SetBonusByGemstone();

        // Achievement bonuses are applied last among the equipment bonuses, as percentages of the
        // totals after skin, weapons and gemstones.
        if (Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.Health.FinalValue > 0)
            currentCharacterData.MaxHealth += (float)Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.Health.FinalValue / 100f * currentCharacterData.MaxHealth;
        if (Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.Armor.FinalValue > 0)
            currentCharacterData.Armor += (float)Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.Armor.FinalValue / 100f * currentCharacterData.Armor;
        if (Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.MoveSpeed.FinalValue > 0)
            currentCharacterData.MoveSpeed += (float)Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.MoveSpeed.FinalValue / 100f * currentCharacterData.MoveSpeed;
        if (Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.Dodge.FinalValue > 0)
            currentCharacterData.Dodge += (float)Singleton<AchievementDataController>.Instance.baseData.BonusBaseData.Dodge.FinalValue / 100f * currentCharacterData.Dodge;

        // Outside a fresh start, the in-match data becomes the live character's own data object,
        // so the writes below update the running character directly and keep its current health
        // and energy.
        if (!isFromBegining && FindObjectOfType<MatchController>() != null && FindObjectOfType<MatchController>().characterController != null)
            currentCharacterDataInMatch = FindObjectOfType<MatchController>().characterController.data;

        // All four combat stats are rounded to one decimal after every bonus is applied, so 231.04
        // becomes 231.0.
        currentCharacterData.MaxHealth = (float)Math.Round(currentCharacterData.MaxHealth, 1);
        currentCharacterData.Armor = (float)Math.Round(currentCharacterData.Armor, 1);
        currentCharacterData.MoveSpeed = (float)Math.Round(currentCharacterData.MoveSpeed, 1);
        currentCharacterData.Dodge = (float)Math.Round(currentCharacterData.Dodge, 1);
        // Out-of-match current health always equals the rounded max health; the in-match current
        // health is only overwritten when isFromBegining is true.
        currentCharacterData.CurrentHealth = currentCharacterData.MaxHealth;

        currentCharacterDataInMatch.ID = currentCharacterData.ID;
        currentCharacterDataInMatch.Name = currentCharacterData.Name;
        currentCharacterDataInMatch.Level = currentCharacterData.Level;
        currentCharacterDataInMatch.CurrentEXP = currentCharacterData.CurrentEXP;
        currentCharacterDataInMatch.MaxEXP = currentCharacterData.MaxEXP;
        // Energy and current health are copied only on a fresh start, so a mid-match recalculation
        // leaves the player's progress in the match untouched.
        if (isFromBegining)
            currentCharacterDataInMatch.CurrentEnergy = currentCharacterData.CurrentEnergy;
        currentCharacterDataInMatch.MaxEnergyToPowerUp = currentCharacterData.MaxEnergyToPowerUp;
        currentCharacterDataInMatch.MaxHealth = currentCharacterData.MaxHealth;
        if (isFromBegining)
            currentCharacterDataInMatch.CurrentHealth = currentCharacterData.CurrentHealth;
        currentCharacterDataInMatch.Armor = currentCharacterData.Armor;
        currentCharacterDataInMatch.Dodge = currentCharacterData.Dodge;
        currentCharacterDataInMatch.MoveSpeed = currentCharacterData.MoveSpeed;
        currentCharacterDataInMatch.AchievementRank = currentCharacterData.AchievementRank;
        currentCharacterDataInMatch.CharacterSkinID = currentCharacterData.CharacterSkinID;
        currentCharacterDataInMatch.EquippedGunID = currentCharacterData.EquippedGunID;
        currentCharacterDataInMatch.EquippedSecondWeaponID = currentCharacterData.EquippedSecondWeaponID;
        currentCharacterDataInMatch.DefaultWeapon = currentCharacterData.DefaultWeapon;
        currentCharacterDataInMatch.CountryCode = currentCharacterData.CountryCode;
        if (isFromBegining)
        {
            // The buff list is the same List object the item controller holds, while owned items
            // go through Master.CloneObject, so spending items in a match works on its own copy.
            currentCharacterDataInMatch.BuffItemsUsing = Singleton<ItemDataController>.Instance.listBuffItemUsing;
            currentCharacterDataInMatch.ItemsHaving = (List<ItemDataController.ItemData>)Master.CloneObject(Singleton<ItemDataController>.Instance.listItem);
            currentCharacterDataInMatch.Stats = Singleton<StatsDataController>.Instance.statsInMatch;
        }

        // Buff items are applied to the in-match data only, after the copy, so
        // currentCharacterData never includes them.
        SetCharacterDataInMatchByItem(isFromBegining);

        // When a match character exists, it is given the recalculated object; on a fresh start
        // this replaces its previous data.
        if (FindObjectOfType<MatchController>() != null && FindObjectOfType<MatchController>().characterController != null)
            FindObjectOfType<MatchController>().characterController.data = currentCharacterDataInMatch;

        // Set only after every step above has run, so it signals that both stat objects have been
        // filled at least once.
        isSetData = true;
    }

    /// <summary>
    /// Applies the equipped gun's stat bonuses when its ability text is not "None" and contains the
    /// "[BonusValue]" marker; other guns add nothing here.
    /// </summary>
    public void SetBonusByGun()
    {
        var gunData = Singleton<GunDataController>.Instance.GetBaseDataByID(currentCharacterData.EquippedGunID, false);
        // The ability text is a comma-separated list whose i-th entry pairs with
        // OtherParameters[i], so OtherParameters must hold at least one value per entry.
        if (gunData.Ability != "None" && gunData.Ability.ToString().Contains("[BonusValue]"))
        {
            List<string> abilities = new List<string>();
            Debug.Log(gunData.Ability.ToString().Split(',').Length);
            if (gunData.Ability.ToString().Split(',').Length > 0)
            {
                foreach (string ability in gunData.Ability.ToString().Split(','))
                    abilities.Add(ability);
            }
            else
                abilities.Add(gunData.Ability);

            // Matching is a case-insensitive substring test, and the checks are independent ifs,
            // so one entry mentioning two stats raises both by the same percent; with "Health
            // +[BonusValue]%" and OtherParameters[0] = 15, 220 health becomes 253.
            for (int i = 0; i < abilities.Count; i++)
            {
                if (abilities[i].ToLower().Contains("health"))
                {
                    currentCharacterData.MaxHealth += gunData.OtherParameters[i] / 100f * currentCharacterData.MaxHealth;
                }

                if (abilities[i].ToLower().Contains("armor"))
                {
                    currentCharacterData.Armor += gunData.OtherParameters[i] / 100f * currentCharacterData.Armor;
                }

                if (abilities[i].ToLower().Contains("move speed"))
                {
                    currentCharacterData.MoveSpeed += gunData.OtherParameters[i] / 100f * currentCharacterData.MoveSpeed;
                }

                if (abilities[i].ToLower().Contains("dodge"))
                {
                    currentCharacterData.Dodge += gunData.OtherParameters[i] / 100f * currentCharacterData.Dodge;
                }
            }
        }
    }

    /// <summary>
    /// Same comma-split, index-paired percentage bonuses as the gun, but for the equipped second
    /// weapon and without requiring the "[BonusValue]" marker.
    /// </summary>
    public void SetBonusBySecondWeapon()
    {
        var swData = Singleton<SecondWeaponDataController>.Instance.GetBaseDataByID(currentCharacterData.EquippedSecondWeaponID, false);
        // Any ability other than "None" is parsed, so every entry needs a matching OtherParameters
        // value even if it names no stat.
        if (swData.Ability != "None")
        {
            List<string> abilities = new List<string>();
            if (swData.Ability.ToString().Split(',').Length > 0)
            {
                foreach (string ability in swData.Ability.ToString().Split(','))
                    abilities.Add(ability);
            }
            else
                abilities.Add(swData.Ability);

            for (int i = 0; i < abilities.Count; i++)
            {
                if (abilities[i].ToLower().Contains("health"))
                {
                    currentCharacterData.MaxHealth += swData.OtherParameters[i] / 100f * currentCharacterData.MaxHealth;
                }

                if (abilities[i].ToLower().Contains("armor"))
                {
                    currentCharacterData.Armor += swData.OtherParameters[i] / 100f * currentCharacterData.Armor;
                }

                if (abilities[i].ToLower().Contains("move speed"))
                {
                    currentCharacterData.MoveSpeed += swData.OtherParameters[i] / 100f * currentCharacterData.MoveSpeed;
                }

                if (abilities[i].ToLower().Contains("dodge"))
                {
                    currentCharacterData.Dodge += swData.OtherParameters[i] / 100f * currentCharacterData.Dodge;
                }
            }
        }
    }

    /// <summary>
    /// Iterates every equipped gemstone and matches the stat by a case-sensitive substring of its
    /// BaseID, so "MoveSpeed" must appear without a space, unlike the weapon ability text.
    /// </summary>
    public void SetBonusByGemstone()
    {
        foreach (var gemstone in Singleton<GemstoneDataController>.Instance.listGemstoneSet)
        {
            if (gemstone.BaseID.ToString().Contains("Health"))
                currentCharacterData.MaxHealth += currentCharacterData.MaxHealth * (float)gemstone.Value / 100f;
            if (gemstone.BaseID.ToString().Contains("Armor"))
                currentCharacterData.Armor += currentCharacterData.Armor * (float)gemstone.Value / 100f;
            if (gemstone.BaseID.ToString().Contains("MoveSpeed"))
                currentCharacterData.MoveSpeed += currentCharacterData.MoveSpeed * (float)gemstone.Value / 100f;
            // Dodge gemstones add their value as flat points rather than a percentage; a value of
            // 3 turns dodge 5 into 8, while a 3 on health turns 200 into 206.
            if (gemstone.BaseID.ToString().Contains("Dodge"))
                currentCharacterData.Dodge += (float)gemstone.Value;
        }
    }

    /// <summary>
    /// Applies active buff items to the in-match stats; the else-if chain means each buff raises at
    /// most one stat, the first whose name its ID contains.
    /// </summary>
    public void SetCharacterDataInMatchByItem(bool isFromBegining = true)
    {
        //Set Character Data By Buff Items
        if (Singleton<ItemDataController>.Instance.listBuffItemUsing.Count > 0)
        {
            foreach (var buffItem in Singleton<ItemDataController>.Instance.listBuffItemUsing)
            {
                // Each buff uses Parameters[0] as a percentage; a health buff also refills current
                // health on a fresh start so the raised maximum starts full.
                if (buffItem.ID.ToString().Contains("Health"))
                {
                    currentCharacterDataInMatch.MaxHealth += (float)buffItem.Parameters[0] / 100f * currentCharacterDataInMatch.MaxHealth;
                    if (isFromBegining)
                        currentCharacterDataInMatch.CurrentHealth = currentCharacterDataInMatch.MaxHealth;
                }
                else if (buffItem.ID.ToString().Contains("Armor"))
                    currentCharacterDataInMatch.Armor += (float)buffItem.Parameters[0] / 100f * currentCharacterDataInMatch.Armor;
                else if (buffItem.ID.ToString().Contains("MoveSpeed"))
                    currentCharacterDataInMatch.MoveSpeed += (float)buffItem.Parameters[0] / 100f * currentCharacterDataInMatch.MoveSpeed;
                else if (buffItem.ID.ToString().Contains("Dodge"))
                    currentCharacterDataInMatch.Dodge += (float)buffItem.Parameters[0] / 100f * currentCharacterDataInMatch.Dodge;
            }
        }
    }

    /// <summary>
    /// Raises one upgrade counter, spends one point, recalculates stats and saves; the local stats
    /// change immediately and are not rolled back if the save fails.
    /// </summary>
    public void UpgradeValue(UpgradeableTypes type, Action onComplete = null, Action onFail = null)
    {
        switch (type)
        {
            case UpgradeableTypes.Health:
                {
                    dataOnServer.UpgradedHealth++;
                }
                break;
            case UpgradeableTypes.Armor:
                {
                    dataOnServer.UpgradedArmor++;
                }
                break;
            case UpgradeableTypes.MoveSpeed:
                {
                    dataOnServer.UpgradedMoveSpeed++;
                }
                break;
            case UpgradeableTypes.Dodge:
                {
                    dataOnServer.UpgradedDodge++;
                }
                break;
        }

        // Points is decremented by one on every call regardless of its current value.
        dataOnServer.Points--;

        // SetData runs with its default fresh-start mode, so in-match current health and energy
        // are reset to full and zero.
        SetData();
        SaveDataOnServer(() =>
        {
            if (onComplete != null)
                onComplete();
        }
        , () =>
        {
            if (onFail != null)
                onFail();
        });
    }

    /// <summary>
    /// Toggles between Gun and SecondWeapon; any other stored value becomes Gun. Returns the newly
    /// chosen weapon.
    /// </summary>
    public GameContrants.WeaponTypes ChangeDefaultWeapon(bool isSaveOnServer = true, bool isFromBregining = true)
    {
        var defaultWeapon = GameContrants.WeaponTypes.Gun;
        if (dataOnServer.DefaultWeapon == GameContrants.WeaponTypes.Gun)
            defaultWeapon = GameContrants.WeaponTypes.SecondWeapon;
        else
            defaultWeapon = GameContrants.WeaponTypes.Gun;

        ChangeDefaultWeaponTo(defaultWeapon, isSaveOnServer, isFromBregining);

        return defaultWeapon;
    }

    /// <summary>
    /// Stores the weapon choice, recalculates stats in the given mode, and saves only when asked;
    /// without a save the choice persists only in memory.
    /// </summary>
    public void ChangeDefaultWeaponTo(GameContrants.WeaponTypes weaponType, bool isSaveOnServer = true, bool isFromBregining = true)
    {
        dataOnServer.DefaultWeapon = weaponType;

        SetData(isFromBregining);

        if (isSaveOnServer)
            SaveDataOnServer();
    }

    /// <summary>
    /// -1 means the current character level; level 1 yields FirstMaxEXP itself because zero
    /// increase steps are applied.
    /// </summary>
    public int GetMaxEXPAtLevel(int level = -1)
    {
        if (level == -1)
            level = currentCharacterData.Level;

        return (int)Master.IncreaseValues(baseData.FirstMaxEXP, level - 1, baseData.IncreasePercentEXPPerLevel);
    }

    /// <summary>
    /// Adds experience, converts whole levels into points and returns [levels gained, leftover
    /// EXP]; the level-up dialog appears only when requested and at least one level was gained.
    /// </summary>
    public int[] GotEXP(int exp, int currentLevel = -1, bool isShowLevelUpDialog = false)
    {
        int[] levelUpResult = new int[2];

        if (currentLevel == -1)
            currentLevel = Singleton<CharacterDataController>.Instance.currentCharacterData.Level;

        // The starting total is the gained amount plus the EXP stored in the derived stats, so
        // SetData must have run for the amounts to carry over.
        var currentEXP = exp + currentCharacterData.CurrentEXP;
        var pointIncrease = 0;
        // At max level no levels are gained and the EXP simply accumulates without limit.
        if (dataOnServer.Level >= baseData.MaxLevel)
        {
            levelUpResult[0] = pointIncrease;
            levelUpResult[1] = currentEXP;
        }
        else
        {
            // Consumes each level's threshold in turn until the total falls short or MaxLevel is
            // reached; at level 3 with 250 EXP, if level 3 needs 144 and level 4 needs 172, one
            // level is gained and 106 EXP remains.
            for (int i = currentLevel; i < baseData.MaxLevel; i++)
            {
                var maxEXPForNexLevel = GetMaxEXPAtLevel(i);

                if (currentEXP >= maxEXPForNexLevel)
                {
                    pointIncrease++;
                    currentEXP -= maxEXPForNexLevel;
                }
                else
                    break;
            }
            levelUpResult[0] = pointIncrease;
            levelUpResult[1] = currentEXP;
        }

        if (pointIncrease > 0)
            dataOnServer.Points += pointIncrease;
        // Each gained level gives exactly one upgrade point, so Level and Points rise by the same
        // amount.
        dataOnServer.Level += pointIncrease;
        dataOnServer.EXP = currentEXP;

        // The save is started before SetData and SetPublisherData, which then read the updated
        // level and EXP.
        SaveDataOnServer();
        SetData();
        Singleton<CharacterDataController>.Instance.SetPublisherData();

        if (isShowLevelUpDialog && pointIncrease > 0)
        {
            Debug.Log("CongratulationDialog: " + isShowLevelUpDialog);
            DialogController.Show("CongratulationDialog").GetComponent<CongratulationDialog>()
            .Set(CongratulationDialog.Type.LevelUp, null);
        }

        return levelUpResult;
    }

    /// <summary>
    /// Returns a powered-up copy of the given in-match data; -1 means the base data's percentage
    /// (40 by default), and the input object is left unchanged.
    /// </summary>
    public CharacterDataInMatch GetDataPowerUp(CharacterDataInMatch currentData, float increasePercent = -1)
    {
        if (increasePercent == -1)
            increasePercent = baseData.IncreasePercentPowerUp;

        // Stats are reassigned from the original after cloning, so the copy keeps using the
        // original's stats value.
        CharacterDataInMatch powerUpData = (CharacterDataInMatch)Master.CloneObject(currentData);
        powerUpData.Stats = currentData.Stats;
        // All four stats rise by the same percentage and health is refilled; with 40 percent,
        // MaxHealth 250 becomes 350 and CurrentHealth 350.
        powerUpData.MaxHealth += powerUpData.MaxHealth * (increasePercent / 100f);
        powerUpData.CurrentHealth = powerUpData.MaxHealth;
        powerUpData.Armor += powerUpData.Armor * (increasePercent / 100f);
        powerUpData.MoveSpeed += powerUpData.MoveSpeed * (increasePercent / 100f);
        powerUpData.Dodge += powerUpData.Dodge * (increasePercent / 100f);

        return powerUpData;
    }

    /// <summary>
    /// Builds an AI opponent scaled from the player's level, in-match stats and owned equipment,
    /// with random name, ID, skin, rank and country.
    /// </summary>
    public CharacterDataInMatch GetCharacterDataForAI()
    {
        // Names come from the "Names" text resource, one per line.
        string[] names = Resources.Load<TextAsset>("Names").text.Split('\n');
        CharacterDataInMatch aiData = new CharacterDataInMatch();
        // The integer form of Random.Range excludes its upper bound, so IDs span 100 to 99998.
        aiData.ID = UnityEngine.Random.Range(100, 99999).ToString();
        aiData.Name = names[UnityEngine.Random.Range(0, names.Length)];
        // With the default LevelDiff of -5 and 10, the offset falls in -5 to 9 because the upper
        // bound is exclusive; the resulting level is kept at least 1.
        int levelDiff = UnityEngine.Random.Range(baseData.AIBaseData.LevelDiff[0], baseData.AIBaseData.LevelDiff[1]);
        aiData.Level = currentCharacterData.Level + levelDiff;
        if (aiData.Level <= 0)
            aiData.Level = 1;
        // Each AI stat is the player's in-match value scaled linearly by the level offset; with
        // 0.05 per level and an offset of 4, 300 health becomes 300 + 0.05 * 300 * 4 = 360, and a
        // negative offset lowers it.
        aiData.MaxHealth = (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.MaxHealth + (baseData.AIBaseData.PercentIncreasePerLevelDiff * (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.MaxHealth) * levelDiff;
        aiData.CurrentHealth = aiData.MaxHealth;
        aiData.MoveSpeed = (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.MoveSpeed + (baseData.AIBaseData.PercentIncreasePerLevelDiff * (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.MoveSpeed) * levelDiff;
        aiData.Armor = (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Armor + (baseData.AIBaseData.PercentIncreasePerLevelDiff * (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Armor) * levelDiff;
        aiData.Dodge = (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Dodge + (baseData.AIBaseData.PercentIncreasePerLevelDiff * (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Dodge) * levelDiff;
        aiData.AchievementRank = UnityEngine.Random.Range(1, 10);
        aiData.CharacterSkinID = Singleton<CharacterSkinDataController>.Instance.baseData.listCharacterSkin[UnityEngine.Random.Range(0, Singleton<CharacterSkinDataController>.Instance.baseData.listCharacterSkin.Count)].ID;

        // Set AI's Gun
        int minAIWeaponIndex = Singleton<GunDataController>.Instance.GetMaxOwnGunIndex() + baseData.AIBaseData.GunIndex[0];
        // The gun range starts at the player's best owned gun index plus GunIndex[0], at least 1,
        // and spans GunIndex[1] more, capped at the number of guns.
        if (minAIWeaponIndex < 1)
            minAIWeaponIndex = 1;
        int maxAIWeaponIndex = minAIWeaponIndex + baseData.AIBaseData.GunIndex[1];
        if (maxAIWeaponIndex > Singleton<GunDataController>.Instance.baseData.listGun.Count)
            maxAIWeaponIndex = Singleton<GunDataController>.Instance.baseData.listGun.Count;

        // Adding 1 makes the upper index reachable with the exclusive integer Random.Range.
        int randomIndex = UnityEngine.Random.Range(minAIWeaponIndex, maxAIWeaponIndex + 1);
        // IDs are zero-padded to two digits, so index 7 gives "Gun_07" and 12 gives "Gun_12".
        string randomID = "Gun_0" + randomIndex.ToString();
        if (randomIndex >= 10)
            randomID = "Gun_" + randomIndex.ToString();
        // Against a player at level 1 or below, the AI always gets one of Gun_01 to Gun_03.
        if (Singleton<CharacterDataController>.Instance.currentCharacterData.Level <= 1)
            randomID = "Gun_0" + UnityEngine.Random.Range(1, 4).ToString();
        aiData.EquippedGunID = randomID;

        // Set AI's Second Weapon
        int minAISecondWeaponIndex = Singleton<SecondWeaponDataController>.Instance.GetMaxOwnSecondWeaponIndex() + baseData.AIBaseData.SecondWeaponIndex[0];
        // The second weapon range is built the same way from SecondWeaponIndex, with the upper
        // index capped at 6.
        if (minAISecondWeaponIndex < 1)
            minAISecondWeaponIndex = 1;
        int maxAISecondWeaponIndex = minAISecondWeaponIndex + baseData.AIBaseData.SecondWeaponIndex[1];
        if (maxAISecondWeaponIndex > 6)
            maxAISecondWeaponIndex = 6;

        int randomSecondWeaponIndex = UnityEngine.Random.Range(minAISecondWeaponIndex, maxAISecondWeaponIndex);
        // Random.Range(1, 3) returns 1 or 2, giving an even choice between "Sword" and "Axe".
        string randomType = UnityEngine.Random.Range(1, 3) == 1 ? "Sword" : "Axe";
        // The index is padded with a single "0", which matches two-digit IDs because the upper
        // index is capped at 6.
        string randomSecondWeaponID = randomType + "_0" + UnityEngine.Random.Range(minAISecondWeaponIndex, maxAISecondWeaponIndex + 1).ToString();
        aiData.EquippedSecondWeaponID = randomSecondWeaponID;

        aiData.DefaultWeapon = GameContrants.WeaponTypes.Gun;

        // Set AI's Items
        aiData.ItemsHaving = new List<ItemDataController.ItemData>();

        // Set AI's Country
        string countryCode = string.Empty;
        // Range(0, 11) yields 0 to 10, so 5 out of 11 outcomes copy the player's country code.
        if (UnityEngine.Random.Range(0, 11) <= 4)
            countryCode = Singleton<CharacterDataController>.Instance.currentCharacterData.CountryCode;
        // Falls back to a random listed country when the player's code was not chosen or is empty.
        if (countryCode == string.Empty)
            countryCode = Singleton<GeoDataController>.Instance.countries.ListCountry[UnityEngine.Random.Range(0, Singleton<GeoDataController>.Instance.countries.ListCountry.Count)].Code;
        aiData.CountryCode = countryCode;

        return aiData;
    }

    /// <summary>
    /// Publishes the player's profile and totals (name, country, level, rank, kills, deaths, wins,
    /// losses, scores) as string values for other players to read.
    /// </summary>
    public void SetPublisherData(Action onComplete = null, Action onFail = null)
    {
        Dictionary<string, string> publisherData = new Dictionary<string, string>()
        {
            {"DisplayName", Singleton<CharacterDataController>.Instance.currentCharacterData.Name.ToString()},
            {"CountryCode", Singleton<GeoDataController>.Instance.geoData.countryCode},
            {"Level", Singleton<CharacterDataController>.Instance.currentCharacterData.Level.ToString()},
            {"AchievementRank", Singleton<AchievementDataController>.Instance.dataOnServer.CurrentAchievementRank.ToString()},
            {"Kills", Singleton<StatsDataController>.Instance.dataOnServer.TotalKills.ToString()},
            {"Dead", Singleton<StatsDataController>.Instance.dataOnServer.TotalDead.ToString()},
            {"Wins", Singleton<StatsDataController>.Instance.dataOnServer.TotalWins.ToString()},
            {"Losses", Singleton<StatsDataController>.Instance.dataOnServer.TotalLosses.ToString()},
            {"Scores", Singleton<StatsDataController>.Instance.dataOnServer.TotalScores.ToString()}
        };

        PlayFabManager.Instance.SetUserPublisherData(publisherData, onComplete, onFail);
    }

    #region Classes
    /// <summary>
    /// The persisted player record; ToInt converters let the ObscuredInt fields be stored as plain
    /// integers in JSON.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        public GameContrants.WeaponTypes DefaultWeapon;

        /// <summary>
        /// Defaults to 1 so a fresh record starts at level 1.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Level = 1;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt EXP = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Points = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt UpgradedHealth = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt UpgradedMoveSpeed = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt UpgradedArmor = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt UpgradedDodge = 0;
    }

    /// <summary>
    /// Shared tuning values read from title data; percentages are whole numbers such as 40 for
    /// forty percent.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxLevel = 30;

        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Health = 100;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat MoveSpeed = 7;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Armor = 100;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Dodge = 2;

        [JsonConverter(typeof(ToInt))]
        public ObscuredInt FirstMaxEXP = 100;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt PowerUpTime = 5;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxEnergyToPowerUpInMatch = 100;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreasePercentPowerUp = 40;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreasePercentEXPPerLevel = 20;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreasePercentHealthPerUpgrade = 3;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreaseMoveSpeedPerUpgrade = 1;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreasePercentArmorPerUpgrade = 3;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreaseDodgePerUpgrade = 1;

        public AIBaseData AIBaseData = new AIBaseData();
    }

    /// <summary>
    /// Tuning for AI opponents: LevelDiff holds the lower and exclusive upper level offset, while
    /// GunIndex and SecondWeaponIndex hold a start offset from the player's best owned index and a
    /// range width.
    /// </summary>
    [Serializable]
    public class AIBaseData
    {
        /// <summary>
        /// The pair is read as [0] and [1] by GetCharacterDataForAI, so both elements must be
        /// present.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] LevelDiff = new ObscuredInt[] { -5, 10 };
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentIncreasePerLevelDiff = 0.05f;
        /// <summary>
        /// With -2 and 4 and a best owned gun index of 5, the AI gun index is drawn from 3 to 7.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] GunIndex = new ObscuredInt[] { -2, 4 };
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] SecondWeaponIndex = new ObscuredInt[] { -1, 2 };

        public List<AIRatingForEachLevelData> RatingForEachLevel = new List<AIRatingForEachLevelData>();
    }

    /// <summary>
    /// Pairs a level range (two values) with a deflection value.
    /// </summary>
    [Serializable]
    public class AIRatingForEachLevelData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] Level = new ObscuredInt[] { 1, 5 };
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat DeflectionValue = 3.5f;
    }

    /// <summary>
    /// Derived stats for display and as the source for the in-match copy; the initial values stand
    /// until SetData replaces the object.
    /// </summary>
    [Serializable]
    public class CharacterData
    {
        public GameContrants.WeaponTypes DefaultWeapon;

        public ObscuredString ID = "Player_01";
        public ObscuredString Name = "Player 01";
        public ObscuredInt Level = 1;
        public ObscuredInt CurrentEXP = 0;
        public ObscuredInt MaxEXP = 100;
        public ObscuredInt CurrentEnergy = 0;
        public ObscuredInt MaxEnergyToPowerUp = 100;
        public ObscuredFloat MaxHealth = 200;
        public ObscuredFloat CurrentHealth = 200;
        public ObscuredFloat MoveSpeed = 7;
        public ObscuredFloat Armor = 100;
        public ObscuredFloat Dodge = 10;
        public ObscuredInt AchievementRank = 1;
        public ObscuredString CharacterSkinID = "CharacterSkin_01";
        public ObscuredString EquippedGunID = "Gun_01";
        public ObscuredString EquippedSecondWeaponID = "Sword_01";
        public ObscuredString CountryCode = string.Empty;
    }

    /// <summary>
    /// Adds match-only state to the derived stats: items, active buffs, team, rank position and
    /// match stats.
    /// </summary>
    [Serializable]
    public class CharacterDataInMatch : CharacterData
    {
        public List<ItemDataController.BuffItemData> BuffItemsUsing;
        public List<ItemDataController.ItemData> ItemsHaving;
        /// <summary>
        /// Team defaults to 1 and is not set by any code here, including for AI data.
        /// </summary>
        public int Team = 1;
        public ObscuredInt RankPosition = 0;
        public StatsDataController.StatsInMatch Stats = new StatsDataController.StatsInMatch();
    }

    /// <summary>
    /// Fields match the keys written by SetPublisherData, plus PlayerID and RankPosition.
    /// </summary>
    [Serializable]
    public class PublisherData
    {
        public ObscuredString PlayerID = string.Empty;
        public ObscuredString DisplayName = string.Empty;
        public ObscuredString CountryCode = string.Empty;
        public ObscuredInt Level = 0;
        public ObscuredInt AchievementRank = 0;
        public ObscuredInt Kills = 0;
        public ObscuredInt Dead = 0;
        public ObscuredInt Wins = 0;
        public ObscuredInt Losses = 0;
        public ObscuredInt Scores = 0;
        public ObscuredInt RankPosition;
    }

    /// <summary>
    /// The four upgradeable stats handled by UpgradeValue.
    /// </summary>
    public enum UpgradeableTypes
    {
        Health,
        MoveSpeed,
        Armor,
        Dodge
    }
    #endregion
}
