/*
 * Sends the Escape key to the most recently enabled instance. Enabling pushes the instance onto a
 * shared static stack, and only the instance on top broadcasts OnClick to its object and children.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnClickOnBackButton : MonoBehaviour
{
	private static Stack<OnClickOnBackButton> instancesStack = new Stack<OnClickOnBackButton>();

	private void OnEnable()
	{
		instancesStack.Push(this);
	}

	private void OnDisable()
	{
		instancesStack.Pop();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && instancesStack.Peek() == this)
		{
			base.gameObject.BroadcastMessage("OnClick");
		}
	}
}
