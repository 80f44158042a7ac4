using UnityEngine.UI;

// A notice from the game's team; parameters: its content, image link and access link.
public class NoticeDialog : DialogController
{
	public Text content;

	public override void OnShowDialog()
	{
		content.text = parameters[0];
	}
}
