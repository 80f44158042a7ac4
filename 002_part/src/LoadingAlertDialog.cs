using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingAlertDialog : DialogController
{
	public Text content;
	public GameObject closeButton;

	Action onClose;

	public void Set(string text, bool showCloseButton, Action onClose)
	{
		this.onClose = onClose;
		content.text = text;
		closeButton.SetActive(showCloseButton);
	}

	public void CloseButtonOnClick()
	{
		// Passes on the callback from the latest Set, which is null before any Set.
		Close(onClose);
	}
}
