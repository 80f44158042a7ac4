/*
 * Drives a computer-controlled character in a match through repeating timers started in Start:
 * CheckMove every 0.2 s, ScanEnemy every 2 s, CheckAttack every 0.4 s and CheckUsingItems every
 * 0.8 s, while Update only turns the body toward the aim point during an attack. ScanEnemy picks
 * the nearest living enemy of another team, may switch between gun and second weapon, then calls
 * GetGoToPosition. That method sets goToPosition to a random A* node reachable from the target, to
 * the target itself, or to a random spawn point. CheckMove hands goToPosition to the NavMeshAgent
 * and asks for a new one on arrival. The target and isStartAttack fields are shared state read by
 * the attack, rotation and item logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;

public class CharacterAIController : MonoBehaviour {
    private UnityEngine.AI.NavMeshAgent navMeshAgent;
    private CharacterControllerInMatch characterController;

    public GameObject target;

    /// <summary>
    /// Current attack distance, switched by ScanEnemy between rangeCanShoot (18) and
    /// rangeCanSecondWeaponAttack (3); Start begins with the gun range.
    /// </summary>
    public float rangeCanAttack; 
    private float rangeCanShoot = 18;
    private float rangeCanSecondWeaponAttack = 3;
    /// <summary>
    /// Radius of the overlap sphere ScanItemShowing searches for pickups.
    /// </summary>
    private float rangeCheckItemShowing = 15;

    public int currentMovementPositionIndex;

    /// <summary>
    /// isStartMove gates CheckMove; isStartAttack is true between StartAttack and EndAttack and
    /// controls facing, agent turning and which items may be used.
    /// </summary>
    public bool isStartMove, isStartAttack;
    public bool isStartABPath;
    public List<Vector3> postionsCanMoveTo = new List<Vector3>();

    public bool isStartScanEnemy;
    public Path path;
    public List<Vector3> movementPositions = new List<Vector3>();

    public Vector3 goToPosition;

    /// <summary>
    /// Repeat interval used when ScanEnemy is restarted right after the target dies.
    /// </summary>
    private float timeScanEnemy = 2.2f;
    private float timeCheckAttack = 0.3f;
    private float timeCheckUsingItem = 0.8f;
    private float timeCheckObstacleBetweenMeAndEnemy = 1.5f;
    private float timeCheckHitObstacle = 1.5f;

    /// <summary>
    /// Cleared on each weapon switch and set back by SetIsCanSwitchWeapon 5 to 10 seconds later,
    /// since the int Random.Range(5, 11) excludes 11.
    /// </summary>
    private bool isCanSwitchWeapon = true;

    //Move
    public bool canControl;
    /// <summary>
    /// Blocks a second bomb or rocket until SetIsUsingItemToFalse runs after the current one.
    /// </summary>
    public bool isUsingItem;

    /// <summary>
    /// Largest random offset on x and z added to the aim point, so with 2 each shot aims up to 2
    /// units off the target on each axis.
    /// </summary>
    public ObscuredFloat deflectionValue = 2;

    private PhotonView photonView;

    /// <summary>
    /// Aim point written by CheckAttack and read every frame by RotationController.
    /// </summary>
    private Vector3 targetPosition = Vector3.zero;

    private Path lastPath;

    /// <summary>
    /// Caches components and starts the AI timers; the staggered first delays keep the four loops
    /// from all firing on the same frame at start.
    /// </summary>
    void Start() {
        navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        characterController = GetComponent<CharacterControllerInMatch>();

        canControl = true;
        characterController.Idle();
        isStartMove = true;

        InvokeRepeating("CheckMove", 2f, 0.2f);
        InvokeRepeating("ScanEnemy", 1.5f, 2);
        InvokeRepeating("CheckAttack", 0.4f, 0.4f);
        InvokeRepeating("CheckUsingItems", 0.8f, 0.8f);

        // Bots start with the gun range until ScanEnemy switches weapons.
        rangeCanAttack = rangeCanShoot;

        // Agent speed is the character's MoveSpeed divided by 10, so MoveSpeed 50 gives 5 units
        // per second.
        navMeshAgent.speed = characterController.data.MoveSpeed / 10f;
    }

    void OnDestroy() {
        // Stops every repeating timer and pending Invoke so none fire on a destroyed object.
        CancelInvoke();

        StopAllCoroutines();
    }

    void Update() {
        if (MatchController.status == MatchController.Status.Started)
        {
            RotationController();
        }
    }

    private void NavMeshController() {
        if (characterController.action == CharacterControllerInMatch.Actions.Dead ||
            MatchController.status != MatchController.Status.Started ||
            characterController.status.SecondWeaponAttacking || characterController.status.Respawning || characterController.status.ThrowingItem || characterController.status.GettingHit ||
            characterController.lockedMove)
        {
            navMeshAgent.enabled = false;
            return;
        }

        navMeshAgent.enabled = true;

        navMeshAgent.SetDestination(goToPosition);
    }

    public void CheckMove() {
        // Only Ready blocks here; Over is handled below so the bot can be put to idle.
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning || MatchController.status == MatchController.Status.Ready) return;

        if (isStartMove) {
            // A zero destination means none has been chosen yet; the first ScanEnemy at 1.5 s sets
            // one.
            if (goToPosition == Vector3.zero) {
                return;
            }

            if (MatchController.status == MatchController.Status.Over)
            {
                if (navMeshAgent.enabled)
                {
                    navMeshAgent.enabled = false;
                }
                characterController.Idle();
                return;
            }
            if (characterController.action == CharacterControllerInMatch.Actions.Dead) {
                if (navMeshAgent.enabled) {
                    navMeshAgent.enabled = false;
                }
                return;
            }

            if (!navMeshAgent.enabled)
            {
                navMeshAgent.enabled = true;
            }

            // Within 0.7 units counts as arrived and a new destination is requested; for a gun
            // user it arrives later, once the path coroutine finishes.
            if (Vector3.Distance(gameObject.transform.position, goToPosition) <= 0.7f) {
                GetGoToPosition();
            } else {
                if (goToPosition != Vector3.zero) {
                    if (navMeshAgent.enabled) {
                        navMeshAgent.SetDestination(goToPosition);
                        // While attacking, the agent may not turn the body, so RotationController
                        // alone decides facing and the bot can strafe while aiming.
                        navMeshAgent.angularSpeed = isStartAttack ? 0 : 1000;
                    }

                    characterController.Move(Vector3.zero, false);
                } else {
                    characterController.Idle();
                }
            }
        }
    }

    /// <summary>
    /// Turns at most 7 radians per second toward targetPosition, about 0.117 radians per frame at
    /// 60 frames per second.
    /// </summary>
    public void RotationController() {
        if (isStartAttack) {
            Vector3 direction = targetPosition - transform.position;
            float rotateSpeed = 7 * Time.deltaTime;
            Vector3 forward = Vector3.RotateTowards(characterController.transform.forward, direction, rotateSpeed, 0.0f);
            characterController.Rotate(Quaternion.LookRotation(forward));
        }
    }

    public void CheckAttack() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning || MatchController.status != MatchController.Status.Started) return;

        if (target != null) {
            if (target.GetComponent<CharacterControllerInMatch>().action == CharacterControllerInMatch.Actions.Dead) {
                // When the target dies mid-attack the attack stops and ScanEnemy is restarted with
                // no delay, so a new target is chosen at once instead of up to 2 s later.
                if (characterController.status.GunShooting || isStartAttack) {
                    EndAttack();

                    CancelInvoke("ScanEnemy");
                    InvokeRepeating("ScanEnemy", 0, timeScanEnemy);
                }
                return;
            }

            var distance = Vector3.Distance(transform.position, target.transform.position);
            if (distance <= rangeCanAttack) {
                // Jitters the aim point; a target at (10, 0, 5) with offsets 1.5 and -0.5 gives
                // (8.5, 0, 5.5), since the offsets are subtracted.
                targetPosition = target.transform.position - new Vector3(Random.Range(-(float)deflectionValue, (float)deflectionValue), 0, Random.Range(-(float)deflectionValue, (float)deflectionValue));

                if (target.GetComponent<CharacterControllerInMatch>().action != CharacterControllerInMatch.Actions.Dead) {
                    StartAttack();
                } else {
                    EndAttack();
                }
            } else {
                EndAttack();
            }
        } else {
            EndAttack();
        }
    }

    private void StartAttack() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return;

        // Skips the call when already shooting and attacking, so the 0.4 s tick does not restart
        // an attack in progress.
        if (!(characterController.status.GunShooting && isStartAttack)) {
            isStartAttack = true;
            characterController.StartAttack();
        }
    }

    private void EndAttack() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return;

        // Acts only when something is active, so repeated calls with no target do nothing.
        if (characterController.status.GunShooting || isStartAttack) {
            isStartAttack = false;
            characterController.EndAttack();
        }
    }

    /// <summary>
    /// Items are tried in a fixed priority: health and shield end the tick when used, magnet and
    /// power-up fall through, then bomb, then rocket.
    /// </summary>
    private void CheckUsingItems() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning || MatchController.status != MatchController.Status.Started) return;

        if (characterController.action == CharacterControllerInMatch.Actions.Dead) {
            return;
        }

        // Find returns null for items the bag does not hold, which each check below tests first.
        var healthItemInBag = characterController.data.ItemsHaving.Find(item => item.ID == "Item_Health");
        var shieldItemInBag = characterController.data.ItemsHaving.Find(item => item.ID == "Item_Shield");
        var bombItemInBag = characterController.data.ItemsHaving.Find(item => item.ID == "Item_Bomb");
        var rocketItemInBag = characterController.data.ItemsHaving.Find(item => item.ID == "Item_Rocket");
        var magnetItemInBag = characterController.data.ItemsHaving.Find(item => item.ID == "Item_Magnet");

        //Use Health
        if (healthItemInBag != null && healthItemInBag.Quantity > 0 && characterController.data.CurrentHealth <= (int)characterController.data.MaxHealth * 0.5f) {
            // Reached only when health is at or below half of MaxHealth cast to int, e.g.
            // MaxHealth 150 gives a threshold of 75.
            characterController.GetHeal(-1f);

            healthItemInBag.Quantity -= 1;

            return;
        }

        //Use Shield
        if (shieldItemInBag != null && shieldItemInBag.Quantity > 0) {
            // The shield is raised only when a bullet is already within 3 units.
            var listColliders = Physics.OverlapSphere(transform.position, 3f);

            foreach (var col in listColliders) {
                // Bullets fired by this character itself do not count as a threat.
                if (col.gameObject.GetComponent<BulletController>() != null && col.gameObject.GetComponent<BulletController>().bulletData.PlayerShotID != characterController.data.ID) {
                    characterController.GetShield(-1f);

                    shieldItemInBag.Quantity -= 1;

                    return;
                }
            }
        }

        //Use Magnet
        if (magnetItemInBag != null && magnetItemInBag.Quantity > 0 && target != null && isStartAttack && !characterController.status.UsingMagnet) {
            // Used only while attacking a target and not already active; the tick goes on to the
            // remaining items.
            characterController.UseMagnet(-1f);

            magnetItemInBag.Quantity -= 1;
        }

        //Use PowerUp
        if (characterController.data.CurrentEnergy >= characterController.data.MaxEnergyToPowerUp && target != null) {
            // With full energy and a target, an active power-up ends the tick here, so no bomb or
            // rocket is used that tick.
            if (characterController.status.UsingPowerUp) return;
            characterController.PowerUp();
        }

        //Use bomb
        if (bombItemInBag != null && !isUsingItem && bombItemInBag.Quantity > 0) {
            // A bomb not yet held is held and thrown after 0.3 to 0.7 s; a bomb already held is
            // thrown at once.
            if (characterController.status.HoldingItem == false) {
                if (target == null || !isStartAttack) {
                    return;
                }

                // Set before the delay so later ticks do not start another bomb while this one
                // waits.
                isUsingItem = true;
                characterController.HoldItem("Item_Bomb");
                Extension.WaitAndDo(UnityEngine.Random.Range(0.3f, 0.7f), () => {
                    // If the target was lost during the delay the flag is cleared, the bomb stays
                    // held and a later tick takes the branch that throws it.
                    if (target == null) {
                        isUsingItem = false;
                        return;
                    }

                    characterController.ThrowItem(target.transform.position);

                    bombItemInBag.Quantity -= 1;

                    CancelInvoke("SetIsUsingItemToFalse");
                    // Any earlier pending reset is cancelled so the flag clears 2 to 3 s after
                    // this throw only.
                    Invoke("SetIsUsingItemToFalse", UnityEngine.Random.Range(2f, 3));
                }, this);
            } else {
                if (target == null) {
                    isUsingItem = false;
                    return;
                }

                characterController.ThrowItem(target.transform.position);

                bombItemInBag.Quantity -= 1;

                CancelInvoke("SetIsUsingItemToFalse");
                Invoke("SetIsUsingItemToFalse", UnityEngine.Random.Range(2f, 3));

                return;
            }
        }

        //Use rocket
        if (rocketItemInBag != null && !isUsingItem && rocketItemInBag.Quantity > 0)
        {
            if (target != null && isStartAttack)
            {
                // The enemy is marked as locked on before the rocket is fired at its ID; the flag
                // clears 1 to 2 s later.
                target.GetComponent<CharacterControllerInMatch>().LockedTarget("LockedTargetByRocket");

                isUsingItem = true;

                rocketItemInBag.Quantity -= 1;

                characterController.FireRocket(target.GetComponent<CharacterControllerInMatch>().data.ID);

                CancelInvoke("SetIsUsingItemToFalse");
                Invoke("SetIsUsingItemToFalse", UnityEngine.Random.Range(1f, 2f));
            }
        }
    }

    private void SetIsUsingItemToFalse() {
        isUsingItem = false;
    }

    /// <summary>
    /// Reports true only while attacking a target whose line from this character is blocked, and
    /// then also picks a new destination; the ray has no length limit.
    /// </summary>
    public bool CheckObstacleBetweenMeAndEnemy() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning || MatchController.status != MatchController.Status.Started) return false;

        if (target == null) {
            return false;
        }

        if (!isStartAttack) {
            return false;
        }

        Vector3 direction = target.transform.position - transform.position;
        RaycastHit hit;
        // The ray stops at the first collider it hits. Any non-trigger hit other than the enemy sends
        // the bot to a new position and reports an obstacle.
        if (Physics.Raycast(transform.position, direction, out hit)) {
            if (hit.collider.gameObject != target && hit.collider.gameObject.GetComponent<Collider>() != null && !hit.collider.gameObject.GetComponent<Collider>().isTrigger) {
                GetGoToPosition();

                return true;
            }
        }

        return false;
    }

    private void ScanEnemy() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning || MatchController.status != MatchController.Status.Started) return;

        CharacterControllerInMatch closestEnemy = null;
        // Large starting value so any enemy counts as closer; with no enemy it stays, which takes
        // the gun branch below.
        var closestDistance = 100000f;

        foreach (var player in MatchController.Instance.ListPlayer) {
            if (player.gameObject == null) {
                continue;
            }

            // Teammates and this character itself are skipped, as are dead players and destroyed
            // objects.
            if (player.data.Team == characterController.data.Team) {
                continue;
            }

            if (player.data.ID == characterController.data.ID) {
                continue;
            }

            if (player.action == CharacterControllerInMatch.Actions.Dead) {
                continue;
            }

            var distance = Vector3.Distance(transform.position, player.transform.position);

            if (closestDistance > distance) {
                closestDistance = distance;
                closestEnemy = player;
            }
        }

        // Within 3 units there is a 1 in 2 chance (0 or 1) of taking the second weapon; farther
        // away a 1 in 4 chance (0 to 3) of going back to the gun. Each switch locks switching for
        // 5 to 10 s and ends the attack, so the next CheckAttack starts again with the new range.
        if (isCanSwitchWeapon) {
            if (closestDistance <= 3) {
                var randomValueAttackTypeByWeapon = Random.Range(0, 2);

                if (randomValueAttackTypeByWeapon == 1) {
                    characterController.SetWeapon(GameContrants.WeaponTypes.SecondWeapon);

                    isCanSwitchWeapon = false;

                    rangeCanAttack = rangeCanSecondWeaponAttack;

                    CancelInvoke("SetIsCanSwitchWeapon");
                    Invoke("SetIsCanSwitchWeapon", Random.Range(5, 11));

                    rangeCanAttack = rangeCanSecondWeaponAttack;

                    EndAttack();
                }
            } else {
                var randomValueAttackTypeByProjectileWeapon = Random.Range(0, 4);
                if (randomValueAttackTypeByProjectileWeapon == 1) {
                    isCanSwitchWeapon = false;

                    characterController.SetWeapon(GameContrants.WeaponTypes.Gun);

                    CancelInvoke("SetIsCanSwitchWeapon");
                    Invoke("SetIsCanSwitchWeapon", Random.Range(5, 11));

                    rangeCanAttack = rangeCanShoot;

                    EndAttack();
                }
            }
        }

        // The target is cleared when no living enemy exists, which makes GetGoToPosition pick a
        // spawn point.
        if (closestEnemy != null) {
            target = closestEnemy.gameObject;
        } else {
            target = null;
        }

        // A new destination is chosen on every scan, so the bot repositions at least every 2 s
        // besides arrivals.
        GetGoToPosition();
    }

    private void SetIsCanSwitchWeapon() {
        isCanSwitchWeapon = true;
    }

    /// <summary>
    /// Finds the nearest object tagged "ItemShowInMatch" within 15 units and makes it the
    /// destination, returning whether one was found.
    /// </summary>
    public bool ScanItemShowing() {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return false;

        Collider[] hitColliders = Physics.OverlapSphere(transform.position, rangeCheckItemShowing);

        float closestDistance = 100000;
        GameObject itemFound = null;
        foreach (var hitCollider in hitColliders) {
            if (hitCollider.gameObject.tag == "ItemShowInMatch") {
                var distance = Vector3.Distance(hitCollider.gameObject.transform.position, transform.position);

                if (distance < closestDistance) {
                    closestDistance = distance;
                    itemFound = hitCollider.gameObject;
                }
            }
        }

        if (itemFound != null) {
            goToPosition = itemFound.transform.position;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Chooses by DefaultWeapon, not the weapon ScanEnemy last set. A gun user goes to a random
    /// node near the target, a second-weapon user runs straight at the target, and no target means
    /// a random spawn point. A dead target triggers ScanEnemy, which calls this again, and
    /// onComplete is not passed on in that case or in the second-weapon branch.
    /// </summary>
    public void GetGoToPosition(System.Action onComplete = null) {
        if (!canControl || characterController.action == CharacterControllerInMatch.Actions.Dead || characterController.status.Respawning) return;

        if (target != null) {
            if (target.GetComponent<CharacterControllerInMatch>().action == CharacterControllerInMatch.Actions.Dead) {
                ScanEnemy();
                return;
            }
            if (characterController.data.DefaultWeapon == GameContrants.WeaponTypes.Gun) {
                StartCoroutine(GetGoToPositionByPoint(target.transform.position, onComplete));
            } else if (characterController.data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon) {
                goToPosition = target.transform.position;
            }
        } else {
            GetRandomPosition(onComplete);
        }
    }

    public IEnumerator GetGoToPositionByPoint(Vector3 point, System.Action onComplete = null) {
        // The constant path collects all graph nodes reachable from the point within a cost of
        // 15000.
        ConstantPath constPath = ConstantPath.Construct(point, 15000);

        AstarPath.StartPath(constPath);

        lastPath = constPath;

        // Waits for the path calculation so allNodes is filled before it is read.
        yield return StartCoroutine(constPath.WaitForPath());

        List<GraphNode> nodes = constPath.allNodes;

        postionsCanMoveTo.Clear();

        // A random node becomes the destination, with its height replaced by the bot's own so the
        // arrival distance check is not thrown off by node height.
        goToPosition = (Vector3)nodes[Random.Range(0, nodes.Count)].position;
        goToPosition = new Vector3(goToPosition.x, transform.position.y, goToPosition.z);

        if (onComplete != null) onComplete();
    }

    private Vector3 GetRandomPosition(System.Action onComplete = null) {
        var randomPosition = Vector3.zero;

        // Classic and Zombie modes read their own spawn point lists; in any other mode x and z
        // stay at 0.
        if (Master.currentGameMode == Master.GameMode.Classic) {
            randomPosition = MatchController.Instance.listSpawnPoint[Random.Range(0, MatchController.Instance.listSpawnPoint.Count)];
        } else if (Master.currentGameMode == Master.GameMode.Zombie) {
            randomPosition = ZombieMatchController.Instance.listSpawnPoint[Random.Range(0, ZombieMatchController.Instance.listSpawnPoint.Count)];
        }

        this.goToPosition = randomPosition;
        goToPosition = new Vector3(goToPosition.x, transform.position.y, goToPosition.z);

        if (onComplete != null) onComplete();

        return randomPosition;
    }
}
