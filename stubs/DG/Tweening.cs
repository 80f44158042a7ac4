// Stand-in for the DOTween plugin (DG.Tweening): the namespace the scripts import; they call none of it.
namespace DG.Tweening
{
	public class Tween
	{
	}
}
