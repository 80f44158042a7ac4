/*
 * A homing rocket. Fire spawns it from the Item_Rocket prefab 6 units along -x from the target at
 * the match's overhead height, sets its ID and owner, and starts it. Each frame OnUpdate turns it
 * toward the target and moves it moveSpeed units per second. Within 0.8 units it explodes, clears
 * the target's LockedTargetByRocket lock, applies Parameters[0] through GetHit and destroys
 * itself.
 */
using UnityEngine;
using ExtensionPlugins;

public class ItemRocketController : ItemInMatchController
{
	private bool isStartFire;
	private GameObject target;
	public float moveSpeed = 35;

	public void StartFire(GameObject target)
	{
		this.target = target;
		isStartFire = true;
		Singleton<AudioController>.Instance.PlaySound("snd_rocket", -1f, true);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (isStartFire)
		{
			// A target destroyed in flight removes the rocket with no explosion or damage.
			if (target == null)
			{
				Destroy(gameObject);
				isStartFire = false;
				return;
			}
			transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);
			transform.Translate(Vector3.forward * Time.deltaTime * moveSpeed);
			if (Vector3.Distance(transform.position, target.transform.position) < 0.8f)
			{
				EffectController.CreateEffect("Eff_RocketExplosion", transform.position, null, 1f, 1f);
				Singleton<EffectController>.Instance.Shake(Extension.GetChildByName((GameObject)null, "PlayerCamera", false), 0.5f, 0.3f, 1f);
				Singleton<AudioController>.Instance.PlaySound("snd_bombExplosion", -1f, true);
				if (target.tag == "Player")
				{
					target.GetComponent<CharacterControllerInMatch>().UnlockedTarget("LockedTargetByRocket");
					target.GetComponent<CharacterControllerInMatch>().GetHit(this.data.Parameters[0], player.data.ID, true);
				}
				else if (target.tag == "Zombie")
				{
					target.GetComponent<ZombieController>().UnlockedTarget("LockedTargetByRocket");
					target.GetComponent<ZombieController>().GetHit(this.data.Parameters[0], player.data.ID, true);
				}
				isStartFire = false;
				Destroy(gameObject);
			}
		}
	}

	public static void Fire(GameObject target, CharacterControllerInMatch player)
	{
		GameObject rocket = Extension.AddChild((GameObject)null, Resources.Load<GameObject>("Item_Rocket"), -1f, null).GetComponent<ItemRocketController>().gameObject;
		// In Zombie mode the height comes from ZombieMatchController, otherwise from
		// MatchController.
		rocket.transform.position = new Vector3(target.transform.position.x - 6, Master.currentGameMode == Master.GameMode.Zombie ? ZombieMatchController.Instance.overHeadPosition.y : MatchController.Instance.overHeadPosition.y, target.transform.position.z);
		rocket.GetComponent<ItemRocketController>().itemID = "Item_Rocket";
		rocket.GetComponent<ItemRocketController>().player = player;
		rocket.GetComponent<ItemRocketController>().StartFire(target);
	}
}
