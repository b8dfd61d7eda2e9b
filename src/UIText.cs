/*
 * Writes one text to every UILabel on this object or its children. It can also format integers,
 * show an infinity marker object, switch to the system font, or shrink the text to fit the
 * UIWidget's width. The text property keeps the raw value, and Update reapplies it when asked.
 */
using System;
using UnityEngine;
using UnityHelpers;

public class UIText : MonoBehaviour {
    string _text;
    UILabel[] labels;
    [NonSerialized]
    public bool refreshOnUpdate;
    public bool changeFont;
    public bool autoFormatInt;
    public bool infinity;
    public string infinityKey = string.Empty;
    public GameObject infinityObject;
    public bool resizeFreelyToMaxWidth;
    Font originalFont;
    void Awake() {
        labels = gameObject.GetComponentSOnSelfOrInChilds<UILabel>().ToArray();
        if (labels.Length <= 0) {
            // With no labels, the component removes itself.
            Destroy(this);
            return;
        }
        if (changeFont) {
            originalFont = labels[0].trueTypeFont;
        }
        // Text set before Awake is applied now; otherwise the first label's text becomes the value
        // and is pushed to all labels.
        if (_text == null) {
            _text = labels[0].text;  
            text = _text;
        } else
            text = _text;
    }

    public UILabel mainLabel {
        get {
            // Labels are fetched again when missing, so these members work before Awake.
            if (labels == null || labels.Length == 0) {
                labels = gameObject.GetComponentSOnSelfOrInChilds<UILabel>().ToArray();
            }
            if (labels.Length > 0) {
                return labels[0];
            } else
                return null;
        }
    }
    public int fontSize {
        get {
            if (mainLabel != null) {
                return mainLabel.fontSize;
            } else
                return 0;
        }
        set {
            if (labels == null || labels.Length == 0) {
                labels = gameObject.GetComponentSOnSelfOrInChilds<UILabel>().ToArray();
            }
            foreach (var label in labels) {
                label.fontSize = value;
            }
        }
    }
    public string text {
        get {
            return _text;
        }
        set {
            // The raw value is stored before any formatting or blanking, so the getter returns
            // exactly what was set.
            _text = value;
			if (infinity && infinityObject != null) {
				// The infinity key itself is never displayed: the labels get an empty string while
				// infinityObject is shown.
				if (value == infinityKey) {                    
                    value = string.Empty;
                    infinityObject.SetActive (true);
				} else {
                   
					infinityObject.SetActive (false);
				}
			}
            if (autoFormatInt) {
                var formatted = value;
                try {
                    // A non-numeric value keeps its text; 1234567, for example, becomes 1.23M.
                    formatted = FormatIntM(long.Parse(value));
                } catch(FormatException) {
                    formatted = value;
                } finally {
                    value = formatted;
                }
            }
            if (labels == null || labels.Length == 0) {
                labels = gameObject.GetComponentSOnSelfOrInChilds<UILabel>().ToArray();
            }

            if (labels != null) {
                foreach (var label in labels) {
                    //original font and sys font can mix use in game, so it should not change font all time.
                    if (changeFont) {
                        // The font is reassigned only when it differs from the target font.
                        if (Localization.useSystemFont) {
                            if (label.trueTypeFont != LocalizationManager.instance.GetSystemFont()) {
                                label.trueTypeFont = LocalizationManager.instance.GetSystemFont();
                            }
                        } else {

                            if (label.trueTypeFont != originalFont) {
                                label.trueTypeFont = originalFont;
                            }
                        }
                    }
                    if (resizeFreelyToMaxWidth) {
						UIWidget gofWidget = gameObject.GetComponent<UIWidget>();
                        // The label first grows to fit its text; if it ends up wider than this
                        // object's UIWidget, it switches to shrinking at that width and gets the
                        // text again under the new settings.
                        label.overflowMethod = UILabel.Overflow.ResizeFreely;
                        label.text = value;
                        if (label.width > gofWidget.width) {
                            label.overflowMethod = UILabel.Overflow.ShrinkContent;
                            label.width = gofWidget.width;
                            label.text = value;
                        }
                    } else {
                        label.text = value;
                    }
                }
            }
        }
    }
    void Update() {
        // Reapplies the stored raw text through the setter once, then clears the flag.
        if (refreshOnUpdate) {
            refreshOnUpdate = false;
            text = text;  
        }
    }
    /// <summary>
    /// Millions keep two truncated decimals when the remainder is at least 10000: 1234567 gives
    /// 1.23M and 1005000 gives 1M. From 10000 to 999999, thousands are split off by a space with a
    /// three-digit remainder, so 12345 gives 12 345; smaller and negative values print plainly.
    /// </summary>
    public static string FormatIntM(long value) {
        var thousandsM = value / 1000000;
        
        if (thousandsM > 0) {
            var restM = value % 1000000;
            return thousandsM.ToString() + (restM >= 10000 ? "." + (restM / 10000).ToString("D2") : string.Empty) +"M";
        }

        var thousands = value / 1000;
        var rest = value % 1000;
        if (thousands > 9) {
            return thousands.ToString() + " " + rest.ToString("D3");
        } else
            return value.ToString();
        
    }

}
