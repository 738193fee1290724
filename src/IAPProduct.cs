/*
 * Holds an in-app product id, a numeric value and a Unity Purchasing product type. parse turns a
 * JSON response into a list of these, sorted by value.
 */
using QuaroNor;
using QuaroNor.Parse;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class IAPProduct
{
    public string productId;
    public int value;
    public ProductType productType;

    public IAPProduct()
    {

    }

    public IAPProduct(string id, int value, ProductType type = ProductType.Consumable)
    {
        this.productId = id;
        this.productType = type;
        this.value = value;
    }

    internal static List<IAPProduct> parse(string jsonData)
    {
        IAPProductResponse response = JsonReader.Deserialize<IAPProductResponse>(jsonData);
        // Sorts ascending by value so lower values come first. List.Sort is unstable, so products
        // with equal values may swap order.
        response.result.Sort((a, b) => a.value.CompareTo(b.value));
        foreach (IAPProduct item in response.result)
        {
            Utils.Log("IAPProduct", "id=" + item.productId + " value=" + item.value + " type=" + item.productType);
        }
        return response.result;
    }
}
