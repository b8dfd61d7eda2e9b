// Stand-in for NGUI: UIInput, a text field.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The field whose onChange is running.</summary>
	public static UIInput current;

	/// <summary>Shows the typed text.</summary>
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = string.Empty;

	/// <summary>The text; changing it shows it on the label and runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = string.Empty;
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange, ref current, this);
		}
	}
}
