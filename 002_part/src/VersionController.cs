using System;
using I2.Loc;
using UnityEngine;
using ExtensionPlugins;

// Compares this build's version with the latest one in title data; an older build is asked to update.
public class VersionController : Singleton<VersionController>
{
    const string KEYBASEDATAONSERVER = "VersionBaseData";

    [Serializable]
    public class BaseData
    {
        public string Version = "1.0";
        public string UpdateURL = string.Empty;
    }
    public BaseData baseData = new BaseData();

    // needUpdate is false when the version can't be read, so the game goes on.
    public void CheckVersion(Action<bool> onComplete)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // A null result falls back to the defaults, so the latest version read is "1.0" and
            // the update URL is empty.
            baseData = json.DeserializeObject<BaseData>() ?? new BaseData();
            bool needUpdate = IsOlder(Application.version, baseData.Version);
            if (needUpdate)
            {
                DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("NewVersion"), ScriptLocalization.Get("PleaseUpdateToNewVersion"), true, false, () =>
                {
                    Application.OpenURL(baseData.UpdateURL);
                }, null, ScriptLocalization.Get("Update"));
            }
            if (onComplete != null)
            {
                onComplete(needUpdate);
            }
        }, (error) =>
        {
            Debug.LogWarning("Version check skipped: " + error);
            if (onComplete != null)
            {
                onComplete(false);
            }
        });
    }

    static bool IsOlder(string current, string latest)
    {
        Version currentVersion, latestVersion;
        // Version.TryParse needs at least major.minor. So a single number like "2", or a suffix
        // like "1.0-beta", fails the parse and gives false, which means no update is asked for.
        if (Version.TryParse(current, out currentVersion) && Version.TryParse(latest, out latestVersion))
        {
            // Parts compare as numbers, not text: "1.2" is older than "1.10" because 2 < 10.
            return currentVersion < latestVersion;
        }
        return false;
    }
}
