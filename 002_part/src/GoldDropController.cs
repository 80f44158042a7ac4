/*
 * Spawns gold pickups and collects them. DropGold creates goldValue copies of the GoldDrop prefab
 * at one position, each turned around Y. A pickup is consumed only when the local player's
 * character enters it: one gold is added to the match reward, a sound and an effect play, and the
 * pickup is destroyed.
 */
using UnityEngine;

public class GoldDropController : MonoBehaviour
{
    public static void DropGold(Vector3 position, int goldValue)
    {
        var prefab = Resources.Load<GameObject>("GoldDrop");
        float valueAngle = 0;
        float increaseAngle = 70f;
        // Each drop turns 70 degrees more than the last (0, 70, 140, ...), spreading them around
        // the point; goldValue of zero or less spawns nothing.
        for (int i = 0; i < goldValue; i++)
        {
            var go = Instantiate(prefab, position, Quaternion.Euler(new Vector3(0, valueAngle, 0))).GetComponent<GoldDropController>();
            valueAngle += increaseAngle;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        CollisionEnter(other.gameObject);
    }

    public void CollisionEnter(GameObject obj)
    {
        if (obj.tag == "Player")
        {
            var isMine = obj.GetComponent<CharacterControllerInMatch>().isMine;
            // Pickups touched by players whose character is not the local one stay in place and
            // award nothing.
            if (isMine)
            {
                Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned += 1;
                Singleton<AudioController>.Instance.PlaySound("snd_goldCollect");
                EffectController.CreateEffect("Eff_PickItem", transform.Find("Main").position);
                Destroy(this.gameObject);
            }
        }
    }
}
