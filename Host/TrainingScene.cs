// The training map that new players start on.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static void RegisterTraining()
	{
		SceneManager.RegisterScene("Map_Training", () =>
		{
			Common();
			Add<UITrainingController>("UITrainingController");
		});
	}
}
