// Action library: eases that reshape the time rate of the interval they wrap.
using UnityEngine;

namespace UnityHelpers
{
	public class EaseExponentialIn : ActionEase
	{
		public EaseExponentialIn(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
		}
	}

	public class EaseExponentialOut : ActionEase
	{
		public EaseExponentialOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
		}
	}

	public class EaseSineInOut : ActionEase
	{
		public EaseSineInOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return 0.5f * (1 - Mathf.Cos(t * Mathf.PI));
		}
	}

	/// <summary>
	/// Quarter sine: fast at first, slowing to the end.
	/// </summary>
	public class EaseSine01Concave : ActionEase
	{
		public EaseSine01Concave(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		}
	}

	/// <summary>
	/// Quarter cosine: slow at first, speeding up to the end.
	/// </summary>
	public class EaseSine01Convex : ActionEase
	{
		public EaseSine01Convex(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
		}
	}
}
