/*
 * Defines Order, a check string with its signature string, and InventoryResponse, which pairs a
 * status code with a list of those orders.
 */
using System.Collections.Generic;
using Logic;

namespace Tablets.Billing.GooglePlay
{
    [DataModel]
    public class Order
    {
        [DataModelProperty(0)]
        public string check;
        [DataModelProperty(1)]
        public string signature;
    }

    [DataModel]
    public class InventoryResponse
    {
        [DataModelProperty(0)]
        public int statusCode;
        [DataModelProperty(1)]
        public List<Order> orders;
    }
}
