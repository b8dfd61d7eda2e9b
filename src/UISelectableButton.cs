/*
 * NGUI button whose selected state freezes its look: while selected, the hover, press, drag and
 * select handlers return early, so the appearance set on selection stays. Each state change also
 * activates the matching label object. The button can follow a UIToggle at start, through
 * ToggeCallback, and when it is disabled.
 */
using UnityEngine;

public class UISelectableButton : UIButton, IUISelectable<UISelectableButton> {
    protected bool _selected;
    public UILabel mNormalLabel;
    public UILabel hoverLabel;
    public UILabel pressedLabel;
    public UILabel disabledLabel;
    public bool requireCollider = true;
    public bool deselectOnDisable;
    public bool onHover = false;
    public bool selected {
        get {
            return _selected;
        }
        set {
            // The base handlers run before _selected is set to true, because the guarded overrides
            // would otherwise block them; on deselect the flag is cleared first so OnSelect(false)
            // reaches the base.
            if(value) {
                if(onHover) {
                    OnHover(value);
                } else {
                    OnPress(value);
                }
                _selected = value;
            } else {
                _selected = value;
                OnSelect(false);
            }
        }
    }
    public void SetSelected() {
        Select();
        // SetState is not guarded, so this forces the pressed look and label even though the
        // button is already selected.
        SetState(State.Pressed, false);
    }

    protected override void SetState(State state, bool immediate) {
        base.SetState(state, immediate);

        switch(state) {
            case State.Normal:
                SetLabel(mNormalLabel);
                break;
            case State.Hover:
                SetLabel(hoverLabel);
                break;
            case State.Pressed:
                SetLabel(pressedLabel);
                break;
            case State.Disabled:
                SetLabel(disabledLabel);
                break;
            default:
                break;
        }
    }

    protected void SetLabel(UILabel label) {
        // A state with no label leaves the active label unchanged; otherwise only the given
        // label's object stays active.
        if(label != null) {
            if(mNormalLabel != null) NGUITools.SetActive(mNormalLabel.gameObject, mNormalLabel == label);
            if(hoverLabel != null) NGUITools.SetActive(hoverLabel.gameObject, hoverLabel == label);
            if(pressedLabel != null) NGUITools.SetActive(pressedLabel.gameObject, pressedLabel == label);
            if(disabledLabel != null) NGUITools.SetActive(disabledLabel.gameObject, disabledLabel == label);
        }
    }
    public void Select() {
        selected = true;
    }
    public void Unselect() {
        selected = false;
    }
    public void ToggeCallback() {
        // Mirrors the toggle's value; the object needs a UIToggle.
        selected = GetComponent<UIToggle>().value;
    }
    protected override void OnDragOut() {
        if(_selected) {
            return;
        }
        base.OnDragOut();
    }
    protected override void OnDragOver() {
        if(_selected) {
            return;
        }
        base.OnDragOver();
    }
    protected override void OnHover(bool isOver) {
        if(_selected) {
            return;
        }
        base.OnHover(isOver);
    }
    protected override void OnPress(bool isPressed) {
        if(_selected) {
            return;
        }
        base.OnPress(isPressed);
    }
    protected override void OnSelect(bool isSelected) {
        if(_selected) {
            return;
        }
        base.OnSelect(isSelected);
    }

    protected override void OnDisable() {
        if(deselectOnDisable) {            
            selected = false;
            if(GetComponent<UIToggle>() != null) {
                var uiToggle = GetComponent<UIToggle>();
                // optionCanBeNone is lifted briefly so the toggle can be switched off even in a
                // group that requires one option on, then restored.
                var temp = uiToggle.optionCanBeNone;
                uiToggle.optionCanBeNone = true;
                uiToggle.value = false;
                uiToggle.optionCanBeNone = temp;
            }
            if(GetComponent<ToggleActivator>() != null) {
                GetComponent<ToggleActivator>().OnToggle();
            }
        }
        // A button still selected here, which means deselectOnDisable is off, skips the base
        // disable handling.
        if(_selected) {
            return;
        }
        base.OnDisable();
    }

    protected override void Start()
    {
        base.Start();
        var toggle = GetComponent<UIToggle>();
        if(toggle != null)
        {
            // A toggle that starts on makes the button start selected.
            if(toggle.value)
            {
                selected = true;
            }
        }
    }

    public override bool isEnabled {
        get {
            // Without requireCollider, the enabled state is this component's enabled flag instead
            // of UIButton's own check.
            if(requireCollider) {
                return base.isEnabled;
            } else {
                return enabled;
            }
        }
        set {
            if(requireCollider) {
                base.isEnabled = value;
            } else {
                enabled = value;
            }
        }
    }
}
