/*
 * Maps each purchasable enum value to a store product identifier and builds the consumable product
 * list from those identifiers. GetIAPList walks every enum value except NONE through GetIAP. The
 * list therefore follows the enum's declared order, not the order of GetIAP's if-chain.
 */
using System;
using System.Collections.Generic;

public static class IAPManager
{
    public enum IAP
    {
        NONE,
        SMALL_CHEST_CRYSTAL,
        MEDIUM_CHEST_CRYSTAL,
        LARGE_CHEST_CRYSTAL,
        HUGE_CHEST_CRYSTAL,
        MASSIVE_CHEST_CRYSTAL,
        ALLY_7_DAYS,
        ALLY_28_DAYS,
        ALLY_INFINITE,
        ENORMOUS_CHEST_CRYSTAL,
    }

    public static List<StoreProduct> GetIAPList()
    {
        List<StoreProduct> returnValue = new List<StoreProduct>();

        // Enum.GetValues returns members sorted by underlying value, which here is declaration
        // order, so ENORMOUS_CHEST_CRYSTAL comes last in the list.
        IAP[] values = (IAP[])Enum.GetValues(typeof(IAP));

        foreach(IAP value in values)
        {
            if(value != IAP.NONE)
            {
                // Every product is registered as CONSUMABLE, the ally entries included.
                returnValue.Add(new StoreProduct(GetIAP(value), StoreProductType.CONSUMABLE));
            }
        }

        return returnValue;
    }

    public static string GetIAP(IAP type)
    {
        // NONE has no branch and yields string.Empty; a new enum member needs its own branch here,
        // or GetIAPList registers it with an empty identifier.
        string returnValue = string.Empty;

        if(type == IAP.SMALL_CHEST_CRYSTAL)
        {
            returnValue = "com.renrorel.velrira.crystals1";
        } else if(type == IAP.MEDIUM_CHEST_CRYSTAL)
        {
            returnValue = "com.renrorel.velrira.crystals2";
        } else if(type == IAP.LARGE_CHEST_CRYSTAL)
        {
            returnValue = "com.renrorel.velrira.crystals3";
        } else if(type == IAP.HUGE_CHEST_CRYSTAL)
        {
            returnValue = "com.renrorel.velrira.crystals4";
        } else if(type == IAP.MASSIVE_CHEST_CRYSTAL)
        {
            returnValue = "com.renrorel.velrira.crystals5";
        }else if(type == IAP.ENORMOUS_CHEST_CRYSTAL)
        {
            returnValue = "com.renrorel.velrira.crystals6";
        } else if(type == IAP.ALLY_7_DAYS)
        {
            returnValue = "com.renrorel.velrira.ally1";
        } else if(type == IAP.ALLY_28_DAYS)
        {
            returnValue = "com.renrorel.velrira.ally2";
        } else if(type == IAP.ALLY_INFINITE)
        {
            returnValue = "com.renrorel.velrira.ally999";
        }

        return returnValue;
    }
}
