/*
 * Runs a callback given in code on a symbol each time the command is applied, and detaches the
 * command at the current frame once the callback returns true. Built from XML it has no callback
 * and does nothing, and it writes only an empty rt_delegate element.
 */
using System.Xml;

namespace Animations
{
	public class CommandRTDelegate : ICommand
	{
		public delegate bool SymbolAction(ISymbol symbol);

		private SymbolAction mAction;

		public CommandRTDelegate(XmlReader xml)	{}

		public CommandRTDelegate(SymbolAction action)
		{
			mAction = action;
		}

		public override void SerializeTo(XmlWriter xml)
		{
			xml.WriteStartElement("rt_delegate");
			xml.WriteEndElement();
		}

		public override void ApplyTo(Symbol symbol)
		{
			if (mAction != null && mAction(symbol))
				symbol.DetachCommand(InstanceId, symbol.CurrentFrame);
		}
	}
}
