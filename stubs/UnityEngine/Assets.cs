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

	public class Sprite : Object { }

	public class RenderTexture : Object { }

	public class Material : Object { }

	public class AudioClip : Object
	{
		public float length;
	}

	public class Mesh : Object { }
}
