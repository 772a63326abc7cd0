// Stand-in for Unity IAP's ProductMetadata (UnityEngine.Purchasing): a store product's price and currency.
// No store runs here (see IAPManager), so none is made but by a caller.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(string isoCurrencyCode, decimal localizedPrice)
        {
            this.isoCurrencyCode = isoCurrencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }
}
