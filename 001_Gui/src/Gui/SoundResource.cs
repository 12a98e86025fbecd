/*
 * Sound entry in the GUI resource list. Besides the base id, group and path, it carries a volume
 * and an auto-upload flag, exposed as attributes 3 and 4. Load creates a Sound from the AudioClip
 * at the path and passes both settings to it. Unload resets and drops that Sound, and IsLoaded
 * only checks whether one exists.
 */
using System;

using Audio;
using Common;

namespace Gui
{
	public class SoundResource : ResourceBase
	{
		protected Sound mSound = null;
		protected bool mAutoUpload = false;
		protected float mVolume = 1.0f;

		/// <summary>
		/// The names of this attributes
		/// volume, auto_upload
		/// </summary>
		protected string[] mAttrNames = new string[]
		{
			"volume",
			"auto_upload"
		};

		public SoundResource()
		{
			/// Zero call for inherited class
			if (this is SoundResource)
			{
				Reset();
			}
		}

		public SoundResource(string sId, string sPath)
			: this()
		{
			Id = sId;
			Path = sPath;
		}

		public Sound Sound
		{
			get { return mSound; }
			set { mSound = value; }
		}

		/// <summary>
		/// Setting Volume also updates a Sound that is already loaded; otherwise the value is
		/// applied at the next Load.
		/// </summary>
		public float Volume
		{
			get { return mVolume; }
			set
			{
				mVolume = value;
				if (mSound != null)
				{
					mSound.Volume = value;
				}
			}
		}

		public bool AutoUpload
		{
			get { return mAutoUpload; }
			set { mAutoUpload = value; }
		}

		/// <summary>
		/// The two settings return to their defaults before base.Reset, which calls Unload and then
		/// clears id, group, path and tag.
		/// </summary>
		public override void Reset()
		{
			mVolume = 1.0f;
			mAutoUpload = false;

			base.Reset();
		}

		/// <summary>
		/// Returns at once when a Sound exists, so a changed path only takes effect after Unload.
		/// Returns false when no clip resource can be got for mPath.
		/// </summary>
		public bool Load()
		{
			if (this.IsLoaded())
			{
				return true;
			}

			Resource<UnityEngine.AudioClip> clipResource = Resource.Get<UnityEngine.AudioClip>(mPath);
			if (clipResource == null)
			{
				return false;
			}

			mSound = new Sound(clipResource);
			mSound.Volume = mVolume;
			mSound.AutoUpload = mAutoUpload;
			return true;
		}

		/// <summary>
		/// Always reports success, whether or not a Sound was loaded.
		/// </summary>
		public override bool Unload()
		{
			if (mSound != null)
			{
				mSound.Reset();
			}
			mSound = null;
			return true;
		}

		public override bool IsLoaded()
		{
			return (mSound != null);
		}

		#region Attributes
		/// <summary>
		/// Volume and auto_upload sit after the three base attributes, at indices 3 and 4.
		/// </summary>
		public override int GetAttributeIndex(string theName)
		{
			for (int i = 0; i < mAttrNames.Length; i++)
			{
				if (mAttrNames[i] == theName)
					return i + 3;
			}
			return base.GetAttributeIndex(theName);
		}

		public override string GetAttributeName(int theIndex)
		{
			if (theIndex >= 3 && theIndex < 5)
				return mAttrNames[theIndex - 3];
			return base.GetAttributeName(theIndex);
		}

		public override int GetAttrubuteCount()
		{
			return 5;
		}

		/// <summary>
		/// Volume parses with System.Convert.ToSingle; auto_upload takes an integer where any nonzero
		/// value means true, so "true" throws.
		/// </summary>
		public override bool SetAttribute(int theIndex, string theValue)
		{
			switch ((SoundResourceAttribute)theIndex)
			{
			case SoundResourceAttribute.begin:
				mVolume = System.Convert.ToSingle(theValue);
				return true;
			case SoundResourceAttribute.auto_upload:
				mAutoUpload = System.Convert.ToInt32(theValue) != 0;
				return true;
			default:
				return base.SetAttribute(theIndex, theValue);
			}
		}

		/// <summary>
		/// auto_upload is written as "1" or "0" so that it reads back through SetAttribute.
		/// </summary>
		public override bool GetAttribute(int theIndex, ref string theValue)
		{
			switch ((SoundResourceAttribute)theIndex)
			{
			case SoundResourceAttribute.begin:
				theValue = mVolume.ToString();
				return true;
			case SoundResourceAttribute.auto_upload:
				theValue = mAutoUpload ? "1" : "0";
				return true;
			default:
				return base.GetAttribute(theIndex, ref theValue);
			}
		}

		/// <summary>
		/// Volume 1.0 and auto_upload off count as defaults.
		/// </summary>
		public override bool IsDefaultAttribute(int theIndex)
		{
			switch ((SoundResourceAttribute)theIndex)
			{
			case SoundResourceAttribute.begin:
				return (mVolume == 1.0f);
			case SoundResourceAttribute.auto_upload:
				return !mAutoUpload;
			default:
				return base.IsDefaultAttribute(theIndex);
			}
		}
		#endregion
	}
}
