// Stand-in for Unity's Camera (UnityEngine): Camera.main and a fixed perspective projection (60 degrees high, the screen's aspect); nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float FieldOfView = 60f;
		const float NearClipPlane = 0.3f;

		// The first active camera tagged MainCamera, else the first active camera.
		public static Camera main
		{
			get
			{
				Camera[] cameras = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
			}
		}

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		static float HalfHeight
		{
			get { return MathF.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight * local.z;
			float w = h * aspect;
			return new Vector3(0.5f + local.x / (2f * w), 0.5f + local.y / (2f * h), local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float h = HalfHeight;
			var local = new Vector3((position.x / Screen.width - 0.5f) * 2f * h * aspect, (position.y / Screen.height - 0.5f) * 2f * h, 1f);
			Vector3 direction = transform.rotation * local;
			return new Ray(transform.position + direction * NearClipPlane, direction);
		}
	}
}
