using System;
using System.Collections.Generic;
using ExtensionPlugins;
using UnityEngine;

// The training map's HUD: the characters' head-up elements, the item buttons and the finish button.
public class UITrainingController : Singleton<UITrainingController>
{
    public AssignObjects assignObjects = new AssignObjects();

    public List<GameObject> listUIGameplayElement = new List<GameObject>();

    private void Start()
    {
        SetListItemInMatch();
    }

    public void SetListItemInMatch()
    {
        assignObjects.listItemInMatchRoot.ClearAllChilds();
        GameObject listItemInMatchObject = Resources.Load<GameObject>("ItemInMatchUI");
        if (listItemInMatchObject == null)
        {
            return;
        }
        foreach (var item in Singleton<ItemDataController>.Instance.listItem)
        {
            if (item.ID.ToString().ToLower().Contains("energy"))
                continue;
            ItemInMatchUI itemInMatchUI = assignObjects.listItemInMatchRoot.AddChild(listItemInMatchObject).GetComponent<ItemInMatchUI>();
            itemInMatchUI.Set(item.ID.ToString(), false);
        }
    }

    // The HUD's finish button: the training is marked done (saved, so the next login opens the Menu), its
    // rewards are handed over and the Menu follows.
    public void FinishTraining()
    {
        Singleton<TutorialDataController>.Instance.DoneTutorial(TutorialDataController.TutorialID.Tutorial_Training);
        Singleton<RewardDataController>.Instance.GotRewards(Singleton<RewardDataController>.Instance.baseData.trainingRewards);
        LoadScene.Load("Menu");
    }

    public GameObject AddUIGameplayElement(GameObject ui, GameObject objectToFollow)
    {
        var uiGO = assignObjects.uiGameplayRoot.gameObject.AddChild(ui);
        listUIGameplayElement.Add(uiGO);
        return uiGO;
    }

    [Serializable]
    public class AssignObjects
    {
        public RectTransform uiRoot;
        public RectTransform uiGameplayRoot;
        public GameObject listItemInMatchRoot;
    }
}
