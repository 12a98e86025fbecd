/*
 * Contract for objects that expose an unsigned 32-bit identifier through getUid.
 */
namespace Storage
{
    public interface IUid
    {
        uint getUid();
    }
}
