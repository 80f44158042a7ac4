using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Master : Singleton<Master>
{
    const string KEYBASEDATAONSERVER = "GameInfo";

    public enum GameMode
    {
        Training,
        Classic,
        Zombie
    }
    /// <summary>
    /// Static, so it survives scene loads. Classic until something sets it.
    /// </summary>
    public static GameMode currentGameMode = GameMode.Classic;

    [Serializable]
    public class GameInfo
    {
        public int timesLevelCompleteToShowRatingDialog = 5;
        public bool showFirstTopUpDialog = true;
        public int minTimesToShowTopUpDialog = 3;
        public int timesToShowTopUpDialog = 2;
    }
    public GameInfo gameInfo = new GameInfo();

    /// <summary>
    /// TypeNameHandling.All writes $type, so ByteArrayToObject can rebuild objects with no target
    /// type. Replace builds new collections instead of adding to those the constructor made.
    /// </summary>
    static readonly JsonSerializerSettings typedJson = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.All,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Converters = { new TypedEnumConverter() }
    };

    // An enum keeps its type even where it is held as an object (an RPC's object[]), as the binary form kept it.
    class TypedEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsEnum;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("$type");
            writer.WriteValue(value.GetType().AssemblyQualifiedName);
            writer.WritePropertyName("$value");
            // Any enum is stored as a long. A ulong value above long.MaxValue throws an
            // OverflowException.
            writer.WriteValue(Convert.ToInt64(value));
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            // Accepts both the {$type, $value} form and a bare number.
            return Enum.ToObject(objectType, (token is JObject typed ? typed["$value"] : token).Value<long>());
        }
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // Replaces the whole object. Fields missing from the JSON keep the GameInfo defaults.
            gameInfo = JsonConvert.DeserializeObject<GameInfo>(json);
            onComplete?.Invoke();
        }, (error) =>
        {
            onFail?.Invoke();
        });
    }

    // Back to the login scene, which logs in again by itself.
    public void ReLogin(bool isReconnect)
    {
        UILoginController.isReconnect = isReconnect;
        SceneManager.LoadScene("Login");
    }

    // The value after `times` increases of `percent` per cent: each on the value reached so far when
    // isCompound, else each on the first value. No increase gives the first value back.
    public static float IncreaseValues(float firstValue, int times, float percent, bool isCompound = false)
    {
        if (isCompound)
        {
            // From 100, three increases of 10 give 133.1 when compounded and 130 when not.
            return firstValue * (float)Math.Pow(1 + percent / 100f, times);
        }
        return firstValue * (1 + percent / 100f * times);
    }

    public static int IncreaseValues(int firstValue, int times, float percent, bool isCompound = false)
    {
        // Rounded to the nearest int: 7 raised once by 10% gives 7.7, which becomes 8.
        return Mathf.RoundToInt(IncreaseValues((float)firstValue, times, percent, isCompound));
    }

    // A deep copy, of the same type as the original.
    public static object CloneObject(object obj)
    {
        if (obj == null)
        {
            return null;
        }
        // A round trip through the typed JSON, so only members Newtonsoft serialises are copied.
        return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(obj, typedJson), obj.GetType(), typedJson);
    }

    public static byte[] ObjectToByteArray(object obj)
    {
        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, typedJson));
    }

    public static object ByteArrayToObject(byte[] bytes)
    {
        return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), typedJson);
    }

    public static string ConvertSecondsToMinutes(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        // TotalMinutes is not wrapped at an hour: 3725 s gives "62:05".
        return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
    }

    public static string ConvertSecondsToHours(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        // Hours are not wrapped at a day: 90061 s gives "25:01:01".
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
