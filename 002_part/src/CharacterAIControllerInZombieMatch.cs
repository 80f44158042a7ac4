using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using UnityEngine;
using UnityEngine.AI;

// The AI ally of a team zombie match: it targets the nearest living zombie, moves to it or around it, attacks and uses items.
public class CharacterAIControllerInZombieMatch : MonoBehaviour
{
    private NavMeshAgent navMeshAgent;
    private CharacterControllerInMatch characterController;

    public GameObject target;

    /// <summary>
    /// Switches between rangeCanSecondWeaponAttack (3) and rangeCanShoot (15) as the weapon
    /// changes.
    /// </summary>
    public float rangeCanAttack;
    private float rangeCanShoot = 15;
    private float rangeCanSecondWeaponAttack = 3;
    private float minDistanceToKeepWithGun = 6;

    public bool isStartMove, isStartAttack;
    public bool canControl;
    public bool isUsingItem;

    public Vector3 goToPosition;

    // The largest random aim offset on each horizontal axis.
    public ObscuredFloat deflectionValue = 1;

    private float timeScanEnemy = 2f;
    private bool isCanSwitchWeapon = true;
    private Vector3 targetPosition = Vector3.zero;

    void Start()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        characterController = GetComponent<CharacterControllerInMatch>();

        canControl = true;
        characterController.Idle();
        isStartMove = true;

        // The first calls are staggered, so targeting (1.5 s) runs before movement (2 s) needs a
        // destination.
        InvokeRepeating("CheckMove", 2f, 0.2f);
        InvokeRepeating("ScanEnemy", 1.5f, timeScanEnemy);
        InvokeRepeating("CheckAttack", 0.4f, 0.4f);
        InvokeRepeating("CheckUsingItems", 0.8f, 0.8f);

        // Set from the starting weapon. SwitchWeapon changes it later.
        rangeCanAttack = characterController.data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon ? rangeCanSecondWeaponAttack : rangeCanShoot;

