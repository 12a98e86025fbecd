/*
 * A placeholder provider with no texture: it is invalid, has zero size and format 0, and reports
 * itself loaded. A single shared Instance serves wherever a provider object is needed but none
 * exists.
 */
using UnityEngine;

public class VoidTextureProvider : ITextureProvider
{
    public static VoidTextureProvider Instance = new VoidTextureProvider();
    #region implementation of ITextureProvider

    public override Texture             Texture                 { get { return null; } }
    public override bool                IsValid                 { get { return false; } }
    /// <summary>
    /// Reports loaded, so code waiting for a load treats it as finished.
    /// </summary>
    public override bool                IsLoaded                { get { return true;} }
    public override void                Unload()                {  }
    public override int                 Width                   { get {  return 0; } }
    public override int                 Height                  { get {  return 0; } }
    public override string              Name                    { get {  return "void"; } }
    public override bool                IsRenderTarget          { get { return false; } }
    public override int                 Format                  { get { return 0; } }
    public override System.IntPtr       GetNativeTexturePtr()   { return System.IntPtr.Zero; }
    public override bool                CanMerge(ITextureProvider tex)
    {
        // Never merges, so it is never batched with any other provider, itself included.
        return false;
    }
    #endregion
}
