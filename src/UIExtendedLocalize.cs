using UnityEngine;

/// <summary>
/// Shows the localized text of key in the UIText or UILabel of its object, again when the language
/// changes (OnLocalize); SetKey changes the key.
/// </summary>
public class UIExtendedLocalize : MonoBehaviour
{
	public string key;

	private void Start()
	{
		if (!string.IsNullOrEmpty(key))
		{
			Localize();
		}
	}

	private void OnLocalize()
	{
		Start();
	}

	public void SetKey(string newKey)
	{
		key = newKey;
		Localize();
	}

	private void Localize()
	{
		string value = Localization.Get(key);

		UIText text = GetComponent<UIText>();
		if (text != null)
		{
			text.text = value;
			return;
		}

		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.text = value;
		}
	}
}
