using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

// An item lying on the map during a match: the first living character to touch it gets one of that item.
public class ItemShowInMatchController : MonoBehaviour
{
    public string itemID;
    public float lifeTime = 30f;

    /// <summary>
    /// Set before anything is granted and checked first in PickBy. A trigger and a collision can
    /// both report the same touch, and Destroy only takes effect after the frame, so without this
    /// flag one item could be granted twice.
    /// </summary>
    private bool isPicked;

    // Puts a pickup of the item at the position (the "ItemShowInMatch" prefab: a trigger collider, tag ItemShowInMatch).
    public static ItemShowInMatchController SpawnItem(string itemID, Vector3 position)
    {
        // Without the prefab there are no Icon or Main children, so Set shows no icon and turns
        // nothing. The pickup is only a trigger sphere with a radius of 1.
        GameObject prefab = Resources.Load<GameObject>("ItemShowInMatch");
        GameObject itemGO;
        if (prefab != null)
        {
            itemGO = Instantiate(prefab, position, Quaternion.identity);
        }
        else
        {
            itemGO = new GameObject("ItemShowInMatch");
            itemGO.transform.position = position;
            SphereCollider pickArea = itemGO.AddComponent<SphereCollider>();
            pickArea.isTrigger = true;
            pickArea.radius = 1f;
        }
        // Set on both paths. Unity throws when the tag is not defined in the project's tag list.
        itemGO.tag = "ItemShowInMatch";

        ItemShowInMatchController item = itemGO.GetComponent<ItemShowInMatchController>();
        if (item == null)
        {
            item = itemGO.AddComponent<ItemShowInMatchController>();
        }
        item.Set(itemID);
        return item;
    }

    public void Set(string itemID)
    {
        this.itemID = itemID;
        // Cleared so an object given a new item with Set can be picked up again.
        isPicked = false;
        gameObject.name = "ItemShowInMatch_" + itemID;

        GameObject icon = gameObject.GetChildByName("Icon", true);
        if (icon != null && icon.GetComponent<Image>() != null)
        {
            icon.GetComponent<Image>().sprite = Resources.Load<Sprite>(itemID + "_Icon");
        }

        GameObject main = gameObject.GetChildByName("Main", true);
        if (main != null && main.GetComponent<SimpleRotate>() != null)
        {
            main.GetComponent<SimpleRotate>().status = SimpleRotate.Status.Rotating;
        }

        // A lifeTime of 0 or less keeps the item until someone picks it up.
        if (lifeTime > 0)
        {
            Destroy(gameObject, lifeTime);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        PickBy(other.GetComponentInParent<CharacterControllerInMatch>());
    }

    void OnCollisionEnter(Collision collision)
    {
        PickBy(collision.gameObject.GetComponentInParent<CharacterControllerInMatch>());
    }

    private void PickBy(CharacterControllerInMatch character)
    {
        // A refused touch leaves the item for the next character. Dead characters, characters
        // without data, and any touch after the match is over are all refused.
        if (isPicked || character == null || character.data == null ||
            character.action == CharacterControllerInMatch.Actions.Dead ||
            MatchController.status == MatchController.Status.Over)
        {
            return;
        }
        isPicked = true;

        // A character that is neither local nor AI still uses up the item, with nothing added on
        // this side.
        if (character.isMine)
        {
            // The local player's bag is ItemDataController.listItem (its data.ItemsHaving).
            Singleton<ItemDataController>.Instance.AddItem(itemID, 1, false);
            foreach (ItemInMatchUI itemUI in FindObjectsOfType<ItemInMatchUI>())
            {
                // Only the slots showing this item are refreshed. The second argument is true when
                // the slot has an Animator.
                if ((string)itemUI.itemID == itemID)
                {
                    itemUI.Set(itemID, itemUI.GetComponent<Animator>() != null);
                }
            }
        }
        else if (character.useAI)
        {
            AddToBag(character.data, itemID);
        }

        EffectController.CreateEffect("Eff_PickItem", transform.position);
        Destroy(gameObject);
    }

    private static void AddToBag(CharacterDataController.CharacterDataInMatch data, string itemID)
    {
        if (data.ItemsHaving == null)
        {
            data.ItemsHaving = new System.Collections.Generic.List<ItemDataController.ItemData>();
        }

        // A bag holds one entry per item ID, and picking the item again raises its Quantity. An ID
        // missing from the base data still gets an entry holding only its ID and count.
        ItemDataController.ItemData item = data.ItemsHaving.Find(x => (string)x.ID == itemID);
        if (item == null)
        {
            ItemDataController.ItemBaseData baseItem = Singleton<ItemDataController>.Instance.GetItemBaseDataByID(itemID);
            item = new ItemDataController.ItemData();
            item.ID = itemID;
            if (baseItem != null)
            {
                item.Name = baseItem.Name;
                item.Description = baseItem.Description;
                item.Parameters = baseItem.Parameters;
                item.Price = baseItem.Price;
            }
            data.ItemsHaving.Add(item);
        }
        item.Quantity = item.Quantity + 1;
    }
}
