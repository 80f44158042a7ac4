/*
 * Zombie attack logic where each attack is either a plain "Attack1" or, when the healing cooldown
 * has elapsed and a damaged zombie is in front, a healing animation instead. Two flags track
 * healing: isCanUseHealingMagic is the cooldown, and isUsingHealingMagic stays true for the length
 * of the healing clip. EnableHealingMagic heals every zombie swept by a capsule shaped like the
 * healingMagic collider. DisableHealingMagic and ShootBullet, like EnableHealingMagic, are public
 * entry points that this class does not call itself.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Zombie_14 : ZombieController
{
    public ObscuredBool isUsingHealingMagic;
    public ObscuredBool isCanUseHealingMagic = true;
    /// <summary>
    /// Minimum and maximum cooldown in seconds; the int overload of Random.Range excludes the
    /// maximum, so { 10, 15 } yields 10 to 14.
    /// </summary>
    public ObscuredInt[] timeToUseHealingMagic = new ObscuredInt[] { 10, 15 };

    public Transform bulletPosition;
    public GameObject pfBullet;

    public GameObject healingMagic;
    /// <summary>
    /// Passed unchanged to GetHeal of each zombie the heal sweep hits.
    /// </summary>
    public float healPercent = 50f;

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void AttackController()
    {
        if (status.dead || status.isSpawning || MatchController.status != MatchController.Status.Started) return;

        if (status.reachedTarget)
        {
            if (status.isCanAttack)
            {
                GetTarget();
                // When the chosen target is already dead, a new one is requested and this tick
                // does no attack.
                if (currentTarget != null && currentTarget.GetComponent<CharacterControllerInMatch>().action == CharacterControllerInMatch.Actions.Dead)
                {
                    GetTarget();
                    return;
                }

                if (!status.isAttacking && !status.gettingHit && !status.dead)
                {
                    // The agent is switched off so the zombie stands still during the attack.
                    navMeshAgent.enabled = false;
                    LookAtTarget();
                    action = Action.Attack;
                    status.isAttacking = true;
                    status.isCanAttack = false;

                    string animationName = "Attack1";

                    if (!isCanUseHealingMagic)
                    {
                        PlayAnimation(animationName, 0.1f, 0, () =>
                        {
                            Idle();
                        }, false);
                    }
                    else
                    {
                        // Healing is used only when at least one zombie in the short sweep is
                        // below max health; otherwise the cooldown stays ready and a normal attack
                        // plays.
                        if (CheckAlliesToHeal())
                        {
                            animationName = "Attack2_Healing";
                            PlayAnimation(animationName, 0.1f, 0, () =>
                            {
                                Idle();
                            }, false);

                            isCanUseHealingMagic = false;
                            isUsingHealingMagic = true;
                            CancelInvoke("EnableCanUseHealingMagic");
                            Invoke("EnableCanUseHealingMagic", UnityEngine.Random.Range((int)timeToUseHealingMagic[0], (int)timeToUseHealingMagic[1]));
                            CancelInvoke("DisableUsingHealingMagic");
                            // isUsingHealingMagic is cleared when the healing clip ends, so
                            // animationName must be a key in listAnimationClipInfo.
                            Invoke("DisableUsingHealingMagic", listAnimationClipInfo[animationName].Length);
                        }
                        else
                        {
                            animationName = "Attack1";
                            PlayAnimation(animationName, 0.1f, 0, () =>
                            {
                                Idle();
                            }, false);
                        }
                    }

                    CancelInvoke("DisableIsAttacking");
                    // Uses the length of whichever clip was chosen, so isAttacking lasts exactly
                    // one animation.
                    Invoke("DisableIsAttacking", listAnimationClipInfo[animationName].Length);

                    // Higher AttackSpeed gives a shorter wait: AttackSpeed 70 gives (100 - 70) /
                    // 10 = 3 seconds, and 100 gives 0.
                    float timeToAttack = (100f - data.AttackSpeed) / 10.0f;
                    CancelInvoke("EnableCanAttack");
                    Invoke("EnableCanAttack", timeToAttack);
                }
            }
        }
    }

    public void EnableHealingMagic()
    {
        healingMagic.SetActive(true);
        healingMagic.GetComponent<ParticleSystem>().Play();
        var collider = healingMagic.GetComponent<CapsuleCollider>();
        // Bottom of the capsule is the collider centre minus half its height. The centre is added
        // in world axes, so object rotation and scale are ignored.
        var position = transform.position + collider.center + Vector3.up * -collider.height * 0.5F;
        var point0 = position;
        var point1 = point0 + Vector3.up * collider.height;

        // Sweeps 100 units forward on the Zombie layer only, which is much farther than the
        // 20-unit check in CheckAlliesToHeal.
        RaycastHit[] hits = Physics.CapsuleCastAll(point0, point1, collider.radius, transform.forward, 100f, 1 << LayerMask.NameToLayer("Zombie"));
        if (hits.Length > 0)
        {
            foreach(RaycastHit hit in hits)
            {
                hit.collider.gameObject.GetComponent<ZombieController>().GetHeal(healPercent);
            }
        }
        Debug.Log("HealingMagic: " + hits.Length);
    }

    public bool CheckAlliesToHeal()
    {
        var collider = healingMagic.GetComponent<CapsuleCollider>();
        var position = transform.position + collider.center + Vector3.up * -collider.height * 0.5F;
        var point0 = position;
        var point1 = point0 + Vector3.up * collider.height;

        // Same capsule as EnableHealingMagic but over 20 units, so a heal can also reach zombies
        // beyond this check.
        RaycastHit[] hits = Physics.CapsuleCastAll(point0, point1, collider.radius, transform.forward, 20f, 1 << LayerMask.NameToLayer("Zombie"));
        bool isHavingAllies = false;
        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                // A single damaged zombie is enough to return true; the loop does not stop early.
                if (hit.collider.gameObject.GetComponent<ZombieController>().data.CurrentHealth < hit.collider.gameObject.GetComponent<ZombieController>().data.MaxHealth)
                {
                    isHavingAllies = true;
                }
            }
        }
        return isHavingAllies;
    }

    public void DisableHealingMagic()
    {
        healingMagic.GetComponent<ParticleSystem>().Stop();
        // Particles are stopped first and the object is hidden 3 seconds later, so emitted
        // particles can fade out.
        ExtensionPlugins.Extension.WaitAndDo(3f, () =>
        {
            healingMagic.SetActive(false);
        }, this, false);
    }

    public void ShootBullet()
    {
        GameObject bullet = Instantiate(pfBullet, bulletPosition.position, transform.rotation);
        bullet.GetComponent<DetectCollision>().onHit = AttackHitObject;
        // The bullet is removed after 4 seconds even if it hits nothing.
        Destroy(bullet, 4.0F);
    }

    void EnableCanUseHealingMagic()
    {
        isCanUseHealingMagic = true;
    }

    void DisableUsingHealingMagic()
    {
        isUsingHealingMagic = false;
    }
}
