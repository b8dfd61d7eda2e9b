/*
 * FoundationTest gives the Foundation tests helpers that build inactive scene roots and text
 * children, and listeners that record dispatched events into lists.
 * FoundationSingletonAndEventTests uses them to check two things: a MonoSingleton is created on
 * first access and survives a Single scene load, and Evt orders its listeners and applies
 * registrations made during or after a dispatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;
using Xunit;

namespace Tests
{
	/// <summary>Shared scene helpers of the Foundation tests.</summary>
	public abstract class FoundationTest : GameTest
	{
		/// <summary>An inactive root: objects built under it wake (Awake) when it is activated, after their fields are set, as a scene file loads them.</summary>
		protected static GameObject Scene(string name = "scene")
		{
			GameObject root = new GameObject(name);
			root.SetActive(false);
			return root;
		}

		/// <summary>
		/// Adds a child with both UILabel and UIText and returns the UIText, whose text the game
		/// writes.
		/// </summary>
		protected static UIText Text(GameObject parent, string name)
		{
			return Under(parent, name, typeof(UILabel), typeof(UIText)).GetComponent<UIText>();
		}

		/// <summary>Records what the game dispatches under a name with one argument (analytics, guides...).</summary>
		protected static List<T> Heard<T>(string eventName)
		{
			List<T> heard = new List<T>();
			Evt<T>.Register(eventName, (EvtDelegate<T>)heard.Add);
			return heard;
		}

		/// <summary>
		/// Each name gets a listener that appends that name, so one list shows the order across
		/// events. The foreach variable is fresh on each pass, so each lambda adds its own name.
		/// </summary>
		protected static List<string> Heard(params string[] eventNames)
		{
			List<string> heard = new List<string>();
			foreach (string name in eventNames)
			{
				Evt.Register(name, () => heard.Add(name));
			}
			return heard;
		}
	}

	/// <summary>The game's MonoSingleton and its event tables (Evt/EvtBase).</summary>
	public class FoundationSingletonAndEventTests : FoundationTest
	{
		[Fact]
		public void Instance_CreatesItsObjectRunsInitAndOutlivesASceneLoad()
		{
			GameObject other = Make("menu object");

			ChallengeBalance balance = ChallengeBalance.instance;

			Assert.Same(balance, GameObject.Find("ChallengeBalance").GetComponent<ChallengeBalance>());
			Assert.True(balance.forceGrenadeOrBazooka);
			Assert.Same(balance, MonoSingleton<ChallengeBalance>.instance);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeBalance>());

			// LoadScene only queues the load, and Engine.Step runs it at the frame's end. That
			// destroys the plain root object but keeps the singleton, and no second
			// ChallengeBalance appears.
			SceneManager.LoadScene("MainMenu");
			Engine.Step();
			Assert.True(other == null);
			Assert.True(balance != null);
			Assert.Same(balance, ChallengeBalance.instance);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeBalance>());
		}

		[Fact]
		public void Dispatch_RunsTheLastRegisteredFirst_AndAppliesChangesMadeDuringItAfterIt()
		{
			const string name = "Foundation.order";
			List<string> calls = new List<string>();
			EvtDelegate late = () => calls.Add("late");
			EvtDelegate first = () => calls.Add("first");
			bool changed = false;
			EvtDelegate second = () =>
			{
				calls.Add("second");
				if (!changed)
				{
					changed = true;
					Evt.Register(name, late);
					Evt.Unregister(name, first);
				}
			};
			Evt.Register(name, first);
			Evt.Register(name, second);

			// First and second were registered in that order, so this dispatch runs second, then
			// first. Second adds late and removes first mid-dispatch, yet first still runs now;
			// only the next dispatch sees late, then second.
			Evt.Dispatch(name);
			Assert.Equal(new[] { "second", "first" }, calls);

			calls.Clear();
			Evt.Dispatch(name);
			Assert.Equal(new[] { "late", "second" }, calls);

			Evt.Unregister(name, late);
			Evt.Unregister(name, second);
			calls.Clear();
			Evt.Dispatch(name);
			Assert.Empty(calls);
		}

		[Fact]
		public void Dispatch_AListenerThatThrowsLeavesLaterRegistersApplied()
		{
			Evt.Register("Foundation.throws", (EvtDelegate)(() => throw new InvalidOperationException()));
			// The listener's exception reaches the Dispatch caller; the next dispatch shows that a
			// Register made after that failure still takes effect.
			Assert.Throws<InvalidOperationException>(() => Evt.Dispatch("Foundation.throws"));

			bool heard = false;
			Evt.Register("Foundation.after", (EvtDelegate)(() => heard = true));
			Evt.Dispatch("Foundation.after");
			Assert.True(heard);
		}
	}
}
