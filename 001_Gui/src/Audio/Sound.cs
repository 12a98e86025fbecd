/*
 * Wraps a shared AudioClip resource with a volume clamped to 0..1, an auto-upload flag and its own
 * reference count. Reset releases any held resource and restores volume 1 with auto-upload off.
 */
using System;
using UnityEngine;

namespace Audio
{
	public class Sound
	{
		public Sound()
		{
			this.Reset();
		}

		public Sound(Resource<AudioClip> theAudioClip)
		{
			this.Reset();
			this.mAudioClip = theAudioClip;
		}

		public AudioClip AudioClip
		{
			get
			{
				// Dereferences the resource directly, so check IsValid first.
				return this.mAudioClip.Value();
			}
		}

		public float Volume
		{
			get
			{
				return this.mVolume;
			}
			set
			{
				// Out-of-range values are clamped: 1.5 becomes 1 and -0.2 becomes 0.
				this.mVolume = Math.Max(Math.Min(1f, value), 0f);
			}
		}

		public bool AutoUpload
		{
			get
			{
				return this.mAutoUpload;
			}
			set
			{
				this.mAutoUpload = value;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.mAudioClip != null;
			}
		}

		public void Reset()
		{
			if (this.mAudioClip != null)
			{
				this.mAudioClip.Release();
				this.mAudioClip = null;
			}
			this.mVolume = 1f;
			this.mAutoUpload = false;
		}

		int mRefCount;
		public int RefCount {get {return mRefCount;}}
		public int AddRef() {return ++mRefCount;}
		public int Release() {return --mRefCount;}

		private Resource<AudioClip> mAudioClip;

		private float mVolume = 1f;

		private bool mAutoUpload;
	}
}
