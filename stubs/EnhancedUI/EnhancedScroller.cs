// Stand-in for the EnhancedScroller plugin (EnhancedUI, EnhancedUI.EnhancedScroller): the namespaces the scripts import; they call none of it.
using UnityEngine;

namespace EnhancedUI
{
	public class SmallList<T>
	{
	}
}

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScroller : MonoBehaviour
	{
	}
}
