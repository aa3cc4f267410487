/*
 * Zero tests for doubles: IsNotZero is true only for values strictly above or below zero, so NaN
 * and -0.0 both count as zero.
 */
namespace System;

public static class SystemExtensions
{
    public static bool IsNotZero(this double value)
    {
        return value > 0 || value < 0;
    }

    public static bool IsZero(this double value)
    {
        return !IsNotZero(value);
    }
}
