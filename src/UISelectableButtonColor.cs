/*
 * Color-tint version of the selectable button: setting selected drives the pressed color directly.
 * While selected, hover, press, drag and select events are ignored, so that color holds.
 */
using UnityEngine;

public class UISelectableButtonColor : UIButtonColor, IUISelectable<UISelectableButtonColor> {
    protected bool _selected;
    public bool selected {
        get {
            return _selected;
        }
        set {
            _selected = value;
            // Calls the base OnPress directly so both true and false update the color.
            base.OnPress(value);
        }
    }
    /// <summary>
    /// Each handler below returns early while selected, so user input cannot replace the pressed
    /// color until selected is false.
    /// </summary>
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
}
