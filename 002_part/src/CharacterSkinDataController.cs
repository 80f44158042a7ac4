/*
 * Keeps the player's character skins in step with PlayFab: it reads the skin catalogue from title
 * data and the player's owned and equipped skins from player data. It then merges the two into
 * listCharacterSkinData, where each catalogue entry carries an IsBought flag. GetAndSetData runs
 * the two reads in order and calls SetData only after both succeed. Buying, unlocking and
 * equipping all change dataOnServer, rebuild the merged list with SetData, and write dataOnServer
 * back under the same player-data key. Equipping looks the skin ID up in a fixed table, filled in
 * Awake, that gives a mesh inside the CharacterMesh resource and a material under a quality
 * folder, and puts both on the character's Model renderer.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;
using UnityEngine;

public class CharacterSkinDataController : Singleton<CharacterSkinDataController>
{
    /// <summary>
    /// The per-player record stored under KEYDATAONSERVER. Ownership is kept only as a list of IDs;
    /// prices and bonuses always come from BaseData.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        /// <summary>
        /// Stays empty until a record is created or loaded. SetCharacterSkin, when called without a
        /// skinID, depends on this naming a key of listCharacterSkinMeshAndMaterial.
        /// </summary>
        [JsonConverter(typeof(ToString))] public ObscuredString UsedCharacterSkinID = string.Empty;
        public List<CharacterSkinDataOnServer> ListCharacterSkin = new List<CharacterSkinDataOnServer>();
    }

    [Serializable]
    public class CharacterSkinDataOnServer
    {
        [JsonConverter(typeof(ToString))] public ObscuredString CharacterSkinID = "CharacterSkin_01";
    }

    /// <summary>
    /// The catalogue read from title data under KEYBASEDATAONSERVER. Its order sets the order of
    /// listCharacterSkinData.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        public List<CharacterSkinBaseData> listCharacterSkin = new List<CharacterSkinBaseData>();
    }

    [Serializable]
    public class CharacterSkinBaseData
    {
        [JsonConverter(typeof(ToString))] public ObscuredString ID = "CharacterSkin_01";
        [JsonConverter(typeof(ToString))] public ObscuredString Name = "Normal Skin";
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat BonusHeatlh = 0;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat BonusMoveSpeed = 0;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat BonusArmor = 0;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat BonusDodge = 0;
        [JsonConverter(typeof(ToInt))] public ObscuredInt Price = 100;
    }

    /// <summary>
    /// Built only by SetData. IsBought is never written to the server; it is worked out from
    /// dataOnServer.ListCharacterSkin.
    /// </summary>
    [Serializable]
    public class CharacterSkinData : CharacterSkinBaseData
    {
        [JsonConverter(typeof(ToBool))] public ObscuredBool IsBought = false;
    }

    public DataOnServer dataOnServer = new DataOnServer();
    public BaseData baseData = new BaseData();

    /// <summary>
    /// Derived state that SetData rebuilds with new objects. References returned earlier by
    /// GetDataByID are no longer in the list after any rebuild.
    /// </summary>
    public List<CharacterSkinData> listCharacterSkinData = new List<CharacterSkinData>();

    /// <summary>
    /// Maps a skin ID to the mesh and material names used by SetCharacterSkin. It is filled once in
    /// Awake.
    /// </summary>
    public Dictionary<string, CharacterSkinMeshAndMaterial> listCharacterSkinMeshAndMaterial =
        new Dictionary<string, CharacterSkinMeshAndMaterial>();

    private const string KEYBASEDATAONSERVER = "CharacterSkinBaseData";
    private const string KEYDATAONSERVER = "CharacterSkins";

    /// <summary>
    /// Fills the mesh and material table so SetCharacterSkin can resolve IDs as soon as the object
    /// exists.
    /// </summary>
    private void Awake()
    {
        SetListCharacterSkinMeshAndMaterial();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Runs the catalogue read and then the player read. A failure at either step calls onFail and
    /// skips the rest. The first-run "NoData" case counts as success once its default record is
    /// saved.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                SetData();
                onComplete?.Invoke();
            }, () => onFail?.Invoke());
        }, () => onFail?.Invoke());
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.GetTitleData(KEYBASEDATAONSERVER, (string json) =>
        {
            // Replaces the whole catalogue. SetData does not run here, so listCharacterSkinData
            // keeps the old values until it is called.
            baseData = json.DeserializeObject<BaseData>();
            onComplete?.Invoke();
        }, (string error) =>
        {
            onFail?.Invoke();
        });
    }

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            dataOnServer = res.DeserializeObject<DataOnServer>();
            onComplete?.Invoke();
        }, (error) =>
        {
            // "NoData" is treated as a first login: a fresh record with CharacterSkin_01 owned and
            // equipped. Any other error calls onFail and leaves dataOnServer as it was.
            if (error == "NoData")
            {
                dataOnServer = new DataOnServer();
                var charSkinData = new CharacterSkinDataOnServer();
                charSkinData.CharacterSkinID = "CharacterSkin_01";

                // add default skin
                dataOnServer.ListCharacterSkin.Add(charSkinData);

                // default is normal skin
                dataOnServer.UsedCharacterSkinID = charSkinData.CharacterSkinID;

                // onComplete waits until the default record is saved. If the save fails, onFail is
                // reported even though dataOnServer in memory already holds the default.
                SaveDataOnServer(() => { onComplete?.Invoke(); }, () => onFail?.Invoke());
            }
            else
            {
                onFail?.Invoke();
            }
        });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // Writes the whole serialized dataOnServer under the player key, replacing what is stored
        // there.
        PlayFabManager.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () => onComplete?.Invoke(), () => onFail?.Invoke());
    }

    /// <summary>
    /// Rebuilds the merged list from scratch, with one entry per catalogue skin. IsBought is true
    /// when any owned entry has the same ID. For example, catalogue 01,02,03 with owned 01,03 gives
    /// three entries flagged true,false,true. Owned IDs missing from the catalogue are kept in
    /// dataOnServer but do not appear here.
    /// </summary>
    public void SetData()
    {
        listCharacterSkinData.Clear();

        foreach (var characterSkinBaseData in baseData.listCharacterSkin)
        {
            var data = new CharacterSkinData();

            // find if have this ID
            var charaSkinOnServer = dataOnServer.ListCharacterSkin.Find(x => x.CharacterSkinID == characterSkinBaseData.ID);
            if (charaSkinOnServer != null)
            {
                data.IsBought = true;
            }

            // Copies each field into the new object instead of reusing the catalogue instance, so
            // changing a merged entry does not touch baseData.
            data.ID = characterSkinBaseData.ID;
            data.Name = characterSkinBaseData.Name;
            data.BonusHeatlh = characterSkinBaseData.BonusHeatlh;
            data.BonusMoveSpeed = characterSkinBaseData.BonusMoveSpeed;
            data.BonusArmor = characterSkinBaseData.BonusArmor;
            data.BonusDodge = characterSkinBaseData.BonusDodge;
            data.Price = characterSkinBaseData.Price;

            listCharacterSkinData.Add(data);
        }
    }

    /// <summary>
    /// Returns the first merged entry with this ID, or null when none matches. With
    /// cloneToNewObject the entry goes through Master.CloneObject; otherwise the caller gets the
    /// list's own instance, which the next SetData discards.
    /// </summary>
    public CharacterSkinData GetDataByID(string id, bool cloneToNewObject = false)
    {
        var result = listCharacterSkinData.Find(x => x.ID == id);

        if (cloneToNewObject)
        {
            return (CharacterSkinData)Master.CloneObject(result);
        }
        else
        {
            return result;
        }
    }

    public void SetCharacterSkin(GameObject character, string skinID = "", bool isSaveDataOnServer = false, bool isHighQuality = true)
    {
        // Only an empty string falls back to the equipped skin. Whatever ID results must be a key
        // of the table, or the dictionary lookups below throw.
        if (skinID == string.Empty)
        {
            skinID = dataOnServer.UsedCharacterSkinID;
        }

        // Chooses the resource folder that prefixes the material name. For example,
        // CharacterSkin_02 in high quality loads "HighQuality/Archer Girl MAT".
        string textureQuality = "LowQuality";
        if (isHighQuality)
        {
            textureQuality = "HighQuality";
        }

        // The CharacterMesh prefab must hold one child per MeshName, each with a
        // SkinnedMeshRenderer whose sharedMesh is reused.
        var characterMesh = Resources.Load<GameObject>("CharacterMesh");

        var mesh = characterMesh.transform.Find(Singleton<CharacterSkinDataController>.Instance.listCharacterSkinMeshAndMaterial[skinID].MeshName).GetComponent<SkinnedMeshRenderer>().sharedMesh;
        var material = Resources.Load<Material>(textureQuality + "/" + Singleton<CharacterSkinDataController>.Instance.listCharacterSkinMeshAndMaterial[skinID].MaterialName);

        // The target object must have a direct child named "Model" with a SkinnedMeshRenderer.
        // Setting the shared mesh and material changes only this renderer's references.
        var renderer = character.transform.Find("Model").GetComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = mesh;
        renderer.sharedMaterial = material;

        // The look is applied either way; only when asked is the choice stored as the equipped
        // skin and saved. The save has no callbacks, so a failure is not reported.
        if (isSaveDataOnServer)
        {
            dataOnServer.UsedCharacterSkinID = skinID;

            SetData();
            SaveDataOnServer();
        }
    }

    /// <summary>
    /// Compares gems with the price. With 150 gems and a price of 100, the skin is unlocked
    /// locally, the gem total is set to 50, and ownership is saved once that succeeds. With fewer
    /// gems nothing happens. The ID must be in the merged list, because the price is read from the
    /// entry found.
    /// </summary>
    public void BuyCharacterSkin(string characterSkinID)
    {
        var characterSkinBaseData = GetDataByID(characterSkinID);
        var isHaveEnoughMoney = (int)CurrencyController.Instance.Gem >= (int)characterSkinBaseData.Price;
        if (isHaveEnoughMoney)
        {
            // Saving is deferred here so that ownership reaches the server only after the gem
            // change has been accepted.
            UnlockCharacterSkin(characterSkinID, false);
            Singleton<CurrencyController>.Instance.SetGem((int)Singleton<CurrencyController>.Instance.Gem - (int)characterSkinBaseData.Price,
                () =>
                {
                    SaveDataOnServer();
                }, () =>
                {
                    // The gems were refused: the skin is taken back.
                    dataOnServer.ListCharacterSkin.RemoveAll(x => x.CharacterSkinID == characterSkinID);
                    SetData();
                });
        }
    }

    /// <summary>
    /// Appends the ID without checking whether it is already owned. A repeat unlock adds a second
    /// entry, and IsBought is unchanged because SetData only looks for a match.
    /// </summary>
    public void UnlockCharacterSkin(string characterSkinID, bool saveOnServer = true)
    {
        var data = new CharacterSkinDataOnServer();
        data.CharacterSkinID = characterSkinID;
        
        dataOnServer.ListCharacterSkin.Add(data);

        SetData();
        if (saveOnServer)
        {
            SaveDataOnServer();
        }
    }

    /// <summary>
    /// Covers 29 IDs, CharacterSkin_01 to CharacterSkin_29. Several skins share MicroMale_Smooth
    /// and differ only by material. Each MeshName must match a child of CharacterMesh, and each
    /// MaterialName a material under both quality folders.
    /// </summary>
    private void SetListCharacterSkinMeshAndMaterial()
    {
        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_01", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Rumbo MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_02", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroFemalJeans_Smooth",
            MaterialName = "Archer Girl MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_03", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Captain Spacey MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_04", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Chef Superb MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_05", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Astro Naut MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_06", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Chip Woodley MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_07", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Clive Cop MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_08", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Convict 1475 MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_09", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Robert Roboto MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_10", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Doc MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_11", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMaleElf_Smooth",
            MaterialName = "Elf MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_12", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Franky Fire MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_13", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroFemalJeansDoublePigtail_Smooth",
            MaterialName = "Girle Girl TEX MAT",
        });


        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_14", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Knight Kato MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_15", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Morty the Mummie MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_16", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Ninja Go Camo MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_17", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Ninja Go Ninja MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_18", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Pirate Pilt MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_19", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMaleHalloween_Smooth",
            MaterialName = "Pumki MAT MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_20", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMaleSanta_Smooth",
            MaterialName = "Santa MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_21", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Skelly MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_22", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMaleSnowman_Smooth",
            MaterialName = "Snowy the Man MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_23", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Swampy The Eye MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_24", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroFemale_Smooth",
            MaterialName = "Teachy Tess MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_25", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Undead Yeti MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_26", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMaleWizard_Smooth",
            MaterialName = "Wizard Wade MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_27", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMaleWizard_Smooth",
            MaterialName = "Wizard Wicked Wade MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_28", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroMale_Smooth",
            MaterialName = "Zombie Braains MAT",
        });

        listCharacterSkinMeshAndMaterial.Add("CharacterSkin_29", new CharacterSkinMeshAndMaterial()
        {
            MeshName = "MicroFemalJeansDoublePigtail_Smooth",
            MaterialName = "Zombie Zue MAT",
        });
    }

    /// <summary>
    /// A name pair resolved at equip time: MeshName is a child of the CharacterMesh prefab, and
    /// MaterialName is a resource path after the quality folder.
    /// </summary>
    public class CharacterSkinMeshAndMaterial
    {
        public string MeshName;
        public string MaterialName;
    }
}
