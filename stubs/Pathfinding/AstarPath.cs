// Stand-in for the A* Pathfinding Project's AstarPath component: starts paths, which complete on a later frame as the real search is asynchronous.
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

	public static void StartPath(Path path)
	{
		if (path.started)
		{
			Debug.LogError("A* stand-in: the path has already been started");
			return;
		}
		path.started = true;
		PlayerLoop.Later(() =>
		{
			AstarPath graph = active;
			path.Calculate(graph != null && graph.walkableArea.size.x > 0f && graph.walkableArea.size.z > 0f ? graph.walkableArea : (Bounds?)null);
			path.CompleteState = PathCompleteState.Complete;
			if (path.callback != null) path.callback(path);
		});
	}
}
