/*
 * Marks fields with a PropertyAttribute that carries no data or options.
 */
using UnityEngine;
using ZenvaRex;

public class CurrencyAttribute : PropertyAttribute
{
    public CurrencyAttribute()
    {

    }
}
