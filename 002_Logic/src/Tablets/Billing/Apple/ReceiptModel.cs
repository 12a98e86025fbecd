using LitJson;

namespace Tablets.Billing.Apple
{
    /// <summary>
    /// The purchase a receipt is for, read from the receipt's JSON.
    /// </summary>
    public class ReceiptModel
    {
        public string transaction_id;
        public string product_id;

        public ReceiptModel(string receipt)
        {
            JsonData data = JsonExtention.getJsonData(receipt);
            transaction_id = JsonExtention.getObject<string>(data, "transaction_id");
            product_id = JsonExtention.getObject<string>(data, "product_id");
        }
    }
}
