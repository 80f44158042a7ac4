/*
 * Zombie that either raises minions near its target or attacks at short or long range. When the
 * raise cooldown is ready and a target exists, AttackController stores the target's position and
 * plays "RaiseMinion". RaiseMinions later spawns a random number of minions around that stored
 * position. Otherwise the zombie picks "Attack1" when close and "Attack2" when far. CreateTornado
 * spawns a timed projectile wired to AttackHitObject.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class Zombie_15 : ZombieController
{
    public ObscuredBool isCanRaiseMinion = true;
    public ObscuredBool isRaisingMinion = false;
    /// <summary>
    /// Cooldown bounds in seconds; Random.Range excludes the upper int, giving 17 to 21.
    /// </summary>
    public ObscuredInt[] timeToRaiseMinion = new ObscuredInt[] { 17, 22 };
    /// <summary>
    /// Both bounds are inclusive because RaiseMinions adds 1 to the upper one, giving 5 to 8
    /// minions.
    /// </summary>
    public ObscuredInt[] minionAmountCanBeRaiseEachTime = new ObscuredInt[] { 5, 8 };

    public GameObject pfTornado;
    public Transform tornadoPosition;

    /// <summary>
    /// Repeated IDs weight the random pick: Zombie_11 comes up 3 in 6 times, Zombie_12 2 in 6 and
    /// Zombie_13 1 in 6.
    /// </summary>
    public List<ObscuredString> listMinionIDCanRaise = new List<ObscuredString>() { "Zombie_11", "Zombie_11", "Zombie_11", "Zombie_12", "Zombie_12", "Zombie_13" };
    /// <summary>
    /// Captured when the raise animation starts, so minions appear where the target stood then, not
    /// where it stands when RaiseMinions runs.
    /// </summary>
    Vector3 startPositionToRaiseMinion;

    public override string Attack()
    {
        // currentTarget is used without a null check here.
        float distanceToTarget = Vector3.Distance(currentTarget.transform.position, gameObject.transform.position);
        string animationName = "Attack2";
        // Close range here is 7 units, while AttackController uses 6.
        if (distanceToTarget <= 7.0F)
        {
            animationName = "Attack1";
        }
        PlayAnimation(animationName, 0.1f, 0, () =>
        {
            Idle();
        }, false);
        return animationName;
    }

    public override void AttackController()
    {
        if (status.dead || status.isSpawning || MatchController.status != MatchController.Status.Started) return;

        if (status.reachedTarget)
        {
            if (status.isCanAttack)
            {
                GetTarget();
                if (currentTarget != null && currentTarget.GetComponent<CharacterControllerInMatch>().action == CharacterControllerInMatch.Actions.Dead)
                {
                    GetTarget();
                    return;
                }

                if (!status.isAttacking && !status.gettingHit && !status.dead)
                {
                    navMeshAgent.enabled = false;
                    LookAtTarget();
                    action = Action.Attack;
                    status.isAttacking = true;
                    status.isCanAttack = false;

                    string animationName = "Attack2";

                    // With no target on this branch, no animation plays, yet the attack flags are
                    // set and timed with the "Attack2" clip length.
                    if (!isCanRaiseMinion)
                    {
                        if (currentTarget != null)
                        {
                            float distanceToTarget = Vector3.Distance(currentTarget.transform.position, gameObject.transform.position);
                            if (distanceToTarget <= 6.0F)
                            {
                                animationName = "Attack1";
                            }
                            PlayAnimation(animationName, 0.1f, 0, () =>
                            {
                                Idle();
                            }, false);
                        }
                    }
                    else
                    {
                        if (currentTarget != null)
                        {
                            startPositionToRaiseMinion = currentTarget.transform.position;
                            animationName = "RaiseMinion";
                            PlayAnimation(animationName, 0.1f, 0, () =>
                            {
                                Idle();
                            }, false);

                            isCanRaiseMinion = false;
                            isRaisingMinion = true;
                            CancelInvoke("EnableCanRaiseMinion");
                            // Cooldown restarts only when a raise actually begins.
                            Invoke("EnableCanRaiseMinion", UnityEngine.Random.Range((int)timeToRaiseMinion[0], (int)timeToRaiseMinion[1]));
                            CancelInvoke("DisableIsRaising");
                            Invoke("DisableIsRaising", listAnimationClipInfo[animationName].Length);
                        }
                    }

                    CancelInvoke("DisableIsAttacking");
                    Invoke("DisableIsAttacking", listAnimationClipInfo[animationName].Length);

                    // AttackSpeed 80 gives (100 - 80) / 10 = 2 seconds before the next attack is
                    // allowed.
                    float timeToAttack = (100f - data.AttackSpeed) / 10.0f;
                    CancelInvoke("EnableCanAttack");
                    Invoke("EnableCanAttack", timeToAttack);
                }
            }
        }
    }

    public void RaiseMinions()
    {
        if (currentTarget != null)
        {
            List<Vector3> spawnPosition = new List<Vector3>();
            int minionAmountThisTime = Random.Range((int)minionAmountCanBeRaiseEachTime[0], (int)minionAmountCanBeRaiseEachTime[1] + 1);
            // Spawning happens in the callback. If fewer points come back than
            // minionAmountThisTime, only that many minions are created.
            PathfindingController.Instance.GetPointsAtPosition(startPositionToRaiseMinion, 5000, 20, (res) =>
            {
                spawnPosition = res;
                for (int i = 0; i < res.Count; i++)
                {
                    if (i < minionAmountThisTime)
                    {
                        // Each minion gets a random ID from the weighted list and this zombie's
                        // level.
                        ZombieMatchController.Instance.InitZombie(listMinionIDCanRaise[UnityEngine.Random.Range(0, listMinionIDCanRaise.Count)], level, res[i]);
                    }
                }
            });
        }
    }

    void EnableCanRaiseMinion()
    {
        isCanRaiseMinion = true;
    }

    void DisableIsRaising()
    {
        isRaisingMinion = false;
    }

    public void CreateTornado()
    {
        GameObject tornado = Instantiate(pfTornado, tornadoPosition.position, transform.rotation);
        tornado.GetComponent<DetectCollision>().onHit = AttackHitObject;
        // The tornado is removed after 4 seconds whether or not it hits anything.
        Destroy(tornado, 4.0F);
    }
}
