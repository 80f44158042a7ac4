/*
 * Holds per-object bloom settings set in the Inspector; Start does nothing.
 */
using UnityEngine;

public class MatchSeparateSettings : MonoBehaviour {

	public bool useBloom = false;
	public float bloomAmount = 0.5f;

	void Start () {
	}
}
