/*
 * Keeps the player's regular and buff items by merging two JSON records fetched through
 * PlayFabManager. The catalogue comes from title data under ItemBaseData; owned quantities and
 * in-use flags come from player data under Items. GetAndSetData loads the catalogue, then the
 * player data, then SetData rebuilds listItem, listBuffItem and listBuffItemUsing from both. Every
 * change edits dataOnServer first and calls SetData so the merged lists follow; unless told not
 * to, it then writes dataOnServer back with SaveDataOnServer. Buying adds the item, then asks
 * CurrencyController to lower gems, and takes the item back if that fails.
 */
using System;
using ExtensionPlugins;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class ItemDataController : Singleton<ItemDataController>
{
    /// <summary>
    /// Shape of the per-player record saved under the Items key. It holds only IDs, counts and
    /// in-use flags, with no catalogue fields.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        public List<ItemDataOnServer> listItem = new List<ItemDataOnServer>();
        public List<BuffItemDataOnServer> listBuffItem = new List<BuffItemDataOnServer>();
    }

    [Serializable]
    public class BuffItemDataOnServer
    {
        /// <summary>
        /// Each field is read through a named JsonConverter and held as a CodeStage anti-cheat
        /// Obscured type, which keeps the value masked in memory.
        /// </summary>
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Quantity;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool IsUsing;
    }

    [Serializable]
    public class ItemDataOnServer
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Quantity;
    }

    /// <summary>
    /// Catalogue read from title data. Both lists use ItemBaseData, so quantity and in-use state
    /// come only from DataOnServer.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        public List<ItemBaseData> listItem = new List<ItemBaseData>();
        public List<ItemBaseData> listBuffItem = new List<ItemBaseData>();
    }

    /// <summary>
    /// The initializers are defaults for fields the JSON leaves out. Parameters has none and stays
    /// null then, while the in-match controllers read Parameters[0] as the value passed to GetHit.
    /// </summary>
    [Serializable]
    public class ItemBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "Item_01";
        [JsonConverter(typeof(ToString))]
        public ObscuredString Name = "Item 01";
        [JsonConverter(typeof(ToString))]
        public ObscuredString Description = string.Empty;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat[] Parameters;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Price = 10;
    }

    [Serializable]
    public class BuffItemData : ItemBaseData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Quantity = 0;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool IsUsing = false;
    }

    [Serializable]
    public class ItemData : ItemBaseData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Quantity = 0;
    }

    /// <summary>
    /// Title-data key for the catalogue. The key below is the player-data key for owned items.
    /// </summary>
    private const string KEYBASEDATAONSERVER = "ItemBaseData";
    private const string KEYDATAONSERVER = "Items";

    /// <summary>
    /// dataOnServer is what gets saved. The three lists below are derived from it and baseData, and
    /// SetData replaces their contents on each call.
    /// </summary>
    public DataOnServer dataOnServer = new DataOnServer();
    public BaseData baseData = new BaseData();

    public List<BuffItemData> listBuffItem = new List<BuffItemData>();
    public List<BuffItemData> listBuffItemUsing = new List<BuffItemData>();
    public List<ItemData> listItem = new List<ItemData>();

    /// <summary>
    /// The player data is requested only after the catalogue arrives. A failure at either step
    /// calls onFail once and skips SetData.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                SetData();
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            }, () =>
            {
                if (onFail != null)
                {
                    onFail.Invoke();
                }
            });
        }, () =>
        {
            if (onFail != null)
            {
                onFail.Invoke();
            }
        });
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // Replaces the whole catalogue; nothing from the previous value is kept.
            baseData = Extension.DeserializeObject<BaseData>(json);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        },
        (error) =>
        {
            if (onFail != null)
            {
                onFail.Invoke();
            }
        });
    }

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            // Replaces the whole player record; local changes not yet saved are lost.
            dataOnServer = Extension.DeserializeObject<DataOnServer>(res);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        },
        (error) =>
        {
            // With NoData there is no Items record yet. The current dataOnServer is saved to
            // create one, and the load then counts as success.
            if (error == "NoData")
            {
                // Tạo dữ liệu khi người chơi chưa đăng nhập
                SaveDataOnServer(() =>
                {
                    SetData();
                    if (onComplete != null)
                    {
                        onComplete.Invoke();
                    }
                }, () =>
                {
                    if (onFail != null)
                    {
                        onFail.Invoke();
                    }
                });
            }
            else
            {
                if (onFail != null)
                {
                    onFail.Invoke();
                }
            }
        });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // Only dataOnServer is serialized; baseData and the derived lists are never written.
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () =>
        {
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }, () =>
        {
            if (onFail != null)
            {
                onFail.Invoke();
            }
        });
    }

    /// <summary>
    /// Rebuilds the derived lists from scratch, one entry per catalogue item in catalogue order.
    /// Quantity and in-use state come from the player record with the same ID, or 0 and false when
    /// there is none. Player records whose ID is not in the catalogue do not appear.
    /// </summary>
    public void SetData()
    {
        listItem.Clear();
        listBuffItem.Clear();
        listBuffItemUsing.Clear();

        // Set list item
        foreach (var baseItem in baseData.listItem)
        {
            ItemData newItem = new ItemData();
            int quantity = 0;

            // Tìm trong dataOnServer
            var itemOnServer = dataOnServer.listItem.Find(x => x.ID == baseItem.ID);
            if (itemOnServer != null)
            {
                quantity = itemOnServer.Quantity;
            }

            newItem.ID = baseItem.ID;
            newItem.Name = baseItem.Name;
            newItem.Description = baseItem.Description;
            // Arrays are reference types, so the derived item shares the catalogue's Parameters
            // array, and a change to one element shows in both.
            newItem.Parameters = baseItem.Parameters;
            newItem.Price = baseItem.Price;
            newItem.Quantity = quantity;

            listItem.Add(newItem);
        }

        // Set list buff item
        foreach (var buffItemBaseData in baseData.listBuffItem)
        {
            BuffItemData newItem = new BuffItemData();
            int quantity = 0;
            bool isUsing = false;

            // Tìm trong dataOnServer
            var itemOnServer = dataOnServer.listBuffItem.Find(x => x.ID == buffItemBaseData.ID);
            if (itemOnServer != null)
            {
                quantity = itemOnServer.Quantity;
                isUsing = itemOnServer.IsUsing;
            }

            newItem.ID = buffItemBaseData.ID;
            newItem.Name = buffItemBaseData.Name;
            newItem.Description = buffItemBaseData.Description;
            newItem.Parameters = buffItemBaseData.Parameters;
            newItem.Price = buffItemBaseData.Price;
            newItem.Quantity = quantity;
            newItem.IsUsing = isUsing;

            listBuffItem.Add(newItem);
            // An in-use buff is the same object in listBuffItem and listBuffItemUsing.
            if (isUsing)
            {
                listBuffItemUsing.Add(newItem);
            }
        }
    }

    /// <summary>
    /// Searches the merged list, so the result reflects the last SetData. Without cloneToNewObject
    /// the caller gets the list entry itself, which the next SetData drops from the list. With it,
    /// the result of Master.CloneObject is returned.
    /// </summary>
    public BuffItemData GetBuffItemDataByID(string id, bool cloneToNewObject = false)
    {
        if (id == string.Empty)
        {
            return null;
        }
        var itemData = listBuffItem.Find(x => x.ID == (ObscuredString)id);
        if (itemData == null)
        {
            return null;
        }

        if (cloneToNewObject)
        {
            return (BuffItemData)Master.CloneObject(itemData);
        }
        else
        {
            return itemData;
        }
    }

    public ItemData GetItemDataByID(string id, bool cloneToNewObject = false)
    {
        if (id == string.Empty)
        {
            return null;
        }
        var itemData = listItem.Find(x => x.ID == (ObscuredString)id);
        if (itemData == null)
        {
            return null;
        }

        if (cloneToNewObject)
        {
            return (ItemData)Master.CloneObject(itemData);
        }
        else
        {
            return itemData;
        }
    }

    /// <summary>
    /// Reads the catalogue directly, so it does not depend on player data having loaded. The result
    /// carries no Quantity.
    /// </summary>
    public ItemBaseData GetItemBaseDataByID(string id, bool cloneToNewObject = false)
    {
        if (id == string.Empty)
        {
            return null;
        }
        var itemData = baseData.listItem.Find(x => x.ID == (ObscuredString)id);
        if (itemData == null)
        {
            return null;
        }

        if (cloneToNewObject)
        {
            return (ItemBaseData)Master.CloneObject(itemData);
        }
        else
        {
            return itemData;
        }
    }

    /// <summary>
    /// The item is added locally without saving, then the new gem total is sent. Only when SetGem
    /// succeeds is the inventory saved. For example, with 50 gems and price 10, AddItem raises the
    /// count by 1, SetGem(40) is called, and SaveDataOnServer runs on its success.
    /// </summary>
    public void BuyItem(string itemID, Action onComplete = null, Action onFail = null)
    {
        var item = GetItemDataByID(itemID);
        // The check uses the float price, while the amount taken is (int)item.Price, which drops
        // the fraction: a price of 9.5 needs 9.5 gems but takes 9.
        if (Singleton<CurrencyController>.Instance.Gem >= item.Price)
        {
            // Tăng số lượng item
            AddItem(itemID, 1, false);

            // Trừ gem
            Singleton<CurrencyController>.Instance.SetGem(Singleton<CurrencyController>.Instance.Gem - (int)item.Price, () =>
            {
                // Lưu trên server
                SaveDataOnServer(onComplete, onFail);
            }, () =>
            {
                // The gems were refused: the item is taken back.
                ConsumeItem(itemID, 1, false);
                // The rollback is not saved, matching the unsaved add above.
                if (onFail != null)
                {
                    onFail();
                }
            });
        }
        else if (onFail != null)
        {
            // Not enough gems: nothing changes and only onFail is called.
            onFail();
        }
    }

    // Tăng quantity
    public void AddItem(string itemID, int quantity = 1, bool saveOnServer = true, Action onComplete = null, Action onFail = null)
    {
        // Raises an existing record's count or creates one holding the given quantity.
        if (dataOnServer.listItem.Find(x => x.ID == (ObscuredString)itemID) != null)
        {
            // Tìm thấy item này trong server, tăng quantity lên
            var itemOnServer = dataOnServer.listItem.Find(x => x.ID == (ObscuredString)itemID);
            itemOnServer.Quantity = itemOnServer.Quantity + quantity;

        }
        else
        {
            // Không tìm thấy trong server, thêm vào danh sách server
            ItemDataOnServer itemOnServer = new ItemDataOnServer();
            itemOnServer.ID = itemID;
            itemOnServer.Quantity = quantity;
            dataOnServer.listItem.Add(itemOnServer);
        }
        // SetData runs before any save, so the derived lists show the new count even if saving
        // fails.
        SetData();

        // With saveOnServer false, onComplete fires at once and the change stays local until a
        // later SaveDataOnServer, as BuyItem expects.
        if (saveOnServer)
        {
            // Lưu trên server
            SaveDataOnServer(onComplete, onFail);
        }
        else
        {
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }
    }

    /// <summary>
    /// Lowers the count and removes the record only once the count is below zero, so reaching
    /// exactly 0 keeps a record. For example, from count 1, consuming 1 leaves 0 and the record
    /// stays; consuming 2 gives -1, the record is removed, and SetData then shows 0.
    /// </summary>
    public void ConsumeItem(string itemID, int quantity = 1, bool saveOnServer = true, Action onComplete = null, Action onFail = null)
    {
        // An item with no player record is left alone and still reports success through
        // onComplete.
        if (dataOnServer.listItem.Find(x => x.ID == (ObscuredString)itemID) != null)
        {
            // Tìm thấy item này trong server, giảm quantity xuống
            var itemOnServer = dataOnServer.listItem.Find(x => x.ID == (ObscuredString)itemID);
            itemOnServer.Quantity = itemOnServer.Quantity - quantity;

            // Nếu quantity của item này nhỏ hơn 0 thì xóa luôn trong danh sách
            if (dataOnServer.listItem.Find(x => x.ID == (ObscuredString)itemID).Quantity < 0)
            {
                dataOnServer.listItem.Remove(dataOnServer.listItem.Find(x => x.ID == (ObscuredString)itemID));
            }

            // Set data
            SetData();

            if (saveOnServer)
            {
                // Lưu trên server
                SaveDataOnServer(onComplete, onFail);
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            }
        }
        else
        {
            // Không tìm thấy trong server. Không cần làm gì
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            return;
        }
    }

    /// <summary>
    /// Same flow as BuyItem, applied to the buff list.
    /// </summary>
    public void BuyBuffItem(string itemID, Action onComplete = null, Action onFail = null)
    {
        var item = GetBuffItemDataByID(itemID);
        if (Singleton<CurrencyController>.Instance.Gem >= item.Price)
        {
            // Tăng số lượng item
            AddBuffItem(itemID, 1, false);

            // Trừ gem
            Singleton<CurrencyController>.Instance.SetGem(Singleton<CurrencyController>.Instance.Gem - (int)item.Price, () =>
            {
                // Lưu trên server
                SaveDataOnServer(onComplete, onFail);
            }, () =>
            {
                // The gems were refused: the item is taken back.
                ConsumeBuffItem(itemID, 1, false);
                if (onFail != null)
                {
                    onFail();
                }
            });
        }
        else if (onFail != null)
        {
            onFail();
        }
    }

    // Tăng quantity
    public void AddBuffItem(string itemID, int quantity = 1, bool saveOnServer = true, Action onComplete = null, Action onFail = null)
    {
        // New buff records start not in use, so a bought buff stays off until UseItem.
        if (dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID) != null)
        {
            // Tìm thấy item này trong server, tăng quantity lên
            var itemOnServer = dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID);
            itemOnServer.Quantity = itemOnServer.Quantity + quantity;
        }
        else
        {
            // Không tìm thấy trong server, thêm vào danh sách server
            BuffItemDataOnServer itemOnServer = new BuffItemDataOnServer();
            itemOnServer.ID = itemID;
            itemOnServer.Quantity = quantity;
            itemOnServer.IsUsing = false;

            dataOnServer.listBuffItem.Add(itemOnServer);
        }

        // Set data
        SetData();

        if (saveOnServer)
        {
            // Lưu trên server
            SaveDataOnServer(onComplete, onFail);
        }
        else
        {
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }
    }

    /// <summary>
    /// Same rule as ConsumeItem. Removing the record also drops its IsUsing flag, so the buff
    /// leaves listBuffItemUsing on the next SetData, while a count of exactly 0 keeps it in use.
    /// </summary>
    public void ConsumeBuffItem(string itemID, int quantity = 1, bool saveOnServer = true, Action onComplete = null, Action onFail = null)
    {
        if (dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID) != null)
        {
            // Tìm thấy item này trong server, giảm quantity xuống
            var itemOnServer = dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID);
            itemOnServer.Quantity = itemOnServer.Quantity - quantity;

            // Nếu quantity của item này nhỏ hơn 0 thì xóa luôn trong danh sách
            if (dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID).Quantity < 0)
            {
                dataOnServer.listBuffItem.Remove(dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID));
            }

            // Set data
            SetData();

            if (saveOnServer)
            {
                // Lưu trên server
                SaveDataOnServer(onComplete, onFail);
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            }
        }
        else
        {
            // Không tìm thấy trong server. Không cần làm gì
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            return;
        }
    }

    /// <summary>
    /// Takes quantity from every buff in use, with one save per buff.
    /// </summary>
    public void ConsumeBuffItemUsing(int quantity = 1)
    {
        if (listBuffItemUsing.Count > 0)
        {
            // The loop runs over what Master.CloneObject returns, not listBuffItemUsing itself.
            // Each ConsumeBuffItem calls SetData, which clears and refills that list, and changing
            // a List during foreach throws.
            var itemList = (List<BuffItemData>)Master.CloneObject(listBuffItemUsing);
            foreach (var item in itemList)
            {
                ConsumeBuffItem(item.ID, quantity);
            }
        }
    }

    /// <summary>
    /// Sets IsUsing in the player record, rebuilds the lists, calls
    /// CharacterDataController.SetData(true), then saves. It relies on a buff record for itemID
    /// already existing.
    /// </summary>
    public void UseItem(string itemID, Action onComplete = null, Action onFail = null)
    {
        // Cập nhật lại server data
        dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID).IsUsing = true;

        // Set data
        SetData();

        // Tạo lại character data
        Singleton<CharacterDataController>.Instance.SetData(true);

        // Lưu trên server
        SaveDataOnServer(onComplete, onFail);
    }

    /// <summary>
    /// Mirror of UseItem, clearing IsUsing with the same steps in the same order.
    /// </summary>
    public void UnUseItem(string itemID, Action onComplete = null, Action onFail = null)
    {
        // Cập nhật lại server data
        dataOnServer.listBuffItem.Find(x => x.ID == (ObscuredString)itemID).IsUsing = false;

        // Set data
        SetData();

        // Tạo lại character data
        Singleton<CharacterDataController>.Instance.SetData(true);

        // Lưu trên server
        SaveDataOnServer(onComplete, onFail);
    }

    /// <summary>
    /// Clears owned regular items only; buff items stay, and nothing is saved here.
    /// </summary>
    public void ResetItem()
    {
        // Reset item
        dataOnServer.listItem.Clear();

        // Set data
        SetData();

        // Tạo lại character data
        Singleton<CharacterDataController>.Instance.SetData(true);
    }
}
