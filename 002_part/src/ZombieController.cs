/*
 * Drives one networked match zombie: it finds the nearest living player, chases or wanders with a
 * NavMeshAgent, plays melee attacks, takes bullet damage and dies with rewards for the local
 * killer. Awake loads stat data and wires up child objects, the shared gameplay UI and
 * per-instance effect pools, then starts staggered repeating timers. GetTarget, CheckReachTarget,
 * MoveController, AttackController and LookAtTarget communicate only through currentTarget,
 * moveToPosition, action and the Status flags. Every animation goes through PlayAnimation, which
 * holds at most one pending completion callback, so a new animation cancels the previous one's
 * callback. Damage flows HitByPlayerBullet, GetHit, ChangeHealth, SetHealth and then Dead.
 */
using CodeStage.AntiCheat.ObscuredTypes;

using ExtensionPlugins;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Base zombie behaviour; the virtual On* hooks and virtual actions let subclasses add or replace
/// steps without touching the Unity message methods.
/// </summary>
public class ZombieController : MonoBehaviour
{
    #region Custom Call Back

    /// <summary>
    /// The single completion callback of the most recent PlayAnimation call; it is replaced or
    /// cleared on every call, so only the newest animation's callback can ever run.
    /// </summary>
    private System.Action onAnimationFinish;

    #endregion

    #region Class

    /// <summary>
    /// References found by child name during setup; most are required, and setup stops on the first
    /// one that is missing.
    /// </summary>
    [System.Serializable]
    public class AssignObjects
    {
        public GameObject main;
        public GameObject otherObjects;
        public GameObject model;
        public RectTransform ui;
        public GameObject listHealthBarRoot;
        public GameObject healthBarRoot;
        public Image healthBar;
        public Text healthIndex;
        public GameObject meleeAttackCollider;
        public GameObject healthLost;
        public GameObject healthLostRoot;
        public GameObject lockedTarget;
        public GameObject alertRoot;
    }

    /// <summary>
    /// Flags shared by the timer-driven controllers; gettingHit, dead, isSpawning and isJumping act
    /// as locks that make movement and animation methods return early.
    /// </summary>
    [System.Serializable]
    public class Status
    {
        public ObscuredBool isAttacking;
        public ObscuredBool isCanAttack = true;
        /// <summary>
        /// True while the current target is within attack range, or while an attack is still
        /// playing; AttackController needs it before it starts a swing.
        /// </summary>
        public ObscuredBool reachedTarget;
        public ObscuredBool gettingHit;
        public ObscuredBool dead;
        public ObscuredBool isSpawning;
        public ObscuredBool isSlowingMovement = false;
        public ObscuredBool isJumping = false;
    }

    /// <summary>
    /// Length and loop data read from the animator controller, used to time attack lockouts and
    /// animation completion callbacks.
    /// </summary>
    public class AnimationClipInfo
    {
        public string Name;
        public float Length;
        public bool IsLoop;
    }

    #endregion

    #region Enum

    /// <summary>
    /// Current high-level action; Idle and Run compare against it to skip replaying the animation
    /// they are already showing.
    /// </summary>
    public enum Action
    {
        Idle, Run, Walk, Crawl, Spawn, Roar, Attack, GetHit, Die
    }

    #endregion

    public ObscuredString zombieID = "Zombie_01";
    /// <summary>
    /// Replaced wholesale by SetDataByLevel, so any health adjustment must be applied again after
    /// each replacement.
    /// </summary>
    public ZombieDataController.ZombieData data;
    public ObscuredInt level;
    public AssignObjects assignObjects = new AssignObjects();
    public Animator animator;
    public NavMeshAgent navMeshAgent;
    public GameObject currentTarget;
    public Vector3 moveToPosition;
    /// <summary>
    /// Starts as Spawn because Spawn is triggered from setup before any other action runs.
    /// </summary>
    public Action action = Action.Spawn;
    public ObscuredBool lockedMove;
    public Status status = new Status();
    /// <summary>
    /// Name of the last state sent to the animator, compared in PlayAnimation to avoid restarting a
    /// looping animation.
    /// </summary>
    public ObscuredString currentAnimationName;

    public List<ObscuredString> listTargetName = new List<ObscuredString>() { "Player" };
    public Dictionary<string, AnimationClipInfo> listAnimationClipInfo = new Dictionary<string, AnimationClipInfo>();
    public List<string> listMeleeAttackAnimationName = new List<string>();

    /// <summary>
    /// When true, each hit plays GetHit and freezes movement until that animation finishes.
    /// </summary>
    public bool lockWhenGetHit = true;
    /// <summary>
    /// Set on every accepted hit, so at death it names the player whose damage was the killing
    /// blow.
    /// </summary>
    public ObscuredString lastHitByPlayerID;
    public int healthBarType = 1;

    public ObscuredBool adjustHealthByPlayerAmount = false;
    ObscuredFloat healthAdjustEachPlayer = 30;

