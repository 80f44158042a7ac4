using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Shows one tutorial step at a time: the pointer object named after the step, above the dialogs.
public class TutorialController : Singleton<TutorialController>
{
	static TutorialDataController.TutorialID shownTutorialID = TutorialDataController.TutorialID.None;
	static GameObject tutorialObject;
	static Scene shownInScene;
	static int showCount;

	static TutorialController()
	{
		// Reading the current step after a scene load drops a step left over from the old scene.
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			TutorialDataController.TutorialID tutorialID = currentTutorialID;
		};
	}

	// The step in progress. A hidden step stays current until it is ended; loading another
	// scene ends it, since its pointer went with the old scene.
	public static TutorialDataController.TutorialID currentTutorialID
	{
		get
		{
			if (shownTutorialID != TutorialDataController.TutorialID.None && SceneManager.GetActiveScene() != shownInScene)
			{
				++showCount;
				RemoveTutorialObject();
				shownTutorialID = TutorialDataController.TutorialID.None;
			}
			return shownTutorialID;
		}
	}

	// Replaces the current step. The pointer appears after delayTime (at once when not positive)
	// and, with a positive autoHideTime, the step ends by itself that long after it appeared.
	public static void Show(TutorialDataController.TutorialID tutorialID, float autoHideTime = -1f, float delayTime = -1f)
	{
		if (tutorialID == TutorialDataController.TutorialID.None)
		{
			return;
		}

		RemoveTutorialObject();
		shownTutorialID = tutorialID;
		shownInScene = SceneManager.GetActiveScene();
		int showID = ++showCount;

		if (delayTime > 0f)
		{
			Instance.StartCoroutine(ShowLater(showID, tutorialID, delayTime, autoHideTime));
		}
		else
		{
			CreateTutorialObject(tutorialID);
			if (autoHideTime > 0f)
			{
				Instance.StartCoroutine(HideLater(showID, autoHideTime));
			}
		}
	}

	// Shows the step only if the player has not finished it yet.
	public static void CheckAndShowTutorial(TutorialDataController.TutorialID tutorialID)
	{
		if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(tutorialID))
		{
			Show(tutorialID);
		}
	}

	// Takes the pointer of this step away while keeping it the current step, so the next
	// screen can carry on from it.
	public static void Hide(TutorialDataController.TutorialID tutorialID)
	{
		if (currentTutorialID != tutorialID)
		{
			return;
		}

		++showCount;
		RemoveTutorialObject();
	}

	// The player did what the step asks: it is marked done (saved unless isSaveOnServer is
	// false) and, if it is the current step, its pointer goes and the step ends.
	public static void CheckAndHide(TutorialDataController.TutorialID tutorialID, bool isDoneTutorial = true, bool isSaveOnServer = true)
	{
		if (isDoneTutorial)
		{
			Singleton<TutorialDataController>.Instance.DoneTutorial(tutorialID, isSaveOnServer);
		}

		if (currentTutorialID == tutorialID)
		{
			HideCurrentTutorial();
		}
	}

	// Takes the current pointer away. With isSelfDestroy the step itself ends too; without it
	// the step stays current, only hidden.
	public static void HideCurrentTutorial(bool isSelfDestroy = true)
	{
		++showCount;
		RemoveTutorialObject();

		if (isSelfDestroy)
		{
			shownTutorialID = TutorialDataController.TutorialID.None;
		}
	}

	static IEnumerator ShowLater(int showID, TutorialDataController.TutorialID tutorialID, float delayTime, float autoHideTime)
	{
		yield return new WaitForSeconds(delayTime);

		if (showID != showCount || currentTutorialID != tutorialID)
		{
			yield break;
		}

		CreateTutorialObject(tutorialID);

		if (autoHideTime > 0f)
		{
			yield return new WaitForSeconds(autoHideTime);
			if (showID == showCount)
			{
				HideCurrentTutorial();
			}
		}
	}

	static IEnumerator HideLater(int showID, float autoHideTime)
	{
		yield return new WaitForSeconds(autoHideTime);
		if (showID == showCount)
		{
			HideCurrentTutorial();
		}
	}

	// The pointer is the prefab named after the step, put over the dialogs. It keeps that exact
	// name, and its child "Main" is what callers move into place.
	static void CreateTutorialObject(TutorialDataController.TutorialID tutorialID)
	{
		string tutorialName = tutorialID.ToString();
		Transform root = Singleton<DialogRoot>.Instance.transform;
		GameObject prefab = Resources.Load<GameObject>(tutorialName);

		if (prefab != null)
		{
			tutorialObject = Instantiate(prefab, root);
		}
		else
		{
			Debug.LogWarning("No prefab for tutorial " + tutorialName + ": a blank pointer is shown");
			tutorialObject = new GameObject(tutorialName);
			tutorialObject.transform.SetParent(root, false);
			GameObject main = new GameObject("Main");
			main.transform.SetParent(tutorialObject.transform, false);
		}

		tutorialObject.name = tutorialName;
		tutorialObject.transform.SetAsLastSibling();
		tutorialObject.SetActive(true);
	}

	static void RemoveTutorialObject()
	{
		if (tutorialObject != null)
		{
			// Deactivated first, so a lookup by name in the same frame finds only the new pointer.
			tutorialObject.SetActive(false);
			Destroy(tutorialObject);
		}
		tutorialObject = null;
	}
}
