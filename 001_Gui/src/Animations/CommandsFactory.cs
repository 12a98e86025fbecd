/*
 * Reads forward through an XML stream to the first element and builds a command from its name:
 * jump, action or rt_delegate. An element with any other name, or reaching the end of the stream
 * without finding an element, gives null.
 */
using System.Collections.Generic;
using System.Xml;

namespace Animations
{
    public class CommandsFactory
    {
        public CommandsFactory()
        {
        }

        public static ICommand LoadCommand(XmlReader xml)
        {
            // Nodes that are not elements are skipped, but only the first element decides the
            // result, and that element is the reader's current node when its command's constructor
            // receives it.
            while (xml.Read()) {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                switch( xml.Name ) {
                    case "jump": return new CommandJump( xml );

                    case "action":
                    return new CommandScript(xml);

                    case "rt_delegate":
                        return new CommandRTDelegate(xml);

                    default:
                        return null;
                }
            }

            return null;
        }

        static Dictionary<string, int> xm;
    }
}
