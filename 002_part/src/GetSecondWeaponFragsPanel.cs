/*
 * Works like the gun fragments panel, but for second weapons. Start caches the Animator and fills
 * the grid with one SecondWeaponFragsBox prefab instance for each entry in
 * SecondWeaponDataController's listFragsBox, set by that entry's ID. Show swaps the tutorial step
 * that points at this panel for the next one before playing "Show". Close hides its own tutorial
 * step, asks the SecondWeaponPanelController to refresh its alert and, while the breakthrough
 * tutorial is not done, to check its tutorial again.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using PlayFab.ClientModels;
using System;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class GetSecondWeaponFragsPanel : MonoBehaviour
{
    public AssignObjects assignObjects = new AssignObjects();

    Animator animator;
    ObscuredBool isSpinning = false;
    static Action onComplete;


    void Start()
    {
        animator = GetComponent<Animator>();
        FirstSet();
    }

    public void FirstSet()
    {
        //rewards
        GameObject prefab = Resources.Load<GameObject>("SecondWeaponFragsBox");
        assignObjects.listFragsBoxGrid.ClearAllChilds();
        foreach (var fragsBoxData in Singleton<SecondWeaponDataController>.Instance.listFragsBox)
        {
            Instantiate(prefab, assignObjects.listFragsBoxGrid.transform).GetComponent<SecondWeaponFragsBoxController>().Set(fragsBoxData.ID);
        }
    }

    public void Show()
    {
        // The tutorial is switched only when the current step is the one that leads here;
        // otherwise Show only plays the animation.
        if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_ShowGetSecondWeaponFrags)
        {
            TutorialController.HideCurrentTutorial();
            TutorialController.Show(TutorialDataController.TutorialID.Tutorial_GetSecondWeaponFrags);
        }

        animator.Play("Show");
    }

    public void Close()
    {
        TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_BackToSecondWeaponManagerFromGetSecondWeaponFrags);

        //tut second weapon
        if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon))
        {
            // FindObjectOfType runs when the 0.7 second delay ends, so the panel controller is
            // looked up at that moment rather than when Close is called.
            0.7f.WaitAndDo(() => { FindObjectOfType<SecondWeaponPanelController>().CheckTutorial(); }, this);
        }

        FindObjectOfType<SecondWeaponPanelController>().CheckAlert();
        animator.Play("Close");
    }

    [Serializable]
    public class AssignObjects
    {
        public GameObject listFragsBoxGrid;
    }
}
