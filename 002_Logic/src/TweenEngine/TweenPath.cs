/*
 * Contract for computing an interpolated value at parameter t from an array of points.
 */
using UnityEngine;
namespace TweenEngine
{
    public interface TweenPath
    {
        float Compute(float t, float[] points, int pointsCnt);
    }
}
