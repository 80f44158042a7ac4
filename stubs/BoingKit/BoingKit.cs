// Stand-in for the Boing Kit plugin (BoingKit): the namespace the scripts import; its springy motion does nothing here.
using UnityEngine;

namespace BoingKit
{
	public class BoingBehavior : MonoBehaviour
	{
	}
}
