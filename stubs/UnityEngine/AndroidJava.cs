// Stand-in for the Unity engine: AndroidJavaClass and AndroidJavaObject, handing calls to a registered host object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which reaches Java through JNI, every call here goes by reflection to a host
	/// object registered under the class name, and a missing class, a missing method or a thrown
	/// exception comes back as an AndroidJavaException with a Java-style message.
	/// </summary>
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	/// <summary>Calls go to the public method of the same name on the wrapped host object by
	/// reflection (a registered System.Type means its static methods).</summary>
	public class AndroidJavaObject
	{
		internal object m_Host;
		internal string m_ClassName;

		internal AndroidJavaObject()
		{
		}

		internal AndroidJavaObject(object host, string className)
		{
			m_Host = host;
			m_ClassName = className;
		}

		public void Call(string methodName, params object[] args)
		{
			CallOn(m_Host, methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Wrap<ReturnType>(CallOn(m_Host, methodName, args));
		}

		/// <summary>
		/// Unlike Unity, where CallStatic reaches only static Java methods, this uses the same
		/// lookup as Call, so an instance method of an object host also answers it.
		/// </summary>
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Wrap<ReturnType>(CallOn(m_Host, methodName, args));
		}

		object CallOn(object host, string methodName, object[] args)
		{
			if (host == null)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + m_ClassName);
			args = args ?? new object[0];
			Type t = host as Type ?? host.GetType();
			object target = host is Type ? null : host;
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static | (target != null ? BindingFlags.Instance : 0);
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != methodName)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length)
					continue;
				object[] converted = new object[args.Length];
				bool ok = true;
				for (int i = 0; i < args.Length && ok; i++)
					ok = TryConvert(args[i], ps[i].ParameterType, out converted[i]);
				if (!ok)
					continue;
				try
				{
					return m.Invoke(m.IsStatic ? null : target, converted);
				}
				catch (TargetInvocationException e)
				{
					throw new AndroidJavaException((e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message);
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + methodName + " with " + args.Length + " arguments in " + m_ClassName);
		}

		static bool TryConvert(object value, Type to, out object result)
		{
			result = null;
			if (value == null)
				return !to.IsValueType;
			if (to.IsInstanceOfType(value))
			{
				result = value;
				return true;
			}
			AndroidJavaObject jo = value as AndroidJavaObject;
			if (jo != null && to.IsInstanceOfType(jo.m_Host))
			{
				result = jo.m_Host;
				return true;
			}
			if (value is IConvertible && (to.IsPrimitive || to == typeof(string) || to == typeof(decimal)))
			{
				try
				{
					result = Convert.ChangeType(value, to, CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return false;
		}

		T Wrap<T>(object r)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return r == null ? default(T) : (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r, r.GetType().FullName));
			if (r == null)
				return default(T);
			if (r is T)
				return (T)r;
			return (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		static readonly Dictionary<string, object> s_Hosts = new Dictionary<string, object>();

		/// <summary>Registers the stand-in of a Java class: an object (its public methods answer Call and
		/// CallStatic) or a System.Type (its static methods). null removes it.</summary>
		public static void RegisterHost(string className, object host)
		{
			if (host == null)
				s_Hosts.Remove(className);
			else
				s_Hosts[className] = host;
		}

		internal static object HostFor(string className)
		{
			object host;
			return s_Hosts.TryGetValue(className, out host) ? host : null;
		}

		public AndroidJavaClass(string className)
		{
			m_ClassName = className;
			m_Host = HostFor(className);
			if (m_Host == null)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}
	}
}
