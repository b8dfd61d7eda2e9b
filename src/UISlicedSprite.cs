/*
 * A UISprite whose type property always reports Sliced. UITiledSprite derives from it and
 * overrides the type again.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}
