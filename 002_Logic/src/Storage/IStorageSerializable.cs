/*
 * Per-property storage hook: each method handles one reflected property of obj against a folder
 * and reports the outcome as a bool.
 */
using System.Reflection;
namespace Storage
{
    public interface IStorageSerializable
    {
        bool serialize(PropertyInfo propInfo, CStorageFolder folder, object obj);
        bool deserialize(PropertyInfo propInfo, CStorageFolder folder, object obj);
    }
}
