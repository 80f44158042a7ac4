// The Host's scenes and prefabs, built in code: what the scene files and prefabs would hold.
// Engine-type fields fill themselves with blank objects (see stubs/UnityEngine/Serialization.cs); the
// game's own types and the prefabs a job instantiates are wired here.
using System;
using ExtensionPlugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public static void RegisterAll()
	{
		RegisterDialogs();
		RegisterRewards();
		RegisterMenu();
		RegisterTraining();
		RegisterMatch();
		RegisterZombie();
		SceneManager.RegisterScene("Login", () =>
		{
			var login = Login<UILoginController>();
			LoginButtons(login.loginButtons, login.LoginWithCustomID, login.LoginWithFacebook);
		});
		SceneManager.RegisterScene("LoginNew", () =>
		{
			var login = Login<UILoginControllerNew>();
			LoginButtons(login.loginButtons, login.LoginWithCustomID, login.LoginWithFacebook);
		});
		SceneManager.RegisterScene("FirstSetCharacterInfo", () =>
		{
			Common();
			Add<UIFirstSetCharacterInfoController>("UIFirstSetCharacterInfoController");
		});
	}

	// What every scene holds: the helpers' host, the cameras and the dialogs' canvas.
	static void Common()
	{
		Add<Extension>("Extension");
		Add<Camera>("Main Camera").tag = "MainCamera";
		Add<Camera>("UICamera");
		GameObject dialogRoot = new GameObject("DialogRoot", typeof(Canvas));
		dialogRoot.AddComponent<DialogRoot>();
	}

	static T Login<T>() where T : Component
	{
		Common();
		Add<FacebookController>("FacebookController");
		// The network managers outlive the scene, so a login after a match finds them already there.
		if (UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>() == null)
		{
			new GameObject("PhotonNetworkManager", typeof(PhotonView), typeof(PhotonNetworkManager));
			new GameObject("RoomManager", typeof(PhotonView), typeof(RoomManager));
		}
		return Add<T>(typeof(T).Name);
	}

	// The login buttons, which the screen hides while it logs in.
	static void LoginButtons(GameObject buttons, UnityAction guest, UnityAction facebook)
	{
		Wire(Child(buttons, "GuestButton"), guest);
		Wire(Child(buttons, "FacebookButton"), facebook);
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	// A button that the code hides or disables, wired to the method a tap on it calls.
	static ButtonController Wire(GameObject button, UnityAction call)
	{
		var controller = button.AddComponent<ButtonController>();
		controller.onClick.AddListener(call);
		return controller;
	}

	// A prefab whose root holds T (DialogController when T is not given).
	public static void Prefab<T>(string path, Action<T> wire = null) where T : Component
	{
		Resources.RegisterPrefab(path, () =>
		{
			T component = new GameObject(path.Substring(path.LastIndexOf('/') + 1)).AddComponent<T>();
			wire?.Invoke(component);
			return component.gameObject;
		});
	}

	static void RegisterDialogs()
	{
		Prefab<LoadingAlertDialog>("LoadingAlertDialog");
		Prefab<ConfirmAlertDialog>("ConfirmAlertDialog");
		Prefab<PrivacyPolicyDialog>("PrivacyPolicyDialog");
		Prefab<CongratulationDialog>("CongratulationDialog");
		Prefab<OpenGiftPackDialog>("OpenGiftPackDialog");
		Prefab<PurchaseCompletedDialog>("PurchaseCompletedDialog");
	}
}
