// Stand-in for the Unity engine: renderers, Material, Shader, Texture, Mesh, MeshFilter, Font, TextMesh, GUIText, GUI, RenderSettings, QualitySettings (state only, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

		/// Every shader name is known here: Find returns one shared Shader per name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id))
			{
				id = s_Ids.Count + 1;
				s_Ids[name] = id;
			}
			return id;
		}

		internal static void ResetGlobals() { s_Globals.Clear(); }

		public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) { if (colors != null && colors.Length == m_Pixels.Length) m_Pixels = (Color[])colors.Clone(); }
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();

		public Material(Shader shader)
		{
			name = "";
		}

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<int, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}

		T Get<T>(int id, T fallback)
		{
			object v;
			if (m_Props.TryGetValue(id, out v) && v is T) return (T)v;
			return fallback;
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_SharedMaterials = new Material[0];
		bool m_Instanced;

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				else m_SharedMaterials = (Material[])m_SharedMaterials.Clone();
				m_SharedMaterials[0] = value;
				m_Instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
		}

		/// The first access copies the shared materials into this renderer's own ones.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			Material[] copies = new Material[m_SharedMaterials.Length];
			for (int i = 0; i < copies.Length; i++)
			{
				Material m = m_SharedMaterials[i];
				if (m != null)
				{
					copies[i] = new Material(m);
					copies[i].name = m.name + " (Instance)";
				}
			}
			m_SharedMaterials = copies;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform rootBone;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Color[] m_Colors = new Color[0];

		public bool isReadable = true;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach (int i in t)
				{
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				m_Triangles = (int[])t.Clone();
			}
		}

		T[] Checked<T>(T[] value, string what)
		{
			if (value == null) return new T[0];
			if (value.Length != 0 && value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return null;
			}
			return (T[])value.Clone();
		}

		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { Vector2[] v = Checked(value, "uv"); if (v != null) m_Uv = v; } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { Vector3[] v = Checked(value, "normals"); if (v != null) m_Normals = v; } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { Vector4[] v = Checked(value, "tangents"); if (v != null) m_Tangents = v; } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { Color[] v = Checked(value, "colors"); if (v != null) m_Colors = v; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// The first access copies the shared mesh into this filter's own one.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && !m_Own)
				{
					Mesh copy = new Mesh();
					copy.vertices = sharedMesh.vertices;
					copy.triangles = sharedMesh.triangles;
					copy.uv = sharedMesh.uv;
					copy.normals = sharedMesh.normals;
					copy.colors = sharedMesh.colors;
					copy.tangents = sharedMesh.tangents;
					copy.name = sharedMesh.name + " Instance";
					sharedMesh = copy;
					m_Own = true;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; m_Own = true; }
		}

		bool m_Own;
	}

	public class Font : Object
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
	}

	/// Immediate-mode GUI: nothing is drawn; a button and a slider answer the mouse in Input (GUI space: y from the top).
	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonDown(0) && position.Contains(MouseInGui());
		}
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			if (!Input.GetMouseButton(0) || !position.Contains(MouseInGui()))
				return value;
			float lo = Mathf.Min(leftValue, rightValue), hi = Mathf.Max(leftValue, rightValue);
			return Mathf.Clamp(leftValue + (rightValue - leftValue) * (MouseInGui().x - position.x) / position.width, lo, hi);
		}
		static Vector2 MouseInGui()
		{
			return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity = 0.01f;
		public static float fogStartDistance = 0f;
		public static float fogEndDistance = 300f;

		internal static void Reset()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}

	/// Quality levels as a project's settings define them; names is settable for that reason.
	public static class QualitySettings
	{
		static string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;

		public static string[] names
		{
			get { return (string[])s_Names.Clone(); }
			set
			{
				s_Names = value != null ? (string[])value.Clone() : new string[0];
				if (s_Level >= s_Names.Length) s_Level = System.Math.Max(0, s_Names.Length - 1);
			}
		}

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			if (index < 0 || index >= s_Names.Length) return;
			s_Level = index;
		}

		internal static void Reset()
		{
			s_Names = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
			s_Level = 3;
		}
	}
}
