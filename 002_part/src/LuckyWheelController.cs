/*
 * Runs a physics-driven lucky wheel. It places a reward item on each slice, spends a ticket and
 * applies random torque to spin the wheel, then checks the rotation until it stops. The reward
 * nearest the arrow is granted, a fresh reward set is requested and the wheel is rebuilt. A tick
 * sound replays on its own timer, with a delay that grows as the spin goes on. The shared status
 * field ties the two loops together: when it returns to Idle, the sound loop ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

public class LuckyWheelController : MonoBehaviour {

	/// <summary>
	/// Scene references come from the Inspector. rewardItem is hidden there and loaded from
	/// Resources in Awake, so Awake must run before SetReward instantiates it.
	/// </summary>
	public AssignObjects assignObjects = new AssignObjects ();

	List<RewardDataController.RewardData> listReward;

	public enum Status{
		Idle, Spining
	}
	public Status status = Status.Idle;

	/// <summary>
	/// This is the divisor in the sound-delay formula. Spin sets it to 40, and
	/// DecreaseChangingPlayWheelSound lowers it by 4 each second until it reaches 4.
	/// </summary>
	private float changingPlayWheelSound = 0;
	List<Transform> listRewardPosition = new List<Transform>();

	public float rotationForce = 200;

	public float lastRotationZ = 0;

	public List<RewardItem> listRewardItem = new List<RewardItem> ();

	/// <summary>
	/// Holds the wait before the next tick sound. Each spin resets it to 0.05, and every tick
	/// lengthens it.
	/// </summary>
	private float timeStepWheel = 0.05f;

	void Awake(){
		assignObjects.rewardItem = Resources.Load<GameObject> ("RewardItemBig");
	}

	// Use this for initialization
	void Start () {
		Debug.Log ("currentLuckyWheelRewards: " + Singleton<MiniGameDataController>.Instance.dataOnServer.currentLuckyWheelRewards.Count);


		if (Singleton<MiniGameDataController>.Instance.dataOnServer.currentLuckyWheelRewards.Count > 0) {
			listReward = Singleton<MiniGameDataController>.Instance.dataOnServer.currentLuckyWheelRewards;
		} else {
			listReward = Singleton<MiniGameDataController> .Instance.GetLuckyWheelRewards(true);
		}
		Set ();
		// Blinks the two border images by flipping each one's active state every half second.
		// CancelInvoke in OnDestroy stops this.
		InvokeRepeating ("SetBorder", 0.5f, 0.5f);
	}

	void OnEnable(){
		Set ();
	}

	void OnDestroy(){
		CancelInvoke ();
	}

	public void CheckCanSpin(){
		if (Singleton<MiniGameDataController>.Instance.dataOnServer.MiniGameTickets < Singleton<MiniGameDataController>.Instance.baseData.luckyWheelBaseData.TicketRequire) {
			EnableSpinButton (false);
		} else {
			EnableSpinButton ();
		}
	}

	/// <summary>
	/// The order matters: slice positions must be collected before SetReward indexes into them.
	/// </summary>
	public void Set(){
		SetRewardPositions ();
		SetReward ();
		CheckCanSpin ();
	}

	void SetRewardPositions(){
		listRewardPosition.Clear ();
		// ClearAllChilds on each slot removes reward items from earlier builds, so repeated Set
		// calls do not stack them.
		foreach (Transform slice in assignObjects.pieces.transform) {
			slice.Find ("RewardPosition").gameObject.ClearAllChilds ();
			listRewardPosition.Add (slice.Find ("RewardPosition"));
		}
	}

	public void SetReward(){
		listRewardItem.Clear ();
		int i;
		// Reward i is placed under the i-th slice, so this relies on there being at least as many
		// slices as current rewards.
		for (i = 0; i < Singleton<MiniGameDataController>.Instance.dataOnServer.currentLuckyWheelRewards.Count; i++) {
			RewardItem rewardItem = listRewardPosition[i].gameObject.AddChild (assignObjects.rewardItem).GetComponent<RewardItem> ();
			rewardItem.Set (Singleton<MiniGameDataController>.Instance.dataOnServer.currentLuckyWheelRewards [i]);
			listRewardItem.Add (rewardItem);
		}

		// Rotation is reset to zero so the slices start from the same orientation after every
		// rebuild.
		assignObjects.rotationPart.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
	}

	void SetBorder(){
		assignObjects.border_1.gameObject.SetActive (!assignObjects.border_1.gameObject.activeSelf);
		assignObjects.border_2.gameObject.SetActive (!assignObjects.border_2.gameObject.activeSelf);
	}

	public void Spin(){
		Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement (AchievementDataController.AchievementID.Achievement_PlayMiniGame.ToString (), 1);
		Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest (DailyQuestDataController.DailyQuestID.DailyQuest_PlayMiniGame.ToString (), 1);

		// The button stays disabled for the whole spin. After Finish, Set runs CheckCanSpin, which
		// re-enables it only if enough tickets remain.
		EnableSpinButton (false);

		// consume ticket
		Singleton<MiniGameDataController>.Instance.ConsumeTicket (1);

		// random force
		rotationForce = UnityEngine.Random.Range (Singleton<MiniGameDataController> .Instance.baseData.luckyWheelBaseData.MinMaxWheelForce [0], Singleton<MiniGameDataController> .Instance.baseData.luckyWheelBaseData.MinMaxWheelForce [1]);

		// spin the wheel
		assignObjects.rotationPart.AddTorque (rotationForce);
		status = Status.Spining;
		// Starts the stop-polling loop, which runs alongside the sound loop started below.
		CheckStop ();

		FindObjectOfType<MiniGamePanel> ().SetInfo ();

		// set sound
		timeStepWheel = 0.05f;
		changingPlayWheelSound = 40;
		PlayWheelSound ();

		// Cancelling first keeps repeated spins from stacking two repeating decrements.
		CancelInvoke ("DecreaseChangingPlayWheelSound");
		InvokeRepeating ("DecreaseChangingPlayWheelSound", 1, 1);

	}

	void Finish(){
		CancelInvoke ("DecreaseChangingPlayWheelSound");

		// A linear scan keeps the item whose world position is closest to the arrow. The start
		// value only has to exceed any real distance.
		float nearestDistance = 100000;
		RewardItem rewardItem = null;
		foreach (RewardItem item in listRewardItem) {
			Debug.Log (item);
			float distance = Vector2.Distance(item.transform.position, assignObjects.arrowPosition.position);
			if (distance < nearestDistance) {
				nearestDistance = distance;
				rewardItem = item;
			}
		}

		List<RewardDataController.RewardData> listGotReward = new List<RewardDataController.RewardData> ();
		listGotReward.Add(rewardItem.rewardData);
		Singleton<RewardDataController> .Instance.GotRewards (listGotReward, isShowCongratulationDialog: true);

		listReward = Singleton<MiniGameDataController> .Instance.GetLuckyWheelRewards(true);
		Set ();
		
	}

	void CheckStop(){
		// after an amount of time, check rotation z angle
		// if different, wait again
		// if same, stop, determine nearest list
		ExtensionPlugins.Extension.WaitAndDo (0.5f, () => {
			// Every 0.5 s, the z component of the local rotation quaternion is compared with the
			// previous sample. An unchanged value means the wheel is treated as stopped; otherwise
			// the new value is stored and the check is rescheduled.
			if (lastRotationZ != assignObjects.rotationPart.transform.localRotation.z) {
				lastRotationZ = assignObjects.rotationPart.transform.localRotation.z;
			} else {
				status = Status.Idle;
				Finish ();
				return;
			}
			CheckStop ();
		}, this, true);
		
	}

	void EnableSpinButton(bool isEnable = true){
		if (isEnable) {
			assignObjects.spinButton.enabled = true;
			assignObjects.spinButton.gameObject.GetComponent<Image> ().color = Color.white;
		} else {
			assignObjects.spinButton.enabled = false;
			assignObjects.spinButton.gameObject.GetComponent<Image> ().color = Color.gray;
		}
	}

	public void PlayWheelSound(){
		ExtensionPlugins.Extension.WaitAndDo (timeStepWheel, () => {
			// CheckStop sets Idle before calling Finish, and that is what ends this
			// self-rescheduling loop.
			if (status == Status.Idle) {
				return;
			}
			Singleton<AudioController>.Instance.PlaySound ("snd_wheel");
			// A stronger spin adds less delay per tick. For example, with min 100, max 300, force
			// 250 and divisor 40, each tick adds (300+100-250)/(10000*40) = 0.000375 s. Once the
			// divisor has fallen to 4, the same spin adds 0.00375 s, so ticks spread out as the
			// spin goes on.
			timeStepWheel += (Singleton<MiniGameDataController> .Instance.baseData.luckyWheelBaseData.MinMaxWheelForce [1] + Singleton<MiniGameDataController> .Instance.baseData.luckyWheelBaseData.MinMaxWheelForce [0] - rotationForce) / (10000 * changingPlayWheelSound);
			PlayWheelSound ();
		}, this, false);
	}

	void DecreaseChangingPlayWheelSound(){
		// The value stops at 4 instead of reaching 0, which keeps a nonzero divisor in
		// PlayWheelSound's formula.
		if (changingPlayWheelSound > 4) {
			changingPlayWheelSound -= 4;
		}
	}

	#region Serializable

	[System.Serializable]
	public class AssignObjects{
		public Image border_1;
		public Image border_2;
		public GameObject pieces;
		public Rigidbody2D rotationPart;
		public Transform arrowPosition;
		public ButtonController spinButton;

		[HideInInspector]
		public GameObject rewardItem;
	}

	#endregion
}
