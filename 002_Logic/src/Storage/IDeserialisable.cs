/*
 * Contract for objects that read and write themselves through a CStorageFolder, with optional
 * extra parameters.
 */
namespace Storage
{
    public interface IDeserialisable
    {
        void Deserialize(CStorageFolder from, params object[] parameters);
        void Serialize(CStorageFolder to, params object[] parameters);
    }
}
