/*
 * Static broadcast hub for in-app purchase events. Observers register here, and each notify method
 * calls the matching callback on every registered observer in the order they registered. The list
 * is shared across the whole process, so a component has to unregister when it goes away or it
 * will keep receiving calls.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class PurchaseListener
{
    static List<PurchaseObserver> observers = new List<PurchaseObserver>();

    public static void register(PurchaseObserver observer)
    {
        // The IndexOf check keeps each observer in the list at most once, so registering twice
        // does not produce double callbacks.
        if (observers.IndexOf(observer) < 0)
        {
            observers.Add(observer);
        }
    }

    public static void unregister(PurchaseObserver observer)
    {
        observers.Remove(observer);
    }

    public static void unregisterAll()
    {
        observers.Clear();
    }

    public static void notifyOnPurchaseSuccess(string productId)
    {
        foreach(PurchaseObserver observer in observers)
        {
            observer.onPurchaseSuccess(productId);
        }
    }

    public static void notifyOnPurchaseFailure(Product product, PurchaseFailureReason reason)
    {
        foreach(PurchaseObserver observer in observers)
        {
            observer.onPurchaseFailure(product,reason);
        }
    }

    public static void notifyOnProductInited()
    {
        UnityEngine.Debug.Log("PurchaseListener.notifyOnProductInited");
        foreach(PurchaseObserver observer in observers)
        {
            observer.onProductInited();
        }
    }
}
