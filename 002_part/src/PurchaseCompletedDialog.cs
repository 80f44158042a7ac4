using UnityEngine;
using UnityEngine.UI;

// Tells the player what a purchase brought: parameters are the icon's sprite name and the amount.
public class PurchaseCompletedDialog : DialogController
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image icon;
		public Text amount;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public override void OnShowDialog()
	{
		if (parameters == null)
		{
			return;
		}

		if (parameters.Length > 0)
		{
			assignObjects.icon.sprite = Resources.Load<Sprite>(parameters[0]);
		}
		if (parameters.Length > 1)
		{
			assignObjects.amount.text = parameters[1];
		}
	}
}
