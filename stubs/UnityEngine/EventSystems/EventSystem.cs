// Stand-in for Unity's event system (UnityEngine.EventSystems): the UI component base and the pointer data a press hands on; no input is read.
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : Behaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current
		{
			get { return Object.FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled); }
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}
}
