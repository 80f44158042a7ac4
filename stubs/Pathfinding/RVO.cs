// Stand-in for the A* Pathfinding Project's local avoidance (Pathfinding.RVO): the namespace the scripts import; avoidance does nothing.
using UnityEngine;

namespace Pathfinding.RVO
{
	public class RVOController : MonoBehaviour
	{
	}
}
