/*
 * Lets a new player choose a nickname before entering the game. GoButtonOnClick checks the input
 * and sends it to PlayFab as the display name. On success it copies the name into the cached
 * profile, sets and publishes character data, then loads the training map or the menu depending on
 * whether training is done. Failures show a localized message in txt_alert.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIFirstSetCharacterInfoController : Singleton<UIFirstSetCharacterInfoController> {

    public InputField if_nickName;
    public Text txt_alert;
    // Use this for initialization
    void Start () {
        txt_alert.text = string.Empty;
        Singleton<AudioController>.Instance.PlayBackgroundMusic("msc_menu");
    }
	
    public void GoButtonOnClick()
    {
        string inputName = if_nickName.text;
        // Whitespace-only names are rejected. The 15-character limit is checked on the untrimmed
        // text, and the untrimmed text is what gets sent, so "  Bob  " passes with its spaces
        // kept.
        if (inputName.Trim().Length > 0)
        {
            if (inputName.Length <= 15)
            {
                txt_alert.text = string.Empty;

                DialogController.ShowLoadingAlertDialog(ScriptLocalization.Get("Loading"));

                Singleton<PlayFabManager>.Instance.UpdateDisplayName(inputName,
                () =>
                {
                    Debug.Log("UpdateDisplayName Succesfull!");

                    // The cached profile is updated locally so later checks of DisplayName, such
                    // as the null check in UILoginController.Go, see the new name.
                    Singleton<PlayFabManager>.Instance.playerProfile.DisplayName = inputName;

                    Singleton<CharacterDataController>.Instance.SetData();
                    Singleton<CharacterDataController>.Instance.SetPublisherData(() =>
                    {
                        //Nếu chưa hoàn thành tutorial hoặc đã hoàn thành tutorial nhưng có sự thay đổi trong list tutorial
                        if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_Training))
                        {
                            Master.currentGameMode = Master.GameMode.Training;
                            SceneManager.LoadScene("Map_Training");
                        }
                        else
                        {
                            SceneManager.LoadScene("Menu");
                        }
                    });
                },
                (error) =>
                {
                    DialogController.CloseAllDialogs();
                    // The "TAKEN" error code gets its own message, and any other error gets a
                    // generic one. The loading dialog is closed before either message is shown.
                    if (error == "TAKEN")
                    {
                        txt_alert.text = ScriptLocalization.Get("Nick name already taken");
                    }
                    else
                    {
                        txt_alert.text = ScriptLocalization.Get("Can not set this nick name");
                    }
                });
            }
            else
            {
                DialogController.CloseAllDialogs();
                txt_alert.text = ScriptLocalization.Get("Too long nick name");
            }
        }
        else
        {
            txt_alert.text = ScriptLocalization.Get("Enter your nick name");
        }
    }
}
