// Stand-in for Unity's physics (UnityEngine): placeholder until the collider stand-in lands.
namespace UnityEngine
{
	public static class Physics
	{
		internal static void Step(float dt) { }
	}
}
