/*
 * Keeps the notices read from the title data under the Notices key. Each text field and the active
 * flag is held in an obscured type and carries a JSON converter attribute.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class NoticeDataController : Singleton<NoticeDataController> {
    const string KEYDATAONSERVER = "Notices";

    [System.Serializable]
    public class Notices
    {
        public List<Notice> listNotice = new List<Notice>();
    }
    [System.Serializable]
    public class Notice
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString Content;
        [JsonConverter(typeof(ToString))]
        public ObscuredString ImageLink;
        [JsonConverter(typeof(ToString))]
        public ObscuredString AccessLink;
        [JsonConverter(typeof(ToString))]
        public ObscuredString Region;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool IsActive;
    }

    public Notices notices = new Notices();

    public void GetBaseDataOnServer(System.Action onComplete = null, System.Action onFail = null)
    {
        PlayFabManager.Instance.GetTitleData(KEYDATAONSERVER, (json) =>
        {
            // The whole list is replaced by the deserialized result rather than merged into it, so
            // callers should read notices after onComplete runs.
            notices = ExtensionPlugins.Extension.DeserializeObject<Notices>(json);
            if (onComplete != null)
                onComplete();
        }, (error) => {
            if (onComplete != null)
                onComplete();
        });
    }
}
