/*
 * Plain vertex record for 2D drawing: position x, y, depth z, a color and one texture coordinate
 * pair u0, v0. The four constructors and the four Set overloads take the same argument lists and
 * assign every field, so a vertex can be built fresh or refilled in place. Overloads without UVs
 * set u0 and v0 to 0.
 */
using UnityEngine;
using Geom2d;

namespace Graphics
{
    public struct Vertex6
    {
        public float x, y, z;
        public Color color;
        public float u0, v0;

        /// <summary>
        /// Only x and y are taken from thePos; depth comes separately from theZ.
        /// </summary>
        public Vertex6(Vector thePos, float theZ, Color theColor, float theU0, float theV0)
        {
            x = thePos.x;
            y = thePos.y;
            z = theZ;
            color = theColor;
            u0 = theU0;
            v0 = theV0;
        }

        public Vertex6(Vector thePos, float theZ, Color theColor)
        {
            x = thePos.x;
            y = thePos.y;
            z = theZ;
            color = theColor;
            u0 = 0.0f;
            v0 = 0.0f;
        }

        public Vertex6(float theX, float theY, float theZ, Color theColor, float theU0, float theV0)
        {
            x = theX;
            y = theY;
            z = theZ;
            color = theColor;
            u0 = theU0;
            v0 = theV0;
        }

        public Vertex6(float theX, float theY, float theZ, Color theColor)
        {
            x = theX;
            y = theY;
            z = theZ;
            color = theColor;
            u0 = 0.0f;
            v0 = 0.0f;
        }

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Because Vertex6 is a struct, Set changes the stored vertex only when called on a
        /// variable or array element. Called on a copy, such as a List indexer result, it updates
        /// only that copy.
        /// </summary>
        public void Set(Vector thePos, float theZ, Color theColor, float theU0, float theV0)
        {
            x = thePos.x;
            y = thePos.y;
            z = theZ;
            color = theColor;
            u0 = theU0;
            v0 = theV0;
        }

        public void Set(Vector thePos, float theZ, Color theColor)
        {
            x = thePos.x;
            y = thePos.y;
            z = theZ;
            color = theColor;
            u0 = 0.0f;
            v0 = 0.0f;
        }

        public void Set(float theX, float theY, float theZ, Color theColor, float theU0, float theV0)
        {
            x = theX;
            y = theY;
            z = theZ;
            color = theColor;
            u0 = theU0;
            v0 = theV0;
        }

        public void Set(float theX, float theY, float theZ, Color theColor)
        {
            x = theX;
            y = theY;
            z = theZ;
            color = theColor;
            u0 = 0.0f;
            v0 = 0.0f;
        }
    }
}
