/*
 * Draws the widget color through a new material made on every Show, passing the hole as center and
 * half-size; a 200 by 100 box centered at the origin gives _clipRange (0, 0, 100, 50).
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class FadeWithRectHole : MonoBehaviour
{
	public void Show(Bounds rectHole)
	{
		UITexture texture = GetComponent<UITexture>();
		texture.material = new Material(Shader.Find("Gun/RectHoleShader2"));
		UIWidget widget = GetComponent<UIWidget>();
		Color color = widget.color;
		texture.material.SetVector("_clipRange", new Vector4(rectHole.center.x, rectHole.center.y, rectHole.extents.x, rectHole.extents.y));
		texture.material.SetVector("_Color", new Vector4(color.r, color.g, color.b, color.a));
	}
}
