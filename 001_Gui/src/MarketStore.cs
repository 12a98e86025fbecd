/// <summary>
/// The in-app products of the store.
/// </summary>
public class MarketStore
{
    /// <summary>
    /// An in-app product, known to the store by its id.
    /// </summary>
    public class InAppInfo
    {
        public string inappID;
    }
}
