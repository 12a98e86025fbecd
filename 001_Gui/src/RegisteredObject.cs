/// <summary>
/// Common base of the long-lived engine objects (widgets, animations, caches). It holds no state
/// of its own.
/// </summary>
public abstract class RegisteredObject
{
    protected static bool IsNull(object obj)
    {
        return obj == null;
    }
}
