/*
 * Shows a live in-match entry for one character. After Set is called, SetInfo refreshes the name,
 * health bar and kills/deaths every 0.2 seconds, starting after a 0.1-second delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListPlayersItemInGameplay : MonoBehaviour {
	public CharacterControllerInMatch characterController;
	public Image playerIconImg;
	public Text playerNameTxt;
	public Image healthBarImg;
	public Text positionTxt;
	public Text KDATxt;

	public void Set(CharacterControllerInMatch characterController, int position, string KDA) {
		this.characterController = characterController;

		InvokeRepeating("SetInfo", 0.1f, 0.2f);
	}

	void SetInfo() {
		playerIconImg.sprite = Resources.Load<Sprite>("CharacterIcons/1");
		playerNameTxt.text = characterController.data.Name;
		// The fill is current health over max health, so 30 of 120 fills a quarter of the bar.
		healthBarImg.fillAmount = (float)characterController.data.CurrentHealth / characterController.data.MaxHealth;
		positionTxt.text = "1";
		KDATxt.text = characterController.data.Stats.Kills.ToString() + "/" + characterController.data.Stats.Dead;
	}
}
