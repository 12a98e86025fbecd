/*
 * Declares an internal condition enum, plus delegates that write an object through a JsonWriter or
 * create a JsonData instance.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
    public delegate JsonData WrapperFactory();
}
