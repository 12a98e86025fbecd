/*
 * Holds one shared static TweenManager and advances it by the delta time passed to Tick.
 */
using UnityEngine;

namespace Animations {
public class TweenManagerAccessor
{
	private static TweenEngine.TweenManager tweenManager = new TweenEngine.TweenManager();
	
	public TweenManagerAccessor() {}
	
	public static TweenEngine.TweenManager Manager() 
	{
		return tweenManager;
	}
	
	public static void Tick(float dTime) 
	{
		tweenManager.Update(dTime); 
	}
}
}
