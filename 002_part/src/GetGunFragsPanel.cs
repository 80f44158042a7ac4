/*
 * Builds and animates the panel that lists gun fragment boxes. Start caches the Animator and calls
 * FirstSet, which fills the grid with one GunFragsBox prefab instance for each entry in
 * GunDataController's listFragsBox and passes each instance its ID. Show and Close move the
 * tutorial forward or hide it, then play the matching animator state. Close also asks the scene's
 * GunPanelController to refresh its alert and, while the gun breakthrough tutorial is unfinished,
 * to check its tutorial again after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using PlayFab.ClientModels;
using System;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class GetGunFragsPanel : MonoBehaviour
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
        GameObject prefab = Resources.Load<GameObject>("GunFragsBox");
        // Existing children are removed first, so calling FirstSet again rebuilds the grid instead
        // of adding a second set of boxes.
        assignObjects.listGunFragsBoxGrid.ClearAllChilds();
        foreach (var item in Singleton<GunDataController>.Instance.listFragsBox)
        {
            var fragsBox = Instantiate(prefab, assignObjects.listGunFragsBoxGrid.transform).GetComponent<GunFragsBoxController>();
            fragsBox.Set(item.ID);
        }
    }

    public void Show()
    {
        if(TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_ShowGetGunFrags)
        {
            TutorialController.HideCurrentTutorial();
            TutorialController.Show(TutorialDataController.TutorialID.Tutorial_GetGunFrags);
        }

        animator.Play("Show");
    }

    public void Close()
    {
        TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_BackToGunManagerFromGetGunFrags);

        //tut gun
        if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughGun))
        {
            0.7f.WaitAndDo(()=> { FindObjectOfType<GunPanelController>().CheckTutorial(); }, this);
        }

        FindObjectOfType<GunPanelController>().CheckAlert();
        animator.Play("Close");
    }

    [Serializable]
    public class AssignObjects
    {
        public GameObject listGunFragsBoxGrid;
    }
}
