using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExtensionPlugins;
using UnityEngine;
using UnityEngine.UI;

// The zombie match HUD: timer, wave, score list, items, minimap colours, alerts and the respawn countdown.
public class ZombieUIMatchController : Singleton<ZombieUIMatchController>
{
    public AssignObjects assignObjects = new AssignObjects();

    public List<GameObject> listUIGameplayElement = new List<GameObject>();
    public List<ListPlayerInZombieMatchItem> listPlayerInZombieMatchItems = new List<ListPlayerInZombieMatchItem>();

    private ZombieMatchController matchController;
    private bool isStartedRespawn;
    private float respawnTime;
    private float respawnElapsedTime;

    private void Awake()
    {
        // The prefab from Resources replaces the inspector's row prefab only when it is found.
        GameObject listPlayerItemPrefab = Resources.Load<GameObject>("ListPlayerInZombieMatchItem");
        if (listPlayerItemPrefab != null)
        {
            assignObjects.listPlayerInZombieMatchItem = listPlayerItemPrefab;
        }

        // All alerts and the respawn panel start hidden, until their Show calls.
        assignObjects.waveAlert.SetActive(false);
        assignObjects.textAlert.SetActive(false);
        assignObjects.gameCompletedAlert.SetActive(false);
        assignObjects.gameOverAlert.SetActive(false);
        assignObjects.respawningRoot.SetActive(false);
    }

    private void Start()
    {
        // The scene's UI camera renders the canvas once the match is over.
        GameObject uiCamera = Extension.GetChildByName((GameObject)null, "UICamera");
        // Without a camera found here, the inspector's camera is kept for
        // ChangeUICameraToScreenSpaceCamera.
        if (uiCamera != null && uiCamera.GetComponent<Camera>() != null)
        {
            assignObjects.camera = uiCamera.GetComponent<Camera>();
        }

        // May be null. SetTimeRemaining and SetCurrentWave then do nothing each frame.
        matchController = FindObjectOfType<ZombieMatchController>();
        SetTimeRemaining();
        SetCurrentWave();
    }

    private void Update()
    {
        SetTimeRemaining();
        SetCurrentWave();

        if (isStartedRespawn)
        {
            respawnElapsedTime += Time.deltaTime;
            // Clamp01 keeps the bar between empty and full, even after elapsed time passes
            // respawnTime.
            assignObjects.respawningBar.fillAmount = Mathf.Clamp01(respawnElapsedTime / respawnTime);
            // Rounded up: with 5 s total and 0.2 s elapsed, 4.8 s remain and "5" shows. "1" shows
            // until the very end.
            assignObjects.respawningRemainingTime.text = ((int)Math.Ceiling(Mathf.Max(0, respawnTime - respawnElapsedTime))).ToString();
            if (respawnElapsedTime >= respawnTime)
            {
                ShowRespawning(false);
            }
        }
    }

    private void OnDestroy()
    {
        // Stops pending alert hides and ShowAlertAndDo. An onComplete still waiting when this
        // object is destroyed never runs.
        CancelInvoke();
        StopAllCoroutines();
    }

    public void SetTimeRemaining()
    {
        if (matchController == null) return;
        // Negative time shows as 0, and fractions are dropped: 59.9 s shows as 59 s.
        assignObjects.timeRemaining.text = Master.ConvertSecondsToMinutes(Mathf.Max(0, (int)matchController.currentTime));
    }

    public void SetCurrentWave()
    {
        if (matchController == null || matchController.levelData.ListDetailData.Count == 0) return;
        int totalWaves = matchController.levelData.ListDetailData[(int)ZombieMatchController.difficultMode].ListZombieWave.Count;
        // The wave number is capped at the total, so after the last wave of 3, "Wave 3/3" stays.
        assignObjects.currentWave.text = "Wave " + Mathf.Min((int)matchController.currentWaveIndex + 1, totalWaves) + "/" + totalWaves;
    }

