/*
 * Shows a fragment requirement: the fragment icon without details, plus the current and required
 * counts. The current count is green once it reaches the requirement and red below it, so 3 of 5
 * is red and 5 of 5 is green.
 */
using UnityEngine;

public class FragsRequire : MonoBehaviour
{
	public FragsIcon fragsIcon;
	public UnityEngine.UI.Text txtCurrentValue;
	public UnityEngine.UI.Text txtRequireValue;

	public void Set(string itemID, int currentValue, int requireValue)
	{
		fragsIcon.Set(itemID);
		txtCurrentValue.text = currentValue.ToString();
		txtRequireValue.text = requireValue.ToString();
		if (currentValue >= requireValue)
		{
			txtCurrentValue.color = GameContrants.Colors.Green;
		}
		else
		{
			txtCurrentValue.color = GameContrants.Colors.Red;
		}
	}
}
