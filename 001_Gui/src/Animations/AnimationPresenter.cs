/*
 * Static registry that pairs each CAnimation with a holder for its debug GameObject. Because of
 * the Conditional attribute, calls to Add, Remove and Present are dropped unless ENABLE_PRESENTER
 * is defined. Present destroys every animation's previous tree. When showAnimationTrees is set, it
 * rebuilds each tree under a shared "Animations" root and unloads unused assets on the first call
 * and every 100th call after. Otherwise it clears each holder.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Animations
{
	public class AnimationPresenter
	{
		public AnimationPresenter()
		{
		}
			
		/// <summary>
		/// Present replaces go through this holder while it iterates the dictionary. Assigning
		/// animations[key] inside that foreach would change the dictionary and make the enumerator
		/// throw.
		/// </summary>
		private class GameObjectHolder
		{
			public GameObject go;
		}
		
		private static Dictionary<CAnimation, GameObjectHolder> animations = new Dictionary<CAnimation, GameObjectHolder>();
		private static GameObject root = null;
		private static int frameId = 0;
		
		[System.Diagnostics.Conditional("ENABLE_PRESENTER")]
		public static void Add(CAnimation animation)
		{
			if (animation != null && !animations.ContainsKey(animation))
			{
				animations[animation] = new GameObjectHolder();
			}
		}
		
		[System.Diagnostics.Conditional("ENABLE_PRESENTER")]
		public static void Remove(CAnimation animation)
		{
			if (animation != null && animations.ContainsKey(animation))
			{
 				var go = animations[animation].go;
 				animations.Remove(animation);
				GameObject.DestroyImmediate(go);
			}
		}
		
		[System.Diagnostics.Conditional("ENABLE_PRESENTER")]
		public static void Present()
		{
			InitRoot();
			foreach (var animPair in animations)
			{
				GameObject.Destroy (animPair.Value.go);
				if (GameCore.Instance.showAnimationTrees)
				{
					animPair.Value.go = animPair.Key.BuildDebugTree();
		        	animPair.Value.go.transform.parent = AnimationPresenter.root.transform;
				}
				else
				{
					animPair.Value.go = null;
				}
			}
		   	 
			if (GameCore.Instance.showAnimationTrees)
			{
				if (frameId % 100 == 0)
				{
					Resources.UnloadUnusedAssets();
				}
				frameId++;
			}
		}
			
		private static void InitRoot()
  		{
			if (root == null)
			{
				root = new GameObject("Animations");
			}
  		}
	}
}
