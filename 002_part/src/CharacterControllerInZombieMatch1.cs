/*
 * Drives one character in a zombie match, either the local player or an AI-controlled copy. The
 * choice depends on whether a CharacterAIControllerInZombieMatch component is attached. Awake
 * wires child objects and match data; Start hooks the attack buttons. Update then runs movement,
 * aim rotation, animation for remote copies and the health bar. Attacks form a self-repeating
 * loop: StartAttack sets a cooldown, and GunShoot or SecondWeaponAttack re-arm themselves through
 * Extension.WaitAndDo while the button or AI flag stays on. Death starts a timed respawn. The
 * status flags, action and per-layer animation names gate nearly every method, so changing one
 * flag changes what the others allow.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
/// <summary>
/// Methods marked PunRPC are called directly as ordinary methods throughout this class.
/// </summary>
public class CharacterControllerInZombieMatch1 : MonoBehaviour
{
    [HideInInspector] public GameObject model;
    [HideInInspector] public Animator animator;

    [HideInInspector] public RectTransform playerInfoUI;
    [HideInInspector] public RectTransform uiAnchorRoot;
    [HideInInspector] public WeaponRoot weaponRoot = new WeaponRoot();
    [HideInInspector] public PhotonView photonView;
    [HideInInspector] public Rigidbody rb;
    [HideInInspector] public Image healthBar;
    [HideInInspector] public Text playerNameTxt;
    [HideInInspector] public CharacterController moveController;
    public Weapon weapon = new Weapon();
    [HideInInspector] public GameObject itemRoot;
    [HideInInspector] public GameObject emoji;
    [HideInInspector] public GameObject effectRoot;

    [HideInInspector] public MapMarker mapMarker;
    [HideInInspector] public GameObject lockedTarget;
    [HideInInspector] public GameObject alertRoot;
    [HideInInspector] public GameObject secondWeaponCollider;

    /// <summary>
    /// Live match data for this character; most methods read and write it in place, and PowerUp
    /// swaps it for a boosted object.
    /// </summary>
    public CharacterDataController.CharacterDataInMatch data;
    /// <summary>
    /// Snapshot of data taken by PowerUp and restored by UnPowerUp; it is null outside a power-up
    /// window.
    /// </summary>
    public CharacterDataController.CharacterDataInMatch dataBeforePowerUp;
    /// <summary>
    /// Holds the three weapon mount points; RPC_SetWeapon keeps exactly one of Gun, Sword and Axe
    /// active at a time.
    /// </summary>
    public class WeaponRoot
    {
        public GameObject Root;

        public GameObject Gun;
        public GameObject Sword;
        public GameObject Axe;
    }

    /// <summary>
    /// The currently equipped weapon components, filled by RPC_SetWeapon; either may stay null
    /// until that weapon type is set.
    /// </summary>
    public class Weapon
    {
        public GunController Gun;
        public SecondWeaponController SecondWeapon;
    }

    /// <summary>
    /// The names double as animation name parts in GetAnimationName (for example "Base-Gun-Run")
    /// and are parsed back from strings by SetAction. Renaming a member therefore breaks both the
    /// clip lookup and the parsing.
    /// </summary>
    public enum Actions
    {
        NoAction = 0,
        Idle = 1,
        Run = 2,
        Attack = 3,
        GetHit = 4,
        Dead = 5
    }

    /// <summary>
    /// Current high-level action; Dead blocks Move, Idle, GunShoot and ThrowItem, and it is changed
    /// only through SetAction or ChangeFullData.
    /// </summary>
    public Actions action;

    /// <summary>
    /// Gating flags for what the character may do. Dead and Respawn replace the whole object with a
    /// fresh instance, which clears every flag and leaves IsActive true. SendChangeStatus and
    /// SendChangeFullData serialize it into a byte array.
    /// </summary>
    [Serializable]
    public class Status
    {
        public bool GunShooting;
        public bool SecondWeaponAttacking;
        public bool Respawning;
        public bool GettingHit;
        public bool UsingShield;
        public bool UsingMagnet;
        public bool HoldingItem;
        public bool ThrowingItem;
        public bool UsingPowerUp;
        public bool IsSlowingMovement;
        public bool IsActive = true;
        public string HoldingItemID = string.Empty;
    }
    /// <summary>
    /// Replaced wholesale by ChangeStatus and ChangeFullData, so code must not cache a reference to
    /// the old instance.
    /// </summary>
    public Status status = new Status();
    public GameObject holdingItemGO;
    /// <summary>
    /// lockedMove makes Move fall back to Idle; lockedAttack blocks GunShoot only.
    /// </summary>
    public bool lockedMove, lockedAttack;
    /// <summary>
    /// Fallback killer ID that Dead uses when it is called without one.
    /// </summary>
    [HideInInspector] public string lastHitByPlayerID = "";

    /// <summary>
    /// Dead picks a random entry from emojisWhenWereKilled; each name is lower-cased and loaded as
    /// a Sprite from Resources by RPC_AddEmoji.
    /// </summary>
    public List<string> emojisWhenKilledEnemy = new List<string>(){
        "emoji_bigsmile", 
        "emoji_cool", 
        "emoji_kiss", 
        "emoji_silly"
    };
    public List<string> emojisWhenWereKilled = new List<string>(){
        "emoji_dead",
        "emoji_cry",
        "emoji_disappoint",
        "emoji_angry"
    };

    public AudioSource audioSource;
    public bool isMine;
    public bool useAI = false;

    /// <summary>
    /// World positions of the gun's bullet spawns, rebuilt on every GunShoot and handed to doShoot.
    /// </summary>
    Vector3[] bulletSpawnPositions;
    public bool isPressingAttack;
    /// <summary>
    /// Cooldown in seconds between repeated attacks, computed in StartAttack and reused by every
    /// re-armed GunShoot or SecondWeaponAttack.
    /// </summary>
    float attackSpeedTime;

    /// <summary>
    /// Cleared when an attack starts and set back after attackSpeedTime; StartAttack and GunShoot
    /// refuse to run while it is false.
    /// </summary>
    bool isCanAttack = true;
    [HideInInspector] public GameObject eff_PowerUpCharacter;
    public Vector3 throwItemToPosition;

    /// <summary>
    /// Incremented on every ChangeHealth call and sent along with the new health value.
    /// </summary>
    public int changedHealthIndex;


    /// <summary>
    /// Looks for the AI component before OnAwake runs; OnAwake repeats the same check and also sets
    /// isMine.
    /// </summary>
    void Awake()
    {
        useAI = this.GetComponent<CharacterAIControllerInZombieMatch>() != null;
        OnAwake();
    }

    /// <summary>
    /// Order matters here. AssignObjects must run before the colour and text lines, because they
    /// use healthBar and playerNameTxt. The local player's data must also be assigned before
    /// SetInfoByData reads it. AI characters keep whatever data was set on them beforehand.
    /// </summary>
    public virtual void OnAwake()
    {
        changedHealthIndex = 0;
        AssignObjects();
        // Having no AI component is what makes this the local player; there is no separate check
        // for remote network copies.
        if (this.GetComponent<CharacterAIControllerInZombieMatch>() == null)
        {
            isMine = true;
            useAI = false;
            data = CharacterDataController.Instance.currentCharacterDataInMatch;
        }
        else
        {
            isMine = false;
            useAI = true;
        }

        if (isMine)
        {
            // The item data controller gets its list from this match data, so the items shown come
            // from the current character's ItemsHaving.
            ItemDataController.Instance.listItem = data.ItemsHaving;
            playerNameTxt.text = CharacterDataController.Instance.currentCharacterData.Name;
            healthBar.color = GameContrants.Colors.Green;
            playerNameTxt.color = GameContrants.Colors.Yellow;
        }
        else
        {
            healthBar.color = GameContrants.Colors.Green;
            playerNameTxt.color = GameContrants.Colors.Green;
        }

        // The per-character UI canvas is switched to ScreenSpaceCamera with the scene's UICamera,
        // so the head UI renders through that camera.
        gameObject.GetChildByName("UIRoot", false).GetComponent<Canvas>().worldCamera = ExtensionPlugins.Extension.GetChildByName(null, "UICamera", false).GetComponent<Camera>();
        gameObject.GetChildByName("UIRoot", false).GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

        SetInfoByData();
    }

    /// <summary>
    /// Refreshes the whole visual state from data in this order: head UI, weapon, skin, health bar.
    /// It then refreshes the match's player list when a MatchController exists in the scene.
    /// </summary>
    public void SetInfoByData()
    {
        SetHeadInfo();
        SetWeapon(data.DefaultWeapon);
        SetCharacterSkin();
        CheckHealth();
        if (FindObjectOfType<MatchController>() != null)
        {
            MatchController.Instance.GetListPlayer();
        }
    }

    // Use this for initialization
    void Start()
    {
        OnStart();
    }

    /// <summary>
    /// Only the local player registers the joystick attack press and release handlers and consumes
    /// one buff item use. Every character refreshes the zombie minimap.
    /// </summary>
    public virtual void OnStart()
    {
        if (isMine)
        {
            if (FindObjectOfType<UIMatchController>() != null)
            {
                UIMatchController.Instance.SetListPlayers();
                UIMatchController.Instance.SetMiniMap();
                UIMatchController.Instance.SetMatchStats();

            }
            JoystickController.Instance.AddAttackPointerDownEvent(StartAttack);
            JoystickController.Instance.AddAttackPointerUpEvent(EndAttack);

            ItemDataController.Instance.ConsumeBuffItemUsing(1);
        }
        ZombieUIMatchController.Instance.SetMiniMap();
    }

    // Update is called once per frame
    void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Runs each frame in this order: joystick movement, aim rotation, Run animation for non-local
    /// non-AI copies, then the health bar and death check.
    /// </summary>
    public virtual void OnUpdate()
    {
        MovementController();
        AttackRotateController();
        CheckMoveAnimation();
        CheckHealth();
    }

    void LateUpdate()
    {
        OnLateUpdate();
    }

    /// <summary>
    /// Runs after movement each frame, so the head UI anchor is placed at this frame's final world
    /// position converted to canvas space.
    /// </summary>
    public virtual void OnLateUpdate()
    {
        uiAnchorRoot.anchoredPosition = ExtensionPlugins.CanvasExtensions.WorldToCanvas(uiAnchorRoot.transform.parent.GetComponent<Canvas>(), transform.position);

    }

    void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
    }

    /// <summary>
    /// Resolves every child object and component by name. GetAnimationClipInfo is called last
    /// because it reads the animator assigned at the top. Emoji, locked target and second-weapon
    /// collider start hidden.
    /// </summary>
    public virtual void AssignObjects()
    {
        model = gameObject.GetChildByName("Model", false);
        animator = this.GetComponent<Animator>();
        rb = this.GetComponent<Rigidbody>();
        moveController = this.GetComponent<CharacterController>();
        photonView = this.GetComponent<PhotonView>();
        audioSource = this.GetComponent<AudioSource>();

        playerInfoUI = gameObject.GetChildByName("PlayerInfo", false).GetComponent<RectTransform>();
        uiAnchorRoot = gameObject.GetChildByName("UIAnchorRoot", false).GetComponent<RectTransform>();
        weaponRoot.Root = gameObject.GetChildByName("WeaponRoot", true);
        weaponRoot.Gun = gameObject.GetChildByName("GunRoot", false);
        weaponRoot.Sword = gameObject.GetChildByName("SwordRoot", false);
        weaponRoot.Axe = gameObject.GetChildByName("AxeRoot", false);

        emoji = gameObject.GetChildByName("Emoji", true);
        emoji.SetActive(false);

        effectRoot = gameObject.GetChildByName("EffectRoot", true);
        itemRoot = gameObject.GetChildByName("ItemRoot", true);
        mapMarker = GetComponent<MapMarker>();
        lockedTarget = gameObject.GetChildByName("LockedTarget", true);
        lockedTarget.SetActive(false);
        healthBar = gameObject.GetChildByName("HealthBarForceground", true).GetComponent<Image>();
        playerNameTxt = gameObject.GetChildByName("PlayerName", true).GetComponent<Text>();
        alertRoot = gameObject.GetChildByName("Alert", true);

        secondWeaponCollider = gameObject.GetChildByName("SecondWeaponCollider", false);
        secondWeaponCollider.SetActive(false);

        GetAnimationClipInfo();
    }

    /// <summary>
    /// Clip metadata keyed by clip name; doPlayAnimation looks up animation state names here, so
    /// state names must match clip names.
    /// </summary>
    public Dictionary<string, AnimationClipInfo> listAnimationClipInfo = new Dictionary<string, AnimationClipInfo>();
    public class AnimationClipInfo
    {
        public string Name;
        public float Length;
        public bool IsLoop;
    }

    /// <summary>
    /// Rebuilds the clip table from the animator controller. Dictionary.Add throws when two clips
    /// share a name, which can happen if a controller lists the same clip more than once.
    /// </summary>
    public virtual void GetAnimationClipInfo()
    {
        listAnimationClipInfo.Clear();
        AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
        foreach (AnimationClip item in clips)
        {
            listAnimationClipInfo.Add(
                item.name,
                new AnimationClipInfo
                {
                    Name = item.name,
                    Length = item.length,
                    IsLoop = item.isLooping
                }
            );
        }
    }

    /// <summary>
    /// Colours the head UI by relation. The local player gets a green bar and yellow name,
    /// teammates (same Team as the current match data) get green, and everyone else gets red. The
    /// bar is reset to full.
    /// </summary>
    public virtual void SetHeadInfo()
    {
        playerInfoUI.gameObject.SetActive(true);
        if (isMine)
        {
            healthBar.color = GameContrants.Colors.Green;
            playerNameTxt.color = GameContrants.Colors.Yellow;
        }
        else if (data.Team == CharacterDataController.Instance.currentCharacterDataInMatch.Team)
        {
            healthBar.color = GameContrants.Colors.Green;
            playerNameTxt.color = GameContrants.Colors.Green;
        }
        else
        {
            healthBar.color = GameContrants.Colors.Red;
            playerNameTxt.color = GameContrants.Colors.Red;
        }
        healthBar.fillAmount = 1f;
        playerNameTxt.text = data.Name;
    }

    public virtual void SetCharacterSkin()
    {
        CharacterSkinDataController.Instance.SetCharacterSkin(gameObject, data.CharacterSkinID, false, false);
    }

    /// <summary>
    /// Looks up the equipped gun or second weapon data by ID and serializes it to bytes.
    /// RPC_SetWeapon then rebuilds the weapon from those bytes. Any other weapon type passes null
    /// bytes.
    /// </summary>
    public virtual void SetWeapon(GameContrants.WeaponTypes weaponType = GameContrants.WeaponTypes.Gun)
    {
        byte[] weaponData = null;
        switch (weaponType)
        {
            case GameContrants.WeaponTypes.Gun:
                Debug.Log((string)data.EquippedGunID + " - " + GunDataController.Instance.GetGunDataByID(data.EquippedGunID, false));
                weaponData = Master.ObjectToByteArray(GunDataController.Instance.GetGunDataByID(data.EquippedGunID, false));
                break;
            case GameContrants.WeaponTypes.SecondWeapon:
                weaponData = Master.ObjectToByteArray(SecondWeaponDataController.Instance.GetSecondWeaponDataByID(data.EquippedSecondWeaponID, false));
                break;
        }
        RPC_SetWeapon(weaponType, weaponData);
    }

    /// <summary>
    /// Rebuilds the weapon from serialized data. Any type other than Gun is treated as a second
    /// weapon, and whether it is a sword or an axe comes from a case-insensitive substring of its
    /// ID. The prefab is loaded from Resources using the weapon ID as the path. The matching mount
    /// is the only one left active. Afterwards the new default weapon is stored, Idle is forced,
    /// and the local player broadcasts its full data.
    /// </summary>
    [PunRPC]
    public virtual void RPC_SetWeapon(GameContrants.WeaponTypes weaponType, byte[] weaponData)
    {

        if (weaponType == GameContrants.WeaponTypes.Gun)
        {
            GunDataController.GunData currentGunControllerData = (GunDataController.GunData)Master.ByteArrayToObject(weaponData);

            weaponRoot.Gun.ClearAllChilds();
            GameObject gun = weaponRoot.Gun.AddChild(Resources.Load<GameObject>(currentGunControllerData.ID));
            gun.transform.localPosition = new Vector3(0f, 0f, 0f);
            weapon.Gun = gun.GetComponent<GunController>();
            weapon.Gun.Set(currentGunControllerData, this.gameObject);

            weaponRoot.Gun.SetActive(true);
            weaponRoot.Sword.SetActive(false);
            weaponRoot.Axe.SetActive(false);
        }
        else
        {
            SecondWeaponDataController.SecondWeaponData currentSecondWeaponData = (SecondWeaponDataController.SecondWeaponData)Master.ByteArrayToObject(weaponData);

            // If the ID contains neither "sword" nor "axe", no weapon is instantiated and the
            // mounts keep their previous active state.
            if (currentSecondWeaponData.ID.ToString().ToLower().Contains("sword"))
            {
                weaponRoot.Sword.ClearAllChilds();
                GameObject sword = weaponRoot.Sword.AddChild(Resources.Load<GameObject>(currentSecondWeaponData.ID));
                weapon.SecondWeapon = sword.GetComponent<SwordController>();
                weapon.SecondWeapon.Set(currentSecondWeaponData, this.gameObject);
                sword.transform.localPosition = new Vector3(0f, 0f, 0f);

                weaponRoot.Gun.SetActive(false);
                weaponRoot.Sword.SetActive(true);
                weaponRoot.Axe.SetActive(false);
            }
            else if (currentSecondWeaponData.ID.ToString().ToLower().Contains("axe"))
            {
                weaponRoot.Axe.ClearAllChilds();
                GameObject axe = weaponRoot.Axe.AddChild(Resources.Load<GameObject>(currentSecondWeaponData.ID));
                weapon.SecondWeapon = axe.GetComponent<AxeController>();
                weapon.SecondWeapon.Set(currentSecondWeaponData, this.gameObject);
                axe.transform.localPosition = new Vector3(0f, 0f, 0f);

                weaponRoot.Gun.SetActive(false);
                weaponRoot.Sword.SetActive(false);
                weaponRoot.Axe.SetActive(true);
            }
        }
        data.DefaultWeapon = weaponType;
        Idle(true);
        if (isMine)
        {
            SendChangeFullData();
        }
    }

    /// <summary>
    /// Switches the default weapon through the data controller, then equips whatever default the
    /// server-side data now holds.
    /// </summary>
    public virtual void ChangeDefaultWeapon()
    {
        CharacterDataController.Instance.ChangeDefaultWeapon(false, false);
        SetWeapon(CharacterDataController.Instance.dataOnServer.DefaultWeapon);
    }

    /// <summary>
    /// Only the local non-AI player reads the movement joystick; releasing it falls through to a
    /// forced Idle each frame.
    /// </summary>
    public virtual void MovementController()
    {
        if (!isMine || useAI)
        {
            return;
        }

        if (JoystickController.isPressingMovement)
        {
            Move(JoystickController.joystickDirection_Movement, true);
        }
        else
        {
            Idle(true);
        }

    }

    /// <summary>
    /// Sets isPressingAttack and turns toward the attack joystick only when its direction leaves a
    /// dead zone of 0.5 on x or z. Example: (0.3, 0, 0.4) stays below it and clears the flag, while
    /// (0.6, 0, 0) aims. The negative bound is inclusive, so x = -0.5 aims but x = 0.5 does not.
    /// </summary>
    public virtual void AttackRotateController()
    {
        if (!isMine || useAI)
        {
            return;
        }

        float pressAttackRadiusLineNumber = 0.5f;
        if (JoystickController.isPressingAttack && JoystickController.joystickDirection_Shoot != Vector3.zero)
        {
            if (JoystickController.joystickDirection_Shoot.x > pressAttackRadiusLineNumber ||
                    JoystickController.joystickDirection_Shoot.x <= -pressAttackRadiusLineNumber ||
                    JoystickController.joystickDirection_Shoot.z > pressAttackRadiusLineNumber ||
                    JoystickController.joystickDirection_Shoot.z <= -pressAttackRadiusLineNumber)
            {
                isPressingAttack = true;
                Rotate(JoystickController.targetRotation_Shoot);
            }
            else
            {
                isPressingAttack = false;
            }
        }
        else
        {
            isPressingAttack = false;
        }
    }

    /// <summary>
    /// Entry point for an attack press. The cooldown is attackSpeedTime = (110 - speed) / 100
    /// seconds, where speed is the gun's fire rate or the second weapon's attack speed. Example:
    /// speed 60 gives 0.5 s, speed 100 gives 0.1 s, and speed 0 gives 1.1 s. The value is set
    /// before dispatching because GunShoot and SecondWeaponAttack schedule their re-arm with it.
    /// </summary>
    [PunRPC]
    public virtual void StartAttack()
    {
        if (status.HoldingItem || status.ThrowingItem || status.SecondWeaponAttacking || status.GettingHit || !isCanAttack)
        {
            return;
        }

        float attackSpeed = 0f;
        if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
        {
            attackSpeed = weapon.Gun.gunData.FireRate.Final;
        }
        else if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
        {
            attackSpeed = weapon.SecondWeapon.secondWeaponData.AttackSpeed.Final;
        }

        attackSpeedTime = ((110f - attackSpeed) / 100f);

        if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
        {
            GunShoot();
        }
        else if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
        {
            SecondWeaponAttack();
        }
    }

    /// <summary>
    /// On release, stops the gun if it is shooting, otherwise ends a second-weapon swing. Holding
    /// or throwing an item ignores the release.
    /// </summary>
    [PunRPC]
    public virtual void EndAttack()
    {
        if (status.HoldingItem || status.ThrowingItem)
        {
            return;
        }
        if (status.GunShooting)
        {
            status.GunShooting = false;
            weapon.Gun.EndShoot();
        }
        else if (status.SecondWeaponAttacking && weapon.SecondWeapon != null)
        {
            weapon.SecondWeapon.EndAttack();
        }
    }

    /// <summary>
    /// One shot, which re-arms itself. After the guards pass, it aims, plays the upper-layer attack
    /// clip unless the gun ID is "Gun_11", and blocks attacks for attackSpeedTime. When that time
    /// ends, the local player's joystick or the AI's isStartAttack flag decides whether to fire
    /// again, which produces continuous fire while held.
    /// </summary>
    [PunRPC]
    public virtual void GunShoot()
    {
        if (action == Actions.Dead ||
            MatchController.status == MatchController.Status.Over ||
            status.HoldingItem ||
            status.ThrowingItem ||
            !isCanAttack ||
            status.Respawning ||
            status.SecondWeaponAttacking ||
            status.GettingHit ||
            lockedAttack ||
            data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
        {
            return;
        }
        AttackRotateController();

        if (data.EquippedGunID != "Gun_11")
        {
            // The completion callback clears GunShooting and forces Idle once the non-looping
            // attack clip finishes, through DoneAnimation.
            PlayAnimation(CharacterControllerInZombieMatch1.Actions.Attack, layerIndex: 1, isScrossFade: false, playEvenPlaying: true, onComplete: () =>
            {
                status.GunShooting = false;
                Idle(true);
            });
        }

        isCanAttack = false;
        Extension.WaitAndDo(attackSpeedTime, () =>
        {
            isCanAttack = true;

            if (isMine || useAI)
            {
                bool keepAttacking = true;
                if (isMine && !useAI)
                {
                    keepAttacking = JoystickController.isPressingAttack;
                }
                else if (useAI && !isMine)
                {
                    keepAttacking = this.GetComponent<CharacterAIControllerInZombieMatch>().isStartAttack;
                }

                if (keepAttacking)
                {
                    if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
                    {
                        GunShoot();
                    }
                    else if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
                    {
                        SecondWeaponAttack();
                    }
                }
            }
        }, this, true);

        // Critical and dodge rolls in the range 0 to 100 are drawn here and passed as arguments,
        // together with the current bullet spawn positions and transform, so doShoot works only
        // from its inputs.
        float randomNumberForCritical = UnityEngine.Random.Range(0f, 100f);
        float randomNumberForDodge = UnityEngine.Random.Range(0f, 100f);
        bulletSpawnPositions = new Vector3[weapon.Gun.bulletSpawns.Count()];
        for (int i = 0; i < weapon.Gun.bulletSpawns.Count(); i++)
        {
            bulletSpawnPositions[i] = weapon.Gun.bulletSpawns[i].position;
        }

        doShoot(transform.position, transform.rotation, bulletSpawnPositions, randomNumberForCritical, randomNumberForDodge);
    }

    /// <summary>
    /// Snaps the transform to the given pose before shooting. GunShooting is set only if a gun
    /// exists.
    /// </summary>
    [PunRPC]
    public virtual void doShoot(Vector3 position, Quaternion rotation, Vector3[] bulletSpawnPositions, float randomNumberForCritical, float randomNumberForDodge)
    {
        transform.position = position;
        transform.rotation = rotation;

        if (weapon.Gun != null)
        {
            weapon.Gun.Shoot(bulletSpawnPositions, randomNumberForCritical, randomNumberForDodge);
            status.GunShooting = true;
        }
    }
    /// <summary>
    /// Melee counterpart of GunShoot, with the same cooldown and re-arm loop. It then swings and
    /// picks one of five attack variants: Random.Range(1, 6) on ints gives 1 to 5, for example
    /// "Base-Sword-Attack-3".
    /// </summary>
    [PunRPC]
    public virtual void SecondWeaponAttack()
    {
        AttackRotateController();

        isCanAttack = false;
        Extension.WaitAndDo(attackSpeedTime, () =>
        {
            isCanAttack = true;

            if (isMine || useAI)
            {
                bool keepAttacking = true;
                if (isMine && !useAI)
                {
                    keepAttacking = JoystickController.isPressingAttack;
                }
                else if (useAI && !isMine)
                {
                    keepAttacking = this.GetComponent<CharacterAIControllerInZombieMatch>().isStartAttack;
                }

                if (keepAttacking)
                {
                    if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
                    {
                        GunShoot();
                    }
                    else if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
                    {
                        SecondWeaponAttack();
                    }
                }
            }
        }, this, true);

        float randomNumberForCritical = UnityEngine.Random.Range(0f, 100f);
        float randomNumberForDodge = UnityEngine.Random.Range(0f, 100f);
        doSecondWeaponAttack(transform.position, transform.rotation, randomNumberForCritical, randomNumberForDodge);
        PlayAnimation(GetAnimationName(CharacterControllerInZombieMatch1.Actions.Attack, 0) + "-" + UnityEngine.Random.Range(1, 6), 0, isScrossFade: true, playEvenPlaying: false, normalizedTime: 0f, onComplete: null);
    }

    /// <summary>
    /// Marks the swing active for 0.5 s. During that time Move and Idle refuse to run. When it
    /// ends, the second-weapon collider is hidden, the flag is cleared and Idle is forced.
    /// </summary>
    [PunRPC]
    public virtual void doSecondWeaponAttack(Vector3 position, Quaternion rotation, float randomNumberForCritical, float randomNumberForDodge)
    {
        status.SecondWeaponAttacking = true;
        transform.position = position;
        transform.rotation = rotation;
        weapon.SecondWeapon.Attack(randomNumberForCritical, randomNumberForDodge);
        Extension.WaitAndDo(0.5f, () =>
        {
            secondWeaponCollider.SetActive(false);
            status.SecondWeaponAttacking = false;
            Idle(true);
        }, this, false);
    }

    /// <summary>
    /// Bar fill is current over max health, for example 30 / 120 gives 0.25. Dead runs once, the
    /// first time health reaches zero or below while not already Dead.
    /// </summary>
    [PunRPC]
    public virtual void CheckHealth()
    {
        healthBar.fillAmount = (float)data.CurrentHealth / (float)data.MaxHealth;

        if (data.CurrentHealth <= 0 && action != Actions.Dead)
        {
            Dead();
        }
    }

    /// <summary>
    /// Clones the current data as a backup, then swaps in boosted data. Energy is zeroed on both
    /// copies, so restoring the backup later does not give the spent energy back. UnPowerUp is
    /// scheduled after the base PowerUpTime.
    /// </summary>
    [PunRPC]
    public virtual void PowerUp()
    {
        dataBeforePowerUp = (CharacterDataController.CharacterDataInMatch)Master.CloneObject(data);
        data = CharacterDataController.Instance.GetDataPowerUp(data, -1);

        data.CurrentEnergy = 0;
        dataBeforePowerUp.CurrentEnergy = 0;

        status.UsingPowerUp = true;
        PlaySound("snd_powerUpCharacter", 1.5f);
        eff_PowerUpCharacter = EffectController.CreateEffect("Eff_PowerUpCharacter", Vector3.zero, effectRoot, 1f, 0f);
        Extension.WaitAndDo(CharacterDataController.Instance.baseData.PowerUpTime, () =>
        {
            UnPowerUp();
        }, this, true);
    }

    /// <summary>
    /// Restores a clone of the pre-power-up data and refills health to the restored maximum. The
    /// local player's power-up button is refreshed, the backup is dropped and the effect is
    /// destroyed.
    /// </summary>
    public virtual void UnPowerUp()
    {
        status.UsingPowerUp = false;
        data = (CharacterDataController.CharacterDataInMatch)Master.CloneObject(dataBeforePowerUp);
        ChangeHealth(data.MaxHealth);
        if (isMine) FindObjectOfType<PowerUpButtonController>().Set();
        dataBeforePowerUp = null;
        UnityEngine.Object.Destroy(eff_PowerUpCharacter);
    }
    /// <summary>
    /// Compares by enum name and returns false when unchanged. Otherwise it parses the string, and
    /// Enum.Parse throws on a name that is not an Actions member.
    /// </summary>
    [PunRPC]
    public virtual bool SetAction(string thisAction, bool sendToOthers = true)
    {
        if (action.ToString() == thisAction)
        {
            return false;
        }
        action = (Actions)Enum.Parse(typeof(Actions), thisAction);

        return true;
    }

    /// <summary>
    /// Moves by direction × deltaTime × MoveSpeed × offerMoveSpeed × 0.1. Example: MoveSpeed 50, no
    /// slow, deltaTime 0.02 and a unit direction give 0.1 units this frame. Run is set and played
    /// even for a zero direction.
    /// </summary>
    public virtual void Move(Vector3 direction, bool isRotate)
    {
        // A locked character is forced to Idle and then stopped by the lockedMove guard below.
        if (lockedMove)
        {
            Idle(true);
        }

        if (action == Actions.Dead
        || MatchController.status == MatchController.Status.Over
        || status.SecondWeaponAttacking
        || status.Respawning
        || status.ThrowingItem
        || status.GettingHit
        || lockedMove
        )
        {
            return;
        }

        // Facing follows the movement stick only when not aiming and not holding an item, and
        // never for AI characters.
        if (isRotate && !isPressingAttack && !status.HoldingItem && this.GetComponent<CharacterAIControllerInZombieMatch>() == null)
        {
            transform.rotation = JoystickController.targetRotation_Movement;
        }

        if (direction != Vector3.zero)
            moveController.Move(direction * Time.deltaTime * data.MoveSpeed * offerMoveSpeed * 0.1f);
        SetAction(Actions.Run.ToString());
        PlayAnimation(Actions.Run, layerIndex: 0);

        if (status.ThrowingItem)
        {
            return;
        }

        // The upper layer shows the item-holding pose, is left alone while the gun fires, or gets
        // the gun idle or "No-Animation" for a second weapon; Idle uses the same rule.
        if (status.HoldingItem)
        {
            PlayAnimation("Upper-Idle-ThrowItem", layerIndex: 1);
        }
        else if (status.GunShooting)
        {

        }
        else
        {
            if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
            {
                PlayAnimation(Actions.Idle, layerIndex: 1);
            }
            else
            {
                PlayAnimation("No-Animation", layerIndex: 1);
            }
        }

    }

    /// <summary>
    /// Only non-local non-AI copies use this, replaying Run when their action says Run;
    /// PlayAnimation skips it when Run is already on layer 0.
    /// </summary>
    public virtual void CheckMoveAnimation()
    {
        if (isMine || useAI)
        {
            return;
        }
        if (action == Actions.Run)
        {
            PlayAnimation(Actions.Run, layerIndex: 0);
        }
    }

    /// <summary>
    /// Locks movement and forces Idle; nothing shown here clears lockedMove again.
    /// </summary>
    public void LockMove()
    {
        lockedMove = true;
        Idle(true);
    }

    /// <summary>
    /// Plays the footstep sound at volume scale 15, and only while the action is Run.
    /// </summary>
    void FootStep()
    {
        if (action == Actions.Run)
        {
            PlaySound("snd_footStep_1", 15f);
        }
    }

    [PunRPC]
    public virtual void Rotate(Quaternion rotation)
    {
        transform.rotation = rotation;
    }

    /// <summary>
    /// Refuses while dead, swinging, respawning or being hit. Without doThisEvenDoing it also skips
    /// when already Idle; callers pass true to re-apply the upper-layer pose. The upper layer
    /// follows the same holding, shooting and weapon rule as Move.
    /// </summary>
    [PunRPC]
    public virtual void Idle(bool doThisEvenDoing=false)
    {
        if (action == Actions.Dead
        || status.SecondWeaponAttacking
        || status.Respawning
        || status.GettingHit
        )
        {
            return;
        }

        if (!doThisEvenDoing && action == Actions.Idle)
        {
            return;
        }

        SetAction(Actions.Idle.ToString());
        PlayAnimation(Actions.Idle, layerIndex: 0);

        if (status.ThrowingItem)
        {
            return;
        }

        if (status.HoldingItem)
        {
            PlayAnimation("Upper-Idle-ThrowItem", layerIndex: 1);
        }
        else if (status.GunShooting)
        {

        }
        else
        {
            if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
            {
                PlayAnimation(Actions.Idle, layerIndex: 1);
            }
            else
            {
                PlayAnimation("No-Animation", layerIndex: 1);
            }
        }
    }

    /// <summary>
    /// Falls back to the stored lastHitByPlayerID when none is given. The method hides the head UI,
    /// disables the collider and CharacterController, plays the death clip, and resets all status
    /// flags. It shows a random "were killed" emoji, stops both weapons, increments the death count
    /// and starts the respawn timer.
    /// </summary>
    [PunRPC]
    public virtual void Dead(string lastHitByPlayerID = "")
    {
        if (lastHitByPlayerID == string.Empty)
        {
            lastHitByPlayerID = this.lastHitByPlayerID;
        }

        SetAction(Actions.Dead.ToString(), false);
        playerInfoUI.gameObject.SetActive(false);
        lockedTarget.SetActive(false);
        alertRoot.SetActive(false);

        GetComponent<Collider>().enabled = false;
        moveController.enabled = false;

        PlayAnimation(Actions.Dead, layerIndex: 0);
        status = new Status();

        AddEmoji(emojisWhenWereKilled[UnityEngine.Random.Range(0, emojisWhenWereKilled.Count)]);

        if (weapon.Gun != null)
        {
            weapon.Gun.EndShoot();
        }
        if (weapon.SecondWeapon != null)
        {
            weapon.SecondWeapon.EndAttack();
        }

        ChangeDeadCount(data.Stats.Dead + 1);

        if (isMine)
        {
            AudioController.Instance.PlaySound("snd_dead", 2f, true);
        }

        StartRespawning();
    }

    /// <summary>
    /// Only the local player drops gold: a random entry from GoldBonusPerKill, spawned 4 units
    /// above the given position.
    /// </summary>
    public virtual void DropGold(Vector3 position)
    {
        if (isMine)
        {
            int goldBonus = RewardDataController.Instance.baseData.rewardInMatch.GoldBonusPerKill[UnityEngine.Random.Range(0, RewardDataController.Instance.baseData.rewardInMatch.GoldBonusPerKill.Length)];
            GoldDropController.DropGold(position + new Vector3(0f, 4f, 0f), goldBonus);
        }
    }

    public void EnableColliderSecondWeapon()
    {
    }

    /// <summary>
    /// Hides the weapon mounts and instantiates the item prefab named by itemID from Resources into
    /// the item root. It marks the item as held and cancels any gun or melee attack state.
    /// </summary>
    [PunRPC]
    public virtual void HoldItem(string itemID)
    {
        weaponRoot.Root.SetActive(false);
        itemRoot.ClearAllChilds();
        itemRoot.SetActive(true);
        GameObject handItem = itemRoot.AddChild(Resources.Load<GameObject>(itemID));
        handItem.GetComponent<ItemInMatchController>().itemID = itemID;

        PlayAnimation("Upper-Idle-ThrowItem", layerIndex: 1);

        status.HoldingItem = true;
        status.HoldingItemID = itemID;
        status.SecondWeaponAttacking = false;
        status.GunShooting = false;
        holdingItemGO = handItem;
    }

    /// <summary>
    /// Throw sequence: the item leaves the hand after 0.4 s via ItemOutHand, and weapons return
    /// after 0.7 s via FinishThrow. The target is stored in throwItemToPosition for the delayed
    /// release.
    /// </summary>
    [PunRPC]
    public virtual void ThrowItem(Vector3 throwToPosition)
    {
        Debug.Log("Throw item df");
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over || status.Respawning)
        {
            return;
        }
        status.ThrowingItem = true;
        status.HoldingItem = false;
        throwItemToPosition = throwToPosition;
        PlayAnimation("Upper-Throw-ThrowItem", layerIndex: 1);
        Debug.Log("Throw Item");
        Extension.WaitAndDo(0.4f, () =>
        {
            ItemOutHand();
        }, this, true);
        Extension.WaitAndDo(0.7f, () =>
        {
            FinishThrow();
        }, this, true);
    }

    public virtual void ItemOutHand()
    {
        doThrowItem(throwItemToPosition);
    }

    /// <summary>
    /// Detaches the held item from the hand before telling it to fly, so it no longer follows the
    /// character.
    /// </summary>
    public virtual void doThrowItem(Vector3 throwToPosition)
    {
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over || status.Respawning)
        {
            return;
        }
        Debug.Log("Throw Item: " + throwToPosition);
        PlaySound("snd_throwItem", 1f);

        holdingItemGO.transform.parent = null;
        holdingItemGO.GetComponent<ItemInMatchController>().Throw(throwToPosition);
    }

    /// <summary>
    /// Clears both item flags, shows weapons again, hides the item root and forces Idle.
    /// </summary>
    public virtual void FinishThrow()
    {
        status.ThrowingItem = false;
        status.HoldingItem = false;
        weaponRoot.Root.SetActive(true);
        itemRoot.SetActive(false);
        Idle(true);
    }

    [PunRPC]
    public virtual void FireRocket(string targetPlayerID)
    {
        GameObject target = MatchController.Instance.GetPlayerById(targetPlayerID).gameObject;
        target.GetComponent<CharacterControllerInMatch>().LockedTarget("LockedTargetByRocket");

        Extension.WaitAndDo(2f, () =>
        {
        }, this, true);
    }

    /// <summary>
    /// hitData must hold, in this order, a float damage, a string shooter ID and a bool interrupt
    /// flag, or the casts throw. A shield, death, respawn or match end ignores the hit.
    /// </summary>
    public virtual void GetHit(object[] hitData)
    {
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over || status.Respawning || status.UsingShield)
        {
            return;
        }

        float damge = (float)hitData[0];
        string shooterPlayerID = (string)hitData[1];
        bool canInterupt = (bool)hitData[2];

        ChangeHealth((float)data.CurrentHealth - damge);

        EffectController.CreateEffect("Eff_BloodExplosion_1", transform.position + new Vector3(0f, 0.2f, 0f), null, 0.9f, 0.5f);

        // An interrupting hit cancels attacks and plays GetHit. That is layer 1 with a gun and
        // layer 0 otherwise, because second-weapon animations live on the base layer. GettingHit
        // blocks Move and Idle for 0.7 s.
        if (canInterupt)
        {
            status.SecondWeaponAttacking = false;
            status.GunShooting = false;
            status.GettingHit = true;
            if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
            {
                PlayAnimation(Actions.GetHit, layerIndex: 1);
            }
            else
            {
                PlayAnimation(Actions.GetHit, layerIndex: 0);
            }
            Extension.WaitAndDo(0.7f, () =>
            {
                status.GettingHit = false;
                Idle(true);
            }, this, true);
        }
    }

    /// <summary>
    /// A percentHeal of -1 means the default comes from the health item's first parameter. Heal is
    /// that percentage of MaxHealth, for example 25% of 200 is 50, and ChangeHealth caps the result
    /// at MaxHealth.
    /// </summary>
    [PunRPC]
    public virtual void GetHeal(float percentHeal = -1f)
    {
        if (percentHeal == -1f)
        {
            percentHeal = ItemDataController.Instance.GetItemDataByID("Item_Health", false).Parameters[0];
        }
        float heal = (percentHeal / 100f) * data.MaxHealth;
        ChangeHealth((float)data.CurrentHealth + heal);
        EffectController.CreateEffect("Eff_Heal", Vector3.zero, effectRoot, 1f, 2f);
        PlaySound("snd_heal", 1.5f);
    }

    /// <summary>
    /// A time of -1 means the default comes from the shield item's first parameter. While
    /// UsingShield is set, GetHit ignores all hits.
    /// </summary>
    [PunRPC]
    public virtual void GetShield(float time = -1f)
    {
        if (time == -1f)
        {
            time = ItemDataController.Instance.GetItemDataByID("Item_Shield", false).Parameters[0];
        }
        status.UsingShield = true;
        EffectController.CreateEffect("Eff_Shield", Vector3.zero, effectRoot, 1f, time).GetComponent<Animator>().Play("ScaleShow");

        PlaySound("snd_shield", 1.5f);

        Extension.WaitAndDo(time, () =>
        {
            status.UsingShield = false;
        }, this, true);
    }

    /// <summary>
    /// A time of -1 means the default comes from the magnet item's first parameter. Cancelling
    /// first means a second use restarts the timer rather than stacking two end calls.
    /// </summary>
    [PunRPC]
    public virtual void UseMagnet(float time = -1f)
    {
        if (time == -1f)
        {
            time = ItemDataController.Instance.GetItemDataByID("Item_Magnet", false).Parameters[0];
        }
        alertRoot.SetActive(true);
        status.UsingMagnet = true;
        ShowAlert("UsingMagnetAlert", true);
        CancelInvoke("UnUseMagnet");
        Invoke("UnUseMagnet", time);
    }

    public virtual void UnUseMagnet()
    {
        status.UsingMagnet = false;
        ShowAlert("UsingMagnetAlert", false);
    }

    /// <summary>
    /// Shows the target marker and plays its sound, then a countdown sound after 1 s. The named
    /// alert icon is shown only when a name is given.
    /// </summary>
    [PunRPC]
    public virtual void LockedTarget(string alertIconName = "")
    {
        PlaySound("snd_lockedTarget", 1.5f);
        Extension.WaitAndDo(1f, () =>
        {
            PlaySound("snd_countdownTarget", 0.6f);
        }, this, true);
        lockedTarget.SetActive(true);
        lockedTarget.GetComponent<Animator>().Play("ScaleShow");

        alertRoot.SetActive(true);
        if (alertIconName != string.Empty)
        {
            ShowAlert(alertIconName, true);
        }
    }

    [PunRPC]
    public virtual void UnlockedTarget(string alertIconName = "")
    {
        lockedTarget.SetActive(false);
        if (alertIconName != string.Empty)
        {
            ShowAlert(alertIconName, false);
        }
    }

    /// <summary>
    /// Movement multiplier; 1 is normal speed.
    /// </summary>
    public float offerMoveSpeed = 1f;
    /// <summary>
    /// percentSlow is the speed kept, not the speed removed: 40 makes offerMoveSpeed 0.4, which is
    /// 40% of normal speed. Re-applying cancels the pending restore and restarts the timer.
    /// </summary>
    [PunRPC]
    public virtual void SlowMovement(float percentSlow, float time)
    {
        offerMoveSpeed = percentSlow / 100f;
        CancelInvoke("ToNormalMoveSpeed");
        Invoke("ToNormalMoveSpeed", time);
        ShowAlert("SlowMovementAlert", true);
        status.IsSlowingMovement = true;
    }

    void ToNormalMoveSpeed()
    {
        offerMoveSpeed = 1f;
        ShowAlert("SlowMovementAlert", false);
        status.IsSlowingMovement = false;
    }

    /// <summary>
    /// Always enables the alert root, then toggles the named child and resets its scale to 1.
    /// </summary>
    public virtual void ShowAlert(string alertName, bool isShow = true)
    {
        alertRoot.SetActive(true);
        alertRoot.GetChildByName(alertName, true).SetActive(isShow);
        alertRoot.GetChildByName(alertName, true).transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Does nothing at all when the map marker has no image. Otherwise it moves to the spawn point,
    /// refills health, sets NoAction, resets status, re-enables collision and shows the head UI.
    /// NoAction is what lets the final Idle(false) play, since it skips only when the action is
    /// already Idle.
    /// </summary>
    public virtual void Respawn(Vector3 newPosition)
    {
        if (mapMarker.markerImage == null)
        {
            return;
        }

        transform.position = newPosition;

        if (mapMarker.isActiveAndEnabled)
        {
            mapMarker.markerImage.sprite = Resources.Load<Sprite>("player_marker");
        }

        if (isMine)
        {
            ZombieUIMatchController.Instance.ShowRespawning(false);
        }
        ChangeHealth(data.MaxHealth);
        SetAction(Actions.NoAction.ToString());
        status = new Status();

        GetComponent<Collider>().enabled = true;
        moveController.enabled = true;

        playerInfoUI.gameObject.SetActive(true);
        EffectController.CreateEffect("Eff_CharacterShowUp", Vector3.zero, effectRoot, 1f, 3f);
        // Status was just reset, so HoldingItem is false here, which shows the weapons and hides
        // the item root.
        weaponRoot.Root.SetActive(!status.HoldingItem);
        itemRoot.SetActive(status.HoldingItem);

        Idle(false);
    }

    /// <summary>
    /// Only the local player or an AI schedules the respawn, after PlayerRespawnTime, at a random
    /// spawn point. The integer Random.Range excludes the count, so every index is valid for a
    /// non-empty list.
    /// </summary>
    public virtual void StartRespawning()
    {
        if (isMine)
        {
            ZombieUIMatchController.Instance.ShowRespawning(true);
        }
        if (isMine || useAI)
        {
            Extension.WaitAndDo(ZombieMatchDataController.Instance.baseData.PlayerRespawnTime, () =>
            {
                Vector3 spawnPoint = ZombieMatchController.Instance.listSpawnPoint[UnityEngine.Random.Range(0, ZombieMatchController.Instance.listSpawnPoint.Count)];
                Respawn(spawnPoint);
            }, this, true);
        }

        if (mapMarker.isActiveAndEnabled)
        {
            if (mapMarker.markerImage == null)
            {
                return;
            }
            mapMarker.markerImage.sprite = Resources.Load<Sprite>("player_marker_dead");
        }
    }

    /// <summary>
    /// Emoji display runs through RPC_AddEmoji with a hide delay. 0 becomes 3 s, positive values
    /// are used as given, and a negative value leaves the emoji shown.
    /// </summary>
    public virtual void AddEmoji(string emojiName, float timeToDestroy = 0f)
    {
        RPC_AddEmoji(emojiName, timeToDestroy);
    }

    [PunRPC]
    public virtual void RPC_AddEmoji(string emojiName, float timeToDestroy = 0f)
    {
        emoji.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>(emojiName.ToLower());
        emoji.SetActive(true);
        emoji.GetComponent<Animation>().Play();

        if (timeToDestroy == 0)
        {
            timeToDestroy = 3f;
        }
        if (timeToDestroy > 0)
        {
            Extension.WaitAndDo(timeToDestroy, () =>
            {
                emoji.SetActive(false);
            }, this, true);
        }
    }

    /// <summary>
    /// Packs data, status and action into a three-element array in that fixed order, which
    /// ChangeFullData unpacks by index.
    /// </summary>
    public virtual void SendChangeFullData()
    {
        object[] sendData = new object[3];
        Debug.Log("SendChangeFullData: " + data.Stats.Kills);
        sendData[0] = data;
        sendData[1] = status;
        sendData[2] = action;

        byte[] byteData = Master.ObjectToByteArray(sendData);

        ChangeFullData(byteData);
    }

    /// <summary>
    /// Replaces data, status and action from the packed array and refreshes the match UI. If the
    /// received status says an item is held, the item is re-instantiated in hand.
    /// </summary>
    [PunRPC]
    public virtual void ChangeFullData(byte[] byteData)
    {
        object[] receiveData = (object[])Master.ByteArrayToObject(byteData);
        data = (CharacterDataController.CharacterDataInMatch)receiveData[0];
        Debug.Log("SendChangeFullData: " + data.Stats.Kills);
        status = (Status)receiveData[1];
        action = (Actions)receiveData[2];
        if (FindObjectOfType<UIMatchController>() != null)
        {
            UIMatchController.Instance.SetListPlayers();
            UIMatchController.Instance.SetMiniMap();
            UIMatchController.Instance.SetMatchStats();
        }
        if (status.HoldingItem)
        {
            HoldItem(status.HoldingItemID);
        }
    }
    /// <summary>
    /// Serializes only the status flags and applies them through ChangeStatus, which also
    /// re-creates a held item.
    /// </summary>
    public virtual void SendChangeStatus()
    {
        byte[] byteData = Master.ObjectToByteArray(status);
        ChangeStatus(byteData);
    }

    [PunRPC]
    public virtual void ChangeStatus(byte[] byteData)
    {
        status = (Status)Master.ByteArrayToObject(byteData);
        if (status.HoldingItem)
        {
            HoldItem(status.HoldingItemID);
        }
    }

    /// <summary>
    /// Sets health and caps it at MaxHealth, with no lower bound, so negatives pass through to
    /// CheckHealth. Only the local player or an AI reports the change, and it sends the uncapped
    /// health argument along with the incremented index.
    /// </summary>
    public virtual void ChangeHealth(float health)
    {
        changedHealthIndex++;
        data.CurrentHealth = health;
        if ((float)data.CurrentHealth > (float)data.MaxHealth)
        {
            data.CurrentHealth = data.MaxHealth;
        }
        if (isMine || useAI)
        {
            SendChangeHealth(health, changedHealthIndex);
        }
    }

    [PunRPC]
    public virtual void SendChangeHealth(float health, int thisChangedHealthIndex = 0)
    {
    }

    /// <summary>
    /// Updates the stored death count and refreshes the match player list and stats if a
    /// UIMatchController exists.
    /// </summary>
    [PunRPC]
    public virtual void ChangeDeadCount(int deadCount)
    {
        data.Stats.Dead = deadCount;
        if (FindObjectOfType<UIMatchController>() != null)
        {
            UIMatchController.Instance.SetListPlayers();
            UIMatchController.Instance.SetMatchStats();
        }
    }

    /// <summary>
    /// Updates the stored kill count and refreshes the match player list and stats if a
    /// UIMatchController exists.
    /// </summary>
    [PunRPC]
    public virtual void ChangeKillCount(int killCount)
    {
        data.Stats.Kills = killCount;
        if (FindObjectOfType<UIMatchController>() != null)
        {
            UIMatchController.Instance.SetListPlayers();
            UIMatchController.Instance.SetMatchStats();

        }
    }

    [PunRPC]
    public virtual void ChangeRotation(Quaternion rotation)
    {
        transform.rotation = rotation;
    }

    [PunRPC]
    public virtual void ChangePosition(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// Builds the clip name from action, weapon and layer, then plays it.
    /// </summary>
    public void PlayAnimation(Actions action, int layerIndex = 0, bool isScrossFade = true, bool playEvenPlaying = false, float normalizedTime = 0f, Action onComplete = null)
    {
        string animationName = this.GetAnimationName(action, layerIndex);
        PlayAnimation(animationName, layerIndex, isScrossFade, playEvenPlaying, normalizedTime, onComplete);
    }

    /// <summary>
    /// Skips a replay of the name already recorded on that layer unless playEvenPlaying is set. The
    /// callback slot is shared by all layers, so a newer call replaces any pending callback.
    /// </summary>
    public void PlayAnimation(string animationName, int layerIndex = 0, bool isScrossFade = true, bool playEvenPlaying = false, float normalizedTime = 0f, Action onComplete = null)
    {
        if (!playEvenPlaying && currentAnimationName[layerIndex] == animationName)
        {
            return;
        }
        this.onAnimationComplete = onComplete;
        RPC_PlayAnimation(animationName, layerIndex, isScrossFade, playEvenPlaying, normalizedTime);
    }

    [PunRPC]
    public virtual void RPC_PlayAnimation(string animationName, int layerIndex = 0, bool isScrossFade = true, bool playEvenPlaying = false, float normalizedTime = 0f)
    {
        doPlayAnimation(animationName, layerIndex, isScrossFade, playEvenPlaying, normalizedTime);
    }

    /// <summary>
    /// Records the name per layer and cross-fades over 0.1 s, or plays it instantly with no delay.
    /// After the delay, a non-looping clip schedules DoneAnimation for its length. The clip table
    /// indexer throws if the name is not a clip name. Only one DoneAnimation is pending across all
    /// layers, so a newer non-looping clip on any layer takes over the timer.
    /// </summary>
    public virtual void doPlayAnimation(string animationName, int layerIndex = 0, bool isScrossFade = true, bool playEvenPlaying = false, float normalizedTime = 0f)
    {
        if (!playEvenPlaying && currentAnimationName[layerIndex] == animationName)
        {
            return;
        }

        float delay = 0.1f;
        currentAnimationName[layerIndex] = animationName;
        currentAnimatorLayerIndex = layerIndex;
        if (isScrossFade)
        {
            animator.CrossFade(animationName, delay, layerIndex, normalizedTime);
        }
        else
        {
            animator.Play(animationName, layerIndex, normalizedTime);
            delay = 0f;
        }

        Extension.WaitAndDo(delay, () =>
        {
            if (animationName == "No-Animation")
            {
                return;
            }

            AnimationClipInfo clipInfo = listAnimationClipInfo[animationName];
            if (!clipInfo.IsLoop)
            {
                CancelInvoke("DoneAnimation");
                Invoke("DoneAnimation", clipInfo.Length);
            }
        }, this, true);
    }

    /// <summary>
    /// Clears the recorded name on the layer played last, so the same clip can be replayed, then
    /// runs the stored callback once.
    /// </summary>
    private void DoneAnimation()
    {
        currentAnimationName[currentAnimatorLayerIndex] = string.Empty;
        currentAnimatorLayerIndex = 0;
        if (onAnimationComplete != null)
        {
            onAnimationComplete();
            onAnimationComplete = null;
        }
    }

    /// <summary>
    /// Examples: Gun, Run on layer 1 gives "Upper-Gun-Run"; a second weapon whose ID contains
    /// "Sword" (case-sensitive) with Attack on layer 0 gives "Base-Sword-Attack". Other second
    /// weapons use "Axe", and layers other than 0 or 1 return an empty string.
    /// </summary>
    public string GetAnimationName(Actions action, int layerIndex = 0)
    {
        string animationName = string.Empty;
        string weaponName = "Gun";
        if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
        {
            if (data.EquippedSecondWeaponID.ToString().Contains("Sword"))
                weaponName = "Sword";
            else
                weaponName = "Axe";
        }
        if (layerIndex == 0)
        {
            animationName = "Base-" + weaponName + "-" + action;
        }
        else if (layerIndex == 1)
        {
            animationName = "Upper-" + weaponName + "-" + action;
        }
        return animationName;
    }

    /// <summary>
    /// Compares the short-name hash of the animator's current state on that layer with the given
    /// name's hash.
    /// </summary>
    public bool CheckAnimationIsRunning(string animationName, int layerIndex = 0)
    {
        AnimatorStateInfo currentAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
        int currentAnimationNameHash = Animator.StringToHash(animationName);
        if (currentAnimatorStateInfo.shortNameHash == currentAnimationNameHash)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Last requested animation per animator layer, with five slots for layers 0 to 4; a higher
    /// layer index throws when indexed here.
    /// </summary>
    [HideInInspector] public string[] currentAnimationName = new string[]{
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
        };

    [HideInInspector] public int currentAnimatorLayerIndex = 0;
    /// <summary>
    /// Single completion callback, run and cleared by DoneAnimation.
    /// </summary>
    [HideInInspector] public Action onAnimationComplete;

    /// <summary>
    /// Loads the clip from Resources under "Audio/Sounds/" and plays it as a one-shot, unless sound
    /// is switched off globally.
    /// </summary>
    [PunRPC]
    public virtual void PlaySound(string soundName, float volumne = 1f)
    {
        if (!AudioController.Instance.isSoundOn)
        {
            return;
        }
        AudioClip sound = Resources.Load<AudioClip>("Audio/Sounds/" + soundName);
        PlaySound(sound, volumne);
    }

    [PunRPC]
    public virtual void PlaySound(AudioClip clip, float volumne = 1f)
    {
        if (!AudioController.Instance.isSoundOn)
        {
            return;
        }
        audioSource.PlayOneShot(clip, volumne);
    }
}
