using ExtensionPlugins;
using UnityEngine;

// The player's character on the training map: no match around it, so it runs the clock itself, keeps
// its head-up element over it through the training HUD and comes back where it started when it dies.
public class CharacterControllerInTraining : CharacterControllerInMatch
{
    public float respawnTime = 3f;

    private Vector3 startPosition;

    public override void OnStart()
    {
        startPosition = transform.position;
        // Moving, attacking and getting hit all wait for a started match.
        MatchController.status = MatchController.Status.Started;
        base.OnStart();
    }

    public override void OnLateUpdate()
    {
        Vector2 viewportPosition = Singleton<CameraPlayerController>.Instance.camera.WorldToViewportPoint(gameObject.transform.position);
        Vector2 uiSize = Singleton<UITrainingController>.Instance.assignObjects.uiRoot.sizeDelta;
        uiRoot.anchoredPosition = new Vector2(viewportPosition.x * uiSize.x - uiSize.x * 0.5f,
            viewportPosition.y * uiSize.y - uiSize.y * 0.5f);
    }

    public override void StartRespawning()
    {
        base.StartRespawning();
        Extension.WaitAndDo(respawnTime, () =>
        {
            Respawn(startPosition);
        }, this, false);
    }
}
