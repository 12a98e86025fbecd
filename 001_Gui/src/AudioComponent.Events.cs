using System;
using Logic;
using UnityEngine;

/// <summary>
/// Kind of lifecycle change passed to AudioComponentListener.
/// </summary>
public enum AudioComponentEvent
{
	Create,			// Component created
	Destroy			// Component destroyed
}
/// <summary>
/// Delegate that is called every time audio component event is occured.
/// </summary>
/// <param name="theComponent">Newly created audio component</param>
/// <param name="theEvent">Event itself</param>
public delegate void AudioComponentListener(AudioComponent theComponent, AudioComponentEvent theEvent);
