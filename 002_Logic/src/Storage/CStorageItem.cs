namespace Storage
{
    /// <summary>
    /// A named value of a storage tree loaded from XML (an attribute or a leaf element).
    /// </summary>
    public class CStorageItem
    {
        public CStorageItem()
        {
        }

        public CStorageItem(string name, string value)
        {
            Name = name;
            _value = value;
        }

        public string Name { get; set; }

        public string asString()
        {
            return _value;
        }

        public long asInt64()
        {
            return long.Parse(_value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string _value;
    }
}
