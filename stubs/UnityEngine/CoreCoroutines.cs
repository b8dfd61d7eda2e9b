// Stand-in for the Unity engine: coroutines, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines are stepped by hand: StartCoroutine runs the routine at once until its first
	/// wait, and nested enumerators are kept on a stack so that a yielded IEnumerator runs inline.
	/// Each pending wait is tested in RunCoroutines, whose endOfFrame pass alone serves
	/// WaitForEndOfFrame. A coroutine that others are waiting on wakes them as it finishes. Invoke
	/// timers become entries that RunInvokes fires once a later frame has begun and their time is
	/// due; a repeating entry fires at most 100 times in one pass.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine,
			Async
		}

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal bool m_Running;
		internal WaitKind m_Kind;
		internal int m_WaitFrame;
		internal float m_WaitUntil;
		internal bool m_EndOfThisFrame;
		internal Coroutine m_WaitRoutine;
		internal AsyncOperation m_WaitAsync;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	/// <summary>
	/// Unlike Unity's AsyncOperation, this one has no completed event and no priority; Complete
	/// only sets isDone and a progress of 1, and it does so once.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		bool m_AllowSceneActivation = true;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_Progress; }
		}

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}

		internal void Complete()
		{
			if (m_IsDone)
				return;
			m_IsDone = true;
			m_Progress = 1f;
		}
	}

	public static partial class Engine
	{
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static bool s_InEndOfFrame;

		sealed class InvokeEntry
		{
			internal MonoBehaviour Owner;
			internal string Method;
			internal float Due;
			internal float Repeat;
			internal int Frame;
			internal bool Cancelled;
		}

		// ---------------- coroutines ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.m_GameObject != null ? owner.m_GameObject.name : "") + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Run(co);
			return co;
		}

		static void Finish(Coroutine co)
		{
			if (co.m_Done)
				return;
			co.m_Done = true;
			co.m_Stack.Clear();
			s_Coroutines.Remove(co);
			Coroutine[] waiters = co.m_Waiters.ToArray();
			co.m_Waiters.Clear();
			foreach (Coroutine w in waiters)
			{
				if (!w.m_Done && w.m_Kind == Coroutine.WaitKind.Routine && ReferenceEquals(w.m_WaitRoutine, co))
					Run(w);
			}
		}

		static void Stop(Coroutine co)
		{
			if (co == null || co.m_Done)
				return;
			co.m_Done = true;
			co.m_Stack.Clear();
			co.m_Waiters.Clear();
			s_Coroutines.Remove(co);
		}

		// Runs a coroutine until it yields something to wait for, or ends.
		static void Run(Coroutine co)
		{
			if (co.m_Running)
				return;
			co.m_Running = true;
			try
			{
				while (!co.m_Done)
				{
					if (co.m_Stack.Count == 0)
					{
						Finish(co);
						return;
					}
					IEnumerator top = co.m_Stack.Peek();
					bool more;
					try
					{
						more = top.MoveNext();
					}
					catch (Exception e)
					{
						Stop(co);
						Report(e);
						return;
					}
					if (co.m_Done)
						return;
					if (!more)
					{
						co.m_Stack.Pop();
						continue;
					}
					object y = top.Current;
					if (y is IEnumerator)
					{
						co.m_Stack.Push((IEnumerator)y);
						continue;
					}
					co.m_WaitFrame = Time.frameCount;
					co.m_WaitRoutine = null;
					co.m_WaitAsync = null;
					if (y is WaitForSeconds)
					{
						co.m_Kind = Coroutine.WaitKind.Seconds;
						co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
					}
					else if (y is WaitForEndOfFrame)
					{
						co.m_Kind = Coroutine.WaitKind.EndOfFrame;
						co.m_EndOfThisFrame = s_InFrame && !s_InEndOfFrame;
					}
					else if (y is Coroutine)
					{
						Coroutine other = (Coroutine)y;
						if (other.m_Done)
							continue;
						co.m_Kind = Coroutine.WaitKind.Routine;
						co.m_WaitRoutine = other;
						other.m_Waiters.Add(co);
					}
					else if (y is AsyncOperation)
					{
						co.m_Kind = Coroutine.WaitKind.Async;
						co.m_WaitAsync = (AsyncOperation)y;
					}
					else
					{
						co.m_Kind = Coroutine.WaitKind.NextFrame;
					}
					return;
				}
			}
			finally
			{
				co.m_Running = false;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			try
			{
				Coroutine[] all = s_Coroutines.ToArray();
				int frame = Time.frameCount;
				foreach (Coroutine co in all)
				{
					if (co.m_Done)
						continue;
					if (co.m_Owner.m_Destroyed)
					{
						Stop(co);
						continue;
					}
					bool ready = false;
					switch (co.m_Kind)
					{
						case Coroutine.WaitKind.NextFrame:
							ready = !endOfFrame && frame > co.m_WaitFrame;
							break;
						case Coroutine.WaitKind.Seconds:
							ready = !endOfFrame && frame > co.m_WaitFrame && Time.time >= co.m_WaitUntil;
							break;
						case Coroutine.WaitKind.EndOfFrame:
							ready = endOfFrame && (co.m_EndOfThisFrame || frame > co.m_WaitFrame);
							break;
						case Coroutine.WaitKind.Async:
							ready = !endOfFrame && co.m_WaitAsync.isDone;
							break;
						case Coroutine.WaitKind.Routine:
							ready = co.m_WaitRoutine.m_Done;
							break;
					}
					if (ready)
						Run(co);
				}
			}
			finally
			{
				s_InEndOfFrame = false;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (s_Coroutines.Count == 0)
				return;
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner))
					Stop(co);
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, owner))
				Stop(routine);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Routine, routine))
					Stop(co);
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName)
					Stop(co);
			}
		}

		// ---------------- Invoke ----------------

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.Owner = owner;
			e.Method = method;
			e.Due = Time.time + delay;
			e.Repeat = repeat;
			e.Frame = Time.frameCount;
			s_Invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			if (s_Invokes.Count == 0)
				return;
			foreach (InvokeEntry e in s_Invokes)
			{
				if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
					e.Cancelled = true;
			}
			s_Invokes.RemoveAll(x => x.Cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
					return true;
			}
			return false;
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0)
				return;
			InvokeEntry[] all = s_Invokes.ToArray();
			foreach (InvokeEntry e in all)
			{
				int calls = 0;
				while (!e.Cancelled && !e.Owner.m_Destroyed && Time.frameCount > e.Frame && Time.time >= e.Due && calls < 100)
				{
					calls++;
					if (e.Repeat > 0f)
						e.Due += e.Repeat;
					else
						e.Cancelled = true;
					MethodInfo m = Messages.FindMethod(e.Owner.GetType(), e.Method, 0);
					if (m == null)
					{
						Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
						e.Cancelled = true;
						break;
					}
					Invoke(e.Owner, m, null);
				}
				if (e.Owner.m_Destroyed)
					e.Cancelled = true;
			}
			s_Invokes.RemoveAll(x => x.Cancelled);
		}

		static void ClearCoroutinesAndInvokes()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				co.m_Done = true;
				co.m_Stack.Clear();
				co.m_Waiters.Clear();
			}
			s_Coroutines.Clear();
			s_Invokes.Clear();
		}
	}
}
