/*
 * Debug component that deliberately raises a chosen kind of failure. Buttons with increment set
 * cycle the shared static index from 0 to 12 and back to 0, showing it on a child label. Other
 * buttons read that index and run the matching crash routine. Values from 6 to 12 subtract 7 and
 * re-run the click on a Loom background thread.
 */
using System;
using UnityEngine;

public class CustomClass  
{
	public int field;
}

public class MyCustomException : Exception
{
}

// Component to simulate crashes
public class CrashButton : MonoBehaviour
{
	public static int index;
	public bool increment;
	private static int maxIndex = 12;

	void Awake()
	{
		if (increment)
		{
			UILabel label = GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = index.ToString();
			}
		}
	}

	void OnClick()
	{
		if (increment)
		{
			index++;
			if (index > maxIndex)
			{
				index = 0;
			}
			UILabel label = GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = index.ToString();
			}
		}
		else
		{
			DDebug.LogError("Starting crashes " + index);
			switch (index)
			{
				case 0:
					CrashByNull();
					break;
				case 1:
					CrashByFor();
					break;
				case 2:
					CrashByStackOverflow();
					break;
				case 3:
					CrashByNull2();
					break;
				case 4:
					CrashByMemory();
					break;
				case 5:
					CrashByException();
					break;
				default:
					// For example, index 7 becomes 0, so the destroyed-object crash is raised on a
					// background thread instead of the main thread; the subtraction stays in the
					// shared static index.
					index -= 7;
					CrashOnThread();
					break;
			}
		}
	}

	void CrashByNull()
	{
		GameObject obj = new GameObject();
		DestroyImmediate(obj);
		obj.SetActive(true); //CRASH
	}

	void CrashByNull2()
	{
		CustomClass test = new CustomClass();
		test = null;
		test.field = 50; //CRASH
	}

	public static void CrashByFor()
	{
		string[] array = new string[30];
		for (int i = 0; i < 50; ++i)
		{
			array[i] = "New extra value"; //CRASH
		}
	}

	void CrashByStackOverflow()
	{
		CreateRecursively();
	}

	void CrashByMemory()
	{
		while (true)
		{
			GameObject obj = new GameObject();
			obj.transform.parent = transform.parent;
		}
	}

	void CreateRecursively()
	{
		// The condition holds while i is non-negative, and each pass recurses before the loop can
		// advance, so calls nest until the stack runs out.
		for (int i = 0; i > -10; ++i)
		{
			i += i % 3;
			CreateRecursively();
		}
	}

	void CrashByException()
	{
		throw new MyCustomException(); //CRASH
	}

	// Simulate Loom exception
	void CrashOnThread()
	{
		Loom.RunAsync(() =>
		{
			OnClick();
		});
	}
}
