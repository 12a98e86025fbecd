using System.Xml;

namespace Common
{
    public static class XmlAttributes
    {
        /// <summary>
        /// Hands every attribute of the reader's current element to target.SetAttribute and leaves
        /// the reader on the element. Attributes the target does not know are skipped.
        /// </summary>
        public static void ReadAttributes(XmlReader reader, IAttributes target)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    target.SetAttribute(reader.Name, reader.Value);
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
        }
    }
}
