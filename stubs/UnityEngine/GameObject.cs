// Stand-in for the Unity engine: GameObject (components, tag, layer, activation, Find, SendMessage by reflection).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_IsAsset;
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] internal string m_Tag = "Untagged";
		[NonSerialized] internal int m_Layer;
		[NonSerialized] internal bool m_IsStatic;
		[NonSerialized] internal int m_SceneHandle;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			if (components != null)
			{
				foreach (Type t in components)
					AddComponent(t);
			}
		}

		// asset == true: a template that is not in any scene (a loaded prefab); it gets no messages.
		internal GameObject(string name, bool asset)
		{
			m_Name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset)
				Engine.RegisterGameObject(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is stored here, and null or empty becomes Untagged. Unity
			// instead throws a UnityException when the tag is not defined in the project's tag
			// list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31)
				{
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
					return;
				}
				m_Layer = value;
			}
		}

		public bool isStatic
		{
			get { return m_IsStatic; }
			set { m_IsStatic = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_IsAsset || m_Destroyed)
					return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsAsset)
						return false;
				}
				return true;
			}
		}

		[Obsolete("use activeSelf/activeInHierarchy")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public SceneManagement.Scene scene
		{
			get { return SceneManagement.SceneManager.SceneFromHandle(m_Transform.root.m_GameObject.m_SceneHandle); }
		}

		public void SetActive(bool value)
		{
			// On a destroyed object this stub returns silently, while Unity throws a
			// MissingReferenceException.
			if (m_Destroyed || m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			Engine.SyncHierarchy(this);
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			// A destroyed object gets null here, while Unity throws a MissingReferenceException.
			if (m_Destroyed)
				return null;
			if (componentType == typeof(Transform))
				return m_Transform;
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true))
			{
				Component existing = GetComponent(componentType);
				if (existing != null)
					return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.RegisterComponent(c);
			Engine.SyncComponent(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			return t != null ? AddComponent(t) : null;
		}

		internal static bool Matches(Component c, Type type)
		{
			return c != null && !c.m_Destroyed && type.IsInstanceOfType(c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (Matches(c, type))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c != null && !c.m_Destroyed)
				{
					for (Type t = c.GetType(); t != null; t = t.BaseType)
					{
						if (t.Name == type || t.FullName == type)
							return c;
					}
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (Matches(c, type))
					list.Add(c);
			}
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents<T>(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
			{
				if (Matches(c, typeof(T)))
					results.Add((T)(object)c);
			}
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (Matches(c, type))
				{
					result.Add(c);
					if (firstOnly)
						return;
				}
			}
			for (int i = 0; i < m_Transform.m_Children.Count; i++)
			{
				m_Transform.m_Children[i].m_GameObject.CollectInChildren(type, includeInactive, result, firstOnly);
				if (firstOnly && result.Count > 0)
					return;
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, false);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren<T>(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list, false);
			results.Clear();
			foreach (Component c in list)
				results.Add((T)(object)c);
		}

		public Component GetComponentInParent(Type type)
		{
			Component[] all = GetComponentsInParent(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type type)
		{
			return GetComponentsInParent(type, false);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
				{
					if (Matches(c, type))
						list.Add(c);
				}
			}
			return list.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			Component[] all = GetComponentsInParent(typeof(T), includeInactive);
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)(object)all[i];
			return result;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = Messages.SendToObject(go, methodName, parameter);
			Transform[] children = go.m_Transform.m_Children.ToArray();
			foreach (Transform child in children)
			{
				if (child.m_GameObject != null && !child.m_GameObject.m_Destroyed)
					received |= Broadcast(child.m_GameObject, methodName, parameter);
			}
			return received;
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				received |= Messages.SendToObject(t.m_GameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// ---- finding ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (MatchesPath(go, parts, rooted))
					return go;
			}
			return null;
		}

		static bool MatchesPath(GameObject go, string[] parts, bool rooted)
		{
			Transform t = go.m_Transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.m_GameObject.name != parts[i])
					return false;
				t = t.m_Parent;
			}
			return !rooted || t == null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined anywhere simply finds nothing and gives null in this stub,
			// while Unity throws a UnityException.
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (go.activeInHierarchy && go.m_Tag == tag)
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (go.activeInHierarchy && go.m_Tag == tag)
					list.Add(go);
			}
			return list.ToArray();
		}
	}

	// Calls methods by name on the MonoBehaviours of an object, private ones included.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Cache.TryGetValue((type, name), out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			HashSet<int> paramCounts = new HashSet<int>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n > 1 || paramCounts.Contains(n))
						continue;
					paramCounts.Add(n);
					list.Add(m);
				}
			}
			found = list.ToArray();
			s_Cache[(type, name)] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			foreach (MethodInfo m in FindMethods(type, name))
			{
				if (m.GetParameters().Length == paramCount)
					return m;
			}
			return null;
		}

		// Calls the method on one behaviour; returns true if it had one.
		internal static bool Send(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo[] methods = FindMethods(mb.GetType(), methodName);
			if (methods.Length == 0)
				return false;
			MethodInfo chosen = null;
			MethodInfo zero = null;
			MethodInfo one = null;
			foreach (MethodInfo m in methods)
			{
				if (m.GetParameters().Length == 0)
					zero = m;
				else
					one = m;
			}
			object[] args = null;
			if (value != null && one != null && one.GetParameters()[0].ParameterType.IsInstanceOfType(value))
			{
				chosen = one;
				args = new object[] { value };
			}
			else if (zero != null)
			{
				chosen = zero;
			}
			else if (one != null)
			{
				Type pt = one.GetParameters()[0].ParameterType;
				if (value != null)
				{
					try
					{
						args = new object[] { Convert.ChangeType(value, pt) };
					}
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": wrong argument type " + value.GetType().Name);
						return true;
					}
				}
				else
				{
					args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
				}
				chosen = one;
			}
			Engine.Invoke(mb, chosen, args);
			return true;
		}

		internal static bool SendToObject(GameObject go, string methodName, object value)
		{
			if (go == null || go.m_Destroyed || !go.activeInHierarchy)
				return false;
			bool received = false;
			Component[] comps = go.m_Components.ToArray();
			foreach (Component c in comps)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				received |= Send(mb, methodName, value);
			}
			return received;
		}
	}
}
