// Stand-in for Unity's Canvas and RectTransformUtility (UnityEngine): the canvas keeps its settings; screen points meet a rectangle's plane by plain math.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;
	}

	public static class RectTransformUtility
	{
		// The point under the screen point on the rectangle's plane; without a camera the ray runs straight into the screen.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			Vector3 normal = rect.rotation * -Vector3.forward;
			float facing = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(facing) < 1e-6f) return false;
			float distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
			if (distance < 0f) return false;
			worldPoint = ray.origin + ray.direction * distance;
			return true;
		}
	}
}
