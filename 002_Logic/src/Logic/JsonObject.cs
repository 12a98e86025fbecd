/*
 * A LitJson data node whose type is set to object when it is constructed.
 */
using LitJson;

namespace Logic
{
    public sealed class JsonObject : JsonData
    {
        public JsonObject()
        {
            SetJsonType(JsonType.Object);
        }
    }
}