    // One row per player, best score first, then empty rows up to the team size.
    public void FirstSetListPlayer()
    {
        listPlayerInZombieMatchItems.Clear();
        assignObjects.listPlayerRoot.ClearAllChilds();

        // Null players are skipped. The sort is stable, so tied scores keep listPlayer's order.
        List<CharacterControllerInMatch> players = Singleton<ZombieMatchController>.Instance.listPlayer
            .Where(x => x != null)
            .OrderByDescending(x => (int)x.data.Stats.Score)
            .ToList();
        // Always at least MaxPlayersInTeam rows: 2 players in a team of 3 give 2 filled rows and 1
        // empty row.
        int rows = Mathf.Max(players.Count, (int)Singleton<ZombieMatchDataController>.Instance.baseData.MaxPlayersInTeam);

        for (int i = 0; i < rows; i++)
        {
            ListPlayerInZombieMatchItem item = assignObjects.listPlayerRoot
                .AddChild(assignObjects.listPlayerInZombieMatchItem)
                .GetComponent<ListPlayerInZombieMatchItem>();
            if (i < players.Count)
            {
                MatchController.PlayerRole playerRole = players[i].isMine ? MatchController.PlayerRole.Me : MatchController.PlayerRole.Teammate;
                item.Set(players[i].data, playerRole, i + 1);
                // Only filled rows are tracked. Empty rows are never refreshed or reordered by
                // SetListPlayer.
                listPlayerInZombieMatchItems.Add(item);
            }
            else
            {
                item.SetNoPlayer();
            }
        }
    }

