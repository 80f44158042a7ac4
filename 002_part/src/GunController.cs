/*
 * Sets up and fires one gun. Awake collects the children of "BulletSpawns" as muzzle points. Set
 * must run before any shot: it stores the gun data and its power-up variant, builds a bullet pool
 * and a muzzle-flash pool keyed by this object's instance ID plus the gun ID, and loads the shot
 * sound. Shoot resolves the spawn positions, plays the sound and places a flash, then CreatBullet
 * takes a pooled bullet, picks its damage and starts it. ReturnBullet puts a bullet back into the
 * same pool.
 */
using System.Collections.Generic;
using UnityEngine;
using ExtensionPlugins;

public class GunController : MonoBehaviour
{
    public string gunID;
    public GunDataController.GunData gunData;
    public GunDataController.GunData gunDataPowerUp;
    [HideInInspector] 
    public GameObject pf_bullet;
    [HideInInspector] 
    public GameObject pf_muzzleSplash;
    [HideInInspector] 
    public AudioClip shootSound;
    [HideInInspector] 
    public AudioSource audioSource;
    [HideInInspector] 
    public Vector3[] bulletSpawnPositions;
    public List<Transform> bulletSpawns = new List<Transform>();
    public float volumeShootSound = 1f;
    GameObject body;
    public bool isInMenu;
    public GameObject character;
    public CharacterControllerInMatch characterController;
    void Awake()
    {
        OnAwake();
    }

    public virtual void OnAwake()
    {
        body = transform.gameObject.GetChildByName("Body", false);

        // Clearing first keeps a repeated OnAwake from adding the same spawn points twice; without
        // a "BulletSpawns" child the list stays empty.
        bulletSpawns.Clear();
        GameObject spawns = transform.gameObject.GetChildByName("BulletSpawns", true);
        if (spawns != null)
        {
            foreach (Transform child in spawns.transform)
            {
                bulletSpawns.Add(child);
            }
        }
    }

    void Start()
    {
        OnStart();
    }

    public virtual void OnStart()
    {
        // Sửa lỗi bị lệch súng trong bản đồ gun game
        if (isInMenu)
        {
            // Moves the gun so the Body mesh's bounds center lands where the pivot was. For
            // example, with the center at (0,1,0) and the pivot at the origin, the gun shifts by
            // (0,-1,0). This needs a Body child with a MeshRenderer.
            Vector3 centerPoit = body.GetComponent<MeshRenderer>().bounds.center;
            Vector3 pivotOffset = centerPoit - transform.position;
            transform.position -= pivotOffset;
        }
    }

    public virtual void Set(GunDataController.GunData gunData, GameObject character)
    {
        this.gunData = gunData;
        gunID = gunData.ID;
        gunDataPowerUp = Singleton<GunDataController>.Instance.GetDataPowerUp(gunData, -1f);
        this.character = character;
        characterController = character.GetComponent<CharacterControllerInMatch>();

        // Tạo cache cho bullet của súng
        Extension.Instance.CreateGameObjectPool(gameObject.GetInstanceID() + "Bullet_" + gunData.ID, Resources.Load<GameObject>("Bullet_" + gunData.ID), 10, gameObject, default(Vector3), -1f);
        // Including the instance ID gives each gun instance its own pools, and these key strings
        // must match the ones used in Shoot, CreatBullet and ReturnBullet.
        Extension.Instance.CreateGameObjectPool(gameObject.GetInstanceID() + "MuzzleSplash_" + gunData.ID, Resources.Load<GameObject>("MuzzleSplash_" + gunData.ID), 10, gameObject, default(Vector3), -1f);

        shootSound = Resources.Load<AudioClip>("Audio/Sounds/GunShoot/snd_" + gunData.ID);

        // With no CharacterControllerInMatch on the character, audioSource stays unset.
        if (characterController != null)
        {
            audioSource = characterController.audioSource;
        }
    }

    public virtual void Shoot(Vector3[] bulletSpawnPositions,float randomNumberForCritical,float randomNumberForDodge)
    {
        // Nếu bullet spawn pos rỗng ===>>>> lấy mảng những bullet spawn của client
        this.bulletSpawnPositions = bulletSpawnPositions;
        // An empty array means no positions were passed in, so the current world positions of the
        // local bulletSpawns are used instead.
        if (this.bulletSpawnPositions.Length <= 0)
        {
            this.bulletSpawnPositions = new Vector3[this.bulletSpawns.Count];
            for (int i = 0; i < bulletSpawns.Count; i++)
            {
                this.bulletSpawnPositions[i] = bulletSpawns[i].position;
            }
        }

        if (characterController != null)
        {
            characterController.PlaySound(shootSound, 1f);
        }

        GameObject muzzleSplash = Extension.Instance.GetGameObjectInPool(gameObject.GetInstanceID() + "MuzzleSplash_" + gunData.ID, 0.5f, true, null);
        // The flash takes the first spawn position and the character's facing, so both depend on
        // Set having stored the character.
        muzzleSplash.transform.position = this.bulletSpawnPositions[0];
        muzzleSplash.transform.rotation = character.transform.rotation;
        muzzleSplash.transform.localScale = new Vector3(3, 3, 3);

        CreatBullet(randomNumberForCritical,randomNumberForDodge);
    }

    public virtual void EndShoot()
    {
    }

    public virtual void CreatBullet(float randomNumberForCritical, float randomNumberForDodge)
    {
        BulletController bullet = Extension.Instance.GetGameObjectInPool(gameObject.GetInstanceID() + "Bullet_" + gunData.ID, 0f, false, null).GetComponent<BulletController>();

        // Detaching the bullet lets it move on its own instead of following the gun; ReturnBullet
        // parents it back.
        bullet.gameObject.transform.parent = null;
        bullet.transform.position = bulletSpawnPositions[0];
        bullet.GetComponent<Rigidbody>().rotation = character.gameObject.transform.rotation;
        bullet.gameObject.transform.rotation = character.gameObject.transform.rotation;
        // Damage starts at the normal gun value and switches to the power-up value only while the
        // character's status reports UsingPowerUp.
        float gunDataDamage = gunData.Damage.Final;
        bullet.gameObject.SetActive(true);
        if (characterController != null)
        {
            if (characterController.status.UsingPowerUp)
            {
                gunDataDamage = gunDataPowerUp.Damage.Final;
            }
            bullet.SetAndStart(characterController.data.ID, characterController.data.Team, this, characterController.status.UsingMagnet, randomNumberForCritical, randomNumberForDodge);
            // Damage is written after SetAndStart. Without a controller the bullet is activated
            // but never started or given damage.
            bullet.bulletData.Damage = gunDataDamage;
        }

    }
    public void ReturnBullet(GameObject bullet)
    {
        // The bullet's parent and its target state are reset before pooling, so a reused bullet
        // starts without a target.
        bullet.transform.parent = this.gameObject.transform;
        bullet.GetComponent<BulletController>().playerTarget = null;
        bullet.GetComponent<BulletController>().reachTheTarget = false;
        Extension.Instance.ReturnGameObjectToPool(gameObject.GetInstanceID() + "Bullet_" + gunData.ID, bullet);
    }
}
