/*
 * Shows the lucky wheel's ticket cost beside the player's ticket count and plays the panel's show
 * and close animations. Values are read from MiniGameDataController each time SetInfo runs, so
 * they reflect whatever the last data load left there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MiniGamePanel : MonoBehaviour
{
    [Serializable]
    public class AssignObjects
    {
        public Text ticketRequire;
        public Text ticketHave;
    }
    public AssignObjects assignObjects=new AssignObjects();
    Animator animator;
    int ticketRequire;
    /// <summary>
    /// Caches the Animator on this object, which Show and Close need.
    /// </summary>
    void Awake()
    {
        animator=this.GetComponent<Animator>();
    }

    public void Show()
    {
        SetInfo();
        animator.Play("Show");
    }
    public void Close()
    {
        animator.Play("Close");
    }
    public void SetInfo()
    {
        assignObjects.ticketHave.text=MiniGameDataController.Instance.dataOnServer.MiniGameTickets.ToString();
        assignObjects.ticketRequire.text=MiniGameDataController.Instance.baseData.luckyWheelBaseData.TicketRequire.ToString();

        ticketRequire=MiniGameDataController.Instance.baseData.luckyWheelBaseData.TicketRequire;
        // Red when the player holds fewer tickets than required, green otherwise.
        if(MiniGameDataController.Instance.dataOnServer.MiniGameTickets<ticketRequire)
        {
            assignObjects.ticketHave.color=Color.red;
            
        }
        else 
        {
            assignObjects.ticketHave.color=GameContrants.Colors.Green;
        }
    }

}
