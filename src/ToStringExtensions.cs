/*
 * Formats numbers as short figures with k, m or b suffixes, optionally prefixed with a dollar
 * sign, or as whole currency amounts. The int and uint overloads convert to float and reuse the
 * float versions, except ToStringC, where float and uint convert to int.
 */
using UnityEngine;

public static class ToStringExtensions
{
    const string CurrencySymbol = "$";

    public static string ToStringSI(this float input)
    {
        // Thresholds are checked from largest to smallest. For example, 1,234,567 becomes
        // 1.234567, which "0.##" formats as 1.23 followed by m, while 999 gets no suffix.
        if(input >= 1000000000) //Billions
        {
            return (input / 1000000000f).ToStringLoc("0.##") + "b";
        }

        if(input >= 1000000) //Millions
        {
            return (input / 1000000f).ToStringLoc("0.##") + "m";
        }

        if(input >= 1000) //Thousands
        {
            return (input / 1000f).ToStringLoc("0.##") + "k";
        }

        return input.ToStringLoc("0.##");
    }

    public static string ToStringSI(this int input)
    {
        return ((float)input).ToStringSI();
    }

    public static string ToStringSI(this uint input)
    {
        return ((float)input).ToStringSI();
    }

    public static string ToStringSIC(this float input)
    {
        return CurrencySymbol + input.ToStringSI();
    }

    public static string ToStringSIC(this int input)
    {
        return ((float)input).ToStringSIC();
    }

    public static string ToStringSIC(this uint input)
    {
        return ((float)input).ToStringSIC();
    }

    public static string ToStringC(this int input)
    {
        return CurrencySymbol + input.ToStringLoc("N0");
    }

    public static string ToStringC(this float input)
    {
        // The cast truncates toward zero, so 9.99 is formatted as 9.
        return ((int)input).ToStringC();
    }

    public static string ToStringC(this uint input)
    {
        return ((int)input).ToStringC();
    }
}
