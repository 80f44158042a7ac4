using ExtensionPlugins;
using UnityEngine;

// The player's character on the training map: no match around it, so it runs the clock itself and
// comes back where it started when it dies.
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

    public override void StartRespawning()
    {
        base.StartRespawning();
        Extension.WaitAndDo(respawnTime, () =>
        {
            Respawn(startPosition);
        }, this, false);
    }
}
