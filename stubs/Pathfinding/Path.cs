// Stand-in for the A* Pathfinding Project's paths and nodes (Pathfinding): a ConstantPath over a plain flat grid of 1-unit cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public enum PathCompleteState { NotCalculated, Error, Complete }

	// A position in thousandths of a world unit; path costs use the same scale (1000 per unit).
	public struct Int3
	{
		public const float FloatPrecision = 1000f;
		public const float PrecisionFactor = 0.001f;

		public int x, y, z;

		public Int3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static explicit operator Vector3(Int3 p)
		{
			return new Vector3(p.x * PrecisionFactor, p.y * PrecisionFactor, p.z * PrecisionFactor);
		}

		public static explicit operator Int3(Vector3 v)
		{
			return new Int3((int)Math.Round(v.x * FloatPrecision), (int)Math.Round(v.y * FloatPrecision), (int)Math.Round(v.z * FloatPrecision));
		}
	}

	public class GraphNode
	{
		public Int3 position;

		public GraphNode(Int3 position)
		{
			this.position = position;
		}
	}

	public abstract class Path
	{
		public OnPathDelegate callback;
		public PathCompleteState CompleteState { get; internal set; }
		public bool error { get { return CompleteState == PathCompleteState.Error; } }
		internal bool started;

		public bool IsDone()
		{
			return CompleteState != PathCompleteState.NotCalculated;
		}

		// For a coroutine: yields until the path has completed (it must have been started with AstarPath.StartPath).
		public IEnumerator WaitForPath()
		{
			if (!started) throw new InvalidOperationException("This path has not been started yet");
			while (!IsDone()) yield return null;
		}

		internal abstract void Calculate(Bounds? walkableArea);
	}

	// Every node reachable from the start within maxGScore, nearest first. The grid is flat at the start's height, cells
	// 1 unit apart on whole x and z; a straight step costs 1000 and a diagonal 1414.
	public class ConstantPath : Path
	{
		const int StraightCost = 1000;
		const int DiagonalCost = 1414;

		public Vector3 startPoint;
		public int maxGScore;
		public List<GraphNode> allNodes = new List<GraphNode>();

		public static ConstantPath Construct(Vector3 start, int maxGScore, OnPathDelegate callback = null)
		{
			return new ConstantPath { startPoint = start, maxGScore = maxGScore, callback = callback };
		}

		internal override void Calculate(Bounds? walkableArea)
		{
			int minX = int.MinValue, maxX = int.MaxValue, minZ = int.MinValue, maxZ = int.MaxValue;
			if (walkableArea.HasValue)
			{
				Bounds b = walkableArea.Value;
				minX = (int)Math.Ceiling(b.center.x - b.extents.x);
				maxX = (int)Math.Floor(b.center.x + b.extents.x);
				minZ = (int)Math.Ceiling(b.center.z - b.extents.z);
				maxZ = (int)Math.Floor(b.center.z + b.extents.z);
			}
			int cx = Math.Clamp((int)Math.Round(startPoint.x), minX, maxX);
			int cz = Math.Clamp((int)Math.Round(startPoint.z), minZ, maxZ);
			int reach = Math.Max(0, maxGScore / StraightCost);
			var cells = new List<(int cost, int dx, int dz)>();
			for (int dz = -reach; dz <= reach; dz++)
			{
				if ((long)cz + dz < minZ || (long)cz + dz > maxZ) continue;
				for (int dx = -reach; dx <= reach; dx++)
				{
					if ((long)cx + dx < minX || (long)cx + dx > maxX) continue;
					int ax = Math.Abs(dx), az = Math.Abs(dz);
					int cost = StraightCost * Math.Abs(ax - az) + DiagonalCost * Math.Min(ax, az);
					if (cost <= maxGScore) cells.Add((cost, dx, dz));
				}
			}
			allNodes = cells.OrderBy(c => c.cost).ThenBy(c => c.dz).ThenBy(c => c.dx)
				.Select(c => new GraphNode((Int3)new Vector3(cx + c.dx, startPoint.y, cz + c.dz))).ToList();
		}
	}
}