    // Refreshes the scores and ranks of the existing rows and puts them in score order.
    public void SetListPlayer()
    {
        // Destroyed rows compare equal to null in Unity and are dropped before use.
        listPlayerInZombieMatchItems.RemoveAll(x => x == null);
        foreach (ListPlayerInZombieMatchItem item in listPlayerInZombieMatchItems)
        {
            item.SetInfo();
        }

        List<ListPlayerInZombieMatchItem> ordered = listPlayerInZombieMatchItems.OrderByDescending(x => (int)x.characterData.Stats.Score).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            // Filled rows take sibling positions 0 to n-1 in score order, so any empty rows end up
            // after them.
            ordered[i].transform.SetSiblingIndex(i);
        }
    }

    public void SetListItems()
    {
        this.assignObjects.listItemRoot.ClearAllChilds();
        foreach (ItemDataController.BuffItemData itemBuffData in Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.BuffItemsUsing)
        {
            GameObject listItemObject = this.assignObjects.listItemRoot.AddChild(Resources.Load<GameObject>("ItemIcon"), 0.9f);
            listItemObject.GetChildByName("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>((string)itemBuffData.ID + "_Icon");
        }
    }

    public void SetListItemInMatch()
    {
        this.assignObjects.listItemInMatchRoot.ClearAllChilds();
        GameObject itemInMatchPrefab = Resources.Load<GameObject>("ItemInMatchUI");
        foreach (var item in Singleton<ItemDataController>.Instance.listItem)
        {
            // Any item whose ID contains "energy", in any case, gets no in-match button.
            if (item.ID.ToString().ToLower().Contains("energy"))
                continue;
            this.assignObjects.listItemInMatchRoot.AddChild(itemInMatchPrefab).GetComponent<ItemInMatchUI>().Set(item.ID.ToString(), false);
        }
    }

    // Every player is on the local player's team, so every player marker is green.
    public void SetMiniMap()
    {
        ZombieMatchController zombieMatchController = Singleton<ZombieMatchController>.Instance;
        MapCanvasController mapCanvasController = FindObjectOfType<MapCanvasController>();
        // Without a local character, the minimap keeps whatever transform it followed before.
        if (mapCanvasController != null && zombieMatchController.characterController != null)
        {
            mapCanvasController.playerTransform = zombieMatchController.characterController.gameObject.transform;
        }

        foreach (CharacterControllerInMatch playerInMatch in zombieMatchController.listPlayer)
        {
            if (playerInMatch == null || playerInMatch.mapMarker == null) continue;
            playerInMatch.mapMarker.color = GameContrants.Colors.Green;
        }
    }

    // wave is the number shown; -1 shows the match's current wave.
    public void ShowWaveAlert(int wave = -1)
    {
        if (wave < 0)
        {
            // currentWaveIndex is zero-based, so index 0 shows "Wave 1".
            wave = (int)Singleton<ZombieMatchController>.Instance.currentWaveIndex + 1;
        }

        assignObjects.waveAlert.SetActive(true);
        assignObjects.waveAlertText.text = "Wave " + wave;
        SetCurrentWave();

        // The timer restarts, so a second alert stays up the full 2.5 s and is not hidden early by
        // the first alert's timer.
        CancelInvoke("HideWaveAlert");
        Invoke("HideWaveAlert", 2.5f);
    }

    void HideWaveAlert()
    {
        assignObjects.waveAlert.SetActive(false);
    }

    public void ShowTextAlert(string text)
    {
        assignObjects.textAlert.SetActive(true);
        assignObjects.textAlertText.text = text;

        CancelInvoke("HideTextAlert");
        Invoke("HideTextAlert", 3f);
    }

    void HideTextAlert()
    {
        assignObjects.textAlert.SetActive(false);
    }

    public void ShowGameCompletedAlert(Action onComplete = null)
    {
        StartCoroutine(ShowAlertAndDo(assignObjects.gameCompletedAlert, 1.7f, onComplete));
    }

    public void ShowGameOverAlert(Action onComplete = null)
    {
        StartCoroutine(ShowAlertAndDo(assignObjects.gameOverAlert, 1.7f, onComplete));
    }

    /// <summary>
    /// onComplete runs only after the alert is hidden. WaitForSeconds uses scaled time, so with a
    /// time scale of 0 it never fires.
    /// </summary>
    IEnumerator ShowAlertAndDo(GameObject alert, float time, Action onComplete)
    {
        alert.SetActive(true);
        yield return new WaitForSeconds(time);
        alert.SetActive(false);
        if (onComplete != null) onComplete();
    }

    // Shows the countdown for the player's respawn time; it hides itself when the bar is full.
    public void ShowRespawning(bool isShow = true)
    {
        if (isShow)
        {
            // The config value is truncated to int, and at least 0.1 s is used. This keeps Update
            // from dividing by zero when the respawn time is 0.
            respawnTime = Mathf.Max(0.1f, (int)Singleton<ZombieMatchDataController>.Instance.baseData.PlayerRespawnTime);
            respawnElapsedTime = 0;
            assignObjects.respawningBar.fillAmount = 0;
            assignObjects.respawningRemainingTime.text = ((int)Math.Ceiling(respawnTime)).ToString();
            assignObjects.respawningRoot.SetActive(true);
        }
        else
        {
            assignObjects.respawningRemainingTime.text = "0";
            assignObjects.respawningRoot.SetActive(false);
        }
        // Set last, so Update starts counting from a reset elapsed time.
        isStartedRespawn = isShow;
    }

    public GameObject AddUIGameplayElement(GameObject ui, GameObject objectToFollow)
    {
        var uiGO = this.assignObjects.uiGameplayRoot.gameObject.AddChild(ui);
        listUIGameplayElement.Add(uiGO);
        return uiGO;
    }

    public void RemoveUIGameplayElement(GameObject uiGameplayElement)
    {
        listUIGameplayElement.Remove(uiGameplayElement);
        // Removed from the list before it is destroyed, so the list holds no dead references.
        Destroy(uiGameplayElement);
    }

    public void ChangeUICameraToScreenSpaceCamera()
    {
        Canvas canvas = this.assignObjects.uiRoot.gameObject.GetComponent<Canvas>();
        // Without a Canvas on uiRoot the render mode stays as it is.
        if (canvas == null) return;
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = this.assignObjects.camera;
    }

    [Serializable]
    public class AssignObjects
    {
        public Camera camera;
        public RectTransform uiRoot;
        public RectTransform uiGameplayRoot;

        public Text timeRemaining;
        public Text currentWave;

        public GameObject listPlayerRoot;
        public GameObject listPlayerInZombieMatchItem;

        public GameObject listItemRoot;
        public GameObject listItemInMatchRoot;

        public GameObject respawningRoot;
        public Image respawningBar;
        public Text respawningRemainingTime;

        public GameObject waveAlert;
        public Text waveAlertText;

        public GameObject textAlert;
        public Text textAlertText;

        public GameObject gameCompletedAlert;
        public GameObject gameOverAlert;
    }
}
