/*
 * A command that, when applied, moves a symbol's current frame by a fixed count, and that
 * serializes itself as a jump element with that count in its length attribute.
 */
using System.Xml;

namespace Animations
{
    public class CommandJump : ICommand
    {
        public CommandJump( int length )
        {
            Length = length;
        }

        public CommandJump( XmlReader xml )
        {
            Length = 0;
        }

        public int Length { get; set; }

        public override void ApplyTo( Symbol symbol )
        {
            // The jump is relative to the current frame: with Length 3 on frame 10 the symbol goes
            // to frame 13, and a negative Length moves it back.
            symbol.CurrentFrame += Length;
        }

        public override string ToString()
        {
            return "<JUMP=" + Length + ">";
        }

        public override void SerializeTo( XmlWriter xml )
        {
            xml.WriteStartElement( "jump" );
            xml.WriteAttributeString( "length", Length.ToString() );
            xml.WriteEndElement();
        }
    }
}
