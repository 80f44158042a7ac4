// Stand-in for Unity's UI graphics (UnityEngine.UI): Text and Image keep what they would draw; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
