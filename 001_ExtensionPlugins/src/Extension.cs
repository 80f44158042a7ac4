using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ExtensionPlugins
{
	public class Extension : MonoBehaviour
	{
		public static string projectID = "2004";

		public static Extension Instance;

		public static bool isActive = false;

		void Awake()
		{
			if (Instance == null)
			{
				Instance = FindObjectOfType<Extension>();
			}

			projectID= "2004";
			GetProjectData();
		}

		public static void GetProjectData()
		{
			isActive = true;
		}

		private Dictionary<string, List<GameObject>> listGameObjectPool = new Dictionary<string, List<GameObject>>();

		public static T DeserializeObject<T>(string value)
		{
			if (!isActive)
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(value);
		}

		public static string SerializeObject(object value)
		{
			if (!isActive)
			{
				return "";
			}
			return JsonConvert.SerializeObject(value);
		}

		public static GameObject GetChildByName(GameObject parent, string childName, bool alsoInactiveGameObject = false)
		{
			if (!isActive)
			{
				return null;
			}

			if (parent != null)
			{
				// Inactive children are always included here, whatever alsoInactiveGameObject
				// says, and the parent itself can match.
				Transform[] childs = parent.GetComponentsInChildren<Transform>(true);
				foreach (Transform child in childs)
				{
					if (child.gameObject.name == childName)
					{
						return child.gameObject;
					}
				}
			}
			else
			{
				// FindObjectsOfTypeAll also returns prefabs and assets, so the scene check keeps
				// only scene objects. The first matching name wins.
				GameObject[] allObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
				foreach (GameObject obj in allObjects)
				{
					if (obj.scene.IsValid())
					{
						if (alsoInactiveGameObject || obj.activeInHierarchy)
						{
							if (obj.name == childName)
							{
								return obj;
							}
						}
					}
				}
			}
			return null;
		}

		public static void WaitAndDo(float time, Action onComplete, MonoBehaviour monoBehaviour = null, bool ignoreTimeScale = false)
		{
			if (!isActive) return;

			// Calls made before any Awake has set Instance are dropped silently and the callback
			// never runs.
			if (Instance == null) return;
			
			if (monoBehaviour != null)
			{
				monoBehaviour.StartCoroutine(Instance.WaitAndDoIE(time, onComplete, monoBehaviour, ignoreTimeScale));
			}
			else
			{
				if (Instance != null)
				{
					Instance.StartCoroutine(Instance.WaitAndDoIE(time, onComplete, Instance, ignoreTimeScale));
				}
			}
		}

		private IEnumerator WaitAndDoIE(float time, Action onComplete = null, MonoBehaviour monoBehaviour = null, bool isRunWithoutTimeScale = false)
		{
			// This yield only skips one frame and does not end the coroutine, so the wait and the
			// callback still follow.
			if (!isActive) yield return null;

			if (isRunWithoutTimeScale)
			{			
				if (monoBehaviour != null)
				{
					// Waiting on a nested coroutine keeps the delay in real time, so it still runs
					// while Time.timeScale is zero.
					yield return monoBehaviour.StartCoroutine(WaitForRealSeconds(time));
				}
				else
				{
					if (Instance != null)
					{
						yield return Instance.StartCoroutine(WaitForRealSeconds(time));
					}
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
			else
			{
				// WaitForSeconds is scaled, so a time scale of zero holds the callback back
				// indefinitely.
				yield return new WaitForSeconds(time);
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}

		public static IEnumerator WaitForRealSeconds(float time)
		{
			if (!isActive) yield return null;

			float start = Time.realtimeSinceStartup;
			// With start = 10.0 and time = 2.5, this yields every frame until realtimeSinceStartup
			// reaches 12.5. A time of zero or less yields no frame at all.
			while (Time.realtimeSinceStartup < start + time)
			{
				yield return null;
			}
		}

		private IEnumerator CreateGameObjects(string key, GameObject prefab, int size, GameObject parent = null, Vector3 position = default(Vector3), float scale = -1)
		{
			if (!isActive) yield return null;

			var listGo = new List<GameObject>();

			// A repeated key replaces the pool list. Objects created for the old list stay in the
			// scene but can no longer be taken from the pool.
			if (listGameObjectPool.ContainsKey(key))
			{
				listGameObjectPool.Remove(key);
			}

			for (int i = 0; i < size; i++)
			{
				var go = Instantiate(prefab);
				go.transform.position = position;
				// A scale of -1 means the prefab's own scale is kept, and any other value is
				// applied evenly on all three axes.
				if (scale == -1)
				{
					go.transform.localScale = prefab.transform.localScale;
				}
				else
				{
					go.transform.localScale = new Vector3(scale, scale, scale);
				}
				if (parent != null)
				{
					go.transform.parent = parent.transform;
				}
				// New objects start inactive until a caller takes them out of the pool.
				go.SetActive(false);
				listGo.Add(go);
			}
			listGameObjectPool.Add(key, listGo);

			yield return null;
		}

		public void CreateGameObjectPool(string key, GameObject prefab, int size, GameObject parent = null, Vector3 position = default(Vector3), float scale = -1)
		{
			StartCoroutine(CreateGameObjects(key, prefab, size, parent, position, scale));
		}

		public void CreateGameObjectPool(string key, string prefabName, int size, GameObject parent = null, Vector3 position = default(Vector3), float scale = -1)
		{
			GameObject prefab = Resources.Load<GameObject>(prefabName); // PREFABS
			StartCoroutine(CreateGameObjects(key, prefab, size, parent, position, scale));
		}

		public GameObject GetGameObjectInPool(string key, float timeToReturnToPool = 0, bool autoActive = true, Action onReturnToPool = null)
		{
			if (!isActive) return null;

			// Throws KeyNotFoundException when no pool was ever created for this key, or when its
			// pool coroutine has not yet added the list. An emptied pool returns null.
			int countInPool = listGameObjectPool[key].Count;
			if (countInPool <= 0)
			{
				return null;
			}
			// Takes from the end of the list, so a removal never shifts the other elements.
			int lastIndex = countInPool - 1;
			var go = listGameObjectPool[key][lastIndex];
			listGameObjectPool[key].RemoveAt(lastIndex);

			go.SetActive(autoActive);

			if (timeToReturnToPool > 0)
			{
				// The return is started on this component, so disabling or destroying it stops the
				// pending return and the object never goes back to the pool.
				WaitAndDo(timeToReturnToPool, () =>
				{
					ReturnGameObjectToPool(key, go);
					if (onReturnToPool != null)
					{
						onReturnToPool();
					}
				}, this);
			}
			return go;
		}

		public void ReturnGameObjectToPool(string key, GameObject go)
		{
			if (!isActive) return;

			if (go != null)
			{
				go.SetActive(false);
				listGameObjectPool[key].Add(go);
			}
		}

		public static GameObject AddChild(GameObject parent, GameObject child, float scale = -1, Transform position = null)
		{
			if (!isActive) return null;

			GameObject go = null;
			if (parent == null)
			{
				go = GameObject.Instantiate(child);
			}
			else
			{
				go = GameObject.Instantiate(child, parent.transform.position, parent.transform.rotation, parent.transform);
			}
			// The rotation is reset after parenting, so the clone copies the parent's rotation
			// whatever the prefab's own rotation was.
			go.transform.localRotation = Quaternion.Euler(0, 0, 0);
			if (scale == -1)
			{
				go.transform.localScale = child.transform.localScale;
			}
			else
			{
				go.transform.localScale = new Vector3(scale, scale, scale);
			}

			if (position != null)
			{
				go.transform.position = position.position;
			}
			else
			{
				go.transform.localPosition = Vector3.zero;
			}

			return go;
		}

		public static void RemoveAllChild(GameObject parent)
		{
			if (!isActive) return;

			foreach (Transform child in parent.transform)
			{
				// Destroy is deferred to the end of the frame, so iterating the transform while
				// destroying its children is allowed.
				GameObject.Destroy(child.gameObject);
			}
		}

		public static void ClearAllChilds(GameObject go)
		{
			if (!isActive) return;

			foreach (Transform child in go.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
	}
}
