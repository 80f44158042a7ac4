using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmAlertDialog : DialogController
{
	[System.Serializable]
	public class AssignObjects
	{
		public Text title;
		public Text content;
		public GameObject yesButton;
		public GameObject noButton;
		public Text yesText;
		public Text noText;
	}
	public AssignObjects assignObjects = new AssignObjects();

	Action onYes;
	Action onNo;

	public void Set(string title, string content, bool showYesButton, bool showNoButton, Action onYes, Action onNo, string yesText, string noText)
	{
		// Either callback may be null; Close then skips it.
		this.onYes = onYes;
		this.onNo = onNo;
		assignObjects.title.text = title;
		assignObjects.content.text = content;
		assignObjects.yesButton.SetActive(showYesButton);
		assignObjects.noButton.SetActive(showNoButton);
		assignObjects.yesText.text = yesText;
		assignObjects.noText.text = noText;
	}

	public void YesButtonOnClick()
	{
		// Close destroys the dialog first, then runs onYes, then onCloseComplete.
		Close(onYes);
	}

	public void NoButtonOnClick()
	{
		Close(onNo);
	}
}
