/*
 * Fills one row of the match-over player list with the player's icon, name coloured by role, kill
 * count, achievement rank and country flag. SetNoPlayer turns the row into an empty slot instead,
 * and the background alpha tells the two kinds of row apart.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListPlayerInMatchOverItem : MonoBehaviour {
	public GameObject mainRoot;
	public GameObject rankRoot;
	public Text txtRankValue;
	public Image characterIcon;
	public Text playerName;
	public Text killCount;
	public Text noPlayer;
	public Image bg;
	public Image rankIcon;
	public Image achievementRankIcon;
	public Sprite[] rankSprites;
	public Image countryIcon;
	public CharacterDataController.CharacterDataInMatch characterData;

	public void Set(CharacterDataController.CharacterDataInMatch characterData, MatchController.PlayerRole playerRole = MatchController.PlayerRole.Me) {
		this.characterData = characterData;

		int rank = MatchController.Instance.GetPlayerRank(characterData.ID, true);

		// The rank badge appears only for players with at least one kill who placed first or
		// second. Rank 1 uses rankSprites[0] and rank 2 uses rankSprites[1]; any other rank,
		// including 0 or below, hides the badge.
		if (characterData.Stats.Kills > 0) {
			if (rank <= 2 && rank > 0) {
				rankRoot.SetActive(true);
				rankIcon.sprite = rankSprites[rank - 1];
			} else {
				rankRoot.SetActive(false);
			}
		} else {
			rankRoot.SetActive(false);
		}

		characterIcon.sprite = Resources.Load<Sprite>(characterData.CharacterSkinID + "_Icon");
		playerName.text = characterData.Name;
		killCount.text = characterData.Stats.Kills.ToString();
		playerName.color = MatchController.PlayerRoleColors[playerRole];
		noPlayer.gameObject.SetActive(false);
		mainRoot.SetActive(true);

		// A filled row gets a more opaque background than an empty slot, with alpha 0.588 against
		// 0.235.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0.5882353f);

        achievementRankIcon.sprite = Resources.Load<Sprite>("achievement_rank_" + characterData.AchievementRank + "_icon");
		countryIcon.sprite = Resources.Load<Sprite>(characterData.CountryCode.ToString().ToLower());
	}

	public void SetNoPlayer() {
		mainRoot.SetActive(false);
		noPlayer.gameObject.SetActive(true);
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0.23529412f);
	}
}
