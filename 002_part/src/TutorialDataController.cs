using System;
using System.Collections.Generic;

using ExtensionPlugins;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

// The tutorial steps this player has finished, kept in PlayFab player data.
public class TutorialDataController : Singleton<TutorialDataController>
{
    const string KEYDATAONSERVER = "TutorialData";

    public enum TutorialID
    {
        None,

        Tutorial_Training,
        Tutorial_UsingItem,
        Tutorial_BackToMenuFromGameOverMatch,

        Tutorial_ShowGunManager,
        Tutorial_SelectGun,
        Tutorial_UpgradeGun,
        Tutorial_ShowGetGunFrags,
        Tutorial_GetGunFrags,
        Tutorial_BackToGunManagerFromGetGunFrags,
        Tutorial_BreakthroughGun,
        Tutorial_BackToHomeMenu,

        Tutorial_ShowSecondWeaponManager,
        Tutorial_SelectSecondWeapon,
        Tutorial_UpgradeSecondWeapon,
        Tutorial_ShowGetSecondWeaponFrags,
        Tutorial_GetSecondWeaponFrags,
        Tutorial_BackToSecondWeaponManagerFromGetSecondWeaponFrags,
        Tutorial_BreakthroughSecondWeapon,

        Tutorial_ShowCharacterManager,
        Tutorial_UpgradeCharacterPoint,

        Tutorial_ShowMatchSettings,
        Tutorial_FindMatch,

        Tutorial_ShowGemstonePanel,
        Tutorial_SelectGemstoneSlotToSet_Main,
        Tutorial_SelectGemstoneSlotToSet_ExtraAttack,
        Tutorial_SelectGemstoneSlotToSet_ExtraBase,
        Tutorial_SelectGemstoneToSet,
        Tutorial_BackToHomeMenuFromGemstonePanel,
        Tutorial_ShowGetGemstonePanel,
        Tutorial_GetGemstone,
        Tutorial_BackToGemstoneManagerFromGetGemstone,

        Tutorial_ShowZombieMatchSelection,
        Tutorial_SelectZombieLevel,
        Tutorial_FindTeamInZombieMatch,
        Tutorial_GoToMatch
    }

    [Serializable]
    public class DataOnServer
    {
        // Steps are stored by name, so the saved list does not depend on the enum's order.
        [JsonConverter(typeof(ToListString))]
        public List<ObscuredString> ListTutorialDone = new List<ObscuredString>();
    }
    public DataOnServer dataOnServer = new DataOnServer();

    bool hasUnsavedChanges;

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            // A null record or list becomes empty, so IsTutorialDone can call Contains safely.
            dataOnServer = res.DeserializeObject<DataOnServer>() ?? new DataOnServer();
            if (dataOnServer.ListTutorialDone == null)
            {
                dataOnServer.ListTutorialDone = new List<ObscuredString>();
            }
            hasUnsavedChanges = false;
            onComplete?.Invoke();
        },
        (error) =>
        {
            // A new player has no record yet: every step starts unfinished and that is saved.
            if (error == "NoData")
            {
                dataOnServer = new DataOnServer();
                SaveDataOnServer(() =>
                {
                    onComplete?.Invoke();
                },
                () =>
                {
                    onFail?.Invoke();
                });
            }
            else
            {
                onFail?.Invoke();
            }
        });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // Cleared before the request and set again on failure, so a failed save is written again
        // by the next DoneTutorial.
        hasUnsavedChanges = false;
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () =>
        {
            onComplete?.Invoke();
        }, () =>
        {
            hasUnsavedChanges = true;
            onFail?.Invoke();
        });
    }

    public bool IsTutorialDone(TutorialID tutorialID)
    {
        if (tutorialID == TutorialID.None)
        {
            // None counts as done, so a screen with no tutorial step is never held back.
            return true;
        }
        return dataOnServer.ListTutorialDone.Contains(tutorialID.ToString());
    }

    // With isSaveOnServer false the step is only marked here; the next save writes it too.
    public void DoneTutorial(TutorialID tutorialID, bool isSaveOnServer = true)
    {
        if (tutorialID == TutorialID.None)
        {
            return;
        }

        // A step already in the list is not added twice.
        if (!IsTutorialDone(tutorialID))
        {
            dataOnServer.ListTutorialDone.Add(tutorialID.ToString());
            hasUnsavedChanges = true;
        }

        // Saves also when this step was already done but earlier marks or a failed save are still
        // unwritten.
        if (isSaveOnServer && hasUnsavedChanges)
        {
            SaveDataOnServer();
        }
    }
}
