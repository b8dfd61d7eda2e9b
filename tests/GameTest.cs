using System;
using System.IO;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Each test starts from an empty world: no objects, Time at 0, and its own empty PlayerPrefs file.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath;

		protected GameTest()
		{
			Engine.Reset();
			dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			Engine.SetPersistentDataPath(dataPath);
			PlayerPrefs.DeleteAll();
			LocalNotifications.Scheduled.Clear();
			FreshEvents();
			// NGUI's Localization table is static too: no table is loaded until a test's scene loads it.
			Localization.mDictionary.Clear();
			Localization.knownLanguages = null;
			Localization.localizationHasBeenSet = false;
			Localization.language = null;
			for (int i = 0; i < processStatics.Length; i++)
			{
				processStatics[i].SetValue(null, processStartValues[i]);
			}
		}

		/// <summary>
		/// Game statics that keep a value for the rest of the process: the instant-delivery price per minute,
		/// cached at its first read, the boost price and cooldown, which only the mission scene's load
		/// (ChallengeBalance.OnLevelWasLoaded) clears, the developer panel's start balance multiplier, and the
		/// menu tutorial popups' "one is showing" flag, and the loading screen advisor's shuffled hint orders.
		/// Each test starts with them as a new process does.
		/// </summary>
		private static readonly System.Reflection.FieldInfo[] processStatics =
		{
			typeof(DailyChallengeController).GetField("_numEaglesForUpgradeDeliveryMinute", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic),
			typeof(DailyChallengeController).GetField("numEaglesForUpgradeDeliveryMinuteAssigned", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic),
			typeof(PowerupButton).GetField("boostUsePrice"),
			typeof(PowerupButton).GetField("boostCooldownLeft"),
			typeof(DeveloperModeUi).GetField("startBalanceMultiplier"),
			typeof(PopupsHelper.MenuTutorialPopupsQueue).GetField("_isAnyPopupShown", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic),
			typeof(Advisor).GetField("hintsToShowIndices", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic),
			typeof(Advisor).GetField("advisorsToShowIndices", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic),
		};
		private static readonly object[] processStartValues = Array.ConvertAll(processStatics, field => field.GetValue(null));

		/// <summary>
		/// Evt's listener tables are static: each test starts with them as a new process would, without
		/// the listeners of earlier tests' objects or the changes they left queued. The tables are every
		/// EvtBase of a delegate shape that the game or the tests name.
		/// </summary>
		private static void FreshEvents()
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
			foreach (System.Reflection.Module module in new[] { typeof(EvtBase<>).Module, typeof(GameTest).Module })
			{
				for (int row = 1; ; row++)
				{
					Type type;
					try
					{
						type = module.ResolveType(0x1B000000 | row);
					}
					catch (ArgumentOutOfRangeException)
					{
						break;
					}
					catch (ArgumentException)
					{
						continue;
					}
					for (; type != null && !type.ContainsGenericParameters; type = type.BaseType)
					{
						if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(EvtBase<>))
						{
							((System.Collections.IDictionary)type.GetField("listeners", flags).GetValue(null)).Clear();
							((System.Collections.IList)type.GetField("toRegister", flags).GetValue(null)).Clear();
							((System.Collections.IList)type.GetField("toUnregister", flags).GetValue(null)).Clear();
							type.GetField("_duringEnumerate", flags).SetValue(null, 0);
						}
					}
				}
			}
		}

		/// <summary>An active object with the given components, as a scene file would hold it.</summary>
		protected static GameObject Make(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			foreach (Type type in components)
			{
				go.AddComponent(type);
			}
			return go;
		}

		/// <summary>An object made as Make makes it (its components wake at once), then put under parent.</summary>
		protected static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = Make(name, components);
			go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>An object put under parent before it gets its components: under an inactive parent they wake with it.</summary>
		protected static GameObject Under(GameObject parent, string name, params Type[] components)
		{
			return Example.StartScenes.Child(parent, name, components);
		}

		/// <summary>A child with one component, put under parent first as Under does.</summary>
		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Under(parent, name).AddComponent<T>();
		}

		/// <summary>A tap: NGUI sends OnClick to the touched object.</summary>
		protected static void Tap(GameObject button)
		{
			button.SendMessage("OnClick");
		}

		protected static void Tap(Component button)
		{
			Tap(button.gameObject);
		}

		/// <summary>The Android side and the AndroidInfo object that the first scene holds.</summary>
		protected static AndroidHost.MUtils Host()
		{
			AndroidHost.MUtils host = AndroidHost.MUtils.Register();
			Make("AndroidInfo", typeof(AndroidInfo));
			return host;
		}

		/// <summary>The store as the first scene holds it: the copy of its prefab in src/Resources, switched on
		/// once setup (the scene's button prefab for the products) is done.</summary>
		public static PMPurchaseController Store(Action<PMPurchaseController> setup = null)
		{
			PMPurchaseController store = Example.StartScenes.Prefab("Prefabs/PMPurchaseController").GetComponent<PMPurchaseController>();
			if (setup != null)
			{
				setup(store);
			}
			store.gameObject.SetActive(true);
			return store;
		}

		/// <summary>Sets a field by name, private or inherited, as the scene file sets a serialized field.</summary>
		public static void Set(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>Reads a field by name, private or inherited.</summary>
		protected static T Get<T>(object target, string field)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (info != null)
				{
					return (T)info.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>The time server stand-in on the port that src/Resources/GetTimeStampConfig names, one for the test run.</summary>
		protected static Servers.TimeServer TimeServer
		{
			get
			{
				if (timeServer == null)
				{
					timeServer = new Servers.TimeServer(28361);
				}
				return timeServer;
			}
		}
		private static Servers.TimeServer timeServer;

		/// <summary>The bundle server stand-in on the port of the game's bundle address, serving the start's folder, one for the test run.</summary>
		protected static Servers.BundleServer BundleServer
		{
			get
			{
				if (bundleServer == null)
				{
					bundleServer = new Servers.BundleServer(Example.StartScenes.BundlePort, Example.StartScenes.BundleFolder);
				}
				return bundleServer;
			}
		}
		private static Servers.BundleServer bundleServer;

		/// <summary>Starts the game from its first scene as the example does: the servers up, StartScenes
		/// building the scenes the game loads, frames run until reached.</summary>
		protected static void StartGame(Func<bool> reached)
		{
			TimeServer.answering = true;
			_ = BundleServer;
			Example.StartScenes.Attach();
			UnityEngine.SceneManagement.SceneManager.LoadScene(Example.StartScenes.FirstScene);
			Xunit.Assert.True(Engine.StepUntil(reached, 3000), string.Join(",", Engine.LoadedScenes));
			Example.StartScenes.Detach();
		}

		/// <summary>Syncs the game's clock with the time server, as Initializer and GetTimeStamp do at start.</summary>
		protected static void SyncServerTime()
		{
			TimeServer.answering = true;
			UnityHelpers.MonoSingleton<GetTimeStamp>.ProvideInstance();
			if (!Engine.StepUntil(() => GetTimeStamp.instance.IsSync, 3000))
			{
				throw new TimeoutException("no server time");
			}
		}

		public virtual void Dispose()
		{
			Engine.Reset();
		}
	}
}
