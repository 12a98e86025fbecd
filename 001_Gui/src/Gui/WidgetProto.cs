/*
 * Parses a widget XML declaration into a tree of nodes. Each node holds the element's type name,
 * an optional hint, its attributes as name and string value pairs, and its child nodes. Parse sets
 * up the reader and builds the root node. The private constructor then consumes one element
 * together with its whole subtree, calling itself for each child.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;


namespace Gui
{
	// Prototype class implements you a minimalist version of widget XML declarations. The class allows you to
	// parse such declarations into hierarchical structures.
	public sealed class WidgetProto
	{
		/// <summary>
		/// One XML attribute; parsing fills in only name and valueString.
		/// </summary>
		public class Attribute
		{
			public string name;
			public string valueString;
			public object valueObject;
		}

		/// <summary>
		/// Only the first dot splits the name: Button.ok.x gives type Button and hint ok.x. A dot
		/// at position 0 does not split, so the whole name becomes the type.
		/// </summary>
		private WidgetProto(XmlTextReader aReader, WidgetProto parentNode)
		{
			// Hint is the string after "." in the widget type name
			int pointIdx = aReader.Name.IndexOf('.');
			if (pointIdx > 0)
			{
				typeName = aReader.Name.Substring(0, pointIdx);
				hint = aReader.Name.Substring(pointIdx + 1);
			}
			else
			{
				typeName = aReader.Name;
				hint = string.Empty;
			}

			// Populate widget attributes
			LinkedList<Attribute> attrList = new LinkedList<Attribute>();
			if (aReader.MoveToFirstAttribute())
			{
				Attribute attribTemp = null;
				if (_ReadAttribute(aReader, out attribTemp)) attrList.AddLast(attribTemp);
				while (aReader.MoveToNextAttribute())
					if (_ReadAttribute(aReader, out attribTemp)) attrList.AddLast(attribTemp);
			}
			// Moves back from the attributes to the element, so IsEmptyElement and Depth below
			// refer to the element.
			aReader.MoveToElement(); 
			// An element with no attributes keeps attributes null; the same holds for childs when
			// it has no children.
			if (attrList.Count > 0)
			{
				attributes = new Attribute[attrList.Count];
				attrList.CopyTo(attributes, 0);
			}

			// Process child widgets
			if (!aReader.IsEmptyElement)
			{
				LinkedList<WidgetProto> childList = new LinkedList<WidgetProto>();
				int petrifiedDepth = aReader.Depth;
				// Each child constructor consumes its own subtree, so this loop sees only direct
				// children. It ends on this element's end tag, where the depth drops back.
				while (aReader.Read())
				{
					if (petrifiedDepth >= aReader.Depth) break;
					if (aReader.NodeType != XmlNodeType.Element) continue;
					WidgetProto child = new WidgetProto(aReader, this);
					childList.AddLast(child);
				}
				if (childList.Count > 0)
				{
					childs = new WidgetProto[childList.Count];
					childList.CopyTo(childs, 0);
				}
			}
		}

		/// <summary>
		/// Copies the name and value of the attribute the reader is on, and always reports success.
		/// </summary>
		private bool _ReadAttribute(XmlTextReader theReader, out Attribute resAttribute)
		{
			resAttribute = new Attribute();
			resAttribute.name = theReader.Name;
			resAttribute.valueString = theReader.Value;
			return true;
		}

#region Static Methods
		/// <summary>
		/// Returns null when the first content node is not an element or when reading throws. The
		/// reader is closed on every path.
		/// </summary>
		public static WidgetProto Parse(string xml)
		{

			XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(xml));
			try
			{
				// Check reader state
				reader.XmlResolver = null;
				// Whitespace nodes are not returned, and with XmlResolver set to null external
				// references are not resolved.
				reader.WhitespaceHandling = WhitespaceHandling.None;
				// Skips the declaration, comments and whitespace to reach the first content node.
				reader.MoveToContent();
				if (reader.NodeType != XmlNodeType.Element)
				{
					Log.e("Failed to parse prototype - Xml root node must be Element");
					return null;
				}

				return new WidgetProto(reader, null);
			} catch (Exception e) {
				Log.wtf("Failed to parse prototype", e);
				return null;
			} finally {
				reader.Close();
			}
		}
#endregion
		
		public string		typeName;
		/// <summary>
		/// Parsing does not fill this field.
		/// </summary>
		public ConstructorInfo	constructor;
		public string		hint;
		public Attribute[]	attributes;
		
		public WidgetProto[] childs;
	}
}
