/*
 * Wraps a list of ConsumingResponse entries under data-model index 0.
 */
using System.Collections.Generic;
using Logic;

namespace Tablets.Billing.GooglePlay
{
    [DataModel]
    public class ConsumingArrayResponse
    {
        [DataModelProperty(0)]
        public List<ConsumingResponse> responses;
    }
}
