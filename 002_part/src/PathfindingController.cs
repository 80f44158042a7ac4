using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using ExtensionPlugins;

// Finds walkable points around a position on the A* graph.
public class PathfindingController : Singleton<PathfindingController>
{
    // Up to amount walkable points reachable from position within maxCost (1000 per unit), spread evenly over the area
    // and given in random order. onComplete gets them once the search is done (a later frame); fewer if the area is small.
    public void GetPointsAtPosition(Vector3 position, int maxCost, int amount, Action<List<Vector3>> onComplete)
    {
        StartCoroutine(GetPointsAtPositionIE(position, maxCost, amount, onComplete));
    }

    IEnumerator GetPointsAtPositionIE(Vector3 position, int maxCost, int amount, Action<List<Vector3>> onComplete)
    {
        var constPath = ConstantPath.Construct(position, maxCost, null);
        AstarPath.StartPath(constPath);
        yield return StartCoroutine(constPath.WaitForPath());

        var points = new List<Vector3>();
        var nodes = constPath.allNodes;
        if (!constPath.error && nodes.Count > 0 && amount > 0)
        {
            // Counting back from the farthest node, every step-th one.
            int step = Mathf.Max(1, nodes.Count / amount);
            for (int i = nodes.Count - 1; i >= 0 && points.Count < amount; i -= step)
            {
                points.Add((Vector3)nodes[i].position);
            }
            points.Shuffle();
        }

        if (onComplete != null) onComplete(points);
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
