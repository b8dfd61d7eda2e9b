// Stand-in for the Unity engine: SceneManager, Scene and LoadSceneMode (scenes have no content; loading unloads objects and fires events).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		SceneManager.SceneData Data
		{
			get { return SceneManager.DataFor(m_Handle); }
		}

		public string name
		{
			get { SceneManager.SceneData d = Data; return d != null ? d.Name : null; }
		}
	}

	/// <summary>Scenes have no content here: loading one destroys every object not kept by
	/// DontDestroyOnLoad (Single) or keeps them (Additive), makes it the active scene (Single), then
	/// fires sceneLoaded (where the example or a test builds the scene's objects) and sends
	/// OnLevelWasLoaded(buildIndex) to every active behaviour. LoadScene completes at the end of the
	/// current frame (or at the start of the next Engine.Step when called outside a frame);
	/// LoadSceneAsync completes on a later frame.</summary>
	public static class SceneManager
	{
		internal sealed class SceneData
		{
			internal int Handle;
			internal string Name;
			internal int BuildIndex;
		}

		sealed class PendingLoad
		{
			internal string Name;
			internal LoadSceneMode Mode;
			internal AsyncOperation Operation;
			internal int RequestFrame;
		}

		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly Dictionary<int, SceneData> s_All = new Dictionary<int, SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static SceneData s_Active;
		static int s_NextHandle = 1;
		static int s_LoadingHandle;
		static readonly List<string> s_AutoAdded = new List<string>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager()
		{
			ResetScenes();
		}

		internal static SceneData DataFor(int handle)
		{
			SceneData d;
			return s_All.TryGetValue(handle, out d) ? d : null;
		}

		internal static Scene SceneFromHandle(int handle)
		{
			return new Scene(handle);
		}

		internal static int CurrentSceneHandle
		{
			get { return s_LoadingHandle != 0 ? s_LoadingHandle : (s_Active != null ? s_Active.Handle : 0); }
		}

		static SceneData NewScene(string name)
		{
			SceneData d = new SceneData();
			d.Handle = s_NextHandle++;
			d.Name = name;
			int index = Engine.BuildScenes.IndexOf(name);
			if (index < 0 && !string.IsNullOrEmpty(name))
			{
				Engine.BuildScenes.Add(name);
				s_AutoAdded.Add(name);
				index = Engine.BuildScenes.Count - 1;
			}
			d.BuildIndex = index;
			s_All[d.Handle] = d;
			return d;
		}

		internal static void ResetScenes()
		{
			s_Loaded.Clear();
			s_All.Clear();
			s_Pending.Clear();
			s_LoadingHandle = 0;
			foreach (string n in s_AutoAdded)
				Engine.BuildScenes.Remove(n);
			s_AutoAdded.Clear();
			SceneData first = new SceneData();
			first.Handle = s_NextHandle++;
			first.Name = "";
			first.BuildIndex = -1;
			s_All[first.Handle] = first;
			s_Loaded.Add(first);
			s_Active = first;
		}

		public static int sceneCount
		{
			get { return s_Loaded.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(s_Active.Handle);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			PendingLoad p = new PendingLoad();
			p.Name = sceneName;
			p.Mode = mode;
			p.RequestFrame = Time.frameCount;
			s_Pending.Add(p);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			PendingLoad p = new PendingLoad();
			p.Name = sceneName;
			p.Mode = mode;
			p.Operation = new AsyncOperation();
			p.RequestFrame = Time.frameCount;
			s_Pending.Add(p);
			return p.Operation;
		}

		// Loads requested with LoadScene: at the frame's end (atFrameStart false) or, for requests made
		// outside a frame, at the start of the next frame.
		internal static void ProcessPendingLoads(bool atFrameStart)
		{
			int guard = 0;
			while (guard++ < 16)
			{
				PendingLoad next = null;
				foreach (PendingLoad p in s_Pending)
				{
					if (p.Operation == null)
					{
						next = p;
						break;
					}
				}
				if (next == null)
					return;
				s_Pending.Remove(next);
				DoLoad(next.Name, next.Mode, null);
			}
		}

		// Async loads: progress 0.9 on the frame after the request; the load completes on that
		// frame when allowSceneActivation is true, else on the first frame after it becomes true.
		internal static void ProcessAsyncLoads()
		{
			foreach (PendingLoad p in s_Pending.ToArray())
			{
				if (p.Operation == null || Time.frameCount <= p.RequestFrame)
					continue;
				if (p.Operation.m_Progress < 0.9f)
					p.Operation.m_Progress = 0.9f;
				if (!p.Operation.allowSceneActivation)
					continue;
				s_Pending.Remove(p);
				DoLoad(p.Name, p.Mode, p.Operation);
			}
		}

		static void DoLoad(string name, LoadSceneMode mode, AsyncOperation op)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in Engine.LiveGameObjects())
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
						Engine.DestroyNow(go);
				}
				s_Loaded.Clear();
			}
			SceneData d = NewScene(name);
			s_Loaded.Add(d);
			Scene scene = new Scene(d.Handle);
			if (mode == LoadSceneMode.Single)
			{
				s_Active = d;
				Time.LevelLoaded();
			}
			Engine.LoadedScenes.Add(name);
			int saved = s_LoadingHandle;
			s_LoadingHandle = d.Handle;
			try
			{
				if (sceneLoaded != null)
					sceneLoaded(scene, mode);
			}
			catch (Exception e)
			{
				Engine.Report(e);
			}
			finally
			{
				s_LoadingHandle = saved;
			}
			Engine.SendToAll("OnLevelWasLoaded", d.BuildIndex);
			if (op != null)
				op.Complete();
		}
	}
}
