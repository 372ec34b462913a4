/*
 * Serializable wrapper for one integer setting; CurrencyConfig extends it.
 */
using System;

[Serializable]
public class IntConfig
{
    public int Value;
}
