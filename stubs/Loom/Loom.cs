// Stand-in for the Loom dispatcher: actions queued from any thread run in a hidden object's Update on the next frame; RunAsync runs work on a pool thread.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
	private static Loom current;
	private static int mainThreadId = -1;
	private static readonly List<Action> queued = new List<Action>();

	/// <summary>Makes the hidden object on the calling thread, which is taken as the main thread.</summary>
	public static void Initialize()
	{
		if (current == null)
		{
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			GameObject go = new GameObject("~Loom");
			DontDestroyOnLoad(go);
			current = go.AddComponent<Loom>();
		}
	}

	public static void QueueOnMainThread(Action action)
	{
		lock (queued)
		{
			queued.Add(action);
		}
		if (mainThreadId == -1 || mainThreadId == Thread.CurrentThread.ManagedThreadId)
		{
			Initialize();
		}
	}

	/// <summary>An exception on the pool thread is logged, as the engine does for its threads.</summary>
	public static void RunAsync(Action action)
	{
		Initialize();
		ThreadPool.QueueUserWorkItem(state =>
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		});
	}

	private void Update()
	{
		Action[] run;
		lock (queued)
		{
			run = queued.ToArray();
			queued.Clear();
		}
		foreach (Action action in run)
		{
			action();
		}
	}
}
