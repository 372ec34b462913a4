/*
 * Holds a single offer expiration time as a public field.
 */
using System;
using UnityEngine;

public class ProductOfferModel
{
    public DateTime Expiration;
}
