using System;
using System.IO;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;

// A fresh player: a new save folder, the Host's scenes, and the frame loop run as the Host runs it.
public static class GameRun
{
	public static string NewSaveFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", folder);
		return folder;
	}

	// Starts the game as the Host does (a restart when the save folder is kept).
	public static void Start(string scene = "Login")
	{
		PlayerLoop.Reset();
		PlayFabLocalServer.Restart();
		Scenes.RegisterAll();
		SceneManager.LoadScene(scene);
	}

	public static void Wait(float seconds)
	{
		for (float t = 0; t < seconds; t += Commands.FrameTime) PlayerLoop.Tick(Commands.FrameTime);
	}

	// Runs frames until the condition holds; false if it never did within the time.
	public static bool Until(Func<bool> condition, float seconds = 30f)
	{
		for (float t = 0; t < seconds; t += Commands.FrameTime)
		{
			if (condition()) return true;
			PlayerLoop.Tick(Commands.FrameTime);
		}
		return condition();
	}

	public static bool InScene(string scene)
	{
		return SceneManager.GetActiveScene().name == scene;
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	// A new player through the guest button, up to the name screen.
	public static void NewGuest()
	{
		Start();
		Wait(0.2f);
		Find<PrivacyPolicyDialog>().AgreeButtonOnClick();
		Find<UILoginController>().LoginWithCustomID();
		Until(() => InScene("FirstSetCharacterInfo"));
		Wait(0.2f);
	}

	public static void SetName(string name)
	{
		var screen = Find<UIFirstSetCharacterInfoController>();
		screen.if_nickName.text = name;
		screen.GoButtonOnClick();
		Wait(1f);
	}
}
