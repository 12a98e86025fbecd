/*
 * Pairs a status code with a single Order, indexed 0 and 1 for the data model.
 */
using Logic;

namespace Tablets.Billing.GooglePlay
{
    [DataModel]
    public class PurchaseResponse
    {
        [DataModelProperty(0)]
        public int statusCode;
        [DataModelProperty(1)]
        public Order order;
    }
}
