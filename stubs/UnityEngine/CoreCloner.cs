// Stand-in for the Unity engine: Instantiate as a deep copy (objects, children, components, serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate's copy: a game object or component source is copied as its whole hierarchy,
	/// first as empty shells with matching components, then field by field. A map from each source
	/// object to its copy makes references inside the copied hierarchy point at the copy, while
	/// references outside it stay as they were. Fields of engine types are all copied except
	/// NonSerialized ones; game types copy only public or SerializeField fields of types the engine
	/// would serialize. Any other Object source becomes a single copy, and a ScriptableObject copy
	/// is registered and gets Awake and OnEnable.
	/// </summary>
	internal static class Cloner
	{
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldSpace = false)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null)
				srcGo = srcComp.m_GameObject;
			if (srcGo != null)
				return CloneGameObject(srcGo, srcComp, parent, setPose, pos, rot, worldSpace);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Object copy = NewInstance(original.GetType());
			copy.m_Name = original.m_Name + "(Clone)";
			map[original] = copy;
			CopyFields(original, copy, original.GetType(), map, 0);
			ScriptableObject so = copy as ScriptableObject;
			if (so != null)
			{
				Engine.RegisterScriptableObject(so);
				Engine.CallMessage(so, "Awake");
				Engine.CallMessage(so, "OnEnable");
			}
			return copy;
		}

		static Object NewInstance(Type t)
		{
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
				return (Object)ctor.Invoke(null);
			Object o = (Object)RuntimeHelpers.GetUninitializedObject(t);
			o.m_InstanceId = Object.NextInstanceId();
			return o;
		}

		static Object CloneGameObject(GameObject src, Component srcComp, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldSpace)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = MakeShells(src, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
				Behaviour sb = p.Key as Behaviour;
				if (sb != null)
					((Behaviour)p.Value).m_Enabled = sb.m_Enabled;
			}
			copy.m_Name = src.m_Name + "(Clone)";
			Transform t = copy.m_Transform;
			Transform st = src.m_Transform;
			if (parent != null)
			{
				if (setPose || worldSpace)
				{
					t.m_LocalPosition = setPose ? pos : st.position;
					t.m_LocalRotation = setPose ? rot : st.rotation;
					t.m_LocalScale = st.lossyScale;
					AttachForClone(t, parent, true);
				}
				else
				{
					AttachForClone(t, parent, false);
				}
			}
			else if (setPose)
			{
				t.m_LocalPosition = pos;
				t.m_LocalRotation = rot;
			}
			else
			{
				t.m_LocalPosition = st.position;
				t.m_LocalRotation = st.rotation;
			}
			Engine.SyncHierarchy(copy);
			if (srcComp != null)
			{
				object mapped;
				return map.TryGetValue(srcComp, out mapped) ? (Object)mapped : null;
			}
			return copy;
		}

		static void AttachForClone(Transform t, Transform parent, bool worldPositionStays)
		{
			if (!worldPositionStays)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				return;
			}
			Vector3 wp = t.m_LocalPosition;
			Quaternion wr = t.m_LocalRotation;
			Vector3 ws = t.m_LocalScale;
			t.m_Parent = parent;
			parent.m_Children.Add(t);
			t.rotation = wr;
			t.position = wp;
			Vector3 ps = parent.lossyScale;
			t.m_LocalScale = new Vector3(ps.x != 0f ? ws.x / ps.x : ws.x, ps.y != 0f ? ws.y / ps.y : ws.y, ps.z != 0f ? ws.z / ps.z : ws.z);
		}

		static GameObject MakeShells(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_Name, false);
			dst.m_Tag = src.m_Tag;
			dst.m_Layer = src.m_Layer;
			dst.m_IsStatic = src.m_IsStatic;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, dst.m_Transform));
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component nc = (Component)NewInstance(c.GetType());
				nc.m_GameObject = dst;
				dst.m_Components.Add(nc);
				Engine.RegisterComponent(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (child.m_GameObject == null || child.m_GameObject.m_Destroyed)
					continue;
				GameObject cc = MakeShells(child.m_GameObject, map, pairs);
				cc.m_Transform.m_Parent = dst.m_Transform;
				dst.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return dst;
		}

		// Copies the fields the engine would serialize: every field of engine types; public or
		// [SerializeField] fields of serializable types for game and library types.
		internal static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				bool engine = t.Assembly == s_EngineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized)
						continue;
					if (!engine && !IsSerializedField(f))
						continue;
					object v = f.GetValue(src);
					f.SetValue(dst, CloneValue(v, map, engine, depth + 1));
				}
			}
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			if (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField)))
				return false;
			return IsSerializableType(f.FieldType, 0);
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object))
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			if (t.Assembly == s_EngineAssembly)
				return true;
			if (t.IsGenericType || t.IsAbstract)
				return false;
			return t.IsSerializable;
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool engine, int depth)
		{
			if (v == null)
				return null;
			Object uo = v as Object;
			if (!ReferenceEquals(uo, null))
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : v;
			}
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || vt.IsValueType || v is string || v is Delegate || v is Type)
				return v;
			object existing;
			if (map.TryGetValue(v, out existing))
				return existing;
			if (depth > 12)
				return v;
			Array arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1)
					return arr.Clone();
				Array na = Array.CreateInstance(vt.GetElementType(), arr.Length);
				map[v] = na;
				for (int i = 0; i < arr.Length; i++)
					na.SetValue(CloneValue(arr.GetValue(i), map, engine, depth + 1), i);
				return na;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(vt);
				map[v] = nl;
				foreach (object item in src)
					nl.Add(CloneValue(item, map, engine, depth + 1));
				return nl;
			}
			if (engine)
			{
				IDictionary dict = v as IDictionary;
				if (dict != null && vt.GetConstructor(Type.EmptyTypes) != null)
				{
					IDictionary nd = (IDictionary)Activator.CreateInstance(vt);
					map[v] = nd;
					foreach (DictionaryEntry e in dict)
						nd[e.Key] = CloneValue(e.Value, map, engine, depth + 1);
					return nd;
				}
				if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(HashSet<>))
				{
					object ns = Activator.CreateInstance(vt, v);
					map[v] = ns;
					return ns;
				}
				if (vt.Assembly != s_EngineAssembly)
					return v;
			}
			else if (!vt.IsSerializable || vt.Assembly == typeof(object).Assembly)
			{
				return v;
			}
			object copy;
			ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(vt);
			map[v] = copy;
			CopyFields(v, copy, vt, map, depth);
			return copy;
		}
	}
}
