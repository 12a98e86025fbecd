using System.Collections.Generic;
using Logic;

namespace Tablets.Billing.Apple
{
    /// <summary>
    /// Answer of the store plugin to a product list request; error is set when success is false.
    /// </summary>
    [DataModel]
    public class ProductListResponseModel
    {
        [DataModelProperty(0)]
        public bool success;
        [DataModelProperty(0)]
        public string error;
        [DataModelProperty(0)]
        public List<ProductModel> validProducts;
    }
}
