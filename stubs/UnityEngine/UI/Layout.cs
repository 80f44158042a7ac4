// Stand-in for Unity's UI layout (UnityEngine.UI): ScrollRect and GridLayoutGroup as plain fields; nothing is laid out or scrolled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public Vector2 velocity;
	}

	public class GridLayoutGroup : UIBehaviour
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
	}
}
