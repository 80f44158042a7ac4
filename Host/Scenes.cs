// The Host's scenes and prefabs, built in code: what the scene files and prefabs would hold.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public static void RegisterAll()
	{
	}
}
