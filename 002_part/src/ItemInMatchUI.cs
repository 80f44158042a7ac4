/*
 * Drives one usable item button in a match. It shows the item's stock, applies instant items on
 * press, and lets area items be aimed by dragging a marker over the terrain and fired on release.
 * OnPointerDown picks the behaviour from words in the item ID. For aimed items it stores
 * onPointerDrag and onPointerUp callbacks, which OnPointerDrag and OnPointerUp run only while
 * startShowItemMarkInMap is set. Timed items start a radial countdown on bgSelecing that doUpdate
 * drains every 0.1 seconds, and after each use Set reloads the stock.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.EventSystems;
using System;

public class ItemInMatchUI : MonoBehaviour
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image bg;
		public Image bgSelecing;
		public Image icon;
		public GameObject quantityRoot;
		public Text quantity;
		public GameObject detectTouch;
	}
	public AssignObjects assignObjects = new AssignObjects();
	public ObscuredString itemID;
	public ObscuredInt quantity;
	public bool isDisabled;
	/// <summary>
	/// A white tint at alpha 100/255, about 0.39, applied to the background and icon when the stock
	/// is empty.
	/// </summary>
	public Color disableColor = new Color(1,1,1, 100f/255);

	public GameObject itemMarkInMap;
	public Vector3 mousePointOnMap;
	private bool startShowItemMarkInMap;
	public Action onPointerDrag;
	public Action onPointerUp;
	private bool isStartCountdown;
	private float timeCountdown;

	public Camera gameplayCamera;

	/// <summary>
	/// Resolved from the current game mode on every access; any other mode gives null.
	/// </summary>
	private CharacterControllerInMatch characterController
	{
		get
		{
			if (Master.currentGameMode == Master.GameMode.Classic)
			{
				return MatchController.Instance.characterController;
			}
			else if (Master.currentGameMode == Master.GameMode.Zombie)
			{
				return Singleton<ZombieMatchController>.Instance.characterController;
			}
			else if (Master.currentGameMode == Master.GameMode.Training)
			{
				return FindObjectOfType<CharacterControllerInTraining>();
			}

			return null;
		}
	}

	void Awake()
	{
		// The mark is a child named ItemMarkInMap and stays hidden until an aimed item is pressed.
		itemMarkInMap = gameObject.GetChildByName("ItemMarkInMap");
		itemMarkInMap.SetActive(false);

		assignObjects.bgSelecing.gameObject.SetActive(false);
		gameplayCamera = FindObjectOfType<CameraPlayerController>().camera;

		// Runs doUpdate every 0.1 seconds, starting after 0.1 seconds; OnDestroy cancels it.
		InvokeRepeating("doUpdate", 0.1f, 0.1f);
	}

	void OnDestroy()
	{
		CancelInvoke();
		StopAllCoroutines();
	}

	void doUpdate()
	{
		if (isStartCountdown)
		{
			// Each tick removes one (timeCountdown / 0.1)th of the fill, so the ring empties over
			// timeCountdown seconds: with 5 seconds that is 50 ticks of 0.02 each.
			assignObjects.bgSelecing.fillAmount -= 1 / (timeCountdown / 0.1f);
			if (assignObjects.bgSelecing.fillAmount <= 0)
			{
				isStartCountdown = false;
			}
		}
	}

	#region Main Methods
	public void Set(string itemID = "", bool alertAnimation = false)
	{
		// An empty ID means refresh the item already stored, which is how the use handlers call it
		// after consuming.
		if (itemID == string.Empty)
		{
			itemID = this.itemID;
		}
		else
		{
			this.itemID = itemID;
		}

		assignObjects.icon.sprite = Resources.Load<Sprite>(itemID + "_Icon");

		quantity = Singleton<ItemDataController>.Instance.GetItemDataByID(itemID).Quantity;
		assignObjects.quantity.text = quantity.ToString();

		// At zero or below, the button is tinted, the count is hidden and isDisabled is set, so
		// OnPointerDown ignores presses.
		if (quantity <= 0)
		{
			assignObjects.bg.color = disableColor;
			assignObjects.icon.color = disableColor;
			assignObjects.quantityRoot.SetActive(false);
			this.isDisabled = true;
		}
		else
		{
			assignObjects.bg.color = Color.white;
			assignObjects.icon.color = Color.white;
			assignObjects.quantityRoot.SetActive(true);
			this.isDisabled = false;
		}

		if (alertAnimation)
		{
			GetComponent<Animator>().Play("AlertScale");
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (this.isDisabled)
		{
			return;
		}

		if (this.characterController.action == CharacterControllerInMatch.Actions.Dead)
		{
			return;
		}

		Vector3 mousePointerWorldPos;
		// The touch marker follows the pointer in world space; ShowItemMarkOnMap later casts its
		// ray from this marker's screen position.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(assignObjects.detectTouch.GetComponent<RectTransform>(), eventData.position, gameplayCamera, out mousePointerWorldPos);
		assignObjects.detectTouch.transform.position = mousePointerWorldPos;

		// Item type comes from substrings of the lower-cased ID, tested as separate ifs, so an ID
		// containing two of these words runs both branches.
		if (((string)itemID).ToLower().Contains("health"))
		{
			this.characterController.GetHeal();
			Singleton<ItemDataController>.Instance.ConsumeItem(itemID);
			Set();

			Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_UsingItem_Health.ToString(), 1);
			Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UsingItem_Health.ToString(), 1);
		}
		if (((string)itemID).ToLower().Contains("shield"))
		{
			// Parameters[0] is used as the effect duration in seconds and drives the countdown
			// ring.
			float time = Singleton<ItemDataController>.Instance.GetItemDataByID(itemID).Parameters[0];
			this.characterController.GetShield();
			Singleton<ItemDataController>.Instance.ConsumeItem(itemID);
			Set();
			ShowBGSelecting(true, time);

			Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_UsingItem_Shield.ToString(), 1);
			Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UsingItem_Shield.ToString(), 1);
		}
		if (((string)itemID).ToLower().Contains("bomb"))
		{
			if (Master.currentGameMode == Master.GameMode.Training)
			{
				TutorialController.Hide(TutorialDataController.TutorialID.Tutorial_UsingItem);
			}
			ShowItemMarkOnMap(scale:1f);

			// While dragging, the mark keeps following the pointer and the ring is shown full
			// without a countdown.
			onPointerDrag = () =>
			{
				this.ShowItemMarkOnMap(scale:1f);
				ShowBGSelecting(startCountdown:false);
			};
			onPointerUp = () =>
			{
				HideBGSelecting();
				startShowItemMarkInMap = false;

				this.itemMarkInMap.SetActive(false);

				// Dying between press and release cancels the throw, and the item is not consumed.
				if (this.characterController.action == CharacterControllerInMatch.Actions.Dead)
				{
					this.itemMarkInMap.SetActive(false);
					return;
				}

				Debug.Log("Throw TrainingController = null");

				// The bomb is thrown at the last terrain point found while aiming, and then one
				// unit is consumed.
				this.characterController.ThrowItem(mousePointOnMap);

				Singleton<ItemDataController>.Instance.ConsumeItem(itemID);
				Set();
			};

			this.characterController.HoldItem(itemID);
			startShowItemMarkInMap = true;
			itemMarkInMap.SetActive(true);
		}
		if (((string)itemID).ToLower().Contains("rocket"))
		{
			ShowItemMarkOnMap(scale:1.3f);

			onPointerDrag = () =>
			{
				this.ShowItemMarkOnMap(scale:1.3f);
				ShowBGSelecting(startCountdown:false);
			};
			onPointerUp = () =>
			{
				this.itemMarkInMap.SetActive(false);
				startShowItemMarkInMap = false;
				HideBGSelecting();

				if (this.characterController.action == CharacterControllerInMatch.Actions.Dead)
				{
					this.itemMarkInMap.SetActive(false);
					return;
				}

				// The rocket sweeps a capsule of radius 3.75, spanning from half a unit below to
				// half a unit above the aimed point, 10 units along world forward.
				float range = 3.75f;
				Vector3 center = mousePointOnMap + Vector3.up * -1 * 0.5f;
				Vector3 point0 = center;
				Vector3 point1 = point0 + Vector3.up * 1f;

				RaycastHit[] hits;
				hits = Physics.CapsuleCastAll(point0, point1, range, Vector3.forward, 10f);
				bool isFoundTarget = false;
				foreach (RaycastHit hit in hits)
				{
					// Players count as targets only if they are neither the local character nor on
					// its team; every zombie hit is a target, and each target gets its own rocket.
					if (hit.collider.gameObject.tag == "Player")
					{
						if (hit.collider.gameObject.GetComponent<CharacterControllerInMatch>().data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID
							|| hit.collider.gameObject.GetComponent<CharacterControllerInMatch>().data.Team == this.characterController.data.Team)
						{
							continue;
						}

						isFoundTarget = true;

						this.characterController.FireRocket(hit.collider.gameObject.GetComponent<CharacterControllerInMatch>().data.ID);
					}
					else if (hit.collider.gameObject.tag == "Zombie")
					{
						isFoundTarget = true;

						this.characterController.FireRocket(hit.collider.gameObject);
					}
				}

				// A rocket is consumed and counted toward quests only when at least one target was
				// hit; otherwise an alert is shown, in Classic and Zombie modes only.
				if (isFoundTarget == false)
				{
					if (Master.currentGameMode == Master.GameMode.Classic)
					{
						Singleton<UIMatchController>.Instance.ShowTextAlert("No Target Found!!!");
					}
					else if (Master.currentGameMode == Master.GameMode.Zombie)
					{
						Singleton<ZombieUIMatchController>.Instance.ShowTextAlert("No Target Found!!!");
					}
				} 
				else
				{
					Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_UsingItem_Rocket.ToString(), 1);
					Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UsingItem_Rocket.ToString(), 1);

					Singleton<ItemDataController>.Instance.ConsumeItem(itemID);
					Set();
				}
			};

			startShowItemMarkInMap = true;
			itemMarkInMap.SetActive(true);
		}
		if (((string)itemID).ToLower().Contains("magnet"))
		{
			float time = Singleton<ItemDataController>.Instance.GetItemDataByID(itemID).Parameters[0];
			this.characterController.UseMagnet();
			Singleton<ItemDataController>.Instance.ConsumeItem(itemID);
			Set();

			ShowBGSelecting(true, time);

			Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_UsingItem_Magnet.ToString(), 1);
			Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UsingItem_Magnet.ToString(), 1);
		}
	}

	public void OnPointerDrag(PointerEventData eventData)
	{
		Vector3 mousePointerWorldPos;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(assignObjects.detectTouch.GetComponent<RectTransform>(), eventData.position, gameplayCamera, out mousePointerWorldPos);
		assignObjects.detectTouch.transform.position = mousePointerWorldPos;

		if (startShowItemMarkInMap == false)
		{
			return;
		}

		if (onPointerDrag != null)
		{
			onPointerDrag();
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Releasing the pointer returns the touch marker to the button.
		assignObjects.detectTouch.transform.position = this.gameObject.transform.position;

		// The stored callbacks run only when the last press began aiming.
		if (startShowItemMarkInMap == false)
		{
			return;
		}

		if (onPointerUp != null)
		{
			onPointerUp();
		}
	}

	private void ShowItemMarkOnMap(float scale = 1f)
	{
		if (this.characterController.action == CharacterControllerInMatch.Actions.Dead)
		{
			this.itemMarkInMap.SetActive(false);
			return;
		}
			
		RaycastHit[] hits;
		// The touch marker's world position is projected to the screen and cast back through the
		// gameplay camera, so the ray meets the terrain under the pointer.
		Ray ray = gameplayCamera.ScreenPointToRay(gameplayCamera.WorldToScreenPoint(assignObjects.detectTouch.transform.position));
		hits = Physics.RaycastAll(ray, 1000f);
		if (hits.Length > 0)
		{
			foreach (RaycastHit hit in hits)
			{
				// Every Terrain hit updates the point, so with several hits the last one in the
				// returned array wins. The mark keeps its own height and is scaled only on x and
				// z.
				if (hit.collider.gameObject.tag == "Terrain")
				{
					mousePointOnMap = hit.point;
					itemMarkInMap.transform.position = new Vector3(mousePointOnMap.x, itemMarkInMap.transform.position.y, mousePointOnMap.z);
					itemMarkInMap.transform.localScale = new Vector3(scale, 1f, scale);

					this.characterController.Rotate(Quaternion.LookRotation(mousePointOnMap - this.characterController.gameObject.transform.position));
				}
			}
		}
	}

	public void ShowBGSelecting(bool startCountdown = false, float timeCountdown = -1)
	{
		assignObjects.bgSelecing.gameObject.SetActive(true);
		// The ring always restarts full; without startCountdown it stays full, because doUpdate
		// only drains it while isStartCountdown is set.
		assignObjects.bgSelecing.fillAmount = 1f;

		if (startCountdown)
		{
			isStartCountdown = true;
			this.timeCountdown = timeCountdown;
		}
	}

	public void HideBGSelecting()
	{
		// Only hides the ring; a running countdown keeps draining it.
		assignObjects.bgSelecing.gameObject.SetActive(false);
	}
	#endregion
}