    Vector3 realScale = new Vector3();
    AudioSource audioSource;
    /// <summary>
    /// Speed multiplier applied in every speed calculation; 1 is normal speed, and SlowMovement
    /// lowers it for a while.
    /// </summary>
    public float offerMoveSpeed = 1;

    /// <summary>
    /// Alert icons keyed by child GameObject name under AlertRoot; ShowAlert looks names up here.
    /// </summary>
    public Dictionary<string, GameObject> alerts = new Dictionary<string, GameObject>();

    /// <summary>
    /// Unity runs a started coroutine immediately up to its first yield, so all of AssigObjects'
    /// setup finishes inside Awake, before OnAwake and Start.
    /// </summary>
    void Awake()
    {
        status.isCanAttack = true;
        // The trailing true flag's meaning lives in ZombieDataController; SetDataByLevel later
        // replaces this data with level-specific data.
        data = ZombieDataController.Instance.GetZombieDataByID(zombieID, true);
        StartCoroutine(AssigObjects());
        OnAwake();
    }

    /// <summary>
    /// OnAwake
    /// </summary>
    public virtual void OnAwake() { }

    /// <summary>
    /// Wires the zombie together and starts its behaviour; the order matters because later steps
    /// use references found by earlier ones.
    /// </summary>
    IEnumerator AssigObjects()
    {
        #region Assig Objects

        assignObjects.main = gameObject.GetChildByName("Main");

        // Main is shrunk to zero scale so the model stays hidden until SetVisible runs 0.2 seconds
        // into the spawn animation.
        SetInvisible();

        assignObjects.otherObjects = gameObject.GetChildByName("OtherObjects");
        assignObjects.model = gameObject.GetChildByName("Model");

        assignObjects.otherObjects.SetActive(false);

        animator = GetComponent<Animator>();

        navMeshAgent = GetComponent<NavMeshAgent>();

        audioSource = GetComponent<AudioSource>();

        // Each zombie gets its own UI element from the match UI controller; OnLateUpdate keeps it
        // over the zombie, and Dead hands it back.
        assignObjects.ui = ZombieUIMatchController.Instance.AddUIGameplayElement(Resources.Load<GameObject>("ZombieUIGameplayElenemt"), gameObject).GetComponent<RectTransform>();

        assignObjects.listHealthBarRoot = assignObjects.ui.gameObject.GetChildByName("HealthBars");

        // Only the child named "HealthBar_" plus healthBarType is kept, and every other style is
        // hidden; with type 1 the kept child is HealthBar_1, and if none matches, healthBarRoot
        // stays null and the next line throws.
        foreach (Transform child in assignObjects.listHealthBarRoot.transform)
        {
            if (child.gameObject.name == "HealthBar_" + healthBarType)
            {
                assignObjects.healthBarRoot = child.gameObject;
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }

        assignObjects.healthBarRoot.SetActive(true);

        assignObjects.healthBar = assignObjects.healthBarRoot.GetChildByName("HealthBarForceground").GetComponent<Image>();
        if (assignObjects.healthBarRoot.GetChildByName("HealthIndex") != null)
        {
            assignObjects.healthIndex = assignObjects.healthBarRoot.GetChildByName("HealthIndex").GetComponent<Text>();
        }

        assignObjects.meleeAttackCollider = gameObject.GetChildByName("MeleeAttackCollider");
        assignObjects.meleeAttackCollider.SetActive(false);
        // Whatever enters the melee trigger while it is active is sent to AttackHitObject.
        assignObjects.meleeAttackCollider.GetComponent<DetectCollision>().onHit = AttackHitObject;

        assignObjects.healthLost = Resources.Load<GameObject>("HealthLost");

        assignObjects.healthLostRoot = assignObjects.ui.gameObject.GetChildByName("HealthLostRoot");

        assignObjects.lockedTarget = gameObject.GetChildByName("LockedTarget");

        assignObjects.alertRoot = assignObjects.ui.gameObject.GetChildByName("AlertRoot");

        assignObjects.lockedTarget.SetActive(false);

        assignObjects.ui.gameObject.SetActive(false);

        SetAllAlerts();

        // Clip info has to be loaded before Spawn, because PlayAnimation looks up the Spawn clip
        // length to time its callback.
        GetAnimationClipInfo();

        #endregion

        #region Adjust Health By Player Amount

        if (adjustHealthByPlayerAmount)
        {
            // Adds a percentage of the base maximum for every player beyond the first; with
            // maxPlayer 4, a 30 percent setting and MaxHealth 100, the result is 100 + 3 × 0.3 ×
            // 100 = 190.
            data.MaxHealth += ((int)ZombieMatchController.maxPlayer - 1) * (float)ZombieDataController.Instance.baseData.PercentHealthAdjustByPlayerAmount / 100f * data.MaxHealth;
            data.CurrentHealth = data.MaxHealth;
        }

        #endregion

        // The collider stays off during the spawn animation so the zombie can't be hit or collide
        // yet; Spawn's callback turns it back on.
        GetComponent<Collider>().enabled = false;

        Spawn(Vector3.zero);

        // MoveSpeed is stored at ten times agent units; MoveSpeed 35 with offerMoveSpeed 1 gives
        // an agent speed of 3.5.
        navMeshAgent.speed = (float)data.MoveSpeed * offerMoveSpeed / 10;


        // Targeting refreshes every 3 seconds, and the other loops start at staggered offsets so
        // they don't all run on the same frame.
        InvokeRepeating("GetTarget", 0, 3);
        InvokeRepeating("CheckReachTarget", 0.23f, 0.3f);
        InvokeRepeating("MoveController", 0.2f, 0.2f);
        InvokeRepeating("AttackController", 0.15f, 0.15f);
        InvokeRepeating("LookAtTarget", 0.05f, 0.05f);

        assignObjects.meleeAttackCollider.SetActive(false);

        assignObjects.healthBar.transform.parent.gameObject.SetActive(false);

        // Pool keys are prefixed with this instance's ID, so each zombie owns separate blood
        // pools; GetHit must build the same keys to fetch from them.
        Extension.Instance.CreateGameObjectPool(gameObject.GetInstanceID() + "Eff_BloodExplosion_1", "Eff_BloodExplosion_1", 10, gameObject, transform.position + new Vector3(0, 1, 0), 2);
        Extension.Instance.CreateGameObjectPool(gameObject.GetInstanceID() + "Eff_BloodPuddle", "Eff_BloodPuddle", 10, gameObject, transform.position + new Vector3(0, 0.2f, 0), 3);

        yield return null;
    }

    /// <summary>
    /// Replaces data with the stats for the given level and reapplies the player-count health boost
    /// to the fresh data, so calling it more than once doesn't stack the boost.
    /// </summary>
    public void SetDataByLevel(int level)
    {
        this.level = level;
        data = ZombieDataController.Instance.GetZombieDataWithLevel(zombieID, level);

        #region Adjust Health By Player Amount

        if (adjustHealthByPlayerAmount)
        {
            data.MaxHealth += ((int)ZombieMatchController.maxPlayer - 1) * (float)ZombieDataController.Instance.baseData.PercentHealthAdjustByPlayerAmount / 100f * data.MaxHealth;
            data.CurrentHealth = data.MaxHealth;
        }

        #endregion

    }

    /// <summary>
    /// Rebuilds the alert map from AlertRoot's children and hides each one; two children with the
    /// same name would make Dictionary.Add throw.
    /// </summary>
    void SetAllAlerts()
    {
        alerts.Clear();
        foreach (Transform child in assignObjects.alertRoot.transform)
        {
            alerts.Add(child.gameObject.name, child.gameObject);
            child.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        OnUpdate();
    }

    void LateUpdate()
    {
        OnLateUpdate();
    }

    public virtual void OnStart() { }
    public virtual void OnUpdate() { }
    /// <summary>
    /// Keeps the UI element over the zombie's on-screen position while it is visible.
    /// </summary>
    public virtual void OnLateUpdate()
    {
        if (assignObjects.ui == null) return;
        if (!assignObjects.ui.gameObject.activeSelf) return;

        // Viewport coordinates run 0 to 1; scaling by the UI root size and subtracting half gives
        // an offset from the root's centre, so with a 1920×1080 root, viewport (0.5, 0.5) maps to
        // (0, 0) and (1, 1) maps to (960, 540).
        Vector2 viewPortPosition = Camera.main.WorldToViewportPoint(gameObject.transform.position);
        Vector2 worldObject_ScreenPosition = new Vector2(
        ((viewPortPosition.x * ZombieUIMatchController.Instance.assignObjects.uiRoot.sizeDelta.x) - (ZombieUIMatchController.Instance.assignObjects.uiRoot.sizeDelta.x * 0.5f)),
        ((viewPortPosition.y * ZombieUIMatchController.Instance.assignObjects.uiRoot.sizeDelta.y) - (ZombieUIMatchController.Instance.assignObjects.uiRoot.sizeDelta.y * 0.5f)));

        assignObjects.ui.anchoredPosition = worldObject_ScreenPosition;

        // Hides the UI once the match is over; the element is only repositioned while it is
        // active.
        if (MatchController.status == MatchController.Status.Over)
        {
            assignObjects.ui.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Stops the repeating controllers and pending Invokes so none of them runs against a
        // destroyed object.
        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Get or Update Target
    /// </summary>
    public virtual void GetTarget()
    {
        // Picks the nearest living player by straight-line distance and ignores dead ones.
        if (status.dead) return;

        if (MatchController.status != MatchController.Status.Started) return;

        GameObject player = null;
        float minDistance = 100000000;
        foreach (CharacterControllerInMatch candidate in ZombieMatchController.Instance.listPlayer)
        {
            if (candidate.action == CharacterControllerInMatch.Actions.Dead) continue;

            float distance = Vector3.Distance(transform.position, candidate.transform.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                player = candidate.gameObject;
            }
        }

        if (player == null)
        {
            // With no living player, a random spawn point becomes a wander destination;
            // listSpawnPoint must hold at least one point.
            moveToPosition = ZombieMatchController.Instance.listSpawnPoint[Random.Range(0, ZombieMatchController.Instance.listSpawnPoint.Count)];
            status.reachedTarget = false;
            currentTarget = null;
        }
        else
        {
            moveToPosition = player.transform.position;
            currentTarget = player;
        }
    }

    /// <summary>
    /// Check if reach the determined target
    /// </summary>
    public virtual void CheckReachTarget()
    {
        // Updates reachedTarget, or picks a new wander point when the zombie has no target.
        if (status.dead) return;
        if (MatchController.status != MatchController.Status.Started) return;

        if (currentTarget != null)
        {
            // A target that died since the last GetTarget is dropped, and a new one is chosen
            // straight away rather than waiting up to 3 seconds.
            if (currentTarget.GetComponent<CharacterControllerInMatch>().action == CharacterControllerInMatch.Actions.Dead)
            {
                currentTarget = null;
                GetTarget();
                return;
            }

            float distance = Vector3.Distance(transform.position, currentTarget.transform.position);
            if (distance <= data.MaxAttackRange)
            {
                status.reachedTarget = true;
            }
            else
            {
                // Outside range, reachedTarget stays true while an attack is still playing, so
                // MoveController doesn't start running in the middle of a swing.
                if (!status.isAttacking)
                {
                    status.reachedTarget = false;
                }
                else
                {
                    status.reachedTarget = true;
                }
            }
        }
        else
        {
            float wanderPointDistance = Vector3.Distance(transform.position, moveToPosition);

            // Within 0.8 units of the wander point, the zombie picks another one, so it keeps
            // roaming between spawn points.
            if (wanderPointDistance <= 0.8f)
            {
                moveToPosition = ZombieMatchController.Instance.listSpawnPoint[Random.Range(0, ZombieMatchController.Instance.listSpawnPoint.Count)];
            }
        }
    }

    /// <summary>
    /// The zombie play spawn animation, usually use for the start of match to look cooler
    /// </summary>
    /// <param name="position"></param>
    public virtual void Spawn(Vector3 position, System.Action onComplete = null)
    {
        // The position argument is not read; Spawn only plays the animation at the current
        // transform.
        action = Action.Spawn;

        status.isSpawning = true;

        // ignoreIfPlayingThisAnimation is false so Spawn always restarts from frame zero;
        // isSpawning is cleared before Idle is called because Idle returns early while it is set.
        PlayAnimation("Spawn", 0.0001f, 0, delegate
        {
            status.isSpawning = false;
            GetComponent<Collider>().enabled = true;
            assignObjects.otherObjects.SetActive(true);
            Idle();
            if (onComplete != null)
            {
                onComplete();
            }
        }, false);

        Invoke("SetVisible", 0.2f);
    }

    void SetVisible()
    {
        int scale = 1;
        assignObjects.main.transform.localScale = new Vector3(scale, scale, scale);
    }

    void SetInvisible()
    {
        int scale = 0;
        assignObjects.main.transform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Control the move action of zombie
    /// </summary>
    public virtual void MoveController()
    {
        // Runs every 0.2 seconds and chooses between chasing, wandering and idling from the state
        // set by the other controllers.
        if (status.gettingHit) return;
        if (status.dead) return;
        if (status.isSpawning) return;
        if (status.isJumping) return;

        if (MatchController.status != MatchController.Status.Started)
        {
            Idle();
            return;
        }

        if (currentTarget != null)
        {
            if (status.reachedTarget == false)
            {
                Run();
                // The agent may have been disabled by Idle, an attack or a hit; Run normally
                // re-enables it, but a hit can leave it off.
                if(navMeshAgent.enabled)
                     navMeshAgent.SetDestination(currentTarget.transform.position);
            }
            else
            {
                // Within reach, the zombie stands still between swings but is not interrupted
                // while attacking.
                if (action != Action.Attack)
                {
                    Idle();
                }
            }
        }
        else
        {
            if (!status.isAttacking)
            {
                Run();
                if(navMeshAgent.enabled)
                     navMeshAgent.SetDestination(moveToPosition);
            }
        }
    }

    /// <summary>
    /// Control the attack action of zombie, when the zombie reach the target, the controller will check then execute the animation
    /// </summary>
    public virtual void AttackController()
    {
        if (status.dead) return;
        if (status.isSpawning) return;
        if (MatchController.status != MatchController.Status.Started) return;

        // isCanAttack is the cooldown gate; it is cleared here and restored by EnableCanAttack.
        if (status.reachedTarget && status.isCanAttack)
        {
            GetTarget();

            if (currentTarget != null)
            {
                if (currentTarget.GetComponent<CharacterControllerInMatch>().action == CharacterControllerInMatch.Actions.Dead)
                {
                    GetTarget();
                    return;
                }
            }

            if (!status.isAttacking && !status.gettingHit && !status.dead)
            {
                // Disabling the agent stops its movement, and LookAtTarget only rotates the zombie
                // while the agent is off.
                navMeshAgent.enabled = false;
                LookAtTarget();
                action = Action.Attack;
                status.isAttacking = true;
                status.isCanAttack = false;

                string animationName = Attack();

                CancelInvoke("DisableIsAttacking");
                // isAttacking stays set for the chosen clip's length; the animator state and the
                // clip must share a name for this lookup to succeed.
                Invoke("DisableIsAttacking", (listAnimationClipInfo[animationName].Length));

                // Cooldown in seconds falls as AttackSpeed rises: AttackSpeed 70 gives (100 − 70)
                // / 10 = 3 seconds, and 90 gives 1 second.
                float delay = ((100 - data.AttackSpeed) / 10f);
                CancelInvoke("EnableCanAttack");
                Invoke("EnableCanAttack", delay);
            }
        }
    }

    /// <summary>
    /// Choose random attack animation execute
    /// </summary>
    /// <returns></returns>
    public virtual string Attack()
    {
        // Defaults to "Attack1" when no melee animation names are listed; otherwise picks one at
        // random, since Random.Range with ints excludes the upper bound.
        string animationName = "Attack1";
        if (listMeleeAttackAnimationName.Count > 0)
        {
            animationName = listMeleeAttackAnimationName[Random.Range(0, listMeleeAttackAnimationName.Count)];
        }

        PlayAnimation(animationName, 0.1f, 0, delegate
        {
            Idle();
        }, false);

        return animationName;
    }

    /// <summary>
    /// Enable the hit determine
    /// </summary>
    public void EnableMeleeAttackCollider()
    {
        // Opens the hit window for 0.4 seconds; any player touched in that time is damaged through
        // AttackHitObject.
        assignObjects.meleeAttackCollider.SetActive(true);
        Extension.WaitAndDo(0.4f, delegate { assignObjects.meleeAttackCollider.SetActive(false); }, this, false);
    }

    public void EnableMeleeAttackColliderWithoutAutoDisable()
    {
        assignObjects.meleeAttackCollider.SetActive(true);
    }

    public void DisableMeleeAttackCollider()
    {
        assignObjects.meleeAttackCollider.SetActive(false);
    }

    public void EnableCanAttack()
    {
        status.isCanAttack = true;
    }

    public void DisableIsAttacking()
    {
        status.isAttacking = false;
    }

    /// <summary>
    /// Update the health bar fill
    /// </summary>
    public virtual void HealthController()
    {
        if (MatchController.status != MatchController.Status.Started) return;
        // Fill is the ratio of current to maximum health, for example 45 of 90 gives 0.5.
        assignObjects.healthBar.fillAmount = (float)data.CurrentHealth / (float)data.MaxHealth;
    }

    public virtual void Idle()
    {
        if (status.gettingHit) return;
        if (status.dead) return;
        if (status.isSpawning) return;
        if (action == Action.Idle) return;

        // Disabling the agent makes the zombie stop where it is instead of sliding toward its last
        // destination.
        navMeshAgent.enabled = false;

        PlayAnimation("Idle", 0.3f, 0, null, true);

        action = Action.Idle;
    }

    public virtual void Run()
    {
        if (status.gettingHit) return;
        if (status.dead) return;
        if (status.isSpawning) return;
        if (status.isJumping) return;
        if (action == Action.Run) return;

        // lockedMove and any match state other than Started force Idle instead.
        if (lockedMove || MatchController.status != MatchController.Status.Started)
        {
            Idle();
            return;
        }

        if (!status.isJumping)
        {
            if (navMeshAgent.enabled == false)
            {
                navMeshAgent.enabled = true;
            }
        }

        // Speed is recomputed on every Run so that a slow applied by SlowMovement still holds
        // after the agent is re-enabled.
        navMeshAgent.speed = (float)data.MoveSpeed * offerMoveSpeed / 10;

        PlayAnimation("Run", 0.2f, 0, null, true);

        action = Action.Run;
    }

    public virtual void Walk()
    {
        if (status.gettingHit) return;
        if (status.dead) return;
        if (status.isSpawning) return;

        if (lockedMove || MatchController.status != MatchController.Status.Started)
        {
            Idle();
            return;
        }

        navMeshAgent.enabled = true;

        // Divides by 20 instead of 10, so walking is half the running speed.
        navMeshAgent.speed = (float)data.MoveSpeed * offerMoveSpeed / 20;

        PlayAnimation("Walk", 0.2f, 0, null, true);

        action = Action.Walk;
    }

    /// <summary>
    /// Get Dead state
    /// </summary>
    public virtual void Dead()
    {
        // The early returns mean a zombie can't die while spawning or outside a started match,
        // even at zero health.
        if (status.dead) return;
        if (status.isSpawning) return;
        if (MatchController.status != MatchController.Status.Started) return;


        HideAllAlerts();
        GetComponent<MapMarker>().hide();

        status.dead = true;

        // PlayAnimation clears any pending completion callback, so a GetHit callback that is still
        // waiting is dropped and the corpse is never returned to Idle.
        PlayAnimation("Die", 0.1f, 0, null, true);

        GetComponent<Collider>().enabled = false;

        assignObjects.otherObjects.SetActive(false);

        navMeshAgent.enabled = false;

        // The corpse lies for 3 seconds, is moved by SimpleMove for the next stretch, and is
        // destroyed 2 seconds after that.
        Extension.WaitAndDo(3, delegate
        {
            SimpleMove.Move(gameObject, 1.7f, new Vector3(0, -1, 0));
            Extension.WaitAndDo(2, delegate { Destroy(gameObject); }, this, false);
        }, this, false);

        #region Drop gold and give EXP to the local killer
        // Gold and EXP are given only on the client whose player landed the final hit, since
        // lastHitByPlayerID is set on each hit before health drops.
        if (ZombieMatchController.Instance.GetPlayerByID(lastHitByPlayerID).isMine)
        {
            DropGold(transform.position);

            float exp = RewardDataController.Instance.GetEXPKilledZombie(data.EXP, level);

            RewardDataController.Instance.EarnEXP(exp);
        }

        #endregion

        // Picks snd_zombie_1, _2 or _3, because the integer Random.Range excludes 4.
        PlaySound("snd_zombie_" + Random.Range(1, 4), 2);

        ZombieUIMatchController.Instance.RemoveUIGameplayElement(assignObjects.ui.gameObject);

        ZombieMatchController.Instance.listZombieAlive.Remove(this);
    }

    /// <summary>
    /// Deal damge to player who this zombie is colliding
    /// </summary>
    /// <param name="player"></param>
    public virtual void HitPlayer(GameObject player)
    {
        // Only objects with a CharacterControllerInMatch take the zombie's Damage, tagged with its
        // data ID.
        if (player.GetComponent<CharacterControllerInMatch>() != null)
        {
            player.GetComponent<CharacterControllerInMatch>().GetHit(data.Damage, data.ID, false);
        }
    }

    /// <summary>
    /// Control the get damage
    /// </summary>
    /// <param name="damage"></param>
    public virtual void GetHit(float damage, string hitByPlayerID, bool playGetHitAnimation = true)
    {
        if (action == Action.Die) return;

        if (status.dead) return;
        if (status.isSpawning) return;
        if (MatchController.status != MatchController.Status.Started) return;

        lastHitByPlayerID = hitByPlayerID;
        // Armor cuts damage by Armor/500 of itself: Armor 50 turns 100 damage into 100 − 100 × 0.1
        // = 90.
        damage -= damage * (((float)data.Armor / 10f) / 50f);

        CharacterControllerInMatch player = ZombieMatchController.Instance.GetPlayerByID(hitByPlayerID);
        // The hitter's score gains the damage after armor, truncated to an int, before the player
        // list UI is refreshed.
        player.data.Stats.Score += (int)damage;
        ZombieUIMatchController.Instance.SetListPlayer();

        // The floating damage number appears only for the local player's own hits.
        if (player.isMine)
        {
            GameObject healthLost = Instantiate(assignObjects.healthLost, assignObjects.healthLostRoot.transform);
            healthLost.GetComponentInChildren<Text>(true).text = "-" + (int)damage;

            // Picks HealthLostZombie_1 or _2 at random; the upper bound 3 is exclusive.
            healthLost.GetComponent<Animation>().clip = healthLost.GetComponent<Animation>().GetClip("HealthLostZombie_" + Random.Range(1, 3));
            healthLost.GetComponent<Animation>().Play();

            Destroy(healthLost, 2);
        }

        Extension.Instance.GetGameObjectInPool(gameObject.GetInstanceID() + "Eff_BloodExplosion_1", 0.7f, true, null);
        GameObject bloodPuddle = Extension.Instance.GetGameObjectInPool(gameObject.GetInstanceID() + "Eff_BloodPuddle", 1, true, null);
        if (bloodPuddle != null)
        {
            // The puddle is unparented for a second so it stays where it landed instead of
            // following the zombie, then reparented so it stays under the zombie for pool reuse.
            bloodPuddle.transform.parent = null;
            Extension.WaitAndDo(1, delegate { bloodPuddle.transform.parent = gameObject.transform; }, this, false);
        }

        if (lockWhenGetHit)
        {
            // gettingHit blocks MoveController, Idle and Run until the GetHit callback clears it
            // and re-enables the agent.
            status.gettingHit = true;
            navMeshAgent.enabled = false;

            action = Action.GetHit;

            PlayAnimation("GetHit", 0.1f, 0, delegate
            {
                status.gettingHit = false;
                navMeshAgent.enabled = true;
                Idle();
            }, false);
        }

        // Health is changed last, so a killing blow reaches Dead after the GetHit animation has
        // been queued, and Die then replaces it.
        ChangeHealth(-damage);
    }

    public virtual void ChangeHealth(float healthChanged)
    {
        data.CurrentHealth += healthChanged;
        SetHealth();

        // Each change restarts the 4-second timer, so the bar hides 4 seconds after the last hit
        // or heal.
        CancelInvoke("HideHealthBar");
        Invoke("HideHealthBar", 4f);
    }

    void HideHealthBar()
    {
        if (assignObjects.ui != null)
        {
            assignObjects.ui.gameObject.SetActive(false);
            assignObjects.healthBarRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the UI, updates the bar and text, and triggers death once health reaches zero or
    /// below.
    /// </summary>
    public virtual void SetHealth()
    {
        assignObjects.ui.gameObject.SetActive(true);
        assignObjects.healthBarRoot.SetActive(true);

        // The fill bar shows only when the zombie is damaged but alive; at full health or at zero
        // and below its parent is hidden.
        if (data.CurrentHealth > 0 && data.CurrentHealth < data.MaxHealth)
        {
            assignObjects.healthBar.transform.parent.gameObject.SetActive(true);
            assignObjects.healthBar.fillAmount = (float)data.CurrentHealth / (float)data.MaxHealth;
        }
        else
        {
            assignObjects.healthBar.transform.parent.gameObject.SetActive(false);
        }

        if (assignObjects.healthIndex != null)
        {
            // Current health is truncated to an int for display, for example 42.7 of 100 shows as
            // "42/100".
            assignObjects.healthIndex.text = (int)data.CurrentHealth + "/" + data.MaxHealth;
        }

        if (data.CurrentHealth <= 0)
        {
            Dead();
        }
    }

    /// <summary>
    /// Collider bullet for calculate ammount of health to sub
    /// </summary>
    /// <param name="bulletDataObj"></param>
    public virtual void HitByPlayerBullet(object bulletDataObj)
    {
        if (status.dead) return;
        if (status.isSpawning) return;
        if (MatchController.status != MatchController.Status.Started) return;

        // The argument must be a BulletDataController.BulletData; any other type makes this cast
        // throw.
        BulletDataController.BulletData bulletData = (BulletDataController.BulletData)bulletDataObj;

        float hitDamge = bulletData.Damage;

        //Calculate critical
        if (bulletData.RandomNumberForCritical <= bulletData.Critical)
        {
            hitDamge = hitDamge * 2;
        }

        //DeCalculate dodge
        float dodgeChance = (100 - bulletData.Accuracy) + data.Dodge;
        if (bulletData.RandomNumberForDodge <= dodgeChance)
        {
            hitDamge = hitDamge * 0.5f;
        }

        GetHit(hitDamge, bulletData.PlayerShotID, true);
    }

    /// <summary>
    /// Drop gold on deat for player to collect
    /// </summary>
    /// <param name="position"></param>
    public virtual void DropGold(Vector3 position)
    {
        // Picks one entry of the GoldDrop array at random and drops it 4 units above the given
        // position.
        int gold = (int)data.GoldDrop[Random.Range(0, data.GoldDrop.Length)];
        GoldDropController.DropGold(position + new Vector3(0,4,0), gold);
    }

    public virtual void LookAtTarget()
    {
        if (MatchController.status != MatchController.Status.Started) return;

        // Only rotates while the agent is disabled, that is while idle or attacking, since the
        // agent steers the zombie while it moves.
        if (navMeshAgent.enabled) return;
        if (status.dead) return;
        if (currentTarget != null)
        {
            Vector3 lookDirection;
            Vector3 fixedTargetPosition = currentTarget.transform.position;
            // The target's height is replaced with the zombie's own, so the rotation is yaw only
            // and the zombie never tilts.
            fixedTargetPosition = new Vector3(fixedTargetPosition.x, transform.position.y, currentTarget.transform.position.z);
            lookDirection = (fixedTargetPosition - transform.position).normalized;

            // A zero direction, with the target directly above or below, leaves the rotation
            // unchanged.
            if (lookDirection != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(lookDirection);
            }
        }
    }

    /// <summary>
    /// When the attack have been active, the hit objects will be return here if it has collider
    /// </summary>
    /// <param name="col"></param>
    public virtual void AttackHitObject(GameObject col)
    {
        // Only objects tagged "Player" take damage; other colliders in the melee trigger are
        // ignored.
        if (col.tag == "Player")
        {
            HitPlayer(col);
        }
    }

    /// <summary>
    /// Get healed
    /// </summary>
    /// <param name="percentHeal"></param>
    public virtual void GetHeal(float percentHeal)
    {
        // Heals a percentage of maximum health, clamped to the maximum: 25 percent of 200 gives
        // 50.
        float healValue = (percentHeal / 100) * data.MaxHealth;
        EffectController.CreateEffect("Eff_Heal", Vector3.zero, gameObject, 1f, 2f);
        PlaySound("snd_heal", 1.5f);

        data.CurrentHealth += healValue;
        if (data.CurrentHealth > data.MaxHealth)
        {
            data.CurrentHealth = data.MaxHealth;
        }
        SetHealth();
    }

    /// <summary>
    /// Play Sound
    /// </summary>
    /// <param name="soundName"></param>
    /// <param name="volume"></param>
    public virtual void PlaySound(string soundName, float volume = 1)
    {
        // A single AudioSource is shared, so each new sound cuts off the one playing; clips load
        // from Resources under Audio/Sounds.
        audioSource.volume = volume;
        audioSource.clip = Resources.Load<AudioClip>("Audio/Sounds/" + soundName);
        audioSource.Play();
    }

    /// <summary>
    /// Plays the lock sound, then the countdown sound one second later, shows the lock marker and,
    /// when a name is given, that alert icon.
    /// </summary>
    public virtual void LockedTarget(string alertIconName = "")
    {
        PlaySound("snd_lockedTarget", 1.5f);
        Extension.WaitAndDo(1, delegate
        {
            PlaySound("snd_countdownTarget", 0.6f);
        }, this, true);

        assignObjects.lockedTarget.SetActive(true);
        assignObjects.lockedTarget.GetComponent<Animator>().Play("ScaleShow");

        assignObjects.alertRoot.SetActive(true);

        if (alertIconName != string.Empty)
        {
            ShowAlert(alertIconName);
        }
    }

    /// <summary>
    /// Hides the lock marker and, when a name is given, hides that alert icon again.
    /// </summary>
    public virtual void UnlockedTarget(string alertIconName = "")
    {
        assignObjects.lockedTarget.SetActive(false);

        if (alertIconName != string.Empty)
        {
            ShowAlert(alertIconName, false);
        }
    }

    public virtual void ShowAlert(string alertName, bool isShow = true)
    {
        // Re-activates AlertRoot even when hiding an icon; an unknown name throws
        // KeyNotFoundException from the dictionary.
        if (assignObjects.alertRoot == null) return;
        assignObjects.alertRoot.SetActive(true);
        alerts[alertName].SetActive(isShow);
    }

    public virtual void HideAllAlerts()
    {
        foreach (var alert in alerts.Values)
        {
            alert.SetActive(false);
        }
    }

    /// <summary>
    /// percentSlow is the share of normal speed kept, not the share removed: 40 gives
    /// offerMoveSpeed 0.4, so MoveSpeed 35 gives an agent speed of 1.4. A second call replaces the
    /// multiplier and restarts the timer.
    /// </summary>
    public virtual void SlowMovement(float percentSlow, float time)
    {
        offerMoveSpeed = percentSlow / 100;
        navMeshAgent.speed = (float)data.MoveSpeed * offerMoveSpeed / 10;

        CancelInvoke("ToNormalMoveSpeed");
        Invoke("ToNormalMoveSpeed", time);

        ShowAlert("SlowMovementAlert");

        status.isSlowingMovement = true;
    }

    /// <summary>
    /// Restores the normal multiplier and speed and hides the slow alert.
    /// </summary>
    void ToNormalMoveSpeed()
    {
        offerMoveSpeed = 1;
        navMeshAgent.speed = (float)data.MoveSpeed * offerMoveSpeed / 10;

        ShowAlert("SlowMovementAlert", false);

        status.isSlowingMovement = false;
    }


    public void PlayAnimation(string animationName, float normalizedTransitionTime = 0.1f, int layer = 0, System.Action onComplete = null, bool ignoreIfPlayingThisAnimation = true)
    {
        // Any pending completion callback is cancelled first, even if the same animation is then
        // skipped below.
        CancelInvoke("OnAnimationFinish");

        // The cross-fade path is for looping states and does nothing if that state is already
        // current; the other path always restarts the state from time zero.
        if (ignoreIfPlayingThisAnimation)
        {
            if (currentAnimationName == animationName) return;

            currentAnimationName = animationName;
            animator.CrossFade(animationName, normalizedTransitionTime, layer);
        }
        else
        {
            currentAnimationName = animationName;
            animator.Play(animationName, 0, 0);
        }

        onAnimationFinish = onComplete;

        if (onAnimationFinish != null)
        {
            // The callback fires after the clip length plus the transition value: a 1.2-second
            // clip with 0.1 fires at 1.3 seconds. Any animation with a callback needs a clip whose
            // name matches the state.
            Invoke("OnAnimationFinish", listAnimationClipInfo[animationName].Length + normalizedTransitionTime);
        }
    }

    /// <summary>
    /// Runs the stored callback once and then clears it.
    /// </summary>
    private void OnAnimationFinish()
    {
        if (onAnimationFinish != null)
        {
            onAnimationFinish();
            onAnimationFinish = null;
        }
    }

    /// <summary>
    /// Get all animation clip and clip info of the character
    /// </summary>
    public virtual void GetAnimationClipInfo()
    {
        // Builds the name-to-clip map from the runtime controller; a repeated clip name would make
        // Dictionary.Add throw.
        listAnimationClipInfo.Clear();
        AnimationClip[] animationsClip = animator.runtimeAnimatorController.animationClips;

        foreach (var clip in animationsClip)
        {
            listAnimationClipInfo.Add(clip.name, new AnimationClipInfo() { Name = clip.name, Length = clip.length, IsLoop = clip.isLooping });
        }
    }

    /// <summary>
    /// Both physical collisions and trigger entries are sent to one overridable hook.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        OnHitOtherCollider(collision.gameObject);

    }

    private void OnTriggerEnter(Collider other)
    {
        OnHitOtherCollider(other.gameObject);
    }

    /// <summary>
    /// Empty by default; subclasses override it to react to contact with other objects.
    /// </summary>
    public virtual void OnHitOtherCollider(GameObject go)
    {

    }
}
