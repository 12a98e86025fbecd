using Logic;

namespace Tablets.Billing.Apple
{
    /// <summary>
    /// A product of the App Store as the store plugin lists it.
    /// </summary>
    [DataModel]
    public class ProductModel
    {
        [DataModelProperty(0)]
        public string productIdentifier;
        [DataModelProperty(0)]
        public string title;
        [DataModelProperty(0)]
        public string description;
        [DataModelProperty(0)]
        public double price;
        [DataModelProperty(0)]
        public string currency;
        [DataModelProperty(0)]
        public string formattedPrice;
    }
}
