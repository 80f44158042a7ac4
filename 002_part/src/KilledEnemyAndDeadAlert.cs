/*
 * Shows a short alert for a kill, with the enemy name and the experience and gold earned, or for a
 * death, with only the name. Both cases play the attached Animation and destroy the alert object
 * four seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class KilledEnemyAndDeadAlert : MonoBehaviour {
	[System.Serializable]
	public class AssignObjects {
		public Text enemyName;
		public Text expEarn;
		public Text goldEarn;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public void SetKilledEnemy(string enemyName, float expEarned = 0, int goldEarned = 0) {
		assignObjects.enemyName.text = enemyName;
		assignObjects.expEarn.text = expEarned.ToString();
		assignObjects.goldEarn.text = goldEarned.ToString();

		GetComponent<Animation>().Play();
		Destroy(gameObject, 4);
	}

	public void SetDead(string enemyName) {
		assignObjects.enemyName.text = enemyName;
		GetComponent<Animation>().Play();
		Destroy(gameObject, 4);
	}
}
