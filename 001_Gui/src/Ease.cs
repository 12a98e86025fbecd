/*
 * Exponential ease mapping t=0 to 0 and t=1 to 1, for nonzero a.
 */
using UnityEngine;

public static class Ease
{
	public static float Exponential(float a, float t)
	{
		return (Mathf.Exp(a * t) - 1.0f) / (Mathf.Exp(a) - 1.0f);
	}
}
