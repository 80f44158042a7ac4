/*
 * Fills one row of an in-match player list from the match's data for one player ID: character
 * icon, name tinted by role, achievement rank icon, kill count and a top-two rank badge. Set fixes
 * the layout once, and SetInfo refreshes only the kill count and rank badge. Set must run first,
 * because SetInfo relies on the playerID that Set stores.
 */
using ExtensionPlugins;
using UnityEngine;
using UnityEngine.UI;

public class ListPlayerInGameMatchItem : MonoBehaviour
{
	public Image imgcharacterIcon;

	public Text txtCharacterNameLeft;

	public Text txtCharacterNameRight;

	public Text txtKilledCount;

	public GameObject rankRoot;

	public Image rankIcon;

	public Text txtRankValue;

	public Sprite[] rankSprites;

	public Image achievementRankLeftIcon;

	public Image achievementRankRightIcon;

	private MatchController.PlayerRole playerRole;

	public string playerID;

	public CharacterDataController.CharacterDataInMatch characterData;

	/// <summary>
	/// Layout side. A value of 1 puts the name and achievement icon on the left, and any other
	/// value puts them on the right.
	/// </summary>
	private int side = 1;

	public void Set(string playerID, MatchController.PlayerRole playerRole = MatchController.PlayerRole.Me, int side = 1)
	{
		this.playerID = playerID;
		this.playerRole = playerRole;
		this.side = side;
		characterData = MatchController.Instance.GetPlayerById(playerID).data;
		imgcharacterIcon.sprite = Resources.Load<Sprite>(characterData.CharacterSkinID + "_Icon");
		if (side == 1)
		{
			txtCharacterNameRight.gameObject.SetActive(false);
			txtCharacterNameLeft.gameObject.SetActive(true);
			txtCharacterNameLeft.text = characterData.Name;
			txtCharacterNameLeft.color = MatchController.PlayerRoleColors[playerRole];
			achievementRankLeftIcon.gameObject.SetActive(true);
			achievementRankRightIcon.gameObject.SetActive(false);
			achievementRankLeftIcon.sprite = Resources.Load<Sprite>("achievement_rank_" + characterData.AchievementRank + "_icon");
		}
		else
		{
			txtCharacterNameRight.gameObject.SetActive(true);
			txtCharacterNameLeft.gameObject.SetActive(false);
			txtCharacterNameRight.text = characterData.Name;
			txtCharacterNameRight.color = MatchController.PlayerRoleColors[playerRole];
			achievementRankLeftIcon.gameObject.SetActive(false);
			achievementRankRightIcon.gameObject.SetActive(true);
			achievementRankRightIcon.sprite = Resources.Load<Sprite>("achievement_rank_" + characterData.AchievementRank + "_icon");
		}
		SetInfo();
	}

	public void SetInfo()
	{
		// Looks the player up again on every call, so repeated refreshes reflect the match's
		// current entry rather than the one read in Set.
		characterData = MatchController.Instance.GetPlayerById(playerID).data;
		int playerRank = MatchController.Instance.GetPlayerRank(playerID, true);
		if ((int)characterData.Stats.Kills > 0)
		{
			// A badge shows only for rank 1 or 2, and only with at least one kill. Rank 1 uses
			// rankSprites[0] and rank 2 uses rankSprites[1]; rank 0 or 3 hides the badge.
			if (playerRank <= 2 && playerRank > 0)
			{
				rankRoot.SetActive(true);
				rankIcon.sprite = rankSprites[playerRank - 1];
			}
			else
			{
				rankRoot.SetActive(false);
			}
		}
		else
		{
			rankRoot.SetActive(false);
		}
		txtKilledCount.text = characterData.Stats.Kills.ToString();
	}
}
