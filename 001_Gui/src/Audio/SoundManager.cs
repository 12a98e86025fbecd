/*
 * Plays one-shot, looping and ambient sounds through a static registry of live AudioSources.
 * PlaySound loads a Sound resource, takes a reference on it, and builds a hidden GameObject
 * carrying an AudioSource and an AudioComponent; the source goes into mSources so later volume and
 * mute changes reach it. When a component reports Destroy, RemoveSource drops it from the registry
 * and gives the reference back, unloading the resource for destroy-on-end sounds once no
 * references remain. Only one ambient loop is tracked at a time, and its mute follows the user
 * setting and radio playback instead of the global mute. Init must run before the random-sound and
 * ambient calls, since it fills their tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Logic;

/// <summary>
/// A simple class for playing all the in game music and sounds.
/// </summary>
////////////////////////////////////////////////////////////////////
namespace Audio
{
	/////////////////////////////////////////////////////////////////
	public static class SoundManager
	{
		/// <summary>
		/// Random sound type
		/// </summary>
		//////////////////////////////////////////////////////////
		public enum RndSoundType
		{
			/// <summary>
			/// Unknown has no entry in the random sound table, so PlayRandomSound(Unknown) plays
			/// nothing.
			/// </summary>
			Unknown = 0,
			ButtonClick,
			/// <summary>
			/// ButtonPress has the same value as ButtonClick, so both names share one list of click
			/// sounds.
			/// </summary>
			ButtonPress = ButtonClick,
			ChestOpen
		}

		/// <summary>
		/// Random sound type, belongs to sound type
		/// </summary>
		//////////////////////////////////////////////////////////
		public class RndSounds
		{
			/// <summary>
			/// The list is reordered on every pick: the sound just played is moved to the end.
			/// </summary>
			public List<string>	soundList;
			/// <summary>
			/// Stays -1 until the first pick; after that it only marks that a previous sound
			/// exists, since the picked entry has already been moved to the end of the list.
			/// </summary>
			public int lastPlayedRandomSound = -1;

			//////////////////////////////////////////////////////////
			public RndSounds(List<string> soundList)
			{
				this.soundList = soundList;
			}

			//////////////////////////////////////////////////////////
			internal string getNextRandomSound()
			{
				// Picks a sound with no immediate repeat. After the first pick the last entry is
				// the sound just played, so the range shrinks by one to leave it out, and the new
				// pick is then moved to the end. Example: [c1,c2,c3,c4,c5], the first call draws
				// an index below 5, say 2, returns c3 and leaves [c1,c2,c4,c5,c3]; the next call
				// draws below 4, so c3 cannot come twice in a row. With one sound the range is not
				// shrunk and it repeats; an empty list returns null.
				int count = soundList.Count;
				if (count == 0)
					return null;
				if (lastPlayedRandomSound >= 0 && count > 1)
					count--;
				lastPlayedRandomSound = GameUtils.RandomStatic.Next(count);
				string sound = soundList[lastPlayedRandomSound];
				soundList.RemoveAt(lastPlayedRandomSound);
				soundList.Add(sound);
				return sound;
			}
		}

		/// <summary>
		/// Ambient sound
		/// </summary>
		//////////////////////////////////////////////////////////
		public enum AmbientType
		{
			/// <summary>
			/// UNDEFINED marks that no ambient is being tracked; StopAmbient resets the type to it.
			/// </summary>
			UNDEFINED = -1,
			Intro = 0,
			Map,
			Studio,
			Lab,
			Tournament,
			Shop,
			Boutique,
			Dzen,
			Genetic,
			Club,
		}

		/// <summary>
		/// Last volume set; new sounds start with it as their user volume.
		/// </summary>
		static float						mVolume         = 1f;
		static bool							mMute           = false;
		static bool							mMuteAmbient    = false;
		/// <summary>
		/// Set while the radio plays; combined with mMuteAmbient in isAmbientMute.
		/// </summary>
		static bool							mMuteAmbientByRadio   = false;
		/// <summary>
		/// Every source created by PlaySound or passed to AddSource, until RemoveSource drops it;
		/// SetMute, SetVolume and StopSound work only on this list.
		/// </summary>
		static List<AudioSource>			mSources        = new List<AudioSource>();
        /// <summary>
        /// Null until Init calls _fillRandomSounds, so random sounds need Init first.
        /// </summary>
        static Dictionary<RndSoundType, RndSounds> _randomSounds = null;

		// Ambient
		static Dictionary<AmbientType, string>	_ambientSoundsDesc  = new Dictionary<AmbientType, string>();
		/// <summary>
		/// Type and source of the one ambient loop being tracked; StopAmbient resets both together.
		/// </summary>
		static AmbientType					_playingAmbientType = AmbientType.UNDEFINED;
		static AudioSource					_playingAmbientSound= null;
		/// <summary>
		/// Fade durations handed to the AudioComponent when an ambient starts, stops, is muted or
		/// is unmuted.
		/// </summary>
		static float						_ambientFadeInTimeout = 2f;
		static float						_ambientFadeOutTimeout= 2f;
		/// <summary>
		/// When true, ambient mute changes fade the loop instead of toggling AudioSource.mute at
		/// once.
		/// </summary>
		static bool							_ambientFadeOnMute    = true;

		//////////////////////////////////////////////////////////
		public static void Init()
		{
			// Ambients are added with Dictionary.Add to a table that is never cleared, so a second
			// Init would throw on the duplicate keys.
			_fillAmbients();
			_fillRandomSounds();

			// Assigning through the properties applies the stored options; since the setters act
			// only on change, a stored false leaves the defaults untouched.
			Mute = GameSettings.GetBoolOption(GameSettings.Options.SOUND_MUTE);
			MuteAmbient = GameSettings.GetBoolOption(GameSettings.Options.SOUND_MUTE_AMBIENT);

			// From here on, radio status changes drive MuteAmbientByRadio.
			Radio.Manager.AddEventListener(_OnRadioStatusChanged);
		}
        //------------------------------------------------------
		private static void _fillRandomSounds()
		{
            // A new dictionary on each call, so refilling discards the earlier pick history.
            _randomSounds = new Dictionary<RndSoundType, RndSounds>();
            _randomSounds.Add(RndSoundType.ButtonClick, new RndSounds( new List<string>() { "click_common_1", "click_common_2", "click_common_3", "click_common_4", "click_common_5" } ));
            _randomSounds.Add(RndSoundType.ChestOpen,   new RndSounds(new List<string>() { "chest_open_1", "chest_open_2", "chest_open_3" }));
		}
        //------------------------------------------------------
        private static string _getNextRandomSound(RndSoundType soundType)
        {
            RndSounds randSound = null;
            // Unknown types and null entries give null, which PlayRandomSound treats as nothing to
            // play.
            if ( !_randomSounds.TryGetValue(soundType, out randSound) || randSound == null )
                return null;
            return randSound.getNextRandomSound();
        }
        //------------------------------------------------------
        public static void PlayRandomSound(RndSoundType soundType)
        {
            var r = _getNextRandomSound(soundType);
            // The sound goes through the coroutine path, so it starts one frame later and no
            // AudioSource is returned.
            if (!String.IsNullOrEmpty(r))
                PlaySoundCoroutine(r);
        }
        //------------------------------------------------------
        public static void PlayRandomClickSound()
        {
            PlayRandomSound(RndSoundType.ButtonClick);
        }

        //------------------------------------------------------
        public static void PlayRandomChestOpenSound()
        {
            PlayRandomSound(RndSoundType.ChestOpen);
        }

        //------------------------------------------------------
        static public float Volume
		{
			get { return mVolume; }
			set
			{
				// Clamped to 0..1 before comparing, e.g. 1.5 becomes 1 and -0.2 becomes 0; if the
				// clamped value equals the current one, no source is touched. SetVolume called
				// directly does no clamping.
				float newVol = Math.Max(Math.Min(1.0f, value), 0.0f);
				if (mVolume != newVol)
					SetVolume(newVol);
			}
		}
		
		//------------------------------------------------------
		static public bool Mute
		{
			get { return mMute; }
			set
			{
				if (mMute != value)
					SetMute(value);
			}
		}

		//------------------------------------------------------
		static public void SetMute(bool theMute)
		{
			mMute = theMute;
			foreach (AudioSource source in mSources) {
				// The tracked ambient loop follows isAmbientMute instead of theMute, so the global
				// mute neither silences nor unmutes it.
				if (source == _playingAmbientSound)
					source.mute = isAmbientMute();
				else
					source.mute = theMute;
			}
		}

		//------------------------------------------------------
		static public void SetVolume(float theVolume)
		{
            Log.e("SetVolume " + theVolume);
			mVolume = theVolume;
			foreach (AudioSource source in mSources) {
                // Sources with an AudioComponent get the new user volume and then take the volume
                // the component computes from it; sources without one are set to the raw value.
                AudioComponent ac = source.GetComponent<AudioComponent>();
                if (ac != null) {
                    ac.UserVolume = mVolume;
                    source.volume = ac.Volume;
                }else
    				source.volume = theVolume;
			}
		}

        //------------------------------------------------------
        /// <summary>
        /// Play the sound with the specified id.
        /// </summary>
        /// <param name="theId">The identifier.</param>
        static public void PlaySoundCoroutine(string theId)
        {
            PlaySoundCoroutine(theId, false, false);
        }

        //------------------------------------------------------
        static public void PlaySoundCoroutine(string theId, bool isLoop, bool destroyOnEnd = false)
        {
            PlaySoundCoroutine(theId, isLoop, destroyOnEnd, false);
        }

        //------------------------------------------------------
        static public void PlaySoundCoroutine(string theId, bool isLoop, bool destroyOnEnd, bool randomPos)
        {
            PlaySoundCoroutine(theId, isLoop, destroyOnEnd, randomPos, 0f);
        }

        //------------------------------------------------------
        static public void PlaySoundCoroutine(string theId, bool isLoop, bool destroyOnEnd, bool randomPos, float fadeInTime)
        {
            // The coroutine runs on GameCore.Instance, so that object must exist for the sound to
            // start.
            GameCore.Instance.StartCoroutine(_PlaySoundCoroutine(theId, isLoop, destroyOnEnd, randomPos, fadeInTime));
        }

		//------------------------------------------------------
		static IEnumerator _PlaySoundCoroutine(string theId, bool isLoop, bool destroyOnEnd, bool randomPos, float fadeInTime)
		{
		    // Waiting one frame defers creating the sound until the next frame.
		    yield return null;
            PlaySound(theId, isLoop, destroyOnEnd, randomPos, fadeInTime);
        }

        //------------------------------------------------------
        /// <summary>
		/// Play the sound with the specified id.
		/// </summary>
		/// <param name="theId">The identifier.</param>
		static public AudioSource PlaySound(string theId)
		{
            return PlaySound(theId, false, false);
		}

        //------------------------------------------------------
        static public AudioSource PlaySound(string theId, bool isLoop, bool destroyOnEnd)
        {
            return PlaySound(theId, isLoop, destroyOnEnd, false);
        }

        //------------------------------------------------------
        static public AudioSource PlaySound(string theId, bool isLoop, bool destroyOnEnd, bool randomPos)
        {
            return PlaySound(theId, isLoop, destroyOnEnd, randomPos, 0f);
        }

		//------------------------------------------------------
		/// <summary>
		/// Play the sound with the specified id.
		/// </summary>
		//------------------------------------------------------
		static public AudioSource PlaySound(string theId, bool isLoop, bool destroyOnEnd, bool randomPos, float fadeInTime)
		{
			// An unknown id yields null here, and the call returns null without creating anything.
			Sound sound = Gui.ResourceManager.Singleton.GetSound(theId);
			if (sound == null)
			{
				return null;
			}
			// This reference is given back once, by _stopSound or by RemoveSource, with
			// WasReleased guarding against a second release.
			sound.AddRef();

			GameObject soundObject = new GameObject("Sound: " + theId);
			// Hidden from the hierarchy and not saved with the scene.
			soundObject.hideFlags = HideFlags.HideAndDontSave;
			soundObject.transform.position = Vector4.zero;

			AudioSource audioSource = soundObject.AddComponent<AudioSource>();
			AudioComponent component = soundObject.AddComponent<AudioComponent>();
			// Routes the component's Destroy event to RemoveSource, which takes the source out of
			// mSources and releases the resource.
			component.Listner += OnAudioComponentEvent;
			component.ResourceId = theId;
			component.SoundResource = sound;
			component.AutoUpload = sound.AutoUpload;
			component.BaseVolume = sound.Volume;
			component.UserVolume = mVolume;
			// ForceDestroy lets RemoveSource unload the resource once its reference count drops to
			// zero.
			component.ForceDestroy = destroyOnEnd;
			component.WasReleased = false;

			audioSource.playOnAwake = false;
			audioSource.clip = sound.AudioClip;
			audioSource.loop = isLoop;

			// With a fade-in the component drives the volume; otherwise the source starts straight
			// at the component's computed volume.
			if (fadeInTime > 0)
				component.setFadeIn(fadeInTime);
			else
				audioSource.volume = component.Volume;

			if (randomPos)
			{
				// Starts at a random sample inside the clip, so a looped sound such as an ambient
				// does not always begin at the same point.
				int pos = GameUtils.RandomStatic.Next(sound.AudioClip.samples);
				audioSource.timeSamples = pos;
			}

			audioSource.Play();
			// Mute comes from the global flag and is set after Play; PlayAmbientSound overrides it
			// for the ambient loop.
			audioSource.mute = mMute;

			if (!isLoop)
			{
				// One-shot sounds are destroyed once their clip length has elapsed; looping sounds
				// stay until stopped.
				GameObject.Destroy(soundObject, sound.AudioClip.length);
			}

			AddSource(audioSource);

			return audioSource;
		}

		//------------------------------------------------------
		/// <summary>
		/// Adds the source to the sound manager.
		/// </summary>
		/// <param name="theAudioSource">The audio source.</param>
		//------------------------------------------------------
		static public void AddSource(AudioSource theAudioSource)
		{
			if (theAudioSource != null)
				mSources.Add(theAudioSource);
		}

		//------------------------------------------------------
		/// <summary>
		/// Removes the source from the sound manager.
		/// </summary>
		/// <param name="theAudioSource">The audio source.</param>
		//------------------------------------------------------
		static public void RemoveSource(AudioComponent theAudioSource)
		{
			// Remove returns false when the source was already dropped, so a repeated Destroy
			// event does no further release or unload.
			if (theAudioSource != null && mSources.Remove(theAudioSource.GetComponent<AudioSource>()))
			{
				// Skipped when _stopSound already released the reference.
				if (!theAudioSource.WasReleased)
				{
					theAudioSource.SoundResource.Release();
					theAudioSource.WasReleased = true;
				}

				// Only destroy-on-end sounds, such as ambients, are unloaded, and only when no
				// other instance still holds the resource.
				if (theAudioSource != null && theAudioSource.ForceDestroy && theAudioSource.SoundResource.RefCount == 0)
					Gui.ResourceManager.Singleton.UnloadSoundResource(theAudioSource.ResourceId);
			}
		}

		//------------------------------------------------------
		static bool _findSource(AudioSource src, string theId)
		{
			// Matching assumes every registered source has an AudioComponent, as PlaySound gives
			// it.
			AudioComponent comp = src.gameObject.GetComponent<AudioComponent>();
			return (comp.ResourceId == theId);
		}

		//------------------------------------------------------
		/// <summary>
		/// Stop a sound with theId
		/// </summary>
		/// <param name="theId">The identifier.</param>
		static public void StopSound(string theId, bool stopAll = false)
        {
            if (stopAll)
            {
                // FindAll returns a separate list, and _stopSound only destroys objects, so
                // mSources keeps each source until its component's Destroy event removes it.
                List<AudioSource> sourceList = mSources.FindAll(src => _findSource(src, theId));
                if (sourceList != null)
                {
                    foreach (AudioSource source in sourceList)
                        _stopSound(source);
                }
            }
            else
            {
                // Only the first registered source with this id is stopped; with none, Find gives
                // null and _stopSound does nothing.
                AudioSource source = mSources.Find(src => _findSource(src, theId));
                _stopSound(source);
            }
		}

		//------------------------------------------------------
		/// <summary>
		/// Stop a sound
		/// </summary>
		/// <param name="audioSrc">The audio source.</param>
		static public void StopSound(AudioSource audioSrc)
		{
            // A source that is not in mSources is ignored.
            AudioSource source = mSources.Find(src => src == audioSrc);
            _stopSound(source);
		}

		//------------------------------------------------------
		static void _stopSound(AudioSource source)
        {
            if (source != null)
            {
                // The reference is released here at once and WasReleased set, so the later
                // RemoveSource from the Destroy event does not release it a second time.
                AudioComponent comp = source.gameObject.GetComponent<AudioComponent>();
                if (comp != null && !comp.WasReleased)
                {
                    comp.SoundResource.Release();
                    comp.WasReleased = true;
                }

                source.Stop();
                GameObject.Destroy(source.gameObject);
            }
        }

		//------------------------------------------------------
		static void OnAudioComponentEvent(AudioComponent theComponent, AudioComponentEvent theEvent)
		{
			if (theEvent == AudioComponentEvent.Destroy)
			{
				theComponent.Listner -= OnAudioComponentEvent;
				RemoveSource(theComponent);
			}
		}

		//------------------------------------------------------
		static void _OnRadioStatusChanged(Radio.Station station, Radio.StationChanged status)
		{
			// Play or any unlisted status mutes the ambient; Stop and Error lift the radio mute.
			switch (status)
			{
				case Radio.StationChanged.Play:
					MuteAmbientByRadio = true;
					break;
				case Radio.StationChanged.Stop:
					MuteAmbientByRadio = false;
					break;
				case Radio.StationChanged.Error:
					MuteAmbientByRadio = false;
					break;
				default:
					MuteAmbientByRadio = true;
					break;
			}
		}

		static public bool MuteAmbient
		{
			get { return mMuteAmbient; }
			set
			{
				// Only a real change recomputes the ambient state, which may start a fade.
				if (mMuteAmbient != value)
				{
					mMuteAmbient = value;
					_updateAmbientMuteState();
				}
			}
		}
		//-----------------------------------------
		static public bool MuteAmbientByRadio
		{
			get { return mMuteAmbientByRadio; }
			set
			{
				if (mMuteAmbientByRadio != value)
				{
					mMuteAmbientByRadio = value;
					_updateAmbientMuteState();
				}
			}
		}

		//-----------------------------------------
		static public bool isAmbientMute()
		{
			// Either flag alone silences the ambient.
			return (mMuteAmbientByRadio || mMuteAmbient);
		}

		//-----------------------------------------
		static void _fillAmbients()
		{
			_ambientSoundsDesc.Add(AmbientType.Intro,		"Intro_AMB");
			_ambientSoundsDesc.Add(AmbientType.Map,			"Map_AMB");
			_ambientSoundsDesc.Add(AmbientType.Studio,		"Studio_AMB");
			_ambientSoundsDesc.Add(AmbientType.Lab,			"Lab_AMB");
			_ambientSoundsDesc.Add(AmbientType.Tournament,	"Competition_AMB");
			_ambientSoundsDesc.Add(AmbientType.Shop,		"Shop_AMB");
			_ambientSoundsDesc.Add(AmbientType.Boutique,	"Barber_AMB");
			_ambientSoundsDesc.Add(AmbientType.Dzen,		"Dzen_AMB");
			_ambientSoundsDesc.Add(AmbientType.Genetic,		"Genetic_AMB");
			// Club has no sound of its own and reuses the studio loop.
			_ambientSoundsDesc.Add(AmbientType.Club,		"Studio_AMB");
		}
		
		//-----------------------------------------
		static public AudioSource PlayAmbientSound(AmbientType type)
		{
			return PlayAmbientSound(type, true);
		}
		//-----------------------------------------
		static public AudioSource PlayAmbientSound(AmbientType type, bool randomPos)
		{
			AudioSource source = null;

			// Asking for the ambient already playing returns the same source without restarting
			// it.
			if (_playingAmbientType == type && _playingAmbientSound != null)
				return _playingAmbientSound; // Already playing

			string resId = null;
			if (!_ambientSoundsDesc.TryGetValue(type, out resId) || String.IsNullOrEmpty(resId))
			{
				Log.e("Ambient sound not set: " + type);
				return null;
			}

			// The old loop fades out while the new one fades in; the manager stops tracking the
			// old one at once.
			StopAmbient(true);

			// Looped and destroy-on-end, so the resource is unloaded once the last instance goes
			// away.
			_playingAmbientSound = PlaySound(resId, true, true, randomPos, _ambientFadeInTimeout);
			// If the sound could not be loaded, nothing is tracked and the type stays UNDEFINED
			// from StopAmbient.
			if (_playingAmbientSound != null)
			{
				// Overrides the global mute set by PlaySound, so the ambient follows only the
				// ambient flags.
				_playingAmbientSound.mute = isAmbientMute();
				_playingAmbientType = type;
				source = _playingAmbientSound;
			}

			return source;
		}

		//-----------------------------------------
		static public void StopAmbient(bool fade)
		{
			if (_playingAmbientSound == null)
				return;			// Wasn't playing at all
			if (fade)
			{
				// With a fade the component is left to fade the loop out; without a component the
				// source is stopped at once.
				AudioComponent comp = _playingAmbientSound.gameObject.GetComponent<AudioComponent>();
				if (comp != null)
					comp.setFadeOut(_ambientFadeOutTimeout);
                else
                    StopSound(_playingAmbientSound);
			}
			else
                StopSound(_playingAmbientSound);

			// Cleared in both cases, so a fading loop is no longer reached by later mute changes
			// or StopAmbient calls.
			_playingAmbientType = AmbientType.UNDEFINED;
			_playingAmbientSound = null;
		}

		//-----------------------------------------
		static void _updateAmbientMuteState()
		{
			bool mute = isAmbientMute();
			if (_playingAmbientSound != null)
			{
				// With the field's initial value true, the fade branch is the one taken.
				if (_ambientFadeOnMute)
				{
					AudioComponent comp = _playingAmbientSound.gameObject.GetComponent<AudioComponent>();
					if (comp != null)
					{
						// Muting fades the loop out but keeps it tracked as the playing ambient;
						// unmuting first clears AudioSource.mute, which SetMute or
						// PlayAmbientSound may have set, then fades back in.
						if (mute)
							comp.setFadeOut(_ambientFadeOutTimeout, false);
						else
						{
							_playingAmbientSound.mute = mute;
							comp.setFadeIn(_ambientFadeInTimeout);
						}
					}
				}
				else
					_playingAmbientSound.mute = mute;
			}
		}

	}
}
