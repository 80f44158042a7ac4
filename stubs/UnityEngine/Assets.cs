// Stand-in for Unity's asset types (UnityEngine): blank placeholders for art, sound and text that the Host does not have.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture { }

	public class RenderTexture : Texture { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class Font : Object { }

	public class Mesh : Object { }
}