        // MoveSpeed is scaled down by ten. For example, 50 gives an agent speed of 5.
        navMeshAgent.speed = characterController.data.MoveSpeed / 10f;
    }

    void OnDestroy()
    {
        CancelInvoke();
        StopAllCoroutines();
    }

    void Update()
    {
        if (MatchController.status == MatchController.Status.Started)
        {
            RotationController();
        }
    }

    bool IsControllable()
    {
        // Every periodic action checks this, so a dead, respawning or paused ally does nothing.
        return canControl &&
               characterController.action != CharacterControllerInMatch.Actions.Dead &&
               !characterController.status.Respawning &&
               MatchController.status == MatchController.Status.Started;
    }

    static bool IsAlive(ZombieController zombie)
    {
        return zombie != null && !zombie.status.dead;
    }

    ZombieController TargetZombie()
    {
        if (target == null) return null;
        return target.GetComponent<ZombieController>();
    }

    public void CheckMove()
    {
        if (!IsControllable()) return;
        if (!isStartMove) return;

        // No destination yet: ScanEnemy sets one.
        if (goToPosition == Vector3.zero) return;

        if (!navMeshAgent.enabled)
        {
            navMeshAgent.enabled = true;
        }

        // Within 0.7 units counts as arrived: a new destination is picked and the ally idles until
        // the next check.
        if (Vector3.Distance(transform.position, goToPosition) <= 0.7f)
        {
            GetGoToPosition();
            characterController.Idle();
            return;
        }

        navMeshAgent.SetDestination(goToPosition);
        // While attacking, RotationController alone keeps the body aimed at the zombie.
        navMeshAgent.angularSpeed = isStartAttack ? 0 : 1000;
        characterController.Move(Vector3.zero, false);
    }

    public void RotationController()
    {
        if (!isStartAttack) return;

        Vector3 direction = targetPosition - transform.position;
        direction.y = 0;
        if (direction == Vector3.zero) return;

        // The turn limit is 7 radians per second, spread over frames by deltaTime.
        float rotateSpeed = 7 * Time.deltaTime;
        Vector3 forward = Vector3.RotateTowards(characterController.transform.forward, direction, rotateSpeed, 0.0f);
        characterController.Rotate(Quaternion.LookRotation(forward));
    }

    public void CheckAttack()
    {
        if (!IsControllable()) return;

        ZombieController zombie = TargetZombie();
        if (!IsAlive(zombie))
        {
            target = null;
            // The scan restarts only if an attack was running, so an idle ally without a target
            // does not keep resetting the scan timer.
            if (characterController.status.GunShooting || isStartAttack)
            {
                EndAttack();

                // The target died: look for the next one at once.
                CancelInvoke("ScanEnemy");
                InvokeRepeating("ScanEnemy", 0, timeScanEnemy);
            }
            return;
        }

        float distance = Vector3.Distance(transform.position, zombie.transform.position);
        // Zombies still spawning are never attacked.
        if (distance <= rangeCanAttack && !zombie.status.isSpawning)
        {
            // The aim is offset on x and z, each up to ±deflectionValue; a value of 1 misses the
            // centre by up to 1 unit on each axis.
            targetPosition = zombie.transform.position - new Vector3(Random.Range(-(float)deflectionValue, (float)deflectionValue), 0, Random.Range(-(float)deflectionValue, (float)deflectionValue));
            StartAttack();
        }
        else
        {
            EndAttack();
        }
    }

    private void StartAttack()
    {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return;

        // Repeated calls while already shooting do not restart the attack.
        if (!(characterController.status.GunShooting && isStartAttack))
        {
            isStartAttack = true;
            characterController.StartAttack();
        }
    }

    private void EndAttack()
    {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return;

        if (characterController.status.GunShooting || isStartAttack)
        {
            isStartAttack = false;
            characterController.EndAttack();
        }
    }

    // Targets the nearest living zombie, switches weapon by its distance now and then, and picks a new destination.
    private void ScanEnemy()
    {
        if (!IsControllable()) return;

        ZombieController closestZombie = null;
        // Starts far above any real distance, so the first living zombie is taken.
        float closestDistance = 100000f;

        foreach (ZombieController zombie in Singleton<ZombieMatchController>.Instance.listZombieAlive)
        {
            if (!IsAlive(zombie)) continue;

            float distance = Vector3.Distance(transform.position, zombie.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestZombie = zombie;
            }
        }

        if (isCanSwitchWeapon && closestZombie != null)
        {
            if (closestDistance <= rangeCanSecondWeaponAttack)
            {
                // A 1 in 2 chance to go melee when a zombie is within 3 units.
                if (characterController.data.DefaultWeapon != GameContrants.WeaponTypes.SecondWeapon && Random.Range(0, 2) == 1)
                {
                    SwitchWeapon(GameContrants.WeaponTypes.SecondWeapon, rangeCanSecondWeaponAttack);
                }
            }
            else if (characterController.data.DefaultWeapon != GameContrants.WeaponTypes.Gun && Random.Range(0, 4) == 1)
            {
                SwitchWeapon(GameContrants.WeaponTypes.Gun, rangeCanShoot);
            }
        }

        target = closestZombie != null ? closestZombie.gameObject : null;

        GetGoToPosition();
    }

    void SwitchWeapon(GameContrants.WeaponTypes weaponType, float range)
    {
        characterController.SetWeapon(weaponType);
        rangeCanAttack = range;
        isCanSwitchWeapon = false;

        CancelInvoke("SetIsCanSwitchWeapon");
        // The int overload gives a cooldown of 5 to 10 whole seconds.
        Invoke("SetIsCanSwitchWeapon", Random.Range(5, 11));

        // The next CheckAttack starts again with the new range.
        EndAttack();
    }

    private void SetIsCanSwitchWeapon()
    {
        isCanSwitchWeapon = true;
    }

    // With a gun: a walkable point within shooting range of the zombie, kept a little away from it. With a melee weapon:
    // the zombie itself. Without a target: a random spawn point.
    public void GetGoToPosition()
    {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return;

        ZombieController zombie = TargetZombie();
        if (IsAlive(zombie))
        {
            Vector3 zombiePosition = zombie.transform.position;
            if (characterController.data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
            {
                SetGoToPosition(zombiePosition);
            }
            else
            {
                // The radius is passed as an int scaled by 1000: (15 - 3) * 1000 = 12000.
                PathfindingController.Instance.GetPointsAtPosition(zombiePosition, (int)((rangeCanShoot - 3) * 1000), 10, (points) =>
                {
                    // The callback can arrive after the ally is destroyed; Unity's null check on
                    // this catches that.
                    if (this == null || points.Count == 0) return;
                    // Points at least 6 units from the zombie are preferred. If none are, any
                    // returned point is used.
                    List<Vector3> farEnough = points.Where(p => Vector3.Distance(p, zombiePosition) >= minDistanceToKeepWithGun).ToList();
                    if (farEnough.Count > 0) points = farEnough;
                    SetGoToPosition(points[Random.Range(0, points.Count)]);
                });
            }
        }
        else
        {
            List<Vector3> spawnPoints = Singleton<ZombieMatchController>.Instance.listSpawnPoint;
            if (spawnPoints.Count > 0)
            {
                SetGoToPosition(spawnPoints[Random.Range(0, spawnPoints.Count)]);
            }
        }
    }

    void SetGoToPosition(Vector3 position)
    {
        // The destination keeps the ally's current height.
        goToPosition = new Vector3(position.x, transform.position.y, position.z);
    }

    private void CheckUsingItems()
    {
        if (!IsControllable()) return;

        CharacterDataController.CharacterDataInMatch data = characterController.data;
        ZombieController zombie = TargetZombie();
        bool isFighting = IsAlive(zombie) && isStartAttack;

        // Power-up when the energy bar is full.
        if (data.MaxEnergyToPowerUp > 0 && data.CurrentEnergy >= data.MaxEnergyToPowerUp && isFighting && !characterController.status.UsingPowerUp)
        {
            characterController.PowerUp();
            return;
        }

        if (data.ItemsHaving == null) return;

        var healthItemInBag = data.ItemsHaving.Find(x => x.ID == "Item_Health");
        var shieldItemInBag = data.ItemsHaving.Find(x => x.ID == "Item_Shield");
        var bombItemInBag = data.ItemsHaving.Find(x => x.ID == "Item_Bomb");
        var rocketItemInBag = data.ItemsHaving.Find(x => x.ID == "Item_Rocket");
        var magnetItemInBag = data.ItemsHaving.Find(x => x.ID == "Item_Magnet");

        // Health below half.
        if (healthItemInBag != null && healthItemInBag.Quantity > 0 && data.CurrentHealth <= data.MaxHealth * 0.5f)
        {
            characterController.GetHeal(-1f);
            // The AI spends items from data.ItemsHaving itself.
            healthItemInBag.Quantity -= 1;
            return;
        }

        // Shield when a zombie within 3 units is attacking.
        if (shieldItemInBag != null && shieldItemInBag.Quantity > 0 && !characterController.status.UsingShield)
        {
            foreach (ZombieController attacker in Singleton<ZombieMatchController>.Instance.listZombieAlive)
            {
                if (IsAlive(attacker) && attacker.status.isAttacking && Vector3.Distance(transform.position, attacker.transform.position) <= 3f)
                {
                    characterController.GetShield(-1f);
                    shieldItemInBag.Quantity -= 1;
                    return;
                }
            }
        }

        // Using the magnet does not end this check, so a bomb or rocket may follow in the same
        // call.
        if (magnetItemInBag != null && magnetItemInBag.Quantity > 0 && isFighting && !characterController.status.UsingMagnet)
        {
            characterController.UseMagnet(-1f);
            magnetItemInBag.Quantity -= 1;
        }

        // isUsingItem holds off further bombs and rockets until its timer clears it.
        if (isUsingItem || !isFighting) return;

        if (bombItemInBag != null && bombItemInBag.Quantity > 0)
        {
            isUsingItem = true;
            Vector3 throwToPosition = zombie.transform.position;
            // The target position is captured now, in case the zombie dies before the throw.
            characterController.HoldItem("Item_Bomb");
            // Held for a moment, then thrown at the zombie, or where it last stood if it died meanwhile.
            Extension.WaitAndDo(Random.Range(0.3f, 0.7f), () =>
            {
                ZombieController bombTarget = TargetZombie();
                if (IsAlive(bombTarget))
                {
                    throwToPosition = bombTarget.transform.position;
                }

                characterController.ThrowItem(throwToPosition);
                // The bomb is counted as used at the throw, not when it is picked up.
                bombItemInBag.Quantity -= 1;

                CancelInvoke("SetIsUsingItemToFalse");
                Invoke("SetIsUsingItemToFalse", Random.Range(2f, 3f));
            }, this);
            return;
        }

        if (rocketItemInBag != null && rocketItemInBag.Quantity > 0)
        {
            isUsingItem = true;
            // The rocket is fired at the current target object, with a 1 to 2 second cooldown
            // afterwards.
            rocketItemInBag.Quantity -= 1;
            characterController.FireRocket(target);

            CancelInvoke("SetIsUsingItemToFalse");
            Invoke("SetIsUsingItemToFalse", Random.Range(1f, 2f));
        }
    }

    private void SetIsUsingItemToFalse()
    {
        isUsingItem = false;
    }
}
