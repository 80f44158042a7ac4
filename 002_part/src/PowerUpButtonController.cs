using UnityEngine;
using UnityEngine.UI;

public class PowerUpButtonController : MonoBehaviour {
	public Image energyProgressBar;
	bool isUsingPowerUp = false;
	float toValue;

	Animator animator;

	ButtonController button;
	CharacterControllerInMatch characterController;

	void Start() {
		animator = GetComponent<Animator>();
		button = GetComponent<ButtonController>();

		energyProgressBar.fillAmount = 0;
		toValue = 0;
		InvokeRepeating("doUpdate", 0.1f, 0.1f);
	}

	void OnDestroy() {
		CancelInvoke();
		StopAllCoroutines();
	}

	void doUpdate() {
		if (isUsingPowerUp) { // Do decrease energy when using power up
			if (energyProgressBar.fillAmount > 0) {
				// Each 0.1 s tick removes 0.1 divided by PowerUpTime (truncated to int), so the bar
				// empties as the power-up ends. For example, PowerUpTime 5 removes 0.02 a tick.
				energyProgressBar.fillAmount -= 1 / ((int)Singleton<CharacterDataController>.Instance.baseData.PowerUpTime / 0.1f);
			}
			// Once the bar is empty the drain stops until the next click.
			if (energyProgressBar.fillAmount <= 0) {
				isUsingPowerUp = false;
			}
		}
	}

	bool isStartIncreaseEnergy = true;

	public void Set() {
		GetCharacter();
		// Fill is current energy over the energy needed, so 40 of 100 gives 0.4. The button stays
		// disabled until EnergyIncreased sees a full bar.
		energyProgressBar.fillAmount = (float)characterController.data.CurrentEnergy / characterController.data.MaxEnergyToPowerUp;
		toValue = energyProgressBar.fillAmount;
		button.enabled = false;
		isStartIncreaseEnergy = true;
		isUsingPowerUp = false;
		animator.Play("No-Animation");
	}

	void GetCharacter() {
		// A zombie match takes the zombie controller's character. Every other mode takes the
		// match controller's.
		if (Master.currentGameMode != Master.GameMode.Zombie) {
			characterController = MatchController.Instance.characterController;
		} else { // ZOMBIE
			characterController = Singleton<ZombieMatchController>.Instance.characterController;
		}
	}

	public void EnergyIncreased() {
		GetCharacter();
		toValue = (float)characterController.data.CurrentEnergy / characterController.data.MaxEnergyToPowerUp;
		energyProgressBar.fillAmount = toValue;
		if (characterController.data.CurrentEnergy < characterController.data.MaxEnergyToPowerUp) {
			animator.Play("Alert");
			button.enabled = false;
		} else {
			animator.Play("Highlight");
			button.enabled = true;
		}
	}

	public void OnClick() {
		GetCharacter();
		// A click below full energy does nothing.
		if (characterController.data.CurrentEnergy >= characterController.data.MaxEnergyToPowerUp) {
			isStartIncreaseEnergy = false;
			isUsingPowerUp = true;
			animator.Play("No-Animation");
			characterController.PowerUp();
			button.enabled = false;
		}
	}
}
