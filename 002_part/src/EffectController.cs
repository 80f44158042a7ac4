using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Puts effect prefabs into the world for a while, and shakes objects such as the player camera.
public class EffectController : Singleton<EffectController>
{
	class ShakeState
	{
		public Vector3 originalPosition;
		public float timeRemaining;
		public float amount;
		public float decreaseFactor;
	}

	readonly Dictionary<GameObject, ShakeState> shakingObjects = new Dictionary<GameObject, ShakeState>();

	// The effect is the prefab of that name. With a parent, position is local to it; without one
	// it is a world position. A lifeTime of 0 or less keeps the effect until its caller destroys it.
	public static GameObject CreateEffect(string effectName, Vector3 position, GameObject parent = null, float scale = 1f, float lifeTime = 3f)
	{
		GameObject prefab = Resources.Load<GameObject>(effectName);
		GameObject effect;
		Vector3 prefabScale = Vector3.one;

		if (prefab != null)
		{
			prefabScale = prefab.transform.localScale;
			effect = parent != null ? Instantiate(prefab, parent.transform) : Instantiate(prefab);
		}
		else
		{
			Debug.LogWarning("No prefab for effect " + effectName + ": a blank one is used");
			effect = new GameObject();
			if (parent != null)
			{
				effect.transform.SetParent(parent.transform, false);
			}
		}

		effect.name = effectName;
		if (parent != null)
		{
			effect.transform.localPosition = position;
			effect.transform.localRotation = Quaternion.identity;
		}
		else
		{
			effect.transform.position = position;
		}
		effect.transform.localScale = prefabScale * scale;

		if (lifeTime > 0f)
		{
			Destroy(effect, lifeTime);
		}

		return effect;
	}

	// Jiggles the object around where it stands by up to amount, for duration seconds counted
	// down decreaseFactor times as fast, then puts it back. A new shake of an object that is still
	// shaking only renews it.
	public void Shake(GameObject target, float duration, float amount, float decreaseFactor = 1f)
	{
		if (target == null || duration <= 0f)
		{
			return;
		}

		ShakeState state;
		if (shakingObjects.TryGetValue(target, out state))
		{
			state.timeRemaining = Mathf.Max(state.timeRemaining, duration);
			state.amount = amount;
			state.decreaseFactor = decreaseFactor;
			return;
		}

		state = new ShakeState
		{
			originalPosition = target.transform.localPosition,
			timeRemaining = duration,
			amount = amount,
			decreaseFactor = decreaseFactor
		};
		shakingObjects.Add(target, state);
		StartCoroutine(ShakeIE(target, state));
	}

	IEnumerator ShakeIE(GameObject target, ShakeState state)
	{
		while (state.timeRemaining > 0f && target != null)
		{
			target.transform.localPosition = state.originalPosition + new Vector3(
				Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * state.amount;
			state.timeRemaining -= Time.deltaTime * state.decreaseFactor;
			yield return null;
		}

		shakingObjects.Remove(target);
		if (target != null)
		{
			target.transform.localPosition = state.originalPosition;
		}
	}
}
