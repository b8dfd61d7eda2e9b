/*
 * A UISprite whose type property always reports Filled.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UIFilledSprite : UISprite
{
	public override Type type { get { return Type.Filled; } }
}
