/*
 * Fills one leaderboard row from a player's published data: either their kill count or their
 * score, depending on the ranking type, plus name, level, achievement-rank badge and country flag.
 */
using UnityEngine;
using I2.Loc;
using ExtensionPlugins;
using UnityEngine.UI;

public class RankingPlayerItem : MonoBehaviour
{
	#region Transform
	//-------------------------------------------------//
	[System.Serializable]
	public class AssignObjects 
	{
		public Text rankIndex;
		public Text playerName;
		public Text value;
		public Text level;
		public Image achievementRank;
		public Image country;
	}
	private CharacterDataController.PublisherData data;
	public AssignObjects assignObjects = new AssignObjects();
	#endregion

	public void Set (CharacterDataController.PublisherData data,RankingDataController.RankingType rankingType) 
	{
		this.data = data;
		// A player with zero in the ranked stat shows "N/A" instead of a position. Ranking types
		// other than these two leave the rank and value texts unchanged.
		if (rankingType == RankingDataController.RankingType.TotalKills) {
			if (data.Kills > 0) {
				assignObjects.rankIndex.text = "#" + data.RankPosition;
			} else {
				assignObjects.rankIndex.text = "N/A";
			}
			assignObjects.value.text = data.Kills.ToString ();
		} else if (rankingType == RankingDataController.RankingType.TotalScores) {
			if (data.Scores > 0) {
				assignObjects.rankIndex.text = "#" + data.RankPosition;
			} else {
				assignObjects.rankIndex.text = "N/A";
			}
			assignObjects.value.text = data.Scores.ToString ();
		}
		assignObjects.playerName.text = data.DisplayName;
		assignObjects.level.text = data.Level.ToString ();
		// Sprites are loaded from Resources by built name. For example, achievement rank 2 loads
		// "achievement_rank_2_icon", and country code "US" loads "us".
		assignObjects.achievementRank.sprite = Resources.Load<Sprite> ("achievement_rank_" + data.AchievementRank + "_icon");
		assignObjects.country.sprite = Resources.Load<Sprite>(data.CountryCode.ToString ().ToLower());
	}
}
