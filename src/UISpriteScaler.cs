/*
 * Sizes a UI sprite to another widget's horizontal span while keeping the sprite's own aspect
 * ratio.
 */
using UnityEngine;
	public static class UISpriteScaler
	{
		public static void FitSpriteInside(UISprite spriteToRescale, UIWidget rectToFitIn)
		{
			if (rectToFitIn == null || spriteToRescale == null) return;
			// The native size is taken freely, then the aspect is tied to width, so the copied
			// left and right anchors set the width and the height follows.
			spriteToRescale.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			spriteToRescale.MakePixelPerfect();
			spriteToRescale.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			spriteToRescale.leftAnchor.target = rectToFitIn.leftAnchor.target;
			spriteToRescale.leftAnchor.absolute = rectToFitIn.leftAnchor.absolute;
			spriteToRescale.rightAnchor.target = rectToFitIn.rightAnchor.target;
			spriteToRescale.rightAnchor.absolute = rectToFitIn.rightAnchor.absolute;
			spriteToRescale.ResetAnchors();
			spriteToRescale.UpdateAnchors();
		}

		private static void ClearAnchors(UIWidget widget)
		{
			widget.leftAnchor = null;
			widget.rightAnchor = null;
			widget.topAnchor = null;
			widget.bottomAnchor = null;
		}
	}
