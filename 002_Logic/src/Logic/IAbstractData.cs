/*
 * Contract for data objects with an integer id that parse themselves from a loosely typed object
 * under three flags.
 */
namespace Logic
{
    public interface IAbstractData
    {
        int getId();
        bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown);
    }
}
