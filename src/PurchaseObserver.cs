using UnityEngine.Purchasing;

/// <summary>
/// Receives the purchase events that PurchaseListener fans out.
/// </summary>
public interface PurchaseObserver
{
    void onPurchaseSuccess(string productId);
    void onPurchaseFailure(Product product, PurchaseFailureReason reason);
    void onProductInited();
}
