/*
 * On enable, including in the editor, scales the sprite's transform to the screen's pixel size.
 */
using UnityEngine;


[ExecuteInEditMode]
public class UISpriteFullScreen : MonoBehaviour {
    void OnEnable() {
        var sprite = GetComponent<UISprite>();
        if (sprite != null) {
            sprite.transform.localScale = new Vector3(Screen.width, Screen.height, 1f);
        }
    }
}
