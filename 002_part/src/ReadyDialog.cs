/*
 * Runs the ready screen before a networked match. Set shows the room's match ID, lays out the
 * roster in two columns and starts a countdown that ends by calling Close. Show stores the
 * callback that Close later runs, so Show must come before the countdown ends for that callback to
 * fire. The roster is rebuilt from scratch each time, split into columns by game mode, and padded
 * with empty slots up to half the match's maximum player count per side.
 */
using UnityEngine;
using ExtensionPlugins;
using UnityEngine.UI;
using I2.Loc;

public class ReadyDialog : MonoBehaviour
{
	/// <summary>
	/// Run 0.5 s after Close starts the closing animation, then cleared so it runs once.
	/// </summary>
	public System.Action onCloseComplete;
	[System.Serializable]
	public class AssignObjects
	{
		public Text matchID;
		public GameObject listPlayerLeftRoot;
		public GameObject listPlayerRightRoot;
		public GameObject listPlayerItem;
		public Text timeRemaining;
		public Animator timeRemainingAnimator;
	}
	public AssignObjects assignObjects = new AssignObjects();

	private int currentTime = 3;

	public void Set()
	{
		// The match ID is read from the Photon room's custom properties under the RoomName key.
		assignObjects.matchID.text = ScriptLocalization.Get ("Match ID") + ":" + PhotonNetwork.room.CustomProperties [RoomManager.RoomAttributes.RoomName.ToString ()];
		SetListPlayers ();
		// Drops any countdown still repeating from an earlier Set, so two timers never tick
		// together, and counts again from 3.
		CancelInvoke ();
		currentTime = 3;
		assignObjects.timeRemaining.text = currentTime.ToString ();
		InvokeRepeating ("SetTimeRemaining", 1f, 1f);
	}
	/// <summary>
	/// Unlike ReadyAlert, this decrements before showing. Set shows 3, then ticks at 1 s, 2 s and 3
	/// s show 2, 1 and GO, and Close starts 0.7 s after GO.
	/// </summary>
	private void SetTimeRemaining()
	{
		assignObjects.timeRemainingAnimator.Play ("Alert");
		currentTime--;
		if (currentTime <= 0) {
			AudioController.Instance.PlaySound ("snd_go", 2f);
			assignObjects.timeRemaining.text = "GO!!!";
			Extension.WaitAndDo (0.7f, delegate {
				Close ();
			}, this);
			// Cancelling the repeat here means Close is scheduled only once.
			CancelInvoke ();
		} else {
			AudioController.Instance.PlaySound ("snd_readyCountdown", 4f);
			assignObjects.timeRemaining.text = currentTime.ToString ();
		}
	}
	public void Show(System.Action onCloseComplete = null)
	{
		this.onCloseComplete = onCloseComplete;
		GetComponent<Animator> ().Play ("ShowReadyDialog");
	}
	public void Close()
	{
		GetComponent<Animator> ().Play ("CloseReadyDialog");
		// Without a stored callback the dialog still animates closed, but nothing is scheduled.
		if (this.onCloseComplete != null) {
			Extension.WaitAndDo (0.5f, delegate {
				this.onCloseComplete ();
				onCloseComplete = null;
			}, this);
		}
	}
	/// <summary>
	/// Both columns are cleared before rows are added, so calling this again does not duplicate
	/// entries. The two side counters feed the empty-slot padding at the end.
	/// </summary>
	public void SetListPlayers()
	{
		Extension.ClearAllChilds (assignObjects.listPlayerLeftRoot);
		Extension.ClearAllChilds (assignObjects.listPlayerRightRoot);
		int indexsLeftSide = 0;
		int indexRightSide = 0;
		if(MatchController.currentGameMode == MatchController.GameMode.FreeKilling)
		{
			//Free kill
			int room = 1;
			ListPlayerInMatchOverItem item = null;
			var type = MatchController.PlayerRole.Teammate;
			if (MatchController.Instance.ListPlayer.Count > 0) {
				// Free-for-all: the starting column comes from the local player's rank parity,
				// even to the right and odd to the left, and each listed player then alternates
				// columns. Example: rank 3 starts left; with two listed players, the first goes
				// left, the second right, and the local player's own row goes left.
				int playerRank = MatchController.Instance.GetPlayerRank (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID);
				if (playerRank % 2 == 0)
					room = 2;//Player nay thuoc room 2
				else
					room = 1;//Player nay thuoc room 1
				foreach (CharacterControllerInMatch playerController in MatchController.Instance.ListPlayer) {
					if (room == 1) {
						item = assignObjects.listPlayerLeftRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
						indexsLeftSide++;
					} else {
						item = assignObjects.listPlayerRightRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
						indexRightSide++;
					}
					// A row's role is Me when the ID matches, Teammate when the team matches, and
					// Enemy otherwise.
					if (playerController.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
						type = MatchController.PlayerRole.Me;
					else if (playerController.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
						type = MatchController.PlayerRole.Teammate;
					else
						type = MatchController.PlayerRole.Enemy;
					item.Set (playerController.data, type);

					if (room == 1)
						room = 2;
					else
						room = 1;
				}
			}
			// The local player's row is added after the list, in whichever column is next; with an
			// empty list it goes left.
			if (room == 1) {
				item = assignObjects.listPlayerLeftRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
				indexsLeftSide++;
			} else {
				item = assignObjects.listPlayerRightRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
				indexRightSide++;
			}
			item.Set (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch, MatchController.PlayerRole.Me);
		}
		else if(MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
		{
			//Team deathmatch
			ListPlayerInMatchOverItem item = null;
			var type = MatchController.PlayerRole.Teammate;
			// Team deathmatch: the local player's team fills the left column and the other team (1
			// and 2 swap) fills the right, with the local player's own row appended on the left.
			var ListTeam1 = MatchController.Instance.GetListPlayerByTeam (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team);
			var ListTeam2 = MatchController.Instance.GetListPlayerByTeam (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team == 1 ? 2 : 1);
			foreach(CharacterControllerInMatch playerController in ListTeam1)
			{
				item = assignObjects.listPlayerLeftRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
				if (playerController.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
					type = MatchController.PlayerRole.Me;
				else if (playerController.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
					type = MatchController.PlayerRole.Teammate;
				else
					type = MatchController.PlayerRole.Enemy;
				item.Set (playerController.data, type);
				indexsLeftSide++;
			}
			foreach (CharacterControllerInMatch playerController in ListTeam2)
			{
				item = assignObjects.listPlayerRightRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
				if (playerController.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
					type = MatchController.PlayerRole.Me;
				else if (playerController.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
					type = MatchController.PlayerRole.Teammate;
				else
					type = MatchController.PlayerRole.Enemy;
				item.Set (playerController.data, type);
				indexRightSide++;
			}
			item = assignObjects.listPlayerLeftRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ();
			item.Set (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch, MatchController.PlayerRole.Me);
			indexsLeftSide++;
		}
		// Pads each column with empty rows up to MaxPlayers / 2, using integer division. Example:
		// MaxPlayers 8 with 3 left rows adds 1 empty left row. A side already at or above half
		// gives zero or a negative count, so its loop adds nothing. In any other game mode both
		// counters stay 0, so both columns are filled entirely with empty rows.
		var minNumForLeftSide = Singleton<MatchDataController>.Instance.baseData.MaxPlayers / 2 - indexsLeftSide;
		var minNumForRightSide = Singleton<MatchDataController>.Instance.baseData.MaxPlayers / 2 - indexRightSide;
		for (int i = 0; i < minNumForLeftSide; i++)
		{
			assignObjects.listPlayerLeftRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ().SetNoPlayer();
		}
		for (int i = 0; i < minNumForRightSide; i++)
		{
			assignObjects.listPlayerRightRoot.AddChild (assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem> ().SetNoPlayer();
		}
	}
}
