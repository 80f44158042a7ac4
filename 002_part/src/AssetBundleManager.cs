using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionPlugins;

// The game's downloadable content by bundle name. There are no asset bundles here: a bundle's objects ship with the game under Resources/<bundle>/<id>.
public class AssetBundleManager : Singleton<AssetBundleManager>
{
    const string KEYBASEDATAONSERVER = "AssetBundleBaseData";

    [Serializable]
    public class AssetBundleData
    {
        public string Name = "Zombie";
        public int Version = 1;
    }

    [Serializable]
    public class BaseData
    {
        public List<AssetBundleData> ListAssetBundle = new List<AssetBundleData>();
    }
    public BaseData baseData = new BaseData();

    // Reads the bundle list; each bundle is already in the build, so nothing is downloaded.
    public void GetBaseDataAndCheck(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = json.DeserializeObject<BaseData>() ?? new BaseData();
            foreach (AssetBundleData assetBundle in baseData.ListAssetBundle)
            {
                Debug.Log("Asset bundle " + assetBundle.Name + " v" + assetBundle.Version + ": in the build");
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }, (error) =>
        {
            Debug.LogWarning("Asset bundle list not read: " + error);
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    public UnityEngine.Object GetAssetBundle(string assetBundleName, string objectName)
    {
        UnityEngine.Object asset = Resources.Load<GameObject>(assetBundleName + "/" + objectName);
        if (asset == null)
        {
            Debug.LogWarning("No " + assetBundleName + "/" + objectName + " in the build");
        }
        return asset;
    }
}
