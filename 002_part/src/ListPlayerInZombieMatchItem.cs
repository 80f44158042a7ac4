/*
 * Fills one row of the zombie-match player list with the player's icon, role-coloured name,
 * achievement rank and country flag. It then sets the score and rank through SetInfo, which can
 * also be called on its own to refresh just those two. SetNoPlayer turns the row into an empty
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListPlayerInZombieMatchItem : MonoBehaviour {
    public GameObject mainRoot;
    public GameObject rankRoot;
    public Text txtRankValue;
    public Image characterIcon;
    public Text playerName;
    public Text score;
    public Text noPlayer;
    public Image bg;
    public Image rankIcon;
    public Image achievementRankIcon;
    public Image countryIcon;
    public CharacterDataController.CharacterDataInMatch characterData;

	public void Set(CharacterDataController.CharacterDataInMatch characterData, MatchController.PlayerRole playerRole = MatchController.PlayerRole.Me, int rank = -1) {
        this.characterData = characterData;

        characterIcon.sprite = Resources.Load<Sprite>(characterData.CharacterSkinID + "_Icon");
        playerName.text = characterData.Name;
        playerName.color = MatchController.PlayerRoleColors[playerRole];
        noPlayer.gameObject.SetActive(false);
        mainRoot.SetActive(true);

        achievementRankIcon.sprite = Resources.Load<Sprite>("achievement_rank_" + characterData.AchievementRank + "_icon");
        // The flag sprite name is the country code in lower case.
        countryIcon.sprite = Resources.Load<Sprite>(characterData.CountryCode.ToString().ToLower());

        SetInfo();
    }

    public void SetInfo() {
        score.text = characterData.Stats.Score.ToString();

        int rank = Singleton<ZombieMatchController>.Instance.GetPlayerRank(characterData.ID);
        

        // The badge needs a positive score and a rank of 1 or 2. Its sprite is loaded by name, so
        // rank 2 loads rank_2_icon, and a score of zero hides the badge whatever the rank.
        if (characterData.Stats.Score > 0) {
            if (rank <= 2 && rank > 0) {
                rankRoot.SetActive(true);
                rankIcon.sprite = Resources.Load<Sprite>("rank_" + rank + "_icon");
            } else {
                rankRoot.SetActive(false);
            }
        } else {
            rankRoot.SetActive(false);
        }
    }

    public void SetNoPlayer() {
        mainRoot.SetActive(false);
        noPlayer.gameObject.SetActive(true);
        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0.23529412f);
    }
}
