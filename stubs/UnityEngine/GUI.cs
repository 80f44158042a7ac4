// Stand-in for Unity's immediate-mode GUI (UnityEngine): labels drawn in a frame are kept so the Host can print them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> labels = new List<string>();

		public static IList<string> drawnLabels { get { return labels.AsReadOnly(); } }

		internal static void BeginFrame()
		{
			labels.Clear();
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			labels.Add(text);
		}
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public enum TextAnchor { UpperLeft }
}
