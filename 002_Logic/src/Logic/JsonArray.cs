/*
 * A LitJson data node whose type is set to array when it is constructed.
 */
using LitJson;

namespace Logic
{
    public sealed class JsonArray : JsonData
    {
        public JsonArray()
        {
            SetJsonType(JsonType.Array);
        }
    }
}
