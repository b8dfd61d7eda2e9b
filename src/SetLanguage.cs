using UnityEngine;

/// <summary>
/// Sets the localization language when a widget is clicked.
/// </summary>

public class SetLanguage : MonoBehaviour
{
	/// <summary>
	/// Language that will be set.
	/// </summary>

	public string language;

	/// <summary>
	/// Sets the global localization language to the configured name.
	/// </summary>
	void OnClick () { Localization.language = language; }
}
