/*
 * A name-entry dialog: it prefills the field from its first parameter, and OK sends the text to
 * PlayFabManager.UpdateDisplayName.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnterCharacterNameDialog : DialogController
{
	public InputField nameIF;

	public override void OnStart ()
	{
		base.OnStart ();
		if (parameters.Length > 0) {
			nameIF.text = parameters [0];
		}
	}

	public void OKButtonOnclick ()
	{
		string newName = nameIF.text;
		PlayFabManager.Instance.UpdateDisplayName (newName, delegate {
			
		}, null);
	}
}
