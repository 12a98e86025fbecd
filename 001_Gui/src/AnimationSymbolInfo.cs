/*
 * A Unity component made only of public fields: a frame number, a texture id, X and Y scale, and
 * several transform and bounds values kept as strings.
 */
using UnityEngine;
using Animations;

public class AnimationSymbolInfo : MonoBehaviour 
{
    public int CurrentFrame = 0;
    public string Transform;
    public string ColorTransform;
    public string FullTransform;
    public int TextureId = 0;
    public float ScaleX = 0;
    public float ScaleY = 0;
    public string LocalBounds;
    public string GlobalBounds;
    
    public string TransformModifier;
}
