/*
 * Drives one character in a match. On awake it finds its child objects, adds a head UI element to
 * the current mode's canvas, decides whether the character is the local player, an AI or a remote
 * copy, and loads its match data. Each frame the local character reads the joysticks to move and
 * aim, and the head UI follows it on screen. Attacks, hits, deaths, respawns, items and buffs flip
 * flags in a shared Status object and fields of data, and callbacks handed to WaitAndDo or Invoke
 * end the timed states. Many methods carry Photon's [PunRPC] attribute, state travels as byte
 * arrays between paired send and receive methods, and animations go through PlayAnimation, which
 * tracks the last state name per animator layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExtensionPlugins;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using CodeStage.AntiCheat.ObscuredTypes;


public class CharacterControllerInMatch : MonoBehaviour
{
    /// <summary>
    /// Mount objects for the weapons. RPC_SetWeapon shows one of Gun, Sword and Axe and hides the
    /// other two when its branch matches, and HoldItem, FinishThrow and Respawn toggle Root.
    /// </summary>
    [HideInInspector] public WeaponRoot weaponRoot = new WeaponRoot();
    [HideInInspector] public GameObject model;
    [HideInInspector] public Animator animator;
    [HideInInspector] public GameObject uiCanvas;
    [HideInInspector] public RectTransform uiRoot;
    [HideInInspector] public RectTransform playerInfoUI;
    [HideInInspector] public PhotonView photonView;
    [HideInInspector] public Rigidbody rb;
    [HideInInspector] public Image healthBar;
    [HideInInspector] public Text playerNameTxt;
    [HideInInspector] public NavMeshAgent navMeshAgent;
    [HideInInspector] public CharacterController moveController;
    [HideInInspector] public GameObject itemRoot;
    [HideInInspector] public GameObject emojiRoot;
    [HideInInspector] public GameObject effectRoot;
    [HideInInspector] public MapMarker mapMarker;
    [HideInInspector] public GameObject lockedTarget;
    [HideInInspector] public GameObject alertRoot;
    [HideInInspector] public GameObject secondWeaponCollider;
    /// <summary>
    /// The character's live stats and equipment. On awake it comes from the Photon instantiation
    /// data or, for the offline local player, from CharacterDataController; ChangeFullData and
    /// PowerUp replace it as a whole.
    /// </summary>
    public CharacterDataController.CharacterDataInMatch data;
    /// <summary>
    /// Clone of data taken by PowerUp. UnPowerUp copies four fields back from it and then sets it
    /// to null, so it is non-null only while a power-up runs.
    /// </summary>
    public CharacterDataController.CharacterDataInMatch dataBeforePowerUp;
    public Weapon weapon = new Weapon();
    public Status status = new Status();
    /// <summary>
    /// Current action, set through SetAction from an enum name. Most methods return early when it
    /// is Dead.
    /// </summary>
    public Actions action;
    public GameObject holdingItemGO;
    /// <summary>
    /// While lockedMove is true, Move forces idle and returns; LockMove sets it. GunShoot and
    /// SecondWeaponAttack refuse to start while lockedAttack is set.
    /// </summary>
    public bool lockedMove;
    public bool lockedAttack;
    /// <summary>
    /// ID of the last attacker recorded by GetHit. Dead falls back to it when it is called with no
    /// killer ID.
    /// </summary>
    [HideInInspector] public string lastHitByPlayerID;
    /// <summary>
    /// Emoji resource names shown after a kill. SetAllEmojis uses every name here and in the next
    /// list as a dictionary key, so a name repeated across the two lists makes Add throw.
    /// </summary>
    public List<string> emojisWhenKilledEnemy = new List<string>()
    {
        "emoji_bigsmile",
        "emoji_cool",
        "emoji_kiss",
        "emoji_silly"
    };

    public List<string> emojisWhenWereKilled = new List<string>()
    {
        "emoji_dead",
        "emoji_cry",
        "emoji_disappoint",
        "emoji_angry",
    };

    /// <summary>
    /// Emoji name to its instance under emojiRoot, filled by SetAllEmojis. RPC_AddEmoji indexes it
    /// directly, so the name must be in one of the two lists.
    /// </summary>
    public Dictionary<string, GameObject> emojis = new Dictionary<string, GameObject>();
    /// <summary>
    /// Alert child name to its object, filled by SetAllAlerts. ShowAlert indexes it directly.
    /// </summary>
    public Dictionary<string, GameObject> alerts = new Dictionary<string, GameObject>();
    /// <summary>
    /// Clip name to length and loop flag. doPlayAnimation reads it to decide when DoneAnimation
    /// runs.
    /// </summary>
    public Dictionary<string, AnimationClipInfo> listAnimationClipInfo = new Dictionary<string, AnimationClipInfo>();
    public AudioSource audioSource;
    /// <summary>
    /// True only for the character controlled on this device. It gates joystick input, rewards, HUD
    /// calls and the outgoing health updates in ChangeHealth.
    /// </summary>
    public bool isMine;
    public bool useAI;
    /// <summary>
    /// Speed multiplier used by Move and by navMeshAgent.speed. SlowMovement lowers it and
    /// ToNormalMoveSpeed resets it to 1.
    /// </summary>
    public float offerMoveSpeed = 1f;
    /// <summary>
    /// Cool-down gate. GunShoot and SecondWeaponAttack clear it, and their WaitAndDo callback sets
    /// it again after attackSpeedTime.
    /// </summary>
    private bool isCanAttack = true;
    /// <summary>
    /// World positions of the gun's bullet spawns. It is rebuilt on every shot so its length
    /// matches the current gun's spawn count.
    /// </summary>
    private Vector3[] bulletSpawnPositions;
    private ObscuredFloat firstY;
    /// <summary>
    /// Set by AttackRotateController while the aim stick is past its dead zone. Move then leaves
    /// the facing to aiming.
    /// </summary>
    public bool isPressingAttack;
    /// <summary>
    /// Seconds between attacks. StartAttack computes it from the weapon's fire rate or attack
    /// speed.
    /// </summary>
    private float attackSpeedTime;
    /// <summary>
    /// Name last played on each animator layer, indices 0 to 4. PlayAnimation skips a name already
    /// stored for its layer, and DoneAnimation clears the entry so the same clip can play again.
    /// </summary>
    [HideInInspector] public string[] currentAnimationName = new string[]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
    [HideInInspector] public GameObject eff_PowerUpCharacter;

    /// <summary>
    /// Unity calls Awake before Start. It forwards to the virtual OnAwake so that subclasses can
    /// replace the setup.
    /// </summary>
    private void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// Strips ragdoll physics. It removes CharacterJoint components anywhere under this object
    /// first, since each joint relies on a Rigidbody, and then removes every Rigidbody under the
    /// Root child. A Rigidbody on this object itself is outside Root and stays.
    /// </summary>
    private void RemoveAllRigidbody()
    {
        CharacterJoint[] joints = GetComponentsInChildren<CharacterJoint>();
        foreach (CharacterJoint joint in joints)
        {
            Destroy(joint);
        }

        Rigidbody[] bodies = this.transform.Find("Root").transform.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in bodies)
        {
            GameObject.Destroy(body);
        }
    }

    /// <summary>
    /// AssignObjects runs first because the isMine block below writes to playerNameTxt and
    /// healthBar, which it looks up. With a PhotonView, data is deserialized from the first
    /// instantiation-data entry; without one, a character without an AI component is the offline
    /// local player and takes the controller's current data. An AI component always makes useAI
    /// true and isMine false, whatever the PhotonView reports.
    /// </summary>
    public virtual void OnAwake()
    {
        // Restarting at 0 means the first ChangeHealth after awake sends index 1.
        changedHealthIndex = 0;
        AssignObjects();
        firstY = transform.position.y;
        if (photonView != null)
        {
            isMine = photonView.isMine;
            object[] insData = photonView.instantiationData;
            if (insData != null)
            {
                // The first instantiation entry must hold the serialized CharacterDataInMatch
                // bytes. Both casts throw if it holds anything else.
                data = (CharacterDataController.CharacterDataInMatch) Master.ByteArrayToObject(
                    (byte[]) insData[0]);
            }

            if (GetComponent<CharacterAIController>() != null ||
                GetComponent<CharacterAIControllerInZombieMatch>() != null)
            {
                useAI = true;
                isMine = false;
            }
        }
        else
        {
            if (GetComponent<CharacterAIController>() != null ||
                GetComponent<CharacterAIControllerInZombieMatch>() != null)
            {
                useAI = true;
                isMine = false;
            }
            else
            {
                isMine = true;
                useAI = false;
                data = Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch;
            }
        }

        if (isMine)
        {
            // The local player's data object is stored back into the shared controller, and its
            // item list is published, so later reads there see this same instance.
            Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch = data;
            Singleton<ItemDataController>.Instance.listItem = data.ItemsHaving;
            playerNameTxt.text = Singleton<CharacterDataController>.Instance.currentCharacterData.Name;
            healthBar.color = GameContrants.Colors.Green;
            playerNameTxt.color = GameContrants.Colors.Yellow;
        }

        // MoveSpeed is ten times the agent speed, so MoveSpeed 50 gives navMeshAgent.speed 5. That
        // matches the per-frame step in Move.
        navMeshAgent.speed = (float) data.MoveSpeed / 10;

        SetInfoByData();
    }

    /// <summary>
    /// Applies data to the visuals: head UI, weapon, skin and health bar. It then asks
    /// MatchController to rebuild its player list when one exists in the scene. Because CheckHealth
    /// runs here, data arriving with zero health triggers Dead.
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

    private void Start()
    {
        OnStart();
    }

    /// <summary>
    /// Runs only for the local player. It sets up the Classic or Zombie HUD (Training gets none
    /// here), binds the attack button's press and release to StartAttack and EndAttack, and
    /// consumes buff items.
    /// </summary>
    public virtual void OnStart()
    {
        if (isMine)
        {
            if (Master.currentGameMode == Master.GameMode.Classic)
            {
                Singleton<UIMatchController>.Instance.FirstSetListPlayers();
                Singleton<UIMatchController>.Instance.SetMiniMap();
                Singleton<UIMatchController>.Instance.SetMatchStats();
            }
            else if (Master.currentGameMode == Master.GameMode.Zombie)
            {
                Singleton<ZombieUIMatchController>.Instance.FirstSetListPlayer();
                Singleton<ZombieUIMatchController>.Instance.SetMiniMap();
            }

            Singleton<JoystickController>.Instance.AddAttackPointerDownEvent(() =>
            {
                StartAttack();
            });

            Singleton<JoystickController>.Instance.AddAttackPointerUpEvent(() =>
            {
                EndAttack();
            });

            Singleton<ItemDataController>.Instance.ConsumeBuffItemUsing();
        }
    }

    void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Movement runs before aiming, so in the same frame a rotation from the aim stick replaces the
    /// movement facing set in Move.
    /// </summary>
    public virtual void OnUpdate()
    {
        MovementController();
        AttackRotateController();
    }

    void LateUpdate()
    {
        OnLateUpdate();
    }

    /// <summary>
    /// Keeps the head UI over the character. The camera's viewport point, 0 to 1 per axis, is
    /// scaled by the mode's uiRoot size and shifted by half, giving a position relative to the
    /// canvas centre. For viewport x 0.75 on a 1920-wide root, x = 1440 - 960 = 480. Modes other
    /// than the three listed leave the position at zero.
    /// </summary>
    public virtual void OnLateUpdate()
    {
        Vector2 ViewportPosition = Singleton<CameraPlayerController>.Instance.camera.WorldToViewportPoint(gameObject.transform.position);
        
        Vector2 uiPosition = Vector2.zero;
        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            uiPosition = new Vector2(ViewportPosition.x * Singleton<UIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.x - Singleton<UIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.x * 0.5f,
                                    ViewportPosition.y * Singleton<UIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.y - Singleton<UIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.y * 0.5f);
        }
        else if (Master.currentGameMode == Master.GameMode.Zombie)
        {
            uiPosition = new Vector2(ViewportPosition.x * Singleton<ZombieUIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.x - Singleton<ZombieUIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.x * 0.5f,
                ViewportPosition.y * Singleton<ZombieUIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.y - Singleton<ZombieUIMatchController>.Instance.assignObjects.uiRoot.sizeDelta.y * 0.5f);
        }
        else if (Master.currentGameMode == Master.GameMode.Training)
        {
            uiPosition = new Vector2(ViewportPosition.x * Singleton<UITrainingController>.Instance.assignObjects.uiRoot.sizeDelta.x - Singleton<UITrainingController>.Instance.assignObjects.uiRoot.sizeDelta.x * 0.5f,
                ViewportPosition.y * Singleton<UITrainingController>.Instance.assignObjects.uiRoot.sizeDelta.y - Singleton<UITrainingController>.Instance.assignObjects.uiRoot.sizeDelta.y * 0.5f);
        }

        uiRoot.anchoredPosition = uiPosition;

        // After the match ends, the head UI is hidden every frame.
        if (MatchController.status == MatchController.Status.Over)
        {
            uiRoot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops coroutines and pending Invoke calls such as UnUseMagnet, ToNormalMoveSpeed and
    /// DoneAnimation when the character is destroyed.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
    }

    /// <summary>
    /// Finds components and named children and adds a CharacterUIGameplayElement to the current
    /// mode's UI. It then reads the health bar, name text, emoji and alert roots from that element.
    /// The order matters: uiRoot must exist before its children are read, and animator must be
    /// assigned before GetAnimationClipInfo.
    /// </summary>
    public virtual void AssignObjects()
    {
        model = gameObject.GetChildByName("Model", false);

        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        photonView = GetComponent<PhotonView>();
        audioSource = GetComponent<AudioSource>();

        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            uiRoot = Singleton<UIMatchController>.Instance.AddUIGameplayElement(
                    Resources.Load<GameObject>("CharacterUIGameplayElement"), gameObject)
                .GetComponent<RectTransform>();
        }
        else if (Master.currentGameMode == Master.GameMode.Zombie)
        {
            uiRoot = Singleton<ZombieUIMatchController>.Instance.AddUIGameplayElement(
                    Resources.Load<GameObject>("CharacterUIGameplayElement"), gameObject)
                .GetComponent<RectTransform>();
        }
        else if (Master.currentGameMode == Master.GameMode.Training)
        {
            uiRoot = Singleton<UITrainingController>.Instance.AddUIGameplayElement(
                    Resources.Load<GameObject>("CharacterUIGameplayElement"), gameObject)
                .GetComponent<RectTransform>();
        }

        playerInfoUI = uiRoot.gameObject.GetChildByName("PlayerInfo", false).GetComponent<RectTransform>();
        weaponRoot.Root = gameObject.GetChildByName("WeaponRoot", true);
        weaponRoot.Gun = gameObject.GetChildByName("GunRoot", false);
        weaponRoot.Sword = gameObject.GetChildByName("SwordRoot", false);
        weaponRoot.Axe = gameObject.GetChildByName("AxeRoot", false);
        emojiRoot = uiRoot.gameObject.GetChildByName("Emoji", true);
        emojiRoot.SetActive(false);
        effectRoot = gameObject.GetChildByName("EffectRoot", true);
        itemRoot = gameObject.GetChildByName("ItemRoot", true);
        mapMarker = GetComponent<MapMarker>();
        lockedTarget = gameObject.GetChildByName("LockedTarget", true);
        lockedTarget.SetActive(false);

        healthBar = uiRoot.gameObject.GetChildByName("HealthBarForceground", true).GetComponent<Image>();
        playerNameTxt = uiRoot.gameObject.GetChildByName("PlayerName", true).GetComponent<Text>();
        alertRoot = uiRoot.gameObject.GetChildByName("Alert", true);

        secondWeaponCollider = gameObject.GetChildByName("SecondWeaponCollider", false);
        secondWeaponCollider.SetActive(false);

        GetAnimationClipInfo();

        navMeshAgent = GetComponent<NavMeshAgent>();
        moveController = GetComponent<CharacterController>();
        // The pool key joins this object's instance ID with the effect name, so each character
        // gets its own blood-effect pool. GetHit fetches from the same key.
        Extension.Instance.CreateGameObjectPool(gameObject.GetInstanceID() + "Eff_BloodExplosion_1", "Eff_BloodExplosion_1", 10, gameObject, transform.position + new Vector3(0, 1f, 0), 1.5f);

        SetAllEmojis();
        SetAllAlerts();

        RemoveAllRigidbody();
    }

    /// <summary>
    /// Rebuilds the emoji set from scratch. Old children and dictionary entries are cleared, then
    /// one hidden CharacterEmoji instance is made per name in both lists, given the sprite loaded
    /// from Resources under that name, and registered under it.
    /// </summary>
    private void SetAllEmojis()
    {
        emojis.Clear();
        GameObject emojiPrefab = Resources.Load<GameObject>("CharacterEmoji");
        emojiRoot.ClearAllChilds();

        foreach (string emojiName in emojisWhenWereKilled)
        {
            GameObject emojiGO = emojiRoot.AddChild(emojiPrefab);
            emojiGO.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>(emojiName);
            emojiGO.name = emojiName;
            emojiGO.SetActive(false);
            emojis.Add(emojiName, emojiGO);
        }

        foreach (string emojiName in emojisWhenKilledEnemy)
        {
            GameObject emojiGO = emojiRoot.AddChild(emojiPrefab);
            emojiGO.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>(emojiName);
            emojiGO.name = emojiName;
            emojiGO.SetActive(false);
            emojis.Add(emojiName, emojiGO);
        }
    }

    /// <summary>
    /// Registers each direct child of alertRoot under its object name and hides it. Two children
    /// with the same name make Add throw.
    /// </summary>
    private void SetAllAlerts()
    {
        alerts.Clear();

        foreach (Transform alertGO in alertRoot.transform)
        {
            alerts.Add(alertGO.gameObject.name, alertGO.gameObject);
            alertGO.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// doPlayAnimation later looks up animator state names in this table. So every state it plays,
    /// other than "No-Animation", needs a clip with exactly the same name.
    /// </summary>
    public virtual void GetAnimationClipInfo()
    {
        listAnimationClipInfo.Clear();
        AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
        foreach (AnimationClip clip in clips)
        {
            listAnimationClipInfo.Add(clip.name, new AnimationClipInfo()
            {
                Name = clip.name,
                Length = clip.length,
                IsLoop = clip.isLooping
            });
        }
    }

    /// <summary>
    /// The local player gets a green bar and a yellow name. Other characters are coloured by
    /// comparing their team with the local player's: green for teammates, red for opponents. The
    /// bar is reset to full, and CheckHealth later sets the real fill.
    /// </summary>
    public virtual void SetHeadInfo()
    {
        playerInfoUI.gameObject.SetActive(true);

        if (isMine)
        {
            healthBar.color = GameContrants.Colors.Green;
            playerNameTxt.color = GameContrants.Colors.Yellow;
        }
        else
        {
            if (data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
            {
                healthBar.color = GameContrants.Colors.Green;
                playerNameTxt.color = GameContrants.Colors.Green;
            }
            else
            {
                healthBar.color = GameContrants.Colors.Red;
                playerNameTxt.color = GameContrants.Colors.Red;
            }
        }

        healthBar.fillAmount = 1;
        playerNameTxt.text = data.Name;
    }

    public virtual void SetCharacterSkin()
    {
        Singleton<CharacterSkinDataController>.Instance.SetCharacterSkin(gameObject, data.CharacterSkinID);
    }

    /// <summary>
    /// Looks up the equipped gun or second weapon by the ID in data and serializes it. The bytes go
    /// to RPC_SetWeapon, the same form a remote call would carry. Any other weapon type passes null
    /// bytes.
    /// </summary>
    public virtual void SetWeapon(GameContrants.WeaponTypes weaponType = GameContrants.WeaponTypes.Gun)
    {
        byte[] weaponData = null;
        switch (weaponType)
        {
            case GameContrants.WeaponTypes.Gun:
                weaponData = Master.ObjectToByteArray(
                    Singleton<GunDataController>.Instance.GetGunDataByID(data.EquippedGunID));
                break;
            case GameContrants.WeaponTypes.SecondWeapon:
                weaponData = Master.ObjectToByteArray(
                    Singleton<SecondWeaponDataController>.Instance.GetSecondWeaponDataByID(
                        data.EquippedSecondWeaponID));
                break;
        }

        RPC_SetWeapon(weaponType, weaponData);
    }

    /// <summary>
    /// Clears the mount, adds the prefab named by the weapon's ID as its child, binds its
    /// controller and shows only that mount. Second weapons are told apart by whether the ID
    /// contains "sword" or "axe", ignoring case. An ID with neither changes no objects but still
    /// sets DefaultWeapon. The local owner then broadcasts its full state.
    /// </summary>
    [PunRPC]
    public virtual void RPC_SetWeapon(GameContrants.WeaponTypes weaponType, byte[] weaponData)
    {
        if (weaponType == GameContrants.WeaponTypes.Gun)
        {
            GunDataController.GunData gunData = (GunDataController.GunData) Master.ByteArrayToObject(weaponData);
            weaponRoot.Gun.ClearAllChilds();
            GameObject gunGO = weaponRoot.Gun.AddChild(Resources.Load<GameObject>(gunData.ID));
            gunGO.transform.localPosition = new Vector3(0, 0, 0);
            weapon.Gun = gunGO.GetComponent<GunController>();
            weapon.Gun.Set(gunData, gameObject);
            weaponRoot.Gun.SetActive(true);
            weaponRoot.Sword.SetActive(false);
            weaponRoot.Axe.SetActive(false);
        }
        else
        {
            SecondWeaponDataController.SecondWeaponData secondWeaponData =
                (SecondWeaponDataController.SecondWeaponData) Master.ByteArrayToObject(weaponData);
            if (secondWeaponData.ID.ToString().ToLower().Contains("sword"))
            {
                weaponRoot.Sword.ClearAllChilds();
                GameObject secondWeaponGO = weaponRoot.Sword.AddChild(Resources.Load<GameObject>(secondWeaponData.ID));
                weapon.SecondWeapon = secondWeaponGO.GetComponent<SwordController>();
                weapon.SecondWeapon.Set(secondWeaponData, gameObject);
                secondWeaponGO.transform.localPosition = new Vector3(0, 0, 0);
                weaponRoot.Gun.SetActive(false);
                weaponRoot.Sword.SetActive(true);
                weaponRoot.Axe.SetActive(false);
            }
            else if (secondWeaponData.ID.ToString().ToLower().Contains("axe"))
            {
                weaponRoot.Axe.ClearAllChilds();
                GameObject secondWeaponGO = weaponRoot.Axe.AddChild(Resources.Load<GameObject>(secondWeaponData.ID));
                weapon.SecondWeapon = secondWeaponGO.GetComponent<AxeController>();
                weapon.SecondWeapon.Set(secondWeaponData, gameObject);
                secondWeaponGO.transform.localPosition = new Vector3(0, 0, 0);
                weaponRoot.Gun.SetActive(false);
                weaponRoot.Sword.SetActive(false);
                weaponRoot.Axe.SetActive(true);
            }
        }

        data.DefaultWeapon = weaponType;

        // Forcing idle re-applies idle clips for the new weapon, since GetAnimationName builds
        // names from the DefaultWeapon set just above.
        Idle(true);

        if (isMine)
        {
            SendChangeFullData();
        }
    }

    /// <summary>
    /// Stores the type returned by CharacterDataController.ChangeDefaultWeapon in data, then equips
    /// the type read from dataOnServer.DefaultWeapon.
    /// </summary>
    public virtual void ChangeDefaultWeapon()
    {
        data.DefaultWeapon = Singleton<CharacterDataController>.Instance.ChangeDefaultWeapon(false, false);
        SetWeapon(Singleton<CharacterDataController>.Instance.dataOnServer.DefaultWeapon);
    }


    /// <summary>
    /// Runs only for a local character that is alive in a match that isn't over. While the move
    /// stick is pressed, the nav agent is enabled and Move steps along the stick direction. On
    /// release the agent is disabled and Idle runs, which returns at once if the character is
    /// already idle.
    /// </summary>
    public virtual void MovementController()
    {
        if (!isMine ||
            MatchController.status == MatchController.Status.Over ||
            action == Actions.Dead
        )
        {
            return;
        }

        if (JoystickController.isPressingMovement)
        {
            if (!navMeshAgent.enabled)
            {
                navMeshAgent.enabled = true;
            }

            Move(JoystickController.joystickDirection_Movement, true);
        }
        else
        {
            if (navMeshAgent.enabled)
            {
                navMeshAgent.enabled = false;
            }

            Idle();
        }
    }

    /// <summary>
    /// The aim stick counts only when x or z lies beyond 0.5. For (0.3, 0, 0.4) nothing turns and
    /// isPressingAttack is false; for (0.6, 0, 0.2) the character faces targetRotation_Shoot. The
    /// positive side uses &gt; and the negative side &lt;=, so exactly -0.5 counts and 0.5 does
    /// not.
    /// </summary>
    public virtual void AttackRotateController()
    {
        if (!isMine ||
            MatchController.status == MatchController.Status.Over)
        {
            return;
        }

        float dectectRotateValue = 0.5f;

        if (JoystickController.isPressingAttack && JoystickController.joystickDirection_Shoot != Vector3.zero)
        {
            if (JoystickController.joystickDirection_Shoot.x > dectectRotateValue ||
                JoystickController.joystickDirection_Shoot.x <= -dectectRotateValue ||
                JoystickController.joystickDirection_Shoot.z > dectectRotateValue ||
                JoystickController.joystickDirection_Shoot.z <= -dectectRotateValue)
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
    /// Computes the attack interval, then starts the gun or melee chain. The interval is (110 -
    /// speed) / 100 seconds: FireRate 60 gives 0.5 s, 110 gives 0, and values above 110 give a
    /// negative delay. It does nothing while holding or throwing an item, swinging, being hit or
    /// cooling down.
    /// </summary>
    [PunRPC]
    public virtual void StartAttack()
    {
        if (status.HoldingItem || status.ThrowingItem || status.SecondWeaponAttacking || status.GettingHit ||
            !isCanAttack)
        {
            return;
        }

        float attackSpeed = 0;

        if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
        {
            attackSpeed = weapon.Gun.gunData.FireRate.Final;
        }
        else if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
        {
            attackSpeed = weapon.SecondWeapon.secondWeaponData.AttackSpeed.Final;
        }

        attackSpeedTime = (110 - attackSpeed) / 100;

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
    /// Releasing the button clears GunShooting and stops the gun. A melee swing is told to end only
    /// if a SecondWeapon controller exists. Nothing happens while an item is held or thrown.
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
    /// Fires one shot and keeps a repeat chain going. It blocks new attacks, then after
    /// attackSpeedTime re-enables them and fires again while the button (local player) or the AI's
    /// isStartAttack flag is still on. Remote copies are neither mine nor AI, so they never repeat.
    /// The two rolls and the spawn positions are taken here and passed to doShoot as arguments.
    /// </summary>
    [PunRPC]
    public virtual void GunShoot()
    {
        if (action == Actions.Dead ||
            MatchController.status == MatchController.Status.Over ||
            status.HoldingItem || status.ThrowingItem ||
            !isCanAttack || status.Respawning || status.SecondWeaponAttacking ||
            status.GettingHit || lockedAttack ||
            data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon ||
            MatchController.status == MatchController.Status.Over)
        {
            return;
        }

        AttackRotateController();

        // A character with Gun_11 equipped plays no attack clip here, so its GunShooting flag is
        // cleared only by other paths such as EndAttack, HoldItem, GetHit or Dead.
        if (data.EquippedGunID != "Gun_11")
        {
            // Plays the upper-layer attack clip without a crossfade, replaying it even if it is
            // current. Its completion callback clears the shooting flag and forces idle.
            PlayAnimation(Actions.Attack, 1, false, true, 0, () =>
            {
                status.GunShooting = false;
                Idle(true);
            });
        }

        isCanAttack = false;

        ExtensionPlugins.Extension.WaitAndDo(attackSpeedTime, () =>
        {
            isCanAttack = true;
            if (isMine || useAI)
            {
                bool isPressingAttackButton = true;
                if (isMine && !useAI)
                {
                    isPressingAttackButton = JoystickController.isPressingAttack;
                }
                else if (useAI && !isMine)
                {
                    // An AI in Training mode keeps the default true, so it goes on attacking.
                    if (Master.currentGameMode == Master.GameMode.Classic)
                    {
                        isPressingAttackButton = GetComponent<CharacterAIController>().isStartAttack;
                    }
                    else if (Master.currentGameMode == Master.GameMode.Zombie)
                    {
                        isPressingAttackButton = GetComponent<CharacterAIControllerInZombieMatch>().isStartAttack;
                    }
                }

                if (isPressingAttackButton)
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
        }, this, false);


        // Both rolls fall in 0 to 100, matching the percent thresholds that HitByPlayerBullet
        // compares them with.
        float randomNumberForCritical = Random.Range(0f, 100f);
        float randomNumberForDodge = Random.Range(0f, 100f);
        bulletSpawnPositions = new Vector3[weapon.Gun.bulletSpawns.Count()];
        for (int i = 0; i < weapon.Gun.bulletSpawns.Count(); i++)
        {
            bulletSpawnPositions[i] = weapon.Gun.bulletSpawns[i].position;
        }

        doShoot(transform.position, transform.rotation, bulletSpawnPositions, randomNumberForCritical,
            randomNumberForDodge);
    }

    /// <summary>
    /// Snaps the character to the given position and rotation, then fires from the given spawn
    /// points and marks GunShooting. It blocks the same states as GunShoot except the cool-down and
    /// lockedAttack.
    /// </summary>
    [PunRPC]
    public virtual void doShoot(Vector3 position, Quaternion rotation, Vector3[] bulletSpawnPositions,
        float randomNumberForCritical, float randomNumberForDodge)
    {
        if (action == Actions.Dead ||
            MatchController.status == MatchController.Status.Over ||
            status.Respawning || status.SecondWeaponAttacking || status.HoldingItem ||
            status.ThrowingItem || status.GettingHit || MatchController.status == MatchController.Status.Over)
        {
            return;
        }

        transform.position = position;
        transform.rotation = rotation;
        if (weapon.Gun != null)
        {
            weapon.Gun.Shoot(bulletSpawnPositions, randomNumberForCritical, randomNumberForDodge);
            status.GunShooting = true;
        }
    }

    /// <summary>
    /// The melee counterpart of GunShoot, with the same cool-down and repeat chain, followed by
    /// doSecondWeaponAttack and a numbered attack clip. Random.Range on ints excludes its maximum,
    /// so with an axe the clip is one of "Base-Axe-Attack-1" to "Base-Axe-Attack-5". Each of these
    /// must exist in listAnimationClipInfo.
    /// </summary>
    [PunRPC]
    public virtual void SecondWeaponAttack()
    {
        if (action == Actions.Dead ||
            MatchController.status == MatchController.Status.Over ||
            status.Respawning || status.SecondWeaponAttacking || status.HoldingItem || status.ThrowingItem ||
            status.GettingHit || lockedAttack ||
            data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
        {
            return;
        }


        AttackRotateController();
        isCanAttack = false;
        ExtensionPlugins.Extension.WaitAndDo(attackSpeedTime, () =>
        {
            isCanAttack = true;
            if (isMine || useAI)
            {
                bool isPressingAttackButton = true;
                if (isMine && !useAI)
                {
                    isPressingAttackButton = JoystickController.isPressingAttack;
                }
                else if (useAI && !isMine)
                {
                    if (Master.currentGameMode == Master.GameMode.Classic)
                    {
                        isPressingAttackButton = GetComponent<CharacterAIController>().isStartAttack;
                    }
                    else if (Master.currentGameMode == Master.GameMode.Zombie)
                    {
                        isPressingAttackButton = GetComponent<CharacterAIControllerInZombieMatch>().isStartAttack;
                    }
                }

                if (isPressingAttackButton)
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
        }, this, false);

        float randomNumberForCritical = Random.Range(0f, 100f);
        float randomNumberForDodge = Random.Range(0f, 100f);

        doSecondWeaponAttack(transform.position, transform.rotation, randomNumberForCritical, randomNumberForDodge);
        PlayAnimation(GetAnimationName(Actions.Attack) + "-" + Random.Range(1, 6));
    }

    /// <summary>
    /// Sets SecondWeaponAttacking for a fixed 0.5 s, regardless of attack speed. Meanwhile Move and
    /// Idle return early and further swings are refused. When it ends, the second-weapon collider
    /// is hidden and idle is forced.
    /// </summary>
    [PunRPC]
    public virtual void doSecondWeaponAttack(Vector3 position, Quaternion rotation, float randomNumberForCritical,
        float randomNumberForDodge)
    {
        if (action == Actions.Dead ||
            MatchController.status == MatchController.Status.Over ||
            status.HoldingItem ||
            status.ThrowingItem || status.Respawning || status.SecondWeaponAttacking || status.GettingHit)
        {
            return;
        }

        status.SecondWeaponAttacking = true;

        transform.position = position;
        transform.rotation = rotation;
        weapon.SecondWeapon.Attack(randomNumberForCritical, randomNumberForDodge);

        ExtensionPlugins.Extension.WaitAndDo(0.5f, () =>
        {
            secondWeaponCollider.SetActive(false);
            status.SecondWeaponAttacking = false;
            Idle(true);
        }, this, false);
    }

    /// <summary>
    /// The fill is health over max, so 150 of 200 gives 0.75. At zero or below the character dies,
    /// and the Dead check keeps a second call from dying again.
    /// </summary>
    [PunRPC]
    public virtual void CheckHealth()
    {
        healthBar.fillAmount = (float) data.CurrentHealth / data.MaxHealth;
        if (data.CurrentHealth <= 0 && action != Actions.Dead)
        {
            Dead();
        }
    }

    /// <summary>
    /// Saves a clone of data, swaps in the powered-up data from CharacterDataController and zeroes
    /// energy in both copies. While UsingPowerUp is set, AddEnergy gains nothing. After
    /// baseData.PowerUpTime, UnPowerUp ends it.
    /// </summary>
    [PunRPC]
    public virtual void PowerUp()
    {
        dataBeforePowerUp =
            (CharacterDataController.CharacterDataInMatch) Master.CloneObject(data);


        data = Singleton<CharacterDataController>.Instance.GetDataPowerUp(data, -1);
        data.CurrentEnergy = 0;
        dataBeforePowerUp.CurrentEnergy = 0;

        status.UsingPowerUp = true;
        PlaySound("snd_powerUpCharacter", 1.5f);
        eff_PowerUpCharacter =
            EffectController.CreateEffect("Eff_PowerUpCharacter", Vector3.zero, effectRoot, 1, 0);
        Extension.WaitAndDo(Singleton<CharacterDataController>.Instance.baseData.PowerUpTime, () =>
        {
            UnPowerUp();
        }, this, false);
    }

    /// <summary>
    /// Only MaxHealth, Armor, MoveSpeed and Dodge are copied back; every other field keeps its
    /// powered-up value. Health is then set to the restored maximum, so ending a power-up also
    /// refills health. The local player's power-up button is reset.
    /// </summary>
    public virtual void UnPowerUp()
    {
        status.UsingPowerUp = false;
        data.MaxHealth = dataBeforePowerUp.MaxHealth;
        data.Armor = dataBeforePowerUp.Armor;
        data.MoveSpeed = dataBeforePowerUp.MoveSpeed;
        data.Dodge = dataBeforePowerUp.Dodge;
        ChangeHealth(data.MaxHealth);

        if (isMine)
        {
            FindObjectOfType<PowerUpButtonController>().Set();
        }

        dataBeforePowerUp = null;
        Destroy(eff_PowerUpCharacter);
    }

    /// <summary>
    /// Returns false and changes nothing when the action is already current. Otherwise it parses
    /// the name, so a string that is not an Actions member makes Enum.Parse throw.
    /// </summary>
    [PunRPC]
    public virtual bool SetAction(string thisAction, bool sendToOthers = true)
    {
        if (action.ToString() == thisAction)
        {
            return false;
        }

        action = (Actions) Enum.Parse(typeof(Actions), thisAction);
        return true;
    }

    /// <summary>
    /// With lockedMove set, the character is forced idle and stays put, and moving otherwise needs
    /// a started match. The facing follows the move stick unless the character is aiming or holding
    /// an item. The step is direction × MoveSpeed × offerMoveSpeed × deltaTime × 0.1. A unit
    /// direction with MoveSpeed 50, multiplier 1 and a 0.02 s frame gives 0.1 units, or 5 per
    /// second, matching the agent speed set in OnAwake.
    /// </summary>
    public virtual void Move(Vector3 direction, bool isRotate)
    {
        if (lockedMove)
        {
            Idle(true);
        }

        if (action == Actions.Dead ||
            MatchController.status != MatchController.Status.Started ||
            status.SecondWeaponAttacking || status.Respawning ||
            status.ThrowingItem || status.GettingHit || lockedMove)
        {
            return;
        }

        if (isRotate)
        {
            if (!isPressingAttack && !status.HoldingItem)
            {
                transform.rotation = JoystickController.targetRotation_Movement;
            }
        }

        if (direction != Vector3.zero)
        {
            if (!navMeshAgent.enabled)
            {
                navMeshAgent.enabled = true;
            }

            navMeshAgent.Move(direction * data.MoveSpeed * offerMoveSpeed * Time.deltaTime * 0.1f);
        }

        SetAction(Actions.Run.ToString());
        PlayAnimation(Actions.Run);
        // The upper layer follows a fixed order. A throw keeps its clip, a held item shows the
        // carry pose, and gun fire keeps its clip. Otherwise the gun idle plays, or the empty
        // "No-Animation" state for melee.
        if (status.ThrowingItem)
        {
            return;
        }

        if (status.HoldingItem)
        {
            PlayAnimation("Upper-Idle-ThrowItem", 1);
            return;
        }

        if (status.GunShooting)
        {
            return;
        }

        if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
        {
            PlayAnimation(Actions.Idle, 1);
        }
        else
        {
            PlayAnimation("No-Animation", 1);
        }
    }

    /// <summary>
    /// Disables the agent and sets lockedMove, which Move honours until something sets it back to
    /// false.
    /// </summary>
    public void LockMove()
    {
        navMeshAgent.enabled = false;
        lockedMove = true;
        Idle(true);
    }

    /// <summary>
    /// Plays the footstep sound only while the action is Run.
    /// </summary>
    void FootStep()
    {
        if (action == Actions.Run)
        {
            PlaySound("snd_footStep_1", 15f);
        }
    }

    /// <summary>
    /// Ignored while dead or respawning, or after the match is over.
    /// </summary>
    [PunRPC]
    public virtual void Rotate(Quaternion rotation)
    {
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over ||
            status.Respawning)
        {
            return;
        }

        transform.rotation = rotation;
    }

    /// <summary>
    /// Without doThisEvenDoing, a character already Idle is left alone, so the per-frame calls from
    /// MovementController do nothing. With it, the Idle action and layer logic run again, though
    /// each clip still skips if its name is already stored for its layer. Nothing happens while
    /// dead, swinging, respawning or being hit.
    /// </summary>
    [PunRPC]
    public virtual void Idle(bool doThisEvenDoing = false)
    {
        if (action == Actions.Dead ||
            status.SecondWeaponAttacking ||
            status.Respawning || status.GettingHit
        )
        {
            return;
        }

        if (!doThisEvenDoing)
        {
            if (action == Actions.Idle)
            {
                return;
            }
        }

        SetAction(Actions.Idle.ToString());
        PlayAnimation(Actions.Idle);

        if (status.ThrowingItem)
        {
            return;
        }

        if (status.HoldingItem)
        {
            PlayAnimation("Upper-Idle-ThrowItem", 1);
            return;
        }

        if (status.GunShooting)
        {
            return;
        }

        if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
        {
            PlayAnimation(Actions.Idle, 1);
        }
        else
        {
            PlayAnimation("No-Animation", 1);
        }
    }

    /// <summary>
    /// Turns off the agent and collider and hides the head UI, marker and alerts. It resets status
    /// to a fresh Status, clearing shooting, shield, holding and other flags, stops both weapons
    /// and raises the death count. An empty killer ID falls back to the stored last attacker. In
    /// Classic mode the killer is looked up and credited through KilledEnemy, and the local victim
    /// sees who killed them. Respawning is scheduled last.
    /// </summary>
    [PunRPC]
    public virtual void Dead(string lastHitByPlayerID = "")
    {
        if (action == Actions.Dead ||
            MatchController.status == MatchController.Status.Over)
        {
            return;
        }

        if (navMeshAgent != null && navMeshAgent.enabled)
        {
            navMeshAgent.enabled = false;
        }

        if (lastHitByPlayerID == string.Empty)
        {
            lastHitByPlayerID = this.lastHitByPlayerID;
        }

        HideAllAlerts();

        SetAction(Actions.Dead.ToString(), false);

        playerInfoUI.gameObject.SetActive(false);
        lockedTarget.SetActive(false);
        alertRoot.SetActive(false);
        GetComponent<Collider>().enabled = false;
        PlayAnimation(Actions.Dead);
        status = new Status();
        AddEmoji(emojisWhenWereKilled[Random.Range(0, emojisWhenWereKilled.Count)]);
        if (weapon.Gun != null)
        {
            weapon.Gun.EndShoot();
        }

        if (weapon.SecondWeapon != null)
        {
            weapon.SecondWeapon.EndAttack();
        }

        // Passing Stats.Dead + 1 through ChangeDeadCount also refreshes the Classic player list
        // and stats.
        ChangeDeadCount(data.Stats.Dead + 1);

        if (isMine)
        {
            if (Master.currentGameMode == Master.GameMode.Classic)
            {
                Singleton<UIMatchController>.Instance.ShowWereKilledByEnemyAlert(
                    MatchController.Instance.GetPlayerById(lastHitByPlayerID).data.Name);
            }

            Singleton<AudioController>.Instance.PlaySound("snd_dead", 2.5f);
        }

        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            Singleton<UIMatchController>.Instance.SetMatchStats();
            MatchController.Instance.GetPlayerById(lastHitByPlayerID).KilledEnemy(data.ID);
        }

        StartRespawning();
    }

    /// <summary>
    /// Does something only in Classic mode. The local killer earns EXP and gold computed from both
    /// levels, sees an alert and drops bonus gold at the victim's position. The event is logged for
    /// the local player or an AI. Every copy raises the kill count and shows a kill emoji.
    /// </summary>
    public virtual void KilledEnemy(string enemyWereKilledID)
    {
        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            CharacterControllerInMatch enemyWereKilled = MatchController.Instance.GetPlayerById(enemyWereKilledID);

            if (isMine)
            {
                float exp = Singleton<RewardDataController>.Instance.GetEXPKilledEnemy(data.Level,
                    enemyWereKilled.data.Level);
                int gold = Singleton<RewardDataController>.Instance.GetGoldKilledEnemy(data.Level,
                    enemyWereKilled.data.Level);
                Singleton<RewardDataController>.Instance.EarnEXP(exp);
                Singleton<RewardDataController>.Instance.EarnGold(gold);

                Singleton<UIMatchController>.Instance.ShowKilledEnemyAlert(
                    enemyWereKilled.data.Name, exp, gold);
                Singleton<AudioController>.Instance.PlaySound("snd_killedEnemy", 1.8f);

                DropGold(enemyWereKilled.gameObject.transform.position);
            }

            if (isMine || useAI)
            {
                Singleton<MatchEventsLog>.Instance.AddEvent(MatchEventsLog.EventType.KilledEnemy,
                    new string[] {data.ID, enemyWereKilledID});
            }

            ChangeKillCount(data.Stats.Kills + 1);
            AddEmoji(emojisWhenKilledEnemy[Random.Range(0, emojisWhenKilledEnemy.Count)]);

            Singleton<UIMatchController>.Instance.SetListPlayers();
            Singleton<UIMatchController>.Instance.SetMatchStats();
        }
    }

    /// <summary>
    /// Random.Range with an int maximum excludes it, so every index of GoldBonusPerKill can be
    /// picked. That amount drops 4 units above the given position.
    /// </summary>
    public virtual void DropGold(Vector3 position)
    {
        if (isMine)
        {
            int goldBonus = Singleton<RewardDataController>.Instance.baseData.rewardInMatch
                .GoldBonusPerKill[
                    Random.Range(0,
                        Singleton<RewardDataController>.Instance.baseData.rewardInMatch.GoldBonusPerKill.Length)];
            GoldDropController.DropGold(position + new Vector3(0, 4, 0), goldBonus);
        }
    }

    public void EnableColliderSecondWeapon()
    {
    }

    /// <summary>
    /// Hides the weapon mount and replaces anything under itemRoot with the prefab named itemID.
    /// The item is linked back to this character. The shooting and swinging flags are cleared, and
    /// HoldingItem then blocks StartAttack.
    /// </summary>
    [PunRPC]
    public virtual void HoldItem(string itemID)
    {
        weaponRoot.Root.SetActive(false);
        itemRoot.ClearAllChilds();
        itemRoot.SetActive(true);
        GameObject itemGO = itemRoot.AddChild(Resources.Load<GameObject>(itemID));
        itemGO.GetComponent<ItemInMatchController>().player = this;
        itemGO.GetComponent<ItemInMatchController>().itemID = itemID;

        PlayAnimation("Upper-Idle-ThrowItem", 1);
        status.HoldingItem = true;
        status.HoldingItemID = itemID;
        status.SecondWeaponAttacking = false;
        status.GunShooting = false;
        holdingItemGO = itemGO;
    }

    /// <summary>
    /// Target saved by ThrowItem for ItemOutHand, which runs later without arguments.
    /// </summary>
    public Vector3 throwItemToPosition;

    /// <summary>
    /// Runs in two timed steps: at 0.4 s the item leaves the hand, and at 0.7 s the throw finishes
    /// and the weapon returns. In between, ThrowingItem blocks movement and attacks.
    /// </summary>
    [PunRPC]
    public virtual void ThrowItem(Vector3 throwToPosition)
    {
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over || status.Respawning)
        {
            return;
        }

        status.ThrowingItem = true;
        status.HoldingItem = false;

        throwItemToPosition = throwToPosition;
        PlayAnimation("Upper-Throw-ThrowItem", 1);

        Extension.WaitAndDo(0.4f, () =>
        {
            ItemOutHand();
        }, this, false);

        Extension.WaitAndDo(0.7f, () =>
        {
            FinishThrow();
        }, this, false);
    }

    public virtual void ItemOutHand()
    {
        doThrowItem(throwItemToPosition);
    }

    /// <summary>
    /// Unparenting the item first lets it move independently of the character before
    /// ItemInMatchController.Throw sends it to the target.
    /// </summary>
    public virtual void doThrowItem(Vector3 throwToPosition)
    {
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over || status.Respawning)
        {
            return;
        }

        Debug.Log("Throw Item: " + throwToPosition);
        PlaySound("snd_throwItem");
        holdingItemGO.transform.parent = null;
        holdingItemGO.GetComponent<ItemInMatchController>().Throw(throwToPosition);
    }

    /// <summary>
    /// Clears both item flags, swaps the item root back for the weapon mount and forces idle.
    /// </summary>
    public virtual void FinishThrow()
    {
        status.ThrowingItem = false;
        status.HoldingItem = false;
        weaponRoot.Root.SetActive(true);
        itemRoot.SetActive(false);

        Idle(true);
    }

    /// <summary>
    /// SendMessage with DontRequireReceiver tolerates a target that has no LockedTarget method. The
    /// rocket fires 2 s after the target is marked.
    /// </summary>
    [PunRPC]
    public virtual void FireRocket(GameObject target)
    {
        target.SendMessage("LockedTarget", "LockedTargetByRocket", SendMessageOptions.DontRequireReceiver);
        ExtensionPlugins.Extension.WaitAndDo(2.0f, () =>
        {
            ItemRocketController.Fire(target, this);
        }, this, false);
    }

    /// <summary>
    /// Resolves the player ID in Classic or Zombie mode and shows that player's lock marker and
    /// rocket alert before the delayed launch.
    /// </summary>
    [PunRPC]
    public virtual void FireRocket(string targetPlayerID)
    {
        GameObject target = null;
        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            target = MatchController.Instance.GetPlayerById(targetPlayerID).gameObject;
            target.GetComponent<CharacterControllerInMatch>().LockedTarget("LockedTargetByRocket");
        }
        else if (Master.currentGameMode == Master.GameMode.Zombie)
        {
            target = MatchController.Instance.GetPlayerById(targetPlayerID).gameObject;
            target.GetComponent<CharacterControllerInMatch>().LockedTarget("LockedTargetByRocket");
        }

        ExtensionPlugins.Extension.WaitAndDo(2.0f, () =>
        {
            ItemRocketController.Fire(target, this);
        }, this, false);
    }

    /// <summary>
    /// Ignored while dead, respawning or shielded, or after the match. Each hit pulls a blood
    /// effect from this character's pool and records the attacker before health changes, so a fatal
    /// hit is credited to them by Dead. A fatal hit stops here. Otherwise, when asked, attacks are
    /// interrupted and GettingHit blocks moving, attacking and Idle for 0.7 s.
    /// </summary>
    public virtual void GetHit(float damage, string playerHitID, bool playGetHitAnimation = false)
    {
        if (action == Actions.Dead || MatchController.status == MatchController.Status.Over || status.Respawning ||
            status.UsingShield)
        {
            return;
        }

        Extension.Instance.GetGameObjectInPool(gameObject.GetInstanceID() + "Eff_BloodExplosion_1", 0.7f);
        lastHitByPlayerID = playerHitID;
        ChangeHealth(data.CurrentHealth - damage);
        if (action == Actions.Dead)
        {
            return;
        }

        if (playGetHitAnimation)
        {
            status.SecondWeaponAttacking = false;
            status.GunShooting = false;
            status.GettingHit = true;
            // Gun users play the hit clip on the upper layer and keep running legs; melee users
            // play it on the base layer.
            if (data.DefaultWeapon == GameContrants.WeaponTypes.Gun)
            {
                PlayAnimation(Actions.GetHit, 1);
            }
            else
            {
                PlayAnimation(Actions.GetHit);
            }

            ExtensionPlugins.Extension.WaitAndDo(0.7f, () =>
                {
                    status.GettingHit = false;
                    Idle(true);
                }, this, false
            );
        }
    }

    /// <summary>
    /// Teammates, the shooter itself and shielded targets take no damage. Armor cuts damage by
    /// Armor/10 percent. A critical roll at or under Critical doubles it, and a dodge roll at or
    /// under (100 - Accuracy) + Dodge halves it. For example, 100 damage with Armor 200 becomes 80,
    /// and a critical makes it 160. Accuracy 90 and Dodge 5 give 15, so a dodge roll of 12 halves
    /// it back to 80. The shooter then gains energy equal to the final damage.
    /// </summary>
    public virtual void HitByPlayerBullet(object bulletDataObj)
    {
        BulletDataController.BulletData bulletData = (BulletDataController.BulletData) bulletDataObj;

        if (bulletData.PlayerTeam == data.Team || bulletData.PlayerShotID == data.ID || status.UsingShield)
        {
            return;
        }

        float damage = bulletData.Damage;
        damage = damage - (damage * (((float) data.Armor / 10) / 100));

        if (bulletData.RandomNumberForCritical <= bulletData.Critical)
        {
            damage = damage * 2;
        }

        float blockPercent = (100 - bulletData.Accuracy) + data.Dodge;

        if (bulletData.RandomNumberForDodge <= blockPercent)
        {
            damage = damage * 0.5f;
        }


        GetHit(damage, bulletData.PlayerShotID, bulletData.PlayHitAnimationWhenHit);
        MatchController.Instance.GetPlayerById(bulletData.PlayerShotID).AddEnergy(damage);
    }

    // The power-up's energy comes from the damage the character deals; none is gathered while it is powered up.
    public virtual void AddEnergy(float amount)
    {
        if (status.UsingPowerUp)
        {
            return;
        }

        // Damage is truncated before adding, so 80.7 adds 80, and the total stops at
        // MaxEnergyToPowerUp.
        data.CurrentEnergy = Mathf.Min(data.CurrentEnergy + (int)amount, data.MaxEnergyToPowerUp);
        if (isMine)
        {
            FindObjectOfType<PowerUpButtonController>().EnergyIncreased();
        }
    }

    /// <summary>
    /// -1 means the Item_Health item's first parameter is used. The heal is a percent of max
    /// health: 30 with MaxHealth 200 restores 60, and ChangeHealth caps the result at the maximum.
    /// </summary>
    [PunRPC]
    public virtual void GetHeal(float percentHeal = -1)
    {
        if (percentHeal == -1)
        {
            percentHeal = Singleton<ItemDataController>.Instance.GetItemDataByID("Item_Health").Parameters[0];
        }

        float healAmount = percentHeal / 100 * data.MaxHealth;


        ChangeHealth(data.CurrentHealth + healAmount);
        EffectController.CreateEffect("Eff_Heal", Vector3.zero, effectRoot, 1f, 2f);
        PlaySound("snd_heal", 1.5f);
    }

    /// <summary>
    /// -1 means Item_Shield's first parameter is used as the duration in seconds. While UsingShield
    /// is set, GetHit and HitByPlayerBullet ignore damage.
    /// </summary>
    [PunRPC]
    public virtual void GetShield(float time = -1)
    {
        if (time == -1)
        {
            time = Singleton<ItemDataController>.Instance.GetItemDataByID("Item_Shield").Parameters[0];
        }

        status.UsingShield = true;
        EffectController.CreateEffect("Eff_Shield", Vector3.zero, effectRoot, 1f, time).GetComponent<Animator>().Play("ScaleShow");
        PlaySound("snd_shield", 1.5f);
        ExtensionPlugins.Extension.WaitAndDo(time, () => { status.UsingShield = false; }, this, true);
    }

    /// <summary>
    /// -1 means Item_Magnet's first parameter is used. Cancelling the pending UnUseMagnet before
    /// invoking again makes a second pickup restart the timer, so the first timer can't cut it
    /// short.
    /// </summary>
    [PunRPC]
    public virtual void UseMagnet(float time = -1)
    {
        if (time == -1)
        {
            time = Singleton<ItemDataController>.Instance.GetItemDataByID("Item_Magnet").Parameters[0];
        }

        alertRoot.SetActive(true);
        status.UsingMagnet = true;
        ShowAlert("UsingMagnetAlert");
        CancelInvoke("UnUseMagnet");
        Invoke("UnUseMagnet", time);
    }

    public virtual void UnUseMagnet()
    {
        status.UsingMagnet = false;
        ShowAlert("UsingMagnetAlert", false);
    }

    /// <summary>
    /// Shows the target marker with its scale-in animation and plays the lock sound, then the
    /// countdown sound 1 s later. An empty icon name shows no alert.
    /// </summary>
    [PunRPC]
    public virtual void LockedTarget(string alertIconName = "")
    {
        PlaySound("snd_lockedTarget", 1.5f);
        Extension.WaitAndDo(1f, () => PlaySound("snd_countdownTarget", 0.6f), this);
        lockedTarget.SetActive(true);
        lockedTarget.GetComponent<Animator>().Play("ScaleShow");
        alertRoot.SetActive(true);
        if (alertIconName != string.Empty)
        {
            ShowAlert(alertIconName);
        }
    }

    /// <summary>
    /// Hides the marker; the alert icon is hidden only when it is named.
    /// </summary>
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
    /// percentSlow is the share of speed kept: 40 sets the multiplier to 0.4, so MoveSpeed 50 gives
    /// agent speed 2. A repeat call replaces the multiplier and restarts the timer, because the
    /// pending ToNormalMoveSpeed is cancelled first.
    /// </summary>
    [PunRPC]
    public virtual void SlowMovement(float percentSlow, float time)
    {
        offerMoveSpeed = percentSlow / 100;
        navMeshAgent.speed = (data.MoveSpeed * offerMoveSpeed) / 10;

        CancelInvoke("ToNormalMoveSpeed");
        Invoke("ToNormalMoveSpeed", time);
        ShowAlert("SlowMovementAlert");
        status.IsSlowingMovement = true;
    }

    /// <summary>
    /// Restores multiplier 1, for example agent speed 5 again for MoveSpeed 50.
    /// </summary>
    void ToNormalMoveSpeed()
    {
        offerMoveSpeed = 1f;
        navMeshAgent.speed = (data.MoveSpeed * offerMoveSpeed) / 10;
        ShowAlert("SlowMovementAlert", false);
        status.IsSlowingMovement = false;
    }

    /// <summary>
    /// Re-activates alertRoot, which Dead hides, and toggles the named alert. An unknown name
    /// throws from the dictionary indexer.
    /// </summary>
    public virtual void ShowAlert(string alertName, bool isShow = true)
    {
        alertRoot.SetActive(true);
        alerts[alertName].SetActive(isShow);
    }

    public virtual void HideAllAlerts()
    {
        foreach (GameObject alert in alerts.Values)
        {
            alert.SetActive(false);
        }
    }

    /// <summary>
    /// Stops at once when the map marker has no image. The local player's respawn screen closes
    /// even if the match is no longer running. Only a started match moves and restores the
    /// character: full health, NoAction, a fresh Status, collider and head UI back on. With status
    /// just replaced, HoldingItem is false, so the weapon mount shows and the item root hides. The
    /// final Idle applies because the action is NoAction, not Idle.
    /// </summary>
    [PunRPC]
    public virtual void Respawn(Vector3 newPosition)
    {
        if (mapMarker.markerImage == null)
        {
            return;
        }

        if (isMine)
        {
            if (Master.currentGameMode == Master.GameMode.Classic)
            {
                Singleton<UIMatchController>.Instance.ShowRespawning(false);
            }
            else if (Master.currentGameMode == Master.GameMode.Zombie)
            {
                Singleton<ZombieUIMatchController>.Instance.ShowRespawning(false);
            }
        }

        if (MatchController.status != MatchController.Status.Started)
        {
            return;
        }

        transform.position = newPosition;

        if (mapMarker.isActiveAndEnabled)
            mapMarker.markerImage.sprite = Resources.Load<Sprite>("player_marker");
        ChangeHealth(data.MaxHealth);
        SetAction(Actions.NoAction.ToString());
        status = new Status();
        GetComponent<Collider>().enabled = true;
        playerInfoUI.gameObject.SetActive(true);
        EffectController.CreateEffect("Eff_CharacterShowUp", Vector3.zero, effectRoot, 1, 3);
        weaponRoot.Root.SetActive(!status.HoldingItem);
        itemRoot.SetActive(status.HoldingItem);
        Idle();
    }

    /// <summary>
    /// The local player sees the respawn screen. Only the local player or an AI schedules its own
    /// respawn, after the mode's PlayerRespawnTime, at a random spawn point. The map marker
    /// switches to the dead sprite when it is active and has an image.
    /// </summary>
    public virtual void StartRespawning()
    {
        if (isMine)
        {
            if (Master.currentGameMode == Master.GameMode.Classic)
            {
                Singleton<UIMatchController>.Instance.ShowRespawning();
            }
            else if (Master.currentGameMode == Master.GameMode.Zombie)
            {
                Singleton<ZombieUIMatchController>.Instance.ShowRespawning();
            }
        }

        if (isMine || useAI)
        {
            if (Master.currentGameMode == Master.GameMode.Classic)
            {
                Extension.WaitAndDo(Singleton<MatchDataController>.Instance.baseData.PlayerRespawnTime,
                    () =>
                    {
                        Vector3 newPosition = MatchController.Instance.listSpawnPoint[
                            Random.Range(0, MatchController.Instance.listSpawnPoint.Count)];
                        Respawn(newPosition);
                    }, this, false);
            }
            else if (Master.currentGameMode == Master.GameMode.Zombie)
            {
                Extension.WaitAndDo(Singleton<ZombieMatchDataController>.Instance.baseData.PlayerRespawnTime,
                    () =>
                    {
                        Vector3 newPosition =
                            Singleton<ZombieMatchController>.Instance.listSpawnPoint[
                                Random.Range(0, Singleton<ZombieMatchController>.Instance.listSpawnPoint.Count)];
                        Respawn(newPosition);
                    }, this, false);
            }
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

    public virtual void AddEmoji(string emojiName, float timeToDestroy = 0)
    {
        RPC_AddEmoji(emojiName, timeToDestroy);
    }

    /// <summary>
    /// A time of 0 means the default of 3 s, and a negative time leaves the emoji showing with no
    /// hide scheduled. When an emoji's timer ends it hides the whole emojiRoot, which also hides
    /// any emoji shown after it.
    /// </summary>
    [PunRPC]
    public virtual void RPC_AddEmoji(string emojiName, float timeToDestroy = 0)
    {
        emojis[emojiName].SetActive(true);
        emojis[emojiName].GetComponent<Animation>().Play();
        emojiRoot.SetActive(true);
        if (timeToDestroy == 0)
        {
            timeToDestroy = 3;
        }

        if (timeToDestroy > 0)
        {
            Extension.WaitAndDo(timeToDestroy, () =>
            {
                emojis[emojiName].SetActive(false);
                emojiRoot.SetActive(false);
            }, this, false
            );
        }
    }

    /// <summary>
    /// Packs data, status and action in that order. ChangeFullData reads indices 0, 1 and 2, so
    /// both sides must change together.
    /// </summary>
    public virtual void SendChangeFullData()
    {
        object[] fullData = new object[] {data, status, action};
        byte[] sendData = Master.ObjectToByteArray(fullData);
        ChangeFullData(sendData);
    }

    /// <summary>
    /// Replaces data, status and action from the bytes. The local player keeps its match stats from
    /// StatsDataController instead of the received ones. A received status that holds an item
    /// rebuilds the item object through HoldItem.
    /// </summary>
    [PunRPC]
    public virtual void ChangeFullData(byte[] byteData)
    {
        object[] recivedData = (object[]) Master.ByteArrayToObject(byteData);
        data = (CharacterDataController.CharacterDataInMatch) recivedData[0];
        if (isMine)
            data.Stats = Singleton<StatsDataController>.Instance.statsInMatch;
        status = (Status) recivedData[1];
        action = (Actions) recivedData[2];
        if (FindObjectOfType<UIMatchController>() != null)
        {
            Singleton<UIMatchController>.Instance.SetListPlayers();
            Singleton<UIMatchController>.Instance.SetMiniMap();
            Singleton<UIMatchController>.Instance.SetMatchStats();
        }

        if (status.HoldingItem)
        {
            HoldItem(status.HoldingItemID);
        }
    }

    /// <summary>
    /// Serializes only the Status object. ChangeStatus casts the bytes straight back to Status.
    /// </summary>
    public virtual void SendChangeStatus()
    {
        byte[] sendData = Master.ObjectToByteArray(status);
        ChangeStatus(sendData);
    }

    [PunRPC]
    public virtual void ChangeStatus(byte[] byteData)
    {
        status = (Status) Master.ByteArrayToObject(byteData);

        if (status.HoldingItem)
        {
            HoldItem(status.HoldingItemID);
        }
    }

    /// <summary>
    /// Raised by every ChangeHealth and sent with SendChangeHealth, giving each health change a
    /// sequence number.
    /// </summary>
    public int changedHealthIndex;

    /// <summary>
    /// Caps health at MaxHealth but not at zero; CheckHealth then handles death. Local and AI
    /// characters pass the requested value, before the cap, and the index to SendChangeHealth.
    /// </summary>
    public virtual void ChangeHealth(float health)
    {
        changedHealthIndex++;
        data.CurrentHealth = health;
        if (data.CurrentHealth > data.MaxHealth)
        {
            data.CurrentHealth = data.MaxHealth;
        }

        if (isMine || useAI)
        {
            SendChangeHealth(health, changedHealthIndex);
        }

        CheckHealth();
    }

    [PunRPC]
    public virtual void SendChangeHealth(float health, int thisChangedHealthIndex = 0)
    {
    }

    /// <summary>
    /// Sets the count and, in Classic mode with a UIMatchController present, refreshes the player
    /// list and stats.
    /// </summary>
    [PunRPC]
    public virtual void ChangeDeadCount(int deadCount)
    {
        data.Stats.Dead = deadCount;

        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            if (FindObjectOfType<UIMatchController>() != null)
            {
                Singleton<UIMatchController>.Instance.SetListPlayers();
                Singleton<UIMatchController>.Instance.SetMatchStats();
            }
        }
    }

    [PunRPC]
    public virtual void ChangeKillCount(int killCount)
    {
        data.Stats.Kills = killCount;

        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            if (FindObjectOfType<UIMatchController>() != null)
            {
                Singleton<UIMatchController>.Instance.SetListPlayers();
                Singleton<UIMatchController>.Instance.SetMatchStats();
            }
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
    /// Layer of the most recent doPlayAnimation call. DoneAnimation clears that layer's stored
    /// name, so a clip started afterwards on another layer redirects the clear.
    /// </summary>
    [HideInInspector] public int currentAnimatorLayerIndex;

    /// <summary>
    /// Maps the action to a layer-specific state name such as "Upper-Gun-Idle" and forwards it.
    /// </summary>
    public void PlayAnimation(Actions action, int layerIndex = 0, bool isScrossFade = true, bool playEvenPlaying = false,
        float normalizedTime = 0f, Action onComplete = null)
    {
        string animationName = GetAnimationName(action, layerIndex);
        PlayAnimation(animationName, layerIndex, isScrossFade, playEvenPlaying, normalizedTime, onComplete);
    }

    /// <summary>
    /// The single pending completion callback. Each PlayAnimation call that passes its check
    /// overwrites it, even with null, so a later call drops an earlier callback.
    /// </summary>
    [HideInInspector] public Action onAnimationComplete;

    /// <summary>
    /// Skips a name already stored for the layer unless playEvenPlaying is set.
    /// </summary>
    public void PlayAnimation(string animationName, int layerIndex = 0, bool isScrossFade = true,
        bool playEvenPlaying = false, float normalizedTime = 0f, Action onComplete = null)
    {
        if (!playEvenPlaying)
        {
            if (currentAnimationName[layerIndex] == animationName)
            {
                return;
            }
        }

        onAnimationComplete = onComplete;
        RPC_PlayAnimation(animationName, layerIndex, isScrossFade, playEvenPlaying, normalizedTime);
    }

    [PunRPC]
    public virtual void RPC_PlayAnimation(string animationName, int layerIndex = 0, bool isScrossFade = true,
        bool playEvenPlaying = false, float normalizedTime = 0f)
    {
        doPlayAnimation(animationName, layerIndex, isScrossFade, playEvenPlaying, normalizedTime);
    }

    /// <summary>
    /// Records the name for the layer, then crossfades over 0.1 s or plays at once. After that
    /// delay, a non-looping clip schedules DoneAnimation at its length and cancels any pending one;
    /// looping clips and "No-Animation" schedule nothing. For example, a crossfade to a 0.8 s
    /// one-shot fires DoneAnimation about 0.9 s after the call.
    /// </summary>
    public virtual void doPlayAnimation(string animationName, int layerIndex = 0, bool isScrossFade = true,
        bool playEvenPlaying = false, float normalizedTime = 0f)
    {
        if (!playEvenPlaying && currentAnimationName[layerIndex] == animationName)
        {
            return;
        }

        float timeToShow = 0.1f;
        currentAnimationName[layerIndex] = animationName;
        currentAnimatorLayerIndex = layerIndex;

        if (isScrossFade)
        {
            animator.CrossFade(animationName, timeToShow, layerIndex, normalizedTime);
        }
        else
        {
            animator.Play(animationName, layerIndex, normalizedTime);
            timeToShow = 0;
        }

        Extension.WaitAndDo(timeToShow, () =>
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
        }, this);
    }

    /// <summary>
    /// Clears the stored name so the clip can play again, and runs and drops the pending callback
    /// once.
    /// </summary>
    void DoneAnimation()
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
    /// Builds "Base-" or "Upper-", then the weapon, then the action. A second weapon whose ID
    /// contains "Sword" (case-sensitive) gives Sword, any other second weapon gives Axe, and
    /// otherwise it is Gun. Layer 1 with Attack and an axe gives "Upper-Axe-Attack". Layers other
    /// than 0 and 1 get an empty string.
    /// </summary>
    public string GetAnimationName(Actions action, int layerIndex = 0)
    {
        string animationName = string.Empty;
        string currentWeapon = "Gun";
        if (data.DefaultWeapon == GameContrants.WeaponTypes.SecondWeapon)
        {
            if (data.EquippedSecondWeaponID.ToString().Contains("Sword"))
            {
                currentWeapon = "Sword";
            }
            else
            {
                currentWeapon = "Axe";
            }
        }

        if (layerIndex == 0)
        {
            animationName = "Base-" + currentWeapon + "-" + action;
        }
        else if (layerIndex == 1)
        {
            animationName = "Upper-" + currentWeapon + "-" + action;
        }

        return animationName;
    }

    /// <summary>
    /// Compares the short-name hash of the layer's current state with the hash of the given name.
    /// During a transition the current state is the one being left.
    /// </summary>
    public bool CheckAnimationIsRunning(string animationName, int layerIndex = 0)
    {
        var stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
        int currentAnimHash = Animator.StringToHash(animationName);
        if (stateInfo.shortNameHash == currentAnimHash)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Loads the clip from Resources under "Audio/Sounds/". The sound-off setting returns before
    /// anything is loaded.
    /// </summary>
    [PunRPC]
    public virtual void PlaySound(string soundName, float volumne = 1)
    {
        if (!Singleton<AudioController>.Instance.isSoundOn)
        {
            return;
        }

        AudioClip soundClip = Resources.Load<AudioClip>("Audio/Sounds/" + soundName);
        PlaySound(soundClip, volumne);
    }

    /// <summary>
    /// PlayOneShot lets overlapping sounds share the one AudioSource, with volumne as the scale.
    /// </summary>
    [PunRPC]
    public virtual void PlaySound(AudioClip clip, float volumne = 1)
    {
        if (!Singleton<AudioController>.Instance.isSoundOn)
        {
            return;
        }

        audioSource.PlayOneShot(clip, volumne);
    }

    /// <summary>
    /// Mount objects found by name in AssignObjects.
    /// </summary>
    public class WeaponRoot
    {
        public GameObject Root;
        public GameObject Gun;
        public GameObject Sword;
        public GameObject Axe;
    }

    /// <summary>
    /// Controllers of the equipped weapons, set in RPC_SetWeapon.
    /// </summary>
    public class Weapon
    {
        public GunController Gun;
        public SecondWeaponController SecondWeapon;
    }

    /// <summary>
    /// Per-character flags that gate actions. SendChangeStatus and SendChangeFullData serialize it
    /// whole. Dead and Respawn replace it with a new instance, so every flag returns to its
    /// default: false, an empty item ID, and IsActive true.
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
        public string HoldingItemID = string.Empty;
        public bool ThrowingItem;
        public bool UsingPowerUp;
        public bool IsSlowingMovement;
        public bool IsActive = true;
    }

    /// <summary>
    /// Clip facts cached by GetAnimationClipInfo for timing DoneAnimation.
    /// </summary>
    public class AnimationClipInfo
    {
        public string Name;
        public float Length;
        public bool IsLoop;
    }

    #region enums

    /// <summary>
    /// SetAction parses these names and GetAnimationName writes them into animator state names.
    /// Renaming a member therefore means renaming states such as "Base-Gun-Run".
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

    #endregion
}
