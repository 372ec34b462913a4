/*
 * An IntConfig whose Value is an amount, tagged with a currency Type string.
 */
using System;

[Serializable]
public class CurrencyConfig : IntConfig
{
    public string Type;
}
