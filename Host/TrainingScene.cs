// The training map that new players start on: the player's character on open ground, with the training HUD.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static void RegisterTraining()
	{
		SceneManager.RegisterScene("Map_Training", () =>
		{
			CameraPlayerController camera = Arena();
			Add<UITrainingController>("UITrainingController");
			camera.character = Character("CharacterInTraining", typeof(CharacterControllerInTraining));
		});
	}
}
