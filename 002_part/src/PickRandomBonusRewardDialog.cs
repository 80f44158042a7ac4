using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionPlugins;

// After a PvP match or a completed zombie level: a row of face-down bonus cards; the player opens as many
// as allowed (RandomBonusRewardItem.OpenByPlayer), the rest are revealed, then the match-over dialog opens.
public class PickRandomBonusRewardDialog : MonoBehaviour
{
    [Serializable]
    public class AssignObjects
    {
        public GameObject main;
        public GameObject listRewardRoot;
        public GameObject randomBonusRewardItem;
    }
    public AssignObjects assignObjects = new AssignObjects();

    public List<RandomBonusRewardItem> listRewardItem = new List<RandomBonusRewardItem>();
    public List<RandomBonusRewardItem> listRewardOpenedByPlayer = new List<RandomBonusRewardItem>();
    public int maxRewardsPlayerCanOpen = 1;
    public float timeToShowMatchOver = 2.5f;

    private bool isShowing;
    private bool isDone;

    private void Start()
    {
        if (!isShowing)
        {
            assignObjects.main.SetActive(false);
        }
    }

    // Deals the face-down cards for this match (the PvP table, else the zombie level's), hidden until Show.
    public void Set()
    {
        isShowing = false;
        isDone = false;
        listRewardItem.Clear();
        listRewardOpenedByPlayer.Clear();
        assignObjects.listRewardRoot.ClearAllChilds();

        RewardDataController.BonusRewardsInMatchOver bonusRewards = GetBonusRewards();
        maxRewardsPlayerCanOpen = bonusRewards.MaxRewardCanPick;
        for (int i = 0; i < bonusRewards.TotalRewards; i++)
        {
            GameObject itemGO = assignObjects.listRewardRoot.AddChild(assignObjects.randomBonusRewardItem);
            itemGO.SetActive(true);
            RandomBonusRewardItem rewardItem = itemGO.GetComponent<RandomBonusRewardItem>();
            if (rewardItem != null)
            {
                listRewardItem.Add(rewardItem);
            }
        }

        assignObjects.main.SetActive(false);
    }

    public void Show()
    {
        isShowing = true;
        assignObjects.main.SetActive(true);
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().Play("ShowPickRandomBonusRewardDialog");
        }
        Singleton<AudioController>.Instance.PlaySound("snd_showHide", -1, true);
    }

    private void Update()
    {
        // Once the player has opened all the cards allowed (or none is left to open), the revealed row
        // stays a moment, then the results follow.
        if (isShowing && !isDone && (listRewardOpenedByPlayer.Count >= maxRewardsPlayerCanOpen ||
            listRewardOpenedByPlayer.Count >= listRewardItem.Count))
        {
            isDone = true;
            Extension.WaitAndDo(timeToShowMatchOver, ShowMatchOver, this, false);
        }
    }

    private void ShowMatchOver()
    {
        isShowing = false;
        assignObjects.main.SetActive(false);

        MatchOverDialog matchOverDialog = FindObjectOfType<MatchOverDialog>();
        matchOverDialog.Set();
        matchOverDialog.Show();
    }

    private RewardDataController.BonusRewardsInMatchOver GetBonusRewards()
    {
        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            return MatchDataController.Instance.baseData.bonusRewardsInMatchOver;
        }
        return ZombieMatchController.Instance.levelData.ListDetailData[(int)ZombieMatchController.difficultMode].bonusRewardsWhenComplete;
    }
}
