using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// A button's press handler: while this component is disabled, or touches are blocked, a click does nothing.
public class ButtonController : MonoBehaviour
{
	public UnityEvent onClick = new UnityEvent();

	public bool IsClickable
	{
		get { return isActiveAndEnabled && !TouchController.isBlockTouch; }
	}

	void OnEnable()
	{
		SetButtonInteractable();
	}

	void OnDisable()
	{
		SetButtonInteractable();
	}

	// A Button on the same object follows this component's enabled state.
	void SetButtonInteractable()
	{
		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.interactable = enabled;
		}
	}

	public void OnClick()
	{
		if (!IsClickable)
		{
			return;
		}
		onClick.Invoke();
	}
}
