// Stand-in for the Unity engine: the frame loop (Engine.Step), object registry, life cycle messages and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Plays the engine's part: the example and the tests drive frames through Step and reset the
	/// world between tests with Reset.
	/// </summary>
	public static partial class Engine
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();
		static bool s_InFrame;
		static bool s_QuitPending;

		/// <summary>Unscaled length of one frame in seconds.</summary>
		const float FrameDeltaTime = 1f / 30f;

		/// <summary>True after Application.Quit() was called.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Every address given to Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Names of the scenes loaded so far, in order.</summary>
		public static readonly List<string> LoadedScenes = new List<string>();

		/// <summary>Scene names in build order: the index is the scene's buildIndex (the level passed to
		/// OnLevelWasLoaded). A scene loaded by a name not listed here is appended.</summary>
		public static readonly List<string> BuildScenes = new List<string>();

		/// <summary>Exceptions thrown by game code that the engine called (messages, coroutines,
		/// Invoke, SendMessage). They are logged and the frame goes on, as in the engine.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Points Application.persistentDataPath (and the PlayerPrefs file) at another folder;
		/// PlayerPrefs are read again from there.</summary>
		public static void SetPersistentDataPath(string path)
		{
			Application.s_PersistentDataPath = path;
			PlayerPrefs.Unload();
		}

		// ================= frame loop =================

		/// <summary>Runs the given number of frames.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				RunFrame();
		}

		/// <summary>Runs frames until at least the given unscaled time has passed.</summary>
		public static void StepSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameDeltaTime - 1e-4);
			Step(Math.Max(1, frames));
		}

		/// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames have
		/// run; returns whether it holds. While a WWW request is still out it waits a millisecond per
		/// frame so that the answer can come in.</summary>
		public static bool StepUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				if (WWW.Pending > 0)
					System.Threading.Thread.Sleep(1);
				RunFrame();
			}
			return condition();
		}

		static void RunFrame()
		{
			if (s_InFrame)
				throw new InvalidOperationException("Engine.Step called from inside a frame");
			s_InFrame = true;
			try
			{
				SceneManagement.SceneManager.ProcessPendingLoads(true);

				Time.BeginFrame(FrameDeltaTime);
				SceneManagement.SceneManager.ProcessAsyncLoads();

				RunStarts();
				CallOnStarted("FixedUpdate");
				RunStarts();
				CallOnStarted("Update");
				RunInvokes();
				RunCoroutines(false);
				CallOnStarted("LateUpdate");
				CallOnStarted("OnGUI");
				RunTimedDestroys();
				RunCoroutines(true);
				ProcessDestroyQueue();
				if (s_QuitPending)
				{
					s_QuitPending = false;
					DoQuit();
				}
				SceneManagement.SceneManager.ProcessPendingLoads(false);
				ProcessDestroyQueue();
				Input.EndFrame();
				Compact();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		static void RunStarts()
		{
			MonoBehaviour[] all = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed)
					continue;
				mb.m_Started = true;
				MethodInfo m = Messages.FindMethod(mb.GetType(), "Start", 0);
				if (m == null)
					continue;
				object r = Invoke(mb, m, null);
				IEnumerator routine = r as IEnumerator;
				if (routine != null && !mb.m_Destroyed)
					mb.StartCoroutine(routine);
			}
		}

		static void CallOnStarted(string message)
		{
			MonoBehaviour[] all = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed)
					continue;
				MethodInfo m = Messages.FindMethod(mb.GetType(), message, 0);
				if (m != null)
					Invoke(mb, m, null);
			}
		}

		static void Compact()
		{
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_ScriptableObjects.RemoveAll(s => s.m_Destroyed);
		}

		// ================= calling game code =================

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return null;
			}
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void CallMessage(Object target, string message)
		{
			MethodInfo m = Messages.FindMethod(target.GetType(), message, 0);
			if (m != null)
				Invoke(target, m, null);
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the engine does when
		/// the app goes to the background or comes back; pausing also writes PlayerPrefs to disk.</summary>
		public static void Pause(bool paused)
		{
			if (paused)
				PlayerPrefs.Save();
			SendToAll("OnApplicationPause", paused);
		}

		internal static void SendToAll(string message, object value)
		{
			foreach (GameObject go in LiveGameObjects())
			{
				if (go.activeInHierarchy)
					Messages.SendToObject(go, message, value);
			}
		}

		internal static void RequestQuit()
		{
			QuitRequested = true;
			if (s_InFrame)
				s_QuitPending = true;
			else
				DoQuit();
		}

		static void DoQuit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// ================= registry =================

		internal static void RegisterGameObject(GameObject go)
		{
			go.m_SceneHandle = SceneManagement.SceneManager.CurrentSceneHandle;
			s_GameObjects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.m_GameObject.m_IsAsset)
				s_Behaviours.Add(mb);
		}

		internal static void RegisterScriptableObject(ScriptableObject so)
		{
			s_ScriptableObjects.Add(so);
		}

		internal static GameObject[] LiveGameObjects()
		{
			List<GameObject> list = new List<GameObject>(s_GameObjects.Count);
			foreach (GameObject go in s_GameObjects)
			{
				if (!go.m_Destroyed)
					list.Add(go);
			}
			return list.ToArray();
		}

		// The array's runtime type is the asked type, so that "FindObjectsOfType(typeof(Light)) as Light[]" works.
		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> found = CollectObjects(type, firstOnly);
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = found[i];
			return result;
		}

		static List<Object> CollectObjects(Type type, bool firstOnly)
		{
			List<Object> list = new List<Object>();
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (!go.m_Destroyed && go.activeInHierarchy)
					{
						list.Add(go);
						if (firstOnly)
							return list;
					}
				}
				if (type == typeof(GameObject))
					return list;
			}
			if (!typeof(ScriptableObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (go.m_Destroyed || !go.activeInHierarchy)
						continue;
					foreach (Component c in go.m_Components)
					{
						if (GameObject.Matches(c, type))
						{
							list.Add(c);
							if (firstOnly)
								return list;
						}
					}
				}
			}
			if (type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type))
			{
				foreach (ScriptableObject so in s_ScriptableObjects)
				{
					if (!so.m_Destroyed && type.IsInstanceOfType(so))
					{
						list.Add(so);
						if (firstOnly)
							return list;
					}
				}
			}
			return list;
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (s_TypeCache.TryGetValue(name, out found) && found != null)
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null)
				{
					found = t;
					break;
				}
			}
			if (found == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && t.Name == name)
						{
							found = t;
							break;
						}
					}
					if (found != null)
						break;
				}
			}
			s_TypeCache[name] = found;
			return found;
		}

		// ================= activation =================

		// Brings one component's Awake/OnEnable/OnDisable state in line with its object's activity.
		internal static void SyncComponent(Component c)
		{
			if (c.m_Destroyed || c.m_GameObject == null)
				return;
			GameObject go = c.m_GameObject;
			MonoBehaviour mb = c as MonoBehaviour;
			bool active = go.activeInHierarchy;
			if (active && !c.m_Awoken)
			{
				c.m_Awoken = true;
				if (mb != null)
					CallMessage(mb, "Awake");
				if (c.m_Destroyed)
					return;
				active = go.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool live = active && (b == null || b.m_Enabled);
			if (live && !c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = true;
				if (mb != null)
					CallMessage(mb, "OnEnable");
			}
			else if (!live && c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = false;
				if (mb != null)
					CallMessage(mb, "OnDisable");
			}
			if (mb != null && !go.activeInHierarchy)
				StopCoroutines(mb);
		}

		internal static void SyncHierarchy(GameObject go)
		{
			if (go.m_Destroyed)
				return;
			Component[] comps = go.m_Components.ToArray();
			foreach (Component c in comps)
				SyncComponent(c);
			Transform[] children = go.m_Transform.m_Children.ToArray();
			foreach (Transform child in children)
			{
				if (child.m_GameObject != null)
					SyncHierarchy(child.m_GameObject);
			}
		}

		// ================= destruction =================

		internal static void QueueDestroy(Object obj)
		{
			if (obj.m_DestroyQueued || obj.m_Destroyed)
				return;
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(obj);
		}

		internal static void QueueTimedDestroy(Object obj, float due)
		{
			s_TimedDestroys.Add(new KeyValuePair<Object, float>(obj, due));
		}

		static void RunTimedDestroys()
		{
			if (s_TimedDestroys.Count == 0)
				return;
			KeyValuePair<Object, float>[] all = s_TimedDestroys.ToArray();
			foreach (KeyValuePair<Object, float> p in all)
			{
				if (p.Key.m_Destroyed)
				{
					s_TimedDestroys.Remove(p);
				}
				else if (Time.time >= p.Value)
				{
					s_TimedDestroys.Remove(p);
					QueueDestroy(p.Key);
				}
			}
		}

		static void ProcessDestroyQueue()
		{
			int guard = 0;
			while (s_DestroyQueue.Count > 0 && guard++ < 1000)
			{
				Object[] batch = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					DestroyGameObject(c.m_GameObject);
					return;
				}
				DestroyComponent(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				CallMessage(so, "OnDisable");
				CallMessage(so, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		static void CollectHierarchy(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (child.m_GameObject != null)
					CollectHierarchy(child.m_GameObject, list);
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			if (root == null || root.m_Destroyed)
				return;
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			// OnDisable for everything that was enabled, then OnDestroy for everything that had woken.
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c.m_OnEnableCalled)
					{
						c.m_OnEnableCalled = false;
						if (c is MonoBehaviour)
							CallMessage(c, "OnDisable");
					}
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						StopCoroutines(mb);
						CancelInvokes(mb, null);
						if (mb.m_Awoken)
							CallMessage(mb, "OnDestroy");
					}
				}
			}
			// Children made during OnDestroy are collected again so nothing is left behind.
			all.Clear();
			CollectHierarchy(root, all);
			Transform rt = root.m_Transform;
			if (rt.m_Parent != null)
			{
				rt.m_Parent.m_Children.Remove(rt);
				rt.m_Parent = null;
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						StopCoroutines(mb);
						CancelInvokes(mb, null);
					}
				}
				go.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = false;
				if (mb != null)
					CallMessage(mb, "OnDisable");
			}
			if (mb != null)
			{
				StopCoroutines(mb);
				CancelInvokes(mb, null);
				if (mb.m_Awoken)
					CallMessage(mb, "OnDestroy");
			}
			if (c.m_GameObject != null)
				c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		// ================= reset =================

		/// <summary>For tests: destroys every object (DontDestroyOnLoad ones too), stops coroutines and
		/// timers, clears the scenes, sets Time back to 0 and timeScale to 1, clears the OpenURL record,
		/// the quit flag, the input state, the Resources cache, scene names that loads added to BuildScenes,
		/// and the values tests set on Screen, SystemInfo and Application. PlayerPrefs (a file), registered
		/// Android hosts and Resources.RootPath stay.</summary>
		public static void Reset()
		{
			bool wasInFrame = s_InFrame;
			s_InFrame = false;
			for (int pass = 0; pass < 3; pass++)
			{
				GameObject[] all = LiveGameObjects();
				if (all.Length == 0)
					break;
				foreach (GameObject go in all)
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					{
						try
						{
							DestroyGameObject(go);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}
				}
			}
			foreach (GameObject go in s_GameObjects)
			{
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			foreach (ScriptableObject so in s_ScriptableObjects)
				so.m_Destroyed = true;
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_ScriptableObjects.Clear();
			s_DestroyQueue.Clear();
			s_TimedDestroys.Clear();
			ClearCoroutinesAndInvokes();
			PlainState.Reset();
			s_QuitPending = false;
			QuitRequested = false;
			OpenedUrls.Clear();
			LoadedScenes.Clear();
			Exceptions.Clear();
			SceneManagement.SceneManager.ResetScenes();
			Time.ResetTime();
			Input.ResetInput();
			Screen.ResetValues();
			SystemInfo.ResetValues();
			Application.ResetValues();
			Resources.ClearCache();
			s_InFrame = wasInFrame;
		}
	}
}
