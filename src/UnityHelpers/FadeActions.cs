// Action library: actions that fade the alpha of the target's UI panel or widget.
using UnityEngine;

namespace UnityHelpers
{
	/// <summary>
	/// Fades the target's UIWidget alpha; a target without one just waits.
	/// </summary>
	public class FadeUIWidgetTo : ActionInterval
	{
		readonly float to;
		float from;
		UIRect rect;

		public FadeUIWidgetTo(float alpha, float duration) : base(duration)
		{
			to = alpha;
		}

		protected virtual UIRect Find()
		{
			return target.GetComponent<UIWidget>();
		}

		protected internal override void Init()
		{
			rect = Find();
			if (rect != null)
			{
				from = rect.alpha;
			}
		}

		protected internal override void Update(float t)
		{
			if (rect != null)
			{
				rect.alpha = from + (to - from) * t;
			}
		}
	}

	public class FadeUISpriteTo : FadeUIWidgetTo
	{
		public FadeUISpriteTo(float alpha, float duration) : base(alpha, duration)
		{
		}

		protected override UIRect Find()
		{
			return target.GetComponent<UISprite>();
		}
	}

	public class FadeUITextureTo : FadeUIWidgetTo
	{
		public FadeUITextureTo(float alpha, float duration) : base(alpha, duration)
		{
		}

		protected override UIRect Find()
		{
			return target.GetComponent<UITexture>();
		}
	}

	/// <summary>
	/// Fades the target's UIPanel alpha, or its widget's when it has no panel.
	/// </summary>
	public class FadeUIPanelTo : FadeUIWidgetTo
	{
		public FadeUIPanelTo(float alpha, float duration) : base(alpha, duration)
		{
		}

		protected override UIRect Find()
		{
			UIRect panel = target.GetComponent<UIPanel>();
			return panel != null ? panel : base.Find();
		}
	}
}
