/*
 * Shows the daily pack from TopUpDataController with its price and reward items, and buys it
 * through IAPController. On a successful purchase it closes the panel and grants the pack's
 * rewards. It then stores the server date as the day the pack was last bought, saves that, and
 * asks UIMenuController to re-check the top-up and daily pack state. Show and Close only play
 * animator states.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
public class TodayPackPanel : MonoBehaviour
{
    public TopUpDataController.TodayPack todayPack;
    public AssignObjects assignObjects = new AssignObjects();
    [System.Serializable]
    public class AssignObjects
    {
        public GameObject listRewardRoot;
        public Text price;
        public GameObject pf_rewardItem;
    }
    void Start()
    {
        Set();
    }

    public void Set()
    {
        todayPack = Singleton<TopUpDataController>.Instance.GetTodayPack();
        // The price is always shown with a literal "$" prefix.
        assignObjects.price.text = "$" + todayPack.Price.ToString();
        assignObjects.listRewardRoot.ClearAllChilds();
        foreach (var reward in todayPack.ListReward)
        {
            RewardItem rewardItem = assignObjects.listRewardRoot.AddChild(assignObjects.pf_rewardItem, 1.2f).GetComponent<RewardItem>();
            rewardItem.Set(reward, true);
        }
    }

    public void Buy()
    {
        // Buy uses the pack that Set fetched. Everything in the callback runs only after a
        // successful purchase.
        Singleton<IAPController>.Instance.PurchaseProduct(todayPack.SKU, () =>
        {
            //Close pack panel
            Close();

            //Set reward got 
            Singleton<RewardDataController>.Instance.GotRewards(todayPack.ListReward);

            // The short date comes from server time, so the recorded day follows the server clock
            // rather than the device clock.
            Singleton<TopUpDataController>.Instance.dataOnServer.LastGotTodayPack = Singleton<StatsDataController>.Instance.serverTime.ToShortDateString();
            Singleton<TopUpDataController>.Instance.SaveDataOnServer();
            FindObjectOfType<UIMenuController>().CheckFirstTopUpAndTodayPack();
        });
    }

    public void Show()
    {
        this.GetComponent<Animator>().Play("Show");
    }

    public void Close()
    {
        this.GetComponent<Animator>().Play("Close");
    }
}
