/*
 * Lists every gemstone chest as a selectable entry and drives the panel's show and close
 * animations, swapping tutorial steps as the panel opens and closes.
 */
using UnityEngine;
using ExtensionPlugins;

#pragma warning disable 0414
#pragma warning disable 0162

public class GetGemstonePanel : MonoBehaviour
{
	[System.Serializable]
	public class AssignObjects
	{
		public GameObject listGemstoneChestRoot;
	}
	public AssignObjects assignObjects = new AssignObjects();

	Animator animator;

	void Start ()
	{	
		// Cached here because Show and Close play their animations through it, so Start must run
		// before either is called.
		animator = GetComponent<Animator>();

		FirstSet();
	}

	public void FirstSet()
	{
		// Cleared first so repeated calls rebuild the list instead of appending duplicate entries.
		assignObjects.listGemstoneChestRoot.ClearAllChilds();

		GameObject chestPrefab = Resources.Load<GameObject>("GemstoneChestSelect");
		foreach (GemstoneDataController.GemstoneChestData chestData in Singleton<GemstoneDataController>.Instance.listGemstoneChest)
		{
			assignObjects.listGemstoneChestRoot.AddChild(chestPrefab).GetComponent<GemstoneChestSelect>().Set(chestData);
		}
	}

	#region Main Methods
	public void Show()
	{
		if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_ShowGetGemstonePanel)
		{
			TutorialController.HideCurrentTutorial(isSelfDestroy:true);
			TutorialController.Show(TutorialDataController.TutorialID.Tutorial_GetGemstone, -1, 0.6f);
		}

		animator.Play("Show");
	}
		
	public void Close()
	{
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_BackToGemstoneManagerFromGetGemstone);

		if (Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_SelectGemstoneToSet) == false)
		{
			// The tutorial check runs 0.7 seconds later, once the close animation is under way,
			// and only while the gemstone-selection tutorial is unfinished.
			Extension.WaitAndDo(0.7f, () =>
			{
				FindObjectOfType<GemstoneDialog>().CheckTutorial();
			}, this);
		}

		animator.Play("Close");
	}
	#endregion
}
