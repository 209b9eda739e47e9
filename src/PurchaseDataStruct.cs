/*
 * A serializable record of a product id and a purchase time.
 */
using System;

[Serializable]
public class PurchaseDataStruct
{
    public string productId;
    public long purchaseTime;
}
