// Stand-in for Unity's UI controls (UnityEngine.UI): Button's onClick is invoked by whoever presses it (the Host); InputField keeps its text.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}

	public class Button : Selectable
	{
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
		}

		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
