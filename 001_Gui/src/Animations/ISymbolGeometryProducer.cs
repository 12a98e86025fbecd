/*
 * Abstract contract: Prepare takes a parent symbol and three transforms, and ProduceGeometry fills
 * vertex and texture-coordinate lists and returns an int.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Animations
{
    public abstract class ISymbolGeometryProducer
    {
        public abstract void Prepare(Symbol parent, ref Matrix2D transformBeforeParent, ref Matrix2D parentTransform, ref Matrix2D localLayerAndUserTransform);
        public abstract int ProduceGeometry(List<Vector2> vertices, List<Vector2> textures);
        public abstract ITextureRect Texture { get; }
    }
}
