// Stand-in for the tween engine library: easing equations (Penner-style curves).
using System;

namespace TweenEngine
{
	/// <summary>Maps the linear progress t in [0, 1] to the eased progress.</summary>
	public abstract class TweenEquation
	{
		public abstract float Compute(float t);
		public abstract bool IsValueOf(string str);
	}

	/// <summary>
	/// Each family is written once as its IN curve; OUT mirrors it (1 - IN(1 - t)) and INOUT runs
	/// IN over the first half and OUT over the second.
	/// </summary>
	public static class Equations
	{
		const float PI = (float)Math.PI;

		sealed class Eq : TweenEquation
		{
			readonly string _name;
			readonly Func<float, float> _f;

			public Eq(string name, Func<float, float> f)
			{
				_name = name;
				_f = f;
			}

			public override float Compute(float t)
			{
				return _f(t);
			}

			public override bool IsValueOf(string str)
			{
				return str == _name;
			}

			public override string ToString()
			{
				return _name;
			}
		}

		static TweenEquation In(string family, Func<float, float> f)
		{
			return new Eq(family + ".IN", f);
		}

		static TweenEquation Out(string family, TweenEquation eqIn)
		{
			return new Eq(family + ".OUT", t => 1f - eqIn.Compute(1f - t));
		}

		static TweenEquation InOut(string family, TweenEquation eqIn)
		{
			return new Eq(family + ".INOUT", t => t < 0.5f ? eqIn.Compute(2f * t) / 2f : 1f - eqIn.Compute(2f - 2f * t) / 2f);
		}

		static float BounceOut(float t)
		{
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		public static class Linear
		{
			public static readonly TweenEquation INOUT = new Eq("Linear.INOUT", t => t);
		}

		public static class Quad
		{
			public static readonly TweenEquation IN = In("Quad", t => t * t);
			public static readonly TweenEquation OUT = Out("Quad", IN);
			public static readonly TweenEquation INOUT = InOut("Quad", IN);
		}

		public static class Cubic
		{
			public static readonly TweenEquation IN = In("Cubic", t => t * t * t);
			public static readonly TweenEquation OUT = Out("Cubic", IN);
			public static readonly TweenEquation INOUT = InOut("Cubic", IN);
		}

		public static class Quart
		{
			public static readonly TweenEquation IN = In("Quart", t => t * t * t * t);
			public static readonly TweenEquation OUT = Out("Quart", IN);
			public static readonly TweenEquation INOUT = InOut("Quart", IN);
		}

		public static class Quint
		{
			public static readonly TweenEquation IN = In("Quint", t => t * t * t * t * t);
			public static readonly TweenEquation OUT = Out("Quint", IN);
			public static readonly TweenEquation INOUT = InOut("Quint", IN);
		}

		public static class Sine
		{
			public static readonly TweenEquation IN = In("Sine", t => 1f - (float)Math.Cos(t * PI / 2f));
			public static readonly TweenEquation OUT = Out("Sine", IN);
			public static readonly TweenEquation INOUT = InOut("Sine", IN);
		}

		public static class Expo
		{
			public static readonly TweenEquation IN = In("Expo", t => t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f)));
			public static readonly TweenEquation OUT = Out("Expo", IN);
			public static readonly TweenEquation INOUT = InOut("Expo", IN);
		}

		public static class Circ
		{
			public static readonly TweenEquation IN = In("Circ", t => 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t)));
			public static readonly TweenEquation OUT = Out("Circ", IN);
			public static readonly TweenEquation INOUT = InOut("Circ", IN);
		}

		public static class Back
		{
			const float S = 1.70158f;
			public static readonly TweenEquation IN = In("Back", t => t * t * ((S + 1f) * t - S));
			public static readonly TweenEquation OUT = Out("Back", IN);
			/// <summary>
			/// Penner's Back in-out, as the tween engine has it, scales the overshoot by 1.525
			/// first; this stub builds INOUT from IN with the plain S, so its overshoot is smaller
			/// than the engine's.
			/// </summary>
			public static readonly TweenEquation INOUT = InOut("Back", IN);
		}

		public static class Bounce
		{
			public static readonly TweenEquation IN = In("Bounce", t => 1f - BounceOut(1f - t));
			public static readonly TweenEquation OUT = Out("Bounce", IN);
			public static readonly TweenEquation INOUT = InOut("Bounce", IN);
		}

		public static class Elastic
		{
			const float P = 0.3f;
			public static readonly TweenEquation IN = In("Elastic", t => (t <= 0f || t >= 1f) ? t
				: -(float)(Math.Pow(2, 10 * (t - 1f)) * Math.Sin((t - 1f - P / 4f) * 2f * PI / P)));
			public static readonly TweenEquation OUT = Out("Elastic", IN);
			/// <summary>
			/// The tween engine's Elastic in-out uses a period of 0.3 × 1.5 when none is set; this
			/// stub reuses IN with P = 0.3, so its in-out oscillates faster, and no amplitude or
			/// period can be set.
			/// </summary>
			public static readonly TweenEquation INOUT = InOut("Elastic", IN);
		}
	}

	public static class TweenEquations
	{
		public static readonly TweenEquation easeNone = Equations.Linear.INOUT;
		public static readonly TweenEquation easeOutCubic = Equations.Cubic.OUT;
	}
}
