using UnityEngine;

// A gun's pooled bullet: flies straight on (homing in on the nearest enemy while its shooter uses a magnet),
// hands its BulletData to the character or zombie it hits, and goes back to its gun's pool.
public class BulletController : MonoBehaviour
{
    /// <summary>
    /// One BulletData per pooled bullet. SetAndStart rewrites every field on each shot, so a reused
    /// bullet carries nothing over from its previous flight.
    /// </summary>
    public BulletDataController.BulletData bulletData = new BulletDataController.BulletData();
    [HideInInspector] public GameObject playerTarget;
    public bool reachTheTarget;

    public float speed = 30f;
    public float lifeTime = 0.7f;
    public float magnetRange = 20f;
    public float reachDistance = 0.5f;

    private GunController gun;
    private Rigidbody rb;
    private bool isFlying;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    public void SetAndStart(string playerShotID, int playerTeam, GunController gun, bool isUsingMagnet, float randomNumberForCritical, float randomNumberForDodge)
    {
        this.gun = gun;

        bulletData.PlayerShotID = playerShotID;
        bulletData.PlayerTeam = playerTeam;
        // The gun's values are read at the moment of firing.
        bulletData.Damage = gun.gunData.Damage.Final;
        bulletData.Critical = gun.gunData.Critical.Final;
        bulletData.Accuracy = gun.gunData.Accuracy.Final;
        bulletData.RandomNumberForCritical = randomNumberForCritical;
        bulletData.RandomNumberForDodge = randomNumberForDodge;
        bulletData.PlayHitAnimationWhenHit = false;

        reachTheTarget = false;
        // The magnet target is picked once at launch. Without a magnet the bullet never homes.
        playerTarget = isUsingMagnet ? FindTarget() : null;

        isFlying = true;
        SetVelocity(transform.forward);

        // A pooled bullet may still hold the timer from its last flight. Without this cancel, the
        // old timer could return it early.
        CancelInvoke("ReturnBullet");
        Invoke("ReturnBullet", lifeTime);
    }

    void Update()
    {
        if (!isFlying)
        {
            return;
        }

        if (playerTarget != null && !reachTheTarget)
        {
            if (!IsAliveEnemy(playerTarget))
            {
                playerTarget = null;
            }
            else
            {
                Vector3 toTarget = playerTarget.transform.position - transform.position;
                // Height is ignored, so homing stays level and the reach check measures only
                // horizontal distance.
                toTarget.y = 0;
                if (toTarget.magnitude <= reachDistance)
                {
                    // Once within reachDistance it stops steering and keeps its last heading.
                    reachTheTarget = true;
                }
                else
                {
                    transform.rotation = Quaternion.LookRotation(toTarget);
                    SetVelocity(toTarget.normalized);
                }
            }
        }

        // With a Rigidbody the velocity moves the bullet. Only without one does it move itself
        // here.
        if (rb == null)
        {
            transform.position += transform.forward * speed * Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Hit(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        Hit(collision.collider);
    }

    private void Hit(Collider other)
    {
        // isFlying blocks a second return when a trigger and a collision, or two colliders, report
        // a hit after the first.
        if (!isFlying || other == null)
        {
            return;
        }

        CharacterControllerInMatch character = other.GetComponentInParent<CharacterControllerInMatch>();
        if (character != null)
        {
            // The shooter, its teammates and the dead let the bullet through.
            if (!IsAliveEnemy(character.gameObject))
            {
                return;
            }
            // The target may have no HitByPlayerBullet handler; DontRequireReceiver keeps that
            // from logging an error.
            character.gameObject.SendMessage("HitByPlayerBullet", bulletData, SendMessageOptions.DontRequireReceiver);
            ReturnBullet();
            return;
        }

        ZombieController zombie = other.GetComponentInParent<ZombieController>();
        if (zombie != null)
        {
            if (zombie.status.dead)
            {
                return;
            }
            zombie.gameObject.SendMessage("HitByPlayerBullet", bulletData, SendMessageOptions.DontRequireReceiver);
            ReturnBullet();
            return;
        }

        // Walls and other fixed scenery stop it; triggers, moving things (other bullets, drops) and the ground do not.
        if (other.isTrigger || other.attachedRigidbody != null || other.gameObject.tag == "Terrain")
        {
            return;
        }
        ReturnBullet();
    }

    public void ReturnBullet()
    {
        // Cancelling here keeps the lifetime timer from returning a bullet that is already back in
        // the pool.
        CancelInvoke("ReturnBullet");
        isFlying = false;
        playerTarget = null;
        reachTheTarget = false;
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
        }

        // A gun switched away while the bullet flew has taken its pool with it.
        if (gun != null)
        {
            gun.ReturnBullet(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void SetVelocity(Vector3 direction)
    {
        if (rb != null)
        {
            rb.velocity = direction * speed;
        }
    }

    private GameObject FindTarget()
    {
        GameObject closest = null;
        // Starting at magnetRange means only candidates strictly closer than the range count.
        float closestDistance = magnetRange;
        foreach (Collider col in Physics.OverlapSphere(transform.position, magnetRange))
        {
            GameObject candidate = CharacterOrZombie(col);
            if (candidate == null || !IsAliveEnemy(candidate))
            {
                continue;
            }
            float distance = Vector3.Distance(transform.position, candidate.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = candidate;
            }
        }
        return closest;
    }

    private static GameObject CharacterOrZombie(Collider col)
    {
        // Character is checked before zombie, so an object carrying both counts as a character.
        CharacterControllerInMatch character = col.GetComponentInParent<CharacterControllerInMatch>();
        if (character != null)
        {
            return character.gameObject;
        }
        ZombieController zombie = col.GetComponentInParent<ZombieController>();
        return zombie != null ? zombie.gameObject : null;
    }

    private bool IsAliveEnemy(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
        {
            return false;
        }

        CharacterControllerInMatch character = target.GetComponent<CharacterControllerInMatch>();
        if (character != null)
        {
            // A character with no data never counts as an enemy. Both the shooter's ID and its
            // whole team are excluded.
            return character.data != null
                && character.data.ID != bulletData.PlayerShotID
                && character.data.Team != bulletData.PlayerTeam
                && character.action != CharacterControllerInMatch.Actions.Dead;
        }

        ZombieController zombie = target.GetComponent<ZombieController>();
        return zombie != null && !zombie.status.dead;
    }
}
