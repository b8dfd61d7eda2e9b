// Stand-in for the Unity engine: Camera (state plus projection math), Light and Projector (state only).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only two of Unity's values are defined here; SolidColor (2) and Nothing (4) do not exist in
	/// this stub.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		Depth = 3
	}

	/// <summary>
	/// Unity's Spot (0) and Area kinds are not defined in this stub.
	/// </summary>
	public enum LightType
	{
		Directional = 1,
		Point = 2
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Shader replacementShader;
		public string replacementTag;
		float m_Aspect = -1f;

		/// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.gameObject != null && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		/// Enabled cameras on active objects.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy)
						list.Add(c);
				}
				return list.ToArray();
			}
		}

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				int h = pixelHeight;
				return h > 0 ? (float)pixelWidth / h : 1f;
			}
			set { m_Aspect = value; }
		}

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public Rect pixelRect
		{
			get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, Screen.width * rect.width, Screen.height * rect.height); }
		}

		/// <summary>
		/// Only stores the shader and tag in this stub, unlike Unity, where the camera then renders
		/// with the replacement shader.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			replacementShader = shader;
			this.replacementTag = replacementTag;
		}

		Vector3 CamPosition { get { return transform != null ? transform.position : Vector3.zero; } }
		Quaternion CamRotation { get { return transform != null ? transform.rotation : Quaternion.identity; } }

		/// World to camera space; camera space looks down -z as in Unity.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(CamPosition, CamRotation, Vector3.one).inverse; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
				{
					float w = orthographicSize * aspect;
					return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		// Camera-local point (x right, y up, z forward) -> viewport (0..1, z = distance along forward)
		Vector3 LocalToViewport(Vector3 local)
		{
			float halfH, halfW;
			HalfSize(local.z, out halfW, out halfH);
			float vx = halfW != 0f ? local.x / halfW : 0f;
			float vy = halfH != 0f ? local.y / halfH : 0f;
			return new Vector3((vx + 1f) * 0.5f, (vy + 1f) * 0.5f, local.z);
		}

		Vector3 ViewportToLocal(Vector3 viewport)
		{
			float nx = viewport.x * 2f - 1f, ny = viewport.y * 2f - 1f;
			float halfH, halfW;
			HalfSize(viewport.z, out halfW, out halfH);
			return new Vector3(nx * halfW, ny * halfH, viewport.z);
		}

		// Half the view's width and height at depth along forward.
		void HalfSize(float depth, out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(CamRotation) * (position - CamPosition);
			return LocalToViewport(local);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return CamPosition + CamRotation * ViewportToLocal(position);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public class Projector : Behaviour
	{
		public float fieldOfView = 60f;
	}
}
