/*
 * Binds a single boolean configuration flag, cars, from data.
 */
namespace Logic
{
    public class ConfigData : AbstractData
    {
        [PropertyBinder]
        public bool cars;
    }
}
