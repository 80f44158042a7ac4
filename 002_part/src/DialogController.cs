using System;
using System.Collections.Generic;
using UnityEngine;

// The base of the game's dialogs. Show puts the dialog prefab of that name under DialogRoot at once;
// the static helpers open the shared alert, loading and congratulation dialogs.
public class DialogController : MonoBehaviour
{
	/// <summary>
	/// Kept in opening order, so the last entry is the top dialog; entries destroyed elsewhere are
	/// pruned by OpenDialogs.
	/// </summary>
	static readonly List<DialogController> openDialogs = new List<DialogController>();

	[NonSerialized]
	public string[] parameters;
	public Action onCloseComplete;

	public virtual void OnStart()
	{
		OnShowDialog();
	}

	public virtual void OnShowDialog()
	{
	}

	public void Close()
	{
		Close(null);
	}

	public void Close(Action onComplete)
	{
		CloseImmediately();
		// Destroy takes effect at the end of the frame, so both callbacks run while the object
		// still exists but is already out of openDialogs.
		onComplete?.Invoke();
		onCloseComplete?.Invoke();
	}

	public void CloseImmediately()
	{
		openDialogs.Remove(this);
		Destroy(gameObject);
	}

	public static GameObject Show(string dialogName, string[] parameters = null, Action onCloseComplete = null, bool hideTopUpDialog = false, float animationSpeed = 1f, bool saveLast = false)
	{
		GameObject prefab = Resources.Load<GameObject>(dialogName);
		GameObject go;
		if (prefab != null)
		{
			go = Instantiate(prefab, Singleton<DialogRoot>.Instance.transform);
			go.name = dialogName;
		}
		else
		{
			Debug.LogWarning("No prefab for dialog " + dialogName + ": a blank one is shown");
			go = new GameObject(dialogName);
			go.transform.SetParent(Singleton<DialogRoot>.Instance.transform, false);
		}
		DialogController dialog = go.GetComponent<DialogController>() ?? go.AddComponent<DialogController>();
		dialog.parameters = parameters;
		dialog.onCloseComplete = onCloseComplete;
		openDialogs.Add(dialog);
		// OnStart runs inside Show, so OnShowDialog runs before the static helpers call Set on the
		// dialog.
		dialog.OnStart();
		return go;
	}

	public static List<DialogController> OpenDialogs()
	{
		openDialogs.RemoveAll(d => d == null);
		// A copy, so closing dialogs while looping over it leaves the loop intact.
		return new List<DialogController>(openDialogs);
	}

	public static void CloseLastDialog(Action onComplete = null)
	{
		List<DialogController> dialogs = OpenDialogs();
		if (dialogs.Count > 0)
		{
			dialogs[dialogs.Count - 1].Close(onComplete);
		}
		else
		{
			onComplete?.Invoke();
		}
	}

	public static void CloseAllDialogs()
	{
		foreach (DialogController dialog in OpenDialogs())
		{
			// Skips both close callbacks.
			dialog.CloseImmediately();
		}
	}

	public static void ShowConfirmAlertDialog(string title, string content, bool showYesButton = true, bool showNoButton = false, Action onYes = null, Action onNo = null, string yesText = "OK", string noText = "No")
	{
		Show("ConfirmAlertDialog").GetComponent<ConfirmAlertDialog>().Set(title, content, showYesButton, showNoButton, onYes, onNo, yesText, noText);
	}

	public static void ShowLoadingAlertDialog(string text, bool showCloseButton = false, Action onClose = null)
	{
		Show("LoadingAlertDialog").GetComponent<LoadingAlertDialog>().Set(text, showCloseButton, onClose);
	}

	public static void CloseLoadingAlertDialog()
	{
		foreach (DialogController dialog in OpenDialogs())
		{
			if (dialog is LoadingAlertDialog)
			{
				dialog.CloseImmediately();
			}
		}
	}

	public static void ShowCongratulationDialog(CongratulationDialog.Type type, List<RewardDataController.RewardData> listReward, Action onCloseComplete = null)
	{
		var dialog = Show("CongratulationDialog").GetComponent<CongratulationDialog>();
		dialog.Set(type, listReward);
		// Replaces the null that Show was given.
		dialog.onCloseComplete = onCloseComplete;
	}
}
