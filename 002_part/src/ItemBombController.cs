/*
 * Once a thrown bomb lands, it credits the thrower's daily quest and achievement if the thrower is
 * the local player. It then plays the explosion effect, camera shake and sound, damages what its
 * capsule overlaps, and destroys itself. The whole sequence is the arrival callback that the base
 * class's Update calls once at the end of the throw path.
 */
using ExtensionPlugins;
using UnityEngine;

public class ItemBombController : ItemInMatchController
{
	public override void OnAwake()
	{
		base.OnAwake();
		// Set in OnAwake so the callback exists before any Throw. The base Update nulls it after
		// one call, so the explosion runs once.
		forThrowableItem.onCompleteMoveToPosition = () =>
		{
			if (player.isMine)
			{
				Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_UsingItem_Bomb.ToString(), 1);
				Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UsingItem_Bomb.ToString(), 1);
			}
			EffectController.CreateEffect("Eff_BombExplosion", transform.position, null, 1f, 2.0f);
			Singleton<EffectController>.Instance.Shake(Extension.GetChildByName((GameObject)null, "PlayerCamera", false), 0.5f, 0.3f, 1f);
			Singleton<AudioController>.Instance.PlaySound("snd_bombExplosion", -1f, true);
			RaycastHit[] hits;
			CapsuleCollider capsuleCollider = GetComponent<CapsuleCollider>();
			// These are the capsule's bottom and top centres along world up. For example, height 2
			// and center (0,1,0) at position p give point1 = p and point2 = p + (0,2,0).
			var point1 = this.transform.position + capsuleCollider.center + Vector3.up * -capsuleCollider.height * 0.5f;
			var point2 = point1 + Vector3.up * capsuleCollider.height;
			// With distance 0 the cast does not sweep, so only colliders at the capsule's own
			// position are hit.
			hits = Physics.CapsuleCastAll(point1, point2, capsuleCollider.radius, transform.forward, 0); 
			foreach (var hit in hits)
			{
				// Every hit object gets Parameters[0] through SendMessage first, whatever its tag.
				hit.collider.gameObject.SendMessage("HitByBomb", (float)this.data.Parameters[0], SendMessageOptions.DontRequireReceiver);

				if (hit.collider.gameObject.tag == "Player")
				{
					var victimController = hit.collider.gameObject.GetComponent<CharacterControllerInMatch>();
					if (victimController != null)
					{
						// Self and teammates are skipped. The continue also skips the Zombie check
						// for this hit.
						if (victimController.data.ID == player.data.ID || victimController.data.Team == player.data.Team)
						{
							continue;
						}
						hit.collider.gameObject.GetComponent<CharacterControllerInMatch>().GetHit(this.data.Parameters[0], player.data.ID, false);
					}
				}
				if (hit.collider.gameObject.tag == "Zombie")
				{
					var victimController = hit.collider.gameObject.GetComponent<ZombieController>();
					if (victimController != null)
					{
						victimController.GetHit(this.data.Parameters[0], player.data.ID, true);
					}
				}
			}
			Destroy(this.gameObject);
		};
	}
}
