#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

/// <summary>
/// Tracks whether the Editor is in play mode.
/// Maybe could be useful in some things.
/// </summary>
public class PlayModeNotifier {
	static bool inPlayMode = false;

#if UNITY_EDITOR
	[InitializeOnLoadMethod]
#endif
	public static void Init()
	{
#if UNITY_EDITOR
#if UNITY_EDITOR_WIN
		// Pausing is "wonky" ...
		EditorApplication.pauseStateChanged += delegate(PauseState option) {
			if( option == PauseState.Paused ){
				inPlayMode = false;
			}
		};
#endif
		EditorApplication.playModeStateChanged += delegate(PlayModeStateChange option) {	
			if( option == PlayModeStateChange.EnteredPlayMode ){
				inPlayMode = true;
			} 
			if ( option == PlayModeStateChange.ExitingPlayMode || !EditorApplication.isPlaying ) {
				inPlayMode = false;
			}
		};
#endif
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="T:PlayModeNotifier"/> is playing.
	/// </summary>
	/// <value><c>true</c> if is playing; otherwise, <c>false</c>.</value>
	public static bool IsPlaying
	{
		get {
			return inPlayMode;
		}
	}
}
