// Stand-in for the Android host class com.csharp.message.MUtils: records the calls, shows no buttons, quits on quitMsg and answers every payment unpaid.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidHost
{
	public class MUtils
	{
		public const string ClassName = "com.csharp.message.MUtils";

		private static MUtils instance;

		/// <summary>Every call the game made, as "method(arg, arg)".</summary>
		public readonly List<string> calls = new List<string>();

		/// <summary>Set only by a test's own call: the next payment answers "Success" once.</summary>
		public bool nextPaymentPaid;

		/// <summary>Makes the host known to the engine stand-in; the program that plays the engine's part calls this.</summary>
		public static MUtils Register()
		{
			instance = new MUtils();
			AndroidJavaClass.RegisterHost(ClassName, instance);
			return instance;
		}

		public MUtils getInstance()
		{
			return this;
		}

		public bool showMoreGameBtn()
		{
			calls.Add("showMoreGameBtn()");
			return false;
		}

		public bool showAboutBtn()
		{
			calls.Add("showAboutBtn()");
			return false;
		}

		public void moreGameMsg()
		{
			calls.Add("moreGameMsg()");
		}

		public void quitMsg()
		{
			calls.Add("quitMsg()");
			Application.Quit();
		}

		public void setLevelState(string eventKey, int state)
		{
			calls.Add("setLevelState(" + eventKey + ", " + state + ")");
		}

		public void sendEvent(int index, string eventName, string eventParam)
		{
			calls.Add("sendEvent(" + index + ", " + eventName + ", " + eventParam + ")");
		}

		public void pay(string objectName, string methodName, string itemName)
		{
			calls.Add("pay(" + objectName + ", " + methodName + ", " + itemName + ")");
			string result = nextPaymentPaid ? "Success" : "Fail";
			nextPaymentPaid = false;
			new GameObject("MUtils.pay").AddComponent<HostReply>().Send(objectName, methodName, result);
		}
	}

	/// <summary>Delivers the host's answer to the named object on the next frame, as the Java side's message would arrive.</summary>
	public class HostReply : MonoBehaviour
	{
		private string objectName;
		private string methodName;
		private string result;

		public void Send(string objectName, string methodName, string result)
		{
			this.objectName = objectName;
			this.methodName = methodName;
			this.result = result;
		}

		void Update()
		{
			GameObject target = GameObject.Find(objectName);
			if (target != null)
			{
				target.SendMessage(methodName, result);
			}
			Destroy(gameObject);
		}
	}
}
