// Stand-in for the Unity engine: Physics queries (Raycast, OverlapSphere) against box, sphere and mesh-bounds colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
		}

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		public override string ToString()
		{
			return "Origin: " + m_Origin + ", Dir: " + m_Direction;
		}
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
	}

	public class Collider : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// The collider's shape in its own space as a box (center, half extents); null if it has none.
		internal virtual bool LocalBox(out Vector3 center, out Vector3 extents)
		{
			center = Vector3.zero;
			extents = Vector3.zero;
			return false;
		}

		public virtual Bounds bounds
		{
			get
			{
				Vector3 c, e;
				if (!LocalBox(out c, out e))
					return new Bounds(transform.position, Vector3.zero);
				Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
					b.Encapsulate(t.TransformPoint(c + corner));
				}
				return b;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float d;
			Vector3 n;
			if (!m_Enabled || !Intersect(ray, out d, out n) || d > maxDistance)
				return false;
			hitInfo.m_Point = ray.GetPoint(d);
			hitInfo.m_Normal = n;
			hitInfo.m_Distance = d;
			hitInfo.m_Collider = this;
			return true;
		}

		// Ray against the local box: the ray goes into the collider's space (rotation and scale), is
		// tested against the slabs there, and the hit comes back out to the world.
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c, e;
			if (!LocalBox(out c, out e))
				return false;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - c;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - c - o;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axisIn = -1;
			float signIn = 0f;
			for (int a = 0; a < 3; a++)
			{
				float oa = a == 0 ? o.x : (a == 1 ? o.y : o.z);
				float da = a == 0 ? d.x : (a == 1 ? d.y : d.z);
				float ea = a == 0 ? e.x : (a == 1 ? e.y : e.z);
				if (Math.Abs(da) < 1e-12f)
				{
					if (oa < -ea || oa > ea)
						return false;
					continue;
				}
				float t1 = (-ea - oa) / da;
				float t2 = (ea - oa) / da;
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axisIn = a;
					signIn = s;
				}
				if (t2 < tmax)
					tmax = t2;
				if (tmin > tmax)
					return false;
			}
			if (tmax < 0f)
				return false;
			// A ray that starts inside the box comes back as a hit at distance 0, with the
			// reversed ray direction as its normal, in this stub; Unity's raycasts do not detect a
			// collider that the ray starts inside.
			float tl = tmin >= 0f ? tmin : 0f;
			Vector3 localHit = o + d * tl + c;
			Vector3 worldHit = t.TransformPoint(localHit);
			distance = (worldHit - ray.origin).magnitude;
			if (tmin >= 0f && axisIn >= 0)
			{
				Vector3 ln = new Vector3(axisIn == 0 ? signIn : 0f, axisIn == 1 ? signIn : 0f, axisIn == 2 ? signIn : 0f);
				Vector3 s3 = t.lossyScale;
				Vector3 scaled = new Vector3(s3.x != 0f ? ln.x / s3.x : ln.x, s3.y != 0f ? ln.y / s3.y : ln.y, s3.z != 0f ? ln.z / s3.z : ln.z);
				normal = (t.rotation * scaled).normalized;
			}
			else
			{
				normal = -ray.direction;
			}
			return true;
		}

		internal virtual bool OverlapsSphere(Vector3 center, float radius)
		{
			Vector3 c, e;
			if (!LocalBox(out c, out e))
				return false;
			Transform t = transform;
			Vector3 local = t.InverseTransformPoint(center) - c;
			Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -e.x, e.x), Mathf.Clamp(local.y, -e.y, e.y), Mathf.Clamp(local.z, -e.z, e.z));
			Vector3 closest = t.TransformPoint(clamped + c);
			return (closest - center).sqrMagnitude <= radius * radius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		internal override bool LocalBox(out Vector3 c, out Vector3 extents)
		{
			c = center;
			extents = new Vector3(Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f, Math.Abs(size.z) * 0.5f);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool LocalBox(out Vector3 c, out Vector3 extents)
		{
			c = center;
			extents = new Vector3(radius, radius, radius);
			return true;
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				return new Bounds(transform.TransformPoint(center), new Vector3(r * 2f, r * 2f, r * 2f));
			}
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 wc = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 m = ray.origin - wc;
			float b = Vector3.Dot(m, ray.direction);
			float c = Vector3.Dot(m, m) - r * r;
			if (c > 0f && b > 0f)
				return false;
			float disc = b * b - c;
			if (disc < 0f)
				return false;
			float t = -b - (float)Math.Sqrt(disc);
			// An origin inside the sphere is reported here as a hit at distance 0, whereas Unity
			// does not detect a collider that contains the ray origin.
			if (t < 0f)
			{
				distance = 0f;
				normal = -ray.direction;
				return true;
			}
			distance = t;
			normal = (ray.GetPoint(t) - wc).normalized;
			return true;
		}

		internal override bool OverlapsSphere(Vector3 p, float radius2)
		{
			float r = WorldRadius + radius2;
			return (transform.TransformPoint(center) - p).sqrMagnitude <= r * r;
		}
	}

	/// <summary>Hit-tested as the box of its mesh's vertices.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>
		/// Unity tests a MeshCollider against the mesh's triangles, but this stub uses the box of
		/// the local vertices, so rays and spheres can hit empty space inside that box.
		/// </summary>
		internal override bool LocalBox(out Vector3 c, out Vector3 extents)
		{
			c = Vector3.zero;
			extents = Vector3.zero;
			if (sharedMesh == null)
				return false;
			Vector3[] v = sharedMesh.vertices;
			if (v == null || v.Length == 0)
				return false;
			Vector3 min = v[0], max = v[0];
			foreach (Vector3 p in v)
			{
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			c = (min + max) * 0.5f;
			extents = (max - min) * 0.5f;
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (!go.activeInHierarchy || ((1 << go.m_Layer) & layerMask) == 0)
					continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && !col.m_Destroyed && col.m_Enabled)
						list.Add(col);
				}
			}
			return list;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			if (ray.direction.sqrMagnitude < 1e-12f)
				return false;
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance) && (!found || h.m_Distance < hitInfo.m_Distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// Unity gives layerMask a default of all layers, but here it must be passed.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				if (c.OverlapsSphere(position, radius))
					list.Add(c);
			}
			return list.ToArray();
		}
	}
}
