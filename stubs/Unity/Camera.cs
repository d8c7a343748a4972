// Stand-in for Unity's UnityEngine.Camera: an orthographic camera's state and its point conversions (no rendering).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public float depth;
		public int cullingMask = -1;
		public int eventMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float mAspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.FindAll(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		public float aspect
		{
			get { return mAspect > 0f ? mAspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; }
			set { mAspect = value; }
		}

		/// <summary>
		/// Always uses the orthographic mapping in this stub, while Unity uses a perspective
		/// projection unless orthographic is set.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographicSize * 2f, w = h * aspect;
			// As Unity's, the view follows the camera's position and rotation, not its scale (an NGUI root's camera).
			return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize * 2f, w = h * aspect;
			return new Vector3(l.x / w + 0.5f, l.y / h + 0.5f, l.z);
		}

		/// <summary>
		/// Private in this stub, while both conversions are public members of Unity's Camera.
		/// </summary>
		Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
	}
}
