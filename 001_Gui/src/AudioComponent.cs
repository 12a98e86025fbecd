/*
 * A Unity component that keeps volume settings for the AudioSource on its GameObject and fades
 * that source in or out. Its listener is notified on Awake and OnDestroy when an AudioSource is
 * present. setFadeIn or setFadeOut arms a fade. Each FixedUpdate then moves the source volume
 * linearly over the timeout. A finished fade-out either stops the sound through SoundManager or
 * mutes it at full volume.
 */
using System;
using UnityEngine;

public class AudioComponent : MonoBehaviour
{
	
	public AudioComponent()
	{
	}
	public float BaseVolume
	{
		get
		{
			return this.mBaseVolume;
		}
		set
		{
			this.mBaseVolume = Math.Max(Math.Min(1f, value), 0f);
		}
	}

	public float UserVolume
	{
		get
		{
			return this.mUserVolume;
		}
		set
		{
			this.mUserVolume = Math.Max(Math.Min(1f, value), 0f);
		}
	}

	public float Volume
	{
		get
		{
			// The effective volume is the product of the two clamped factors, so base 0.5 and user
			// 0.8 give 0.4.
			return this.mUserVolume * this.mBaseVolume;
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

	public string ResourceId
	{
		get
		{
			return this.mResourceId;
		}
		set
		{
			this.mResourceId = value;
		}
	}

	public AudioComponentListener Listner
	{
		get
		{
			return this.mListener;
		}
		set
		{
			this.mListener = value;
		}
	}

	private void Awake()
	{
		if (base.GetComponent<AudioSource>() != null && this.mListener != null)
		{
			this.mListener(this, AudioComponentEvent.Create);
		}
	}

	private void OnDestroy()
	{
		if (base.GetComponent<AudioSource>() != null && this.mListener != null)
		{
			this.mListener(this, AudioComponentEvent.Destroy);
		}
		if (this.mAutoUpload)
		{
			global::Log.e("FIX ME!");
		}
	}

	public void setFadeIn(float timeout)
	{
		// A timeout of zero or less starts no fade and leaves the volume alone. A positive timeout
		// first sets the source to silence.
		this._fadeOut = false;
		this._fadeTimeout = timeout;
		this._lastFadeTime = 0f;
		this._fadeIn = (this._fadeTimeout > 0f);
		if (this._fadeIn)
		{
			AudioSource component = base.gameObject.GetComponent<AudioSource>();
			if (component == null)
			{
				return;
			}
			component.volume = 0f;
		}
	}

	public void setFadeOut(float timeout, bool fadeOutDestroy = true)
	{
		this._fadeIn = false;
		this._fadeTimeout = timeout;
		this._lastFadeTime = 0f;
		this._fadeOut = (this._fadeTimeout > 0f);
		this._fadeOutDestroy = fadeOutDestroy;
		if (this._fadeOut)
		{
			AudioSource audioSource = base.gameObject.GetComponent<AudioSource>();
			if (audioSource == null)
			{
				return;
			}
		}
	}

	public void FixedUpdate()
	{
		if (this._fadeIn || this._fadeOut)
		{
			this._fade();
		}
	}

	private void _fade()
	{
		// Called from FixedUpdate, Time.deltaTime returns the fixed time step.
		float deltaTime = Time.deltaTime;
		AudioSource audio = base.gameObject.GetComponent<AudioSource>();
		if (audio == null)
		{
			return;
		}
		this._lastFadeTime += deltaTime;
		if (this._fadeIn)
		{
			if (this._lastFadeTime > this._fadeTimeout)
			{
				this._lastFadeTime = 0f;
				this._fadeIn = false;
				audio.volume = this.Volume;
			}
			else
			{
				// Linear ramp: with Volume 0.8 and a timeout of 2, the volume is 0.2 after 0.5
				// seconds.
				audio.volume = this.Volume * (this._lastFadeTime / this._fadeTimeout);
			}
		}
		if (this._fadeOut)
		{
			if (this._lastFadeTime > this._fadeTimeout)
			{
				this._lastFadeTime = 0f;
				this._fadeOut = false;
				if (this._fadeOutDestroy)
				{
					audio.volume = 0f;
					Audio.SoundManager.StopSound(audio);
				}
				else
				{
					// Without destroy, the source is muted but its volume is restored, so unmuting
					// plays at full Volume again.
					audio.volume = this.Volume;
					audio.mute = true;
				}
			}
			else
			{
				audio.volume = this.Volume * (1f - this._lastFadeTime / this._fadeTimeout);
			}
		}
	}

	protected string mResourceId = string.Empty;

	protected bool mAutoUpload;

	protected float mBaseVolume = 1f;

	protected float mUserVolume = 1f;

	protected AudioComponentListener mListener;

	public bool WasReleased;

	public bool ForceDestroy;

	public Audio.Sound SoundResource;

	private bool _fadeIn;

	private bool _fadeOut;

	private bool _fadeOutDestroy = true;

	private float _fadeTimeout;

	private float _lastFadeTime;
}
