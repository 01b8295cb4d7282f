/*
 * Compares two floats as equal when their difference is strictly below a caller-given tolerance.
 */
using UnityEngine;

public static class MathfExtensions
{
    public static bool Approximately(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) < tolerance;
    }
}
