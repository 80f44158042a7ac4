// Stand-in for the A* Pathfinding Project's AstarPath component: starts paths, which complete on a later frame as the real search is asynchronous.
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	// The walkable area of the flat grid, on x and z; a zero size leaves the grid unbounded. The scene's builder sets it.
	public Bounds walkableArea;

	void Awake()
	{
		active = this;
	}

	void OnDestroy()
	{
		if (active == this) active = null;
	}

	public static void StartPath(Path path, bool pushToFront = false)
	{
		if (path.started)
		{
			Debug.LogError("A* stand-in: the path has already been started");
			return;
		}
		path.started = true;
		PathfindingFrames.Later(() =>
		{
			AstarPath graph = active;
			path.Calculate(graph != null && graph.walkableArea.size.x > 0f && graph.walkableArea.size.z > 0f ? graph.walkableArea : (Bounds?)null);
			path.CompleteState = PathCompleteState.Complete;
			if (path.callback != null) path.callback(path);
		});
	}
}

namespace Pathfinding
{
	// Stand-in plumbing: a hidden object that finishes started paths on a later frame.
	internal sealed class PathfindingFrames : MonoBehaviour
	{
		static PathfindingFrames runner;
		static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

		internal static void Later(Action action)
		{
			if (runner == null)
			{
				queue.Clear();
				var go = new GameObject("[A* stand-in]");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<PathfindingFrames>();
			}
			queue.Add(new KeyValuePair<int, Action>(Time.frameCount + 1, action));
		}

		void Update()
		{
			foreach (var entry in queue.Where(e => e.Key <= Time.frameCount).ToList())
			{
				queue.Remove(entry);
				try { entry.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
