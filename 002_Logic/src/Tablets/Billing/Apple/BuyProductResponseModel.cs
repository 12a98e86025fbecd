using Logic;

namespace Tablets.Billing.Apple
{
    /// <summary>
    /// Answer of the store plugin to a purchase: the receipt when success is true, else the error.
    /// </summary>
    [DataModel]
    public class BuyProductResponseModel
    {
        [DataModelProperty(0)]
        public bool success;
        [DataModelProperty(0)]
        public string error;
        [DataModelProperty(0)]
        public string receipt;
    }
}
