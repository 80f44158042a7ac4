/*
 * Loads the ranking reward configuration and this player's claim record from PlayFab, builds
 * leaderboard entries for two boards, and decides whether a daily ranking reward can be claimed on
 * each. GetAndSetData runs the steps in a fixed order: title data into baseData, player data into
 * dataOnServer, the player's own position on both boards, then the claim flags. Every step is
 * asynchronous and hands control on through callbacks, and any failure ends the chain through
 * onFail. The public flags and myRankingData fields are shared state written inside these
 * callbacks, so they are only current once the chain has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;
using PlayFab.ServerModels;
using UnityEngine;

public class RankingDataController : Singleton<RankingDataController>
{
    /// <summary>
    /// Names the title-wide entry read into baseData; the next key names the per-player entry that
    /// is both read and written as dataOnServer.
    /// </summary>
    private const string KEYBASEDATAONSERVER = "RankingBaseData_2.0";
    private const string KEYDATAONSERVER = "RankingData_2.0";

    /// <summary>
    /// The enum name is passed through ToString() as the leaderboard statistic name. TotalKills
    /// pairs with the PVP fields and TotalScores with the Zombie fields.
    /// </summary>
    public enum RankingType
    {
        TotalKills,
        TotalScores
    }

    [Serializable]
    public class BaseData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt ResetAfterDays = 7;

        public List<Rewards> ListRewardPVP = new List<Rewards>();
        public List<Rewards> ListRewardZombie = new List<Rewards>();
    }

    [Serializable]
    public class Rewards
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] Positions = new ObscuredInt[2] { 0, 100 };

        public List<RewardDataController.RewardData> ListReward = new List<RewardDataController.RewardData>();
    }

    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString DayClaimedRewardPVP = string.Empty;

        [JsonConverter(typeof(ToString))]
        public ObscuredString DayClaimedRewardZombie = string.Empty;
    }

    public BaseData baseData = new BaseData();
    public DataOnServer dataOnServer = new DataOnServer();

    /// <summary>
    /// Filled by GetMyRanking(TotalKills) and read by CheckCanGetRankingRewards for the PVP band
    /// check.
    /// </summary>
    public CharacterDataController.PublisherData myRankingDataPVP = new CharacterDataController.PublisherData();
    public bool isCanGetRankingRewardsPVP, isClaimedRewardsPVP;

    public CharacterDataController.PublisherData myRankingDataZombie = new CharacterDataController.PublisherData();
    public bool isCanGetRankingRewardsZombie, isClaimedRewardsZombie;

    /// <summary>
    /// IsClaimedReward runs again after CheckCanGetRankingRewards because the check only refreshes
    /// the claim flags inside a matching band. The extra call updates both flags even when the rank
    /// falls outside every band.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
            {
                Debug.Log($"RankingData GetBaseDataOnServer!");
                GetDataOnServer(() =>
                    {
                        CheckCanGetRankingRewards(() =>
                        {
                            IsClaimedReward();
                            onComplete?.Invoke();
                        }, () => { onFail?.Invoke(); });
                    },
                    () => { onFail?.Invoke(); });
            },
            () => { onFail?.Invoke(); });
    }

    #region BaseData

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER,
            (json) =>
            {
                baseData = json.DeserializeObject<BaseData>();
                onComplete?.Invoke();
            },
            (error) => { onFail?.Invoke(); });
    }

    #endregion

    #region Data

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER,
            (res) =>
            {
                dataOnServer = res.DeserializeObject<DataOnServer>();
                onComplete?.Invoke();
            },
            (error) =>
            {
                // "NoData" means the player has no entry yet. The current default dataOnServer,
                // with empty claim dates, is saved so a first-time player gets an entry and the
                // chain continues as a success.
                if (error == "NoData")
                {
                    SaveDataOnServer(() => { onComplete?.Invoke(); },
                        () => { onFail?.Invoke(); });
                }
                else
                {
                    onFail?.Invoke();
                }
            });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // The log runs before the write is sent, so it appears even when the save later fails.
        Debug.Log("Saved Data");
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(),
            () => { onComplete?.Invoke(); },
            () => { onFail?.Invoke(); });
    }

    #endregion

    #region Ranking

    /// <summary>
    /// Requests 50 entries starting at positions[0]; positions[1] is not read here. Each entry's
    /// publisher data is fetched separately, so the list fills in completion order, not necessarily
    /// rank order. onComplete fires once the list reaches the entry count. If a fetch fails, onFail
    /// is called for that entry and onComplete never fires.
    /// </summary>
    public void GetListPlayerRankingByPositions(RankingType rankingType, int[] positions,
        Action<List<CharacterDataController.PublisherData>> onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetLeaderBoard(rankingType.ToString(), positions[0], 50,
            (res) =>
            {
                List<CharacterDataController.PublisherData> currentListPlayerRankingData =
                    new List<CharacterDataController.PublisherData>();

                var count = res.Count();

                Debug.Log("GetLeaderBoard : " + count);

                if (count > 0)
                    foreach (var leaderBoardInfo in res)
                    {
                        var playFabId = leaderBoardInfo.PlayFabId;
                        var score = leaderBoardInfo.StatValue;

                        GetUserPublisherData(playFabId, (data) =>
                        {
                            CharacterDataController.PublisherData thisPublisherData =
                                new CharacterDataController.PublisherData();

                            thisPublisherData.PlayerID = data.PlayerID;
                            // Leaderboard positions are 0-based, so Position 0 becomes rank 1.
                            thisPublisherData.RankPosition = leaderBoardInfo.Position + 1;
                            thisPublisherData.DisplayName = data.DisplayName;
                            thisPublisherData.CountryCode = data.CountryCode;
                            thisPublisherData.Level = data.Level;
                            thisPublisherData.AchievementRank = data.AchievementRank;
                            thisPublisherData.Level = data.Level;
                            // The board's statistic goes where RankingPlayerItem reads that board:
                            // Kills for TotalKills, Scores for TotalScores.
                            thisPublisherData.Kills = rankingType == RankingType.TotalKills ? leaderBoardInfo.StatValue : data.Kills;

                            thisPublisherData.Dead = data.Dead;
                            thisPublisherData.Wins = data.Wins;
                            thisPublisherData.Losses = data.Losses;
                            thisPublisherData.Scores = rankingType == RankingType.TotalScores ? leaderBoardInfo.StatValue : data.Scores;

                            currentListPlayerRankingData.Add(thisPublisherData);

                            // count is fixed before any fetch starts, so this is reached exactly
                            // when the last outstanding fetch succeeds.
                            if (currentListPlayerRankingData.Count() >= count)
                                onComplete?.Invoke(currentListPlayerRankingData);
                        }, () => { onFail?.Invoke(); });
                    }
                else
                    onComplete?.Invoke(currentListPlayerRankingData);
            },
            () => { onFail?.Invoke(); });
    }

    /// <summary>
    /// Only the rank position and Kills come from the leaderboard. Every other field comes from the
    /// local CharacterDataController and StatsDataController.
    /// </summary>
    public void GetMyRanking(RankingType rankingType,
        Action<CharacterDataController.PublisherData> onComplete = null, Action onFail = null)
    {
        CharacterDataController.PublisherData thisMyRankingData = new CharacterDataController.PublisherData();

        Singleton<PlayFabManager>.Instance.GetMyPositionInLeaderBoard(rankingType.ToString(), (myEntry) =>
            {
                Debug.Log("GetMyRanking Finish");

                thisMyRankingData.PlayerID = Singleton<PlayFabManager>.Instance.playerProfile.PlayerId;
                thisMyRankingData.RankPosition = myEntry.Position + 1;
                thisMyRankingData.DisplayName =
                    Singleton<CharacterDataController>.Instance.currentCharacterData.Name;
                thisMyRankingData.CountryCode =
                    Singleton<CharacterDataController>.Instance.currentCharacterData.CountryCode;
                thisMyRankingData.Level = Singleton<CharacterDataController>.Instance.currentCharacterData.Level;
                thisMyRankingData.AchievementRank =
                    Singleton<CharacterDataController>.Instance.currentCharacterData.AchievementRank;
                // Kills takes the statistic of whichever board was queried, while Scores below
                // always comes from StatsDataController.
                thisMyRankingData.Kills = myEntry.StatValue;
                thisMyRankingData.Dead = Singleton<StatsDataController>.Instance.dataOnServer.TotalDead;
                thisMyRankingData.Wins = Singleton<StatsDataController>.Instance.dataOnServer.TotalWins;
                thisMyRankingData.Losses = Singleton<StatsDataController>.Instance.dataOnServer.TotalLosses;
                thisMyRankingData.Scores = Singleton<StatsDataController>.Instance.dataOnServer.TotalScores;

                // Storing the entry here is what gives CheckCanGetRankingRewards the rank position
                // it compares against the reward bands.
                switch (rankingType)
                {
                    case RankingType.TotalKills:
                        myRankingDataPVP = thisMyRankingData;
                        break;
                    case RankingType.TotalScores:
                        myRankingDataZombie = thisMyRankingData;
                        break;
                }

                onComplete?.Invoke(thisMyRankingData);
            },
            () => { onFail?.Invoke(); });
    }

    /// <summary>
    /// When the player has any publisher data, every key except Scores is read directly and parsed
    /// with int.Parse, so a missing key or a non-numeric value throws. Scores falls back to 0 when
    /// absent.
    /// </summary>
    public void GetUserPublisherData(string userID, Action<CharacterDataController.PublisherData> onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetUserPublisherData(userID, (result) =>
        {
            CharacterDataController.PublisherData thisPublisherData = new CharacterDataController.PublisherData();
            thisPublisherData.PlayerID = userID;

            if (result.Data.Count > 0)
            {
                thisPublisherData.DisplayName = result.Data["DisplayName"].Value;
                thisPublisherData.CountryCode = result.Data["CountryCode"].Value;
                thisPublisherData.Level = int.Parse(result.Data["Level"].Value);
                thisPublisherData.AchievementRank = int.Parse(result.Data["AchievementRank"].Value);
                thisPublisherData.Kills = int.Parse(result.Data["Kills"].Value);
                thisPublisherData.Dead = int.Parse(result.Data["Dead"].Value);
                thisPublisherData.Wins = int.Parse(result.Data["Wins"].Value);
                thisPublisherData.Losses = int.Parse(result.Data["Losses"].Value);
                thisPublisherData.Scores = result.Data.ContainsKey("Scores")
                    ? int.Parse(result.Data["Scores"].Value)
                    : 0;
            }
            else
            {
                // Without publisher data, a placeholder profile is built instead: a random line
                // from the Names text asset and a random country from GeoDataController.
                string[] nameList = Resources.Load<TextAsset>("Names").text.Split('\n');

                thisPublisherData.DisplayName = nameList[UnityEngine.Random.Range(0, nameList.Length)];
                thisPublisherData.CountryCode =
                    Singleton<GeoDataController>.Instance.countries.ListCountry[UnityEngine.Random.Range(0, Singleton<GeoDataController>.Instance.countries.ListCountry.Count())].Code;

                // The integer Random.Range excludes its upper bound, so Level is 5 to 14 and
                // AchievementRank is 1 to 4.
                thisPublisherData.Level = UnityEngine.Random.Range(5, 15);
                thisPublisherData.AchievementRank = UnityEngine.Random.Range(1, 5);
                thisPublisherData.Kills = 0;
                thisPublisherData.Dead = 0;
                thisPublisherData.Wins = 0;
                thisPublisherData.Losses = 0;
                thisPublisherData.Scores = 0;
            }

            onComplete?.Invoke(thisPublisherData);
        }, () => { onFail?.Invoke(); });
    }

    #endregion

    #region RankingRewards

    /// <summary>
    /// Recomputes both claim flags on every call and returns only the one for the requested board.
    /// </summary>
    public bool IsClaimedReward(RankingType rankingType = RankingType.TotalKills)
    {
        // ToShortDateString followed by Parse drops the time of day, so two moments on the same
        // date compare equal. For example, a serverTime of 14:30 and a stored string for that same
        // date give true, while a stored string for the previous day gives false.
        System.DateTime todayTime = System.DateTime.Parse(Singleton<StatsDataController>.Instance.serverTime
            .ToShortDateString());

        if (dataOnServer.DayClaimedRewardPVP == string.Empty)
        {
            isClaimedRewardsPVP = false;
        }
        else
        {
            System.DateTime claimedTime = System.DateTime.Parse(dataOnServer.DayClaimedRewardPVP);

            if (todayTime != claimedTime)
                isClaimedRewardsPVP = false;
            else
                isClaimedRewardsPVP = true;
        }

        if (dataOnServer.DayClaimedRewardZombie == string.Empty)
        {
            isClaimedRewardsZombie = false;
        }
        else
        {
            System.DateTime claimedTime = System.DateTime.Parse(dataOnServer.DayClaimedRewardZombie);

            if (todayTime != claimedTime)
                isClaimedRewardsZombie = false;
            else
                isClaimedRewardsZombie = true;
        }

        switch (rankingType)
        {
            case RankingType.TotalKills:
                return isClaimedRewardsPVP;
            case RankingType.TotalScores:
                return isClaimedRewardsZombie;
        }

        // Reached only for a value outside the two enum members.
        return false;
    }

    /// <summary>
    /// PVP is checked first, then zombie, each from a fresh leaderboard position. A flag is true
    /// only when the rank falls inside a reward band and today's reward is unclaimed.
    /// </summary>
    public void CheckCanGetRankingRewards(Action onComplete = null, Action onFail = null)
    {
        GetMyRanking(RankingType.TotalKills, (killsRanking) =>
        {
            // Players with zero kills on the board are never eligible, whatever their rank.
            if (killsRanking.Kills > 0)
            {
                // The flag is reset before the loop, so a rank outside every band leaves it false.
                // Each band is tested in turn and the last matching band decides the flag.
                isCanGetRankingRewardsPVP = false;
                foreach (var reward in Singleton<RankingDataController>.Instance.baseData.ListRewardPVP)
                {
                    if (myRankingDataPVP.RankPosition >= reward.Positions[0] &&
                        myRankingDataPVP.RankPosition <= reward.Positions[1])
                    {
                        // Calls with the default TotalKills, which also refreshes
                        // isClaimedRewardsPVP.
                        if (IsClaimedReward())
                        {
                            isCanGetRankingRewardsPVP = false;
                        }
                        else
                        {
                            isCanGetRankingRewardsPVP = true;
                        }
                    }
                }
            }
            else
            {
                isCanGetRankingRewardsPVP = false;
            }

            // The zombie check is nested inside the PVP callback, so it starts only after the PVP
            // result is set. onComplete fires only after both checks finish.
            GetMyRanking(RankingType.TotalScores, (scoresRanking) =>
            {
                // Scores here comes from StatsDataController.TotalScores, not from the leaderboard
                // value.
                if (scoresRanking.Scores > 0)
                {
                    isCanGetRankingRewardsZombie = false;
                    foreach (var reward in Singleton<RankingDataController>.Instance.baseData.ListRewardZombie)
                    {
                        if (myRankingDataZombie.RankPosition >= reward.Positions[0] &&
                            myRankingDataZombie.RankPosition <= reward.Positions[1])
                        {
                            // Passes TotalScores explicitly so the zombie claim date is the one
                            // returned.
                            if (IsClaimedReward(RankingType.TotalScores))
                            {
                                isCanGetRankingRewardsZombie = false;
                            }
                            else
                            {
                                isCanGetRankingRewardsZombie = true;
                            }
                        }
                    }
                }
                else
                {
                    isCanGetRankingRewardsZombie = false;
                }

                onComplete?.Invoke();
            }, () => { onFail?.Invoke(); });
        }, () => { onFail?.Invoke(); });
    }

    #endregion
}
