/*
 * Measures frame rate: every provider adds itself to a shared static list when constructed, and
 * each IFpsProvider.Update call advances all of them while holding a lock on that list.
 * AverageFpsProvider keeps a decaying sum of frame times over a window that resizes itself, while
 * FpsProvider takes a sample about every quarter second.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Graphics
{
	/// <summary>
	/// Calculates average FPS with history of one second
	/// </summary>
	public class AverageFpsProvider : IFpsProvider
	{
		private double mTimeScale;
		private double mTime;
		private int mHistoryLength = 1;
		private float mPrevTimeProbe;

		public AverageFpsProvider()
			: this(8)
		{

		}

		public AverageFpsProvider(int historyLength)
		{
			SetHistoryLength(historyLength);
			mTime = Time.unscaledDeltaTime * mHistoryLength;
			mPrevTimeProbe = Time.realtimeSinceStartup;
		}

		public override float FPS
		{
			get
			{
				return (float)(mHistoryLength / mTime);
			}
		}

		protected override void OnUpdate()
		{
			float aTime = Time.realtimeSinceStartup;
			if (aTime - mPrevTimeProbe > 0.2f) // compensates breaks in the app,, i.e. 000-video
			{
				mPrevTimeProbe = aTime;
				return;
			}
			
			// Decaying sum with factor n/(n+1): at a steady frame time dt it settles at (n+1)dt,
			// e.g. n of 8 and dt of 1/60 give 0.15 s and FPS about 53.
			mTime *= mTimeScale;
			mTime += aTime - mPrevTimeProbe;
			mPrevTimeProbe = aTime;

			// FPS/n equals 1/mTime, so the window doubles while the sum covers at most 1 s and
			// halves once it reaches 4 s.
			double aFps = FPS / mHistoryLength;
			if (aFps >= 1)
			{
				SetHistoryLength(mHistoryLength * 2);
			}
			else if (aFps <= 0.25)
			{
				SetHistoryLength(mHistoryLength / 2);
			}
		}

		private void SetHistoryLength(int length)
		{
			// Keeps the average time per history slot, so mTime is rescaled rather than restarted
			// when the length changes.
			double history_time = mTime / mHistoryLength;
			mHistoryLength = Mathf.Max(length, 1);
			mTimeScale = mHistoryLength / (1 + (double)mHistoryLength);
			mTime = mHistoryLength * history_time; // adjust
		}
	}

	/// <summary>
	/// Base class for fps providers. Instance of IFPSProvider must be called from one thread only.
	/// </summary>
	public abstract class IFpsProvider
	{
		protected IFpsProvider()
		{
			lock(mProviders)
				mProviders.Add(this);
		}

		private static List<IFpsProvider> mProviders = new List<IFpsProvider>();

		public static void Update()
		{
			lock (mProviders)
			{
				var count = mProviders.Count;
				for (int i = 0; i < count; ++i)
				{
					mProviders[i].OnUpdate();
				}
			}
		}

		public abstract float FPS { get; }

		protected abstract void OnUpdate();
	}

	public class FpsProvider : IFpsProvider
	{
		float sum;
		float avg;
		float fps;

		public FpsProvider()
		{
			sum = Time.deltaTime;
			avg = Time.deltaTime;
		}

		public override float FPS
		{
			get
			{
				return fps;
			}
		}

		protected override void OnUpdate()
		{
			if (sum < 0.25f)
			{ // skeep first reset
				sum += Time.deltaTime;
				avg += Time.deltaTime;
				avg /= 2f;
			}
			else
			{
				// Once the sum reaches 0.25 s, fps is set from the current frame's delta time and
				// the sum starts again.
				sum = 0f;
				avg = Time.deltaTime;
				fps = 1f / avg;
			}
		}
	}
}
