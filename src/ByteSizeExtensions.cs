/*
 * Formats a byte count in a chosen unit by dividing by 1024 to the power of the unit's index,
 * showing two decimals, then appending the unit name plus s, so 1536 in KB gives 1.50KBs.
 */
using System;
using UnityEngine;

public static class ByteSizeExtensions
{
    private const string STRING_FORMAT = "0.00";

    public enum SizeUnits
    {
        Byte, KB, MB, GB, TB, PB, EB, ZB, YB
    }

    public static string ToSize(this long value, SizeUnits unit)
    {
        return $"{(value / Math.Pow(1024, (long)unit)).ToString(STRING_FORMAT)}{unit}s";
    }

    public static string ToSize(this ulong value, SizeUnits unit)
    {
        return ToSize((long)value, unit);
    }
}
