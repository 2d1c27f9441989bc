// Stand-in for the engine's camera: keeps its settings and maps points between world, viewport and screen
// from its transform, projection (perspective or orthographic), aspect and viewport rect. Nothing is drawn.
namespace UnityEngine
{
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public DepthTextureMode depthTextureMode;
		public TransparencySortMode transparencySortMode;

		public Rect rect
		{
			get { return m_Rect; }
			set
			{
				float xMin = Mathf.Clamp01(value.x), yMin = Mathf.Clamp01(value.y);
				m_Rect = new Rect(xMin, yMin, Mathf.Clamp01(value.x + value.width) - xMin, Mathf.Clamp01(value.y + value.height) - yMin);
			}
		}

		public int pixelWidth => Mathf.RoundToInt(Screen.width * m_Rect.width);
		public int pixelHeight => Mathf.RoundToInt(Screen.height * m_Rect.height);
		/// <summary>
		/// Always derived from the pixel size in this stub and cannot be set, unlike Unity, whose
		/// camera lets a script set its aspect.
		/// </summary>
		public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

		// Half the view's height at the given distance in front of the camera.
		float HalfHeight(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			float halfWidth = halfHeight * aspect;
			return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(Screen.width * (m_Rect.x + v.x * m_Rect.width), Screen.height * (m_Rect.y + v.y * m_Rect.height), v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = (position.x / Screen.width - m_Rect.x) / m_Rect.width;
			float vy = (position.y / Screen.height - m_Rect.y) / m_Rect.height;
			return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					m.m00 = 1f / (orthographicSize * aspect);
					m.m11 = 1f / orthographicSize;
					m.m22 = -2f / (f - n);
					m.m23 = -(f + n) / (f - n);
					m.m33 = 1f;
				}
				else
				{
					float cot = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					m.m00 = cot / aspect;
					m.m11 = cot;
					m.m22 = -(f + n) / (f - n);
					m.m23 = -2f * f * n / (f - n);
					m.m32 = -1f;
				}
				return m;
			}
		}
	}
}
