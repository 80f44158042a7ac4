using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The loading screen: shows where the player is going (title, subtitle, background) while the scene loads, and goes away once it has.
public class LoadScene : MonoBehaviour
{
    const string PREFABNAME = "LoadingScreen";

    [Serializable]
    public class AssignObjects
    {
        public Text title;
        public Text subtitle;
        public Image background;
    }
    public AssignObjects assignObjects = new AssignObjects();

    string sceneName;

    public static void Load(string sceneName)
    {
        Load(sceneName, string.Empty, string.Empty, string.Empty);
    }

    public static void Load(string sceneName, string title, string subtitle, string background)
    {
        GameObject prefab = Resources.Load<GameObject>(PREFABNAME);
        // Without the prefab the object has no texts or image, so Set changes nothing.
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject(PREFABNAME);
        go.name = PREFABNAME;
        // Kept alive across the scene switch it starts; only OnSceneLoaded removes it.
        DontDestroyOnLoad(go);

        LoadScene loadScene = go.GetComponent<LoadScene>() ?? go.AddComponent<LoadScene>();
        loadScene.Set(title, subtitle, background);
        Debug.Log("Loading " + sceneName + (string.IsNullOrEmpty(title) ? string.Empty : ": " + title + " - " + subtitle));
        loadScene.StartLoading(sceneName);
    }

    void Set(string title, string subtitle, string background)
    {
        if (assignObjects.title != null)
        {
            assignObjects.title.text = title;
        }
        if (assignObjects.subtitle != null)
        {
            assignObjects.subtitle.text = subtitle;
        }
        // An empty background keeps the sprite the prefab already has.
        if (assignObjects.background != null && !string.IsNullOrEmpty(background))
        {
            assignObjects.background.sprite = Resources.Load<Sprite>(background);
        }
    }

    void StartLoading(string sceneName)
    {
        this.sceneName = sceneName;
        // Subscribed before the load starts so the target scene's sceneLoaded event cannot be
        // missed.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(sceneName);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Other scenes loading in the meantime leave the screen up.
        if (scene.name != sceneName)
        {
            return;
        }
        SceneManager.sceneLoaded -= OnSceneLoaded;
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Also unsubscribed here in case the object goes before its scene loads. Removing a
        // handler that is not subscribed does nothing.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
