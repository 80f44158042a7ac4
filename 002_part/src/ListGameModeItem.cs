/*
 * Lists one game mode with an active or inactive icon. A click stores the mode for matchmaking and
 * tells the open GoToBattleDialog to select it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ListGameModeItem : MonoBehaviour {
	public GameObject activeIcon;
	public GameObject inActiveIcon;
	public Text gameModeName;
	public MatchDataController.GameModeBaseData gameModeData;

	public void Set(MatchDataController.GameModeBaseData gameModeData) {
		this.gameModeData = gameModeData;
		gameModeName.text = ScriptLocalization.Get("Gamemodes/" + gameModeData.Name);
	}

	public void SetSelected(bool isSelected = true) {
		activeIcon.SetActive(isSelected);
		inActiveIcon.SetActive(!isSelected);
	}

	public void OnClick() {
		// The mode's ID string must match a MatchController.GameMode name, or Enum.Parse throws.
		MatchMatchingManager.gameModeSelected = (MatchController.GameMode)System.Enum.Parse(typeof(MatchController.GameMode), gameModeData.ID);
		FindObjectOfType<GoToBattleDialog>().SetSelectedGameMode(gameModeData.ID);
	}
}
