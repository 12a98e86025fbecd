/*
 * Packs a texture type and a per-type local id into a single int. The global id is type ×
 * 100,000,000 + local id.
 */
using Graphics;
using UnityEngine;

[ThreadSafe]
public class ImagesDB
{
    private const int TEXTURE_TYPE_POOL_SIZE = 100 * 1000 * 1000;

    public enum TextureType
    {
        Animation = 0,
        Gui = 1,
        RenderTarget = 2,
        Vector = 3,
        BatchedRender = 4,
        Geometry2D = 5,
        AtlasRegion = 6,
        MISCELLANEOUS = 7
    };

    /// <summary>
    /// Local ids of the miscellaneous images: WHITE is the plain white image.
    /// </summary>
    public static class MiscText
    {
        public const int WHITE = 0;
    }

    public ImagesDB()
    {
    }
    #region Public static methods
    [ThreadSafe]
    public static TextureType GetTextureType(int textureId)
    {
        // Integer division recovers the type; for example, 300000005 gives 3, which is Vector.
        return (TextureType)(textureId / TEXTURE_TYPE_POOL_SIZE);
    }

    [ThreadSafe]
    public static int GetGlobalImageId(TextureType textureType, int localId)
    {
        return TEXTURE_TYPE_POOL_SIZE * (int)textureType + localId;
    }

    [ThreadSafe]
    public static int GetLocalImageId(TextureType textureType, int globalId)
    {
        // The textureType argument is ignored, and the remainder alone gives the local id:
        // 300000005 gives 5.
        return globalId % TEXTURE_TYPE_POOL_SIZE;
    }
    #endregion

}
