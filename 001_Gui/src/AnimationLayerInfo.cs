/*
 * A Unity component whose public fields describe one animation layer's settings.
 */
using UnityEngine;

public class AnimationLayerInfo : MonoBehaviour
{
	public int Position;
	public int Length;
	public bool IsMask;
	public Animations.BlendMode BlendMode;
	public string Transform;
	public string ColorTransform;
}
