// Stand-in for the game's wrapper of Unity IAP (IAPManager, a MonoBehaviour singleton kept across scenes).
// There is no store: it is never ready (CheckIfReady false, no product metadata) and every purchase answers
// unpaid (PurchErr). Only a test's own call, CompletePurchaseForTest, makes a purchase succeed; it then does
// what the real purchase handler did before telling the game: for no-ads it sets PlayerPrefs "ads_removed" to
// 1 and raises NoAdsPurch.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour
{
    public delegate void PurchaseEvent();

    public const string PRODUCT_NO_ADS = "no_ads";
    public const string PRODUCT_NINJA_PACK = "ninja_pack";

    public static IAPManager Instance { get; private set; }

    public static PurchaseEvent NoAdsPurch;
    public static PurchaseEvent NinjaPackPurch;
    public static PurchaseEvent PurchErr;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public static bool CheckIfReady() => false;

    // The store's data for the product; none, as the store never initializes.
    public ProductMetadata GetProductMetaData(string productId) => null;

    public void BuyNoAdds() => PurchErr?.Invoke();

    public void BuyNinjaPack() => PurchErr?.Invoke();

    // For tests: the store reports that the product was paid for.
    public void CompletePurchaseForTest(string productId)
    {
        switch (productId)
        {
            case PRODUCT_NO_ADS:
                PlayerPrefs.SetInt("ads_removed", 1);
                NoAdsPurch?.Invoke();
                break;
            default:
                throw new ArgumentException($"No such product: {productId}", nameof(productId));
        }
    }
}
