/*
 * Attribute that records a Type, given at construction, in propType.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute 
{
    public Type propType;
    public BitMaskAttribute(Type aType)
    {
        propType = aType;
    }
}
