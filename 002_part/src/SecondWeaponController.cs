/*
 * Drives a melee second weapon for a character. Set copies the weapon stats and the owner's ID and
 * team into a shared bullet payload, hooks the owner's child "SecondWeaponCollider" hit callback
 * to HitCollider, and loads an attack sound. Attack adds the damage and the caller's random rolls
 * to that payload and opens the collider for a short window. Set must run before Attack, because
 * both depend on the character controller that Set stores.
 */
using UnityEngine;
using ExtensionPlugins;

public class SecondWeaponController : MonoBehaviour {

	public string secondWeaponID;
	public SecondWeaponDataController.SecondWeaponData secondWeaponData;
	public SecondWeaponDataController.SecondWeaponData secondWeaponDataPowerUp;
	public CharacterControllerInMatch characterController;
	[HideInInspector]
	public AudioClip attackSound;

	public  BulletDataController.BulletData bulletData = new BulletDataController.BulletData();
	void Awake(){
		RemoveAllRigidbody ();
	}

	/// <summary>
	/// Skipped entirely when a ZombieMatchController exists in the scene, so rigidbodies are kept
	/// only in that mode.
	/// </summary>
	void RemoveAllRigidbody(){
		if (FindObjectOfType<ZombieMatchController>() == null) {
			foreach (Rigidbody child in GetComponentsInChildren<Rigidbody>()) {
				Destroy (child);
			}
			if (GetComponent<Rigidbody> () != null) {
				Destroy (GetComponent<Rigidbody> ());
			}
		}
	}
		
	void OnDestroy(){
		CancelInvoke ();
		StopAllCoroutines ();
	}

	public void Set(SecondWeaponDataController.SecondWeaponData secondWeaponData,GameObject character){
		this.secondWeaponData = secondWeaponData;
		this.secondWeaponID = secondWeaponData.ID;
		secondWeaponDataPowerUp = Singleton<SecondWeaponDataController>.Instance.GetDataPowerUp (secondWeaponData,-1);
		characterController = character.GetComponent<CharacterControllerInMatch> ();

        // The owner's ID and team are stored so HitCollider can ignore the wielder and teammates.
        bulletData.PlayerShotID = characterController.data.ID;
        bulletData.Critical = secondWeaponData.Critical.Final;
        bulletData.Accuracy = secondWeaponData.Accuracy.Final;
        bulletData.PlayerTeam = characterController.data.Team;
        characterController.secondWeaponCollider = character.GetChildByName ("SecondWeaponCollider");
		characterController.secondWeaponCollider.SetActive (false);
		// The collider starts inactive, so hits are reported only while Attack has it enabled.
		characterController.secondWeaponCollider.GetComponent<DetectCollision> ().onHit = (obj) => {
			HitCollider(obj);
		};



		bulletData.Critical = secondWeaponData.Critical.Final;
		bulletData.Accuracy = secondWeaponData.Accuracy.Final;
		bulletData.PlayHitAnimationWhenHit = true;

		if (secondWeaponID.ToLower ().Contains ("sword")) {
			// Random.Range with integer bounds excludes the maximum, so the clip suffix is 1, 2 or
			// 3.
			attackSound = Resources.Load<AudioClip> ("Audio/Sounds/SecondWeaponAttack/snd_swordAttack_" + UnityEngine.Random.Range (1, 4));
		} else {
			attackSound = Resources.Load<AudioClip> ("Audio/Sounds/SecondWeaponAttack/snd_axeAttack_" + UnityEngine.Random.Range (1, 4));
		}
		// Called again here so rigidbodies present when Set runs are removed as well, not only
		// those found in Awake.
		RemoveAllRigidbody ();
	}

	public virtual void Attack(float randomNumberForCritical,float randomNumberForDodge){
		characterController. PlaySound(attackSound,1);
		float damage = secondWeaponData.Damage.Final;
		// The power-up damage, taken from the data fetched in Set, replaces the normal damage
		// rather than adding to it.
		if (characterController.status.UsingPowerUp) {
			damage = secondWeaponDataPowerUp.Damage.Final;
		}
		bulletData.Damage = damage;
		bulletData.RandomNumberForDodge = randomNumberForDodge;
		bulletData.RandomNumberForCritical = randomNumberForCritical;
		// The collider turns on 0.15 seconds after the swing starts and off at 0.5 seconds, so
		// hits register only in that span.
		0.15f.WaitAndDo (EnableCollider,this);
		0.5f.WaitAndDo (DisableCollider,this);
		Invoke ("DisableCollider", 0.5f);
	}

	public virtual void EndAttack(){
			
	}

	public virtual void EnableCollider(){
		characterController. secondWeaponCollider.SetActive(true);
	}

	public virtual void DisableCollider(){
		characterController.secondWeaponCollider.SetActive(false);
	}

	void HitCollider(GameObject obj){
		// Once the match is over, the collider is closed and no damage is sent.
		if (MatchController.status == MatchController.Status.Over) {
			DisableCollider ();
			return;
		}
		if (obj.tag == "Player") {
			CharacterControllerInMatch characterController = obj.GetComponent<CharacterControllerInMatch> ();
            // Hits on the wielder or on any player of the same team are dropped.
            if (characterController.data.ID == bulletData.PlayerShotID
               || characterController.data.Team == bulletData.PlayerTeam
               )
                return;
		}

		// DontRequireReceiver lets objects without a HitByPlayerBullet handler receive the message
		// without raising an error.
		obj.SendMessage ("HitByPlayerBullet", bulletData, SendMessageOptions.DontRequireReceiver);
	}
		
}
