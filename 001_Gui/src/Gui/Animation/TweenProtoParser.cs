/*
 * Turns an XML animation description into a tree of tween prototypes. Parse wraps the string in an
 * XmlTextReader that skips whitespace and resolves nothing external, moves to the root element and
 * hands it to _ParseElement, which dispatches on the tag name. Queue and fork elements call
 * _ParseElement again for each direct child, so nested groups hold their children in document
 * order, while set, wait and tween elements read their attributes into a leaf prototype. Leaf
 * parsers skip past their element, whereas group parsers stop on their own end tag, which an
 * enclosing group loop then skips as a non-element node.
 */
namespace Gui.Animation
{
	using System.IO;
	using System.Linq;
	using TweenEngine;
	using Tween = TweenEngine.Tween;
	using Log = global::Log;
	
	using System;
	using System.Globalization;
	using System.Xml;
	
	using UnityEngine;
	
	/// <summary>Parse xml must be valid and contain root tag queue, fork or tween.</summary>
	public static class TweenProtoParser
	{
		private const string QUEUE = "queue";
		private const string FORK = "fork";
		private const string SET = "set";
		private const string SET_TARGET = "target";
		private const string SET_VALUES = "values";
		private const string WAIT = "wait";
		private const string WAIT_LENGTH = "length";
		private const string TWEEN = "tween";
		private const string TWEEN_TARGET = "target";
		private const string TWEEN_VALUES = "values";
		private const string TWEEN_DELAY = "delay";
		private const string TWEEN_LENGTH = "length";
		private const string TWEEN_EASING_TYPE = "easing";
		
		/// <summary>Parse <param name="xml">.</summary>
		public static ITweenProto Parse(string xml)
		{
			// Stays null when the root tag is unknown or when any exception is thrown below.
			ITweenProto tweenProto = null;
			
		    try
		    {
		        var reader = new StringReader(xml);
				var xmlReader = new XmlTextReader(reader);
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				// With no resolver, external DTDs and entities are never fetched.
				xmlReader.XmlResolver = null;
				// Skips the XML declaration, comments and similar nodes so the reader rests on the
				// root element before dispatch.
				xmlReader.MoveToContent();
				// Null here means only that the root tag was not recognised; malformed input
				// instead throws and reaches the catch block.
				if ((tweenProto = _ParseElement(xmlReader)) == null)
					Log.e("Failed to parse animation");
				xmlReader.Close();
			}
			catch (Exception e)
			{
				// Malformed XML, an unknown target name in Enum.Parse or a bad number in
				// float.Parse all end here, so one bad attribute anywhere discards the whole
				// animation and Parse returns null.
				Log.wtf("Failed to parse animation", e);
			}
			
			return tweenProto;
		}
		
		/// <summary>Parse element.</summary>
		private static ITweenProto _ParseElement(XmlTextReader xmlReader)
		{
			// Tag names are lower-cased first, so "Queue" and "QUEUE" both match the queue case.
			switch (xmlReader.Name.ToLower())
			{
				case QUEUE:
				{
					return _ParseQueueElement(xmlReader);
				}
				
				case FORK:
				{
					return _ParseForkElement(xmlReader);
				}
				
				case SET:
				{
					return _ParseSetElement(xmlReader);
				}
				
				case WAIT:
				{
					return _ParseWaitElement(xmlReader);
				}
				
				case TWEEN:
				{
					return _ParseTweenElement(xmlReader);
				}
				
				default:
				{
					Log.e("Invalid element \"{0}\".", xmlReader.Name.ToLower());
					// Skip consumes the unknown element with all its children, so that subtree is
					// dropped and the caller continues at the next sibling.
					xmlReader.Skip();
					break;
				}
			}
			
			return null;
		}
		
		/// <summary>Parse queue element.</summary>
		private static ITweenProto _ParseQueueElement(XmlTextReader xmlReader)
		{
			TweenGroupProto groupProto = new TweenQueueProto();
			
			// Depth of the direct children: a root queue at depth 0 expects its children at depth
			// 1.
			var parentStackCount = xmlReader.Depth + 1;
			
			// Moves from the start tag to the first child; for an empty <queue/> the next node is
			// outside the element, so the loop stops at once and the group has no children.
			xmlReader.Read();
			
			while (xmlReader.ReadState == ReadState.Interactive)
			{
				// Reaching this element's end tag (one level shallower) ends the loop and leaves
				// the reader on that end tag for the enclosing loop to skip.
				if (xmlReader.Depth != parentStackCount)
					break;
				
				// Text, comments and end tags at child depth are skipped instead of parsed.
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					ITweenProto tweenProto = _ParseElement(xmlReader);
					// Children that fail to parse are left out and the remaining ones keep their
					// order.
					if (tweenProto != null)
						groupProto.childs.AddLast(tweenProto);
				}
				else
					xmlReader.Skip();
			}
			
			return groupProto;
		}
		
		/// <summary>Parse fork element.</summary>
		private static ITweenProto _ParseForkElement(XmlTextReader xmlReader)
		{
			// Same child walk as the queue parser; only the group prototype type differs.
			TweenGroupProto groupProto = new TweenForkProto();
			
			var parentStackCount = xmlReader.Depth + 1;
			
			xmlReader.Read();
			
			while (xmlReader.ReadState == ReadState.Interactive)
			{
				if (xmlReader.Depth != parentStackCount)
					break;
				
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					ITweenProto tweenProto = _ParseElement(xmlReader);
					if (tweenProto != null)
						groupProto.childs.AddLast(tweenProto);
				}
				else
					xmlReader.Skip();
			}
			
			return groupProto;
		}
		
		/// <summary>Parse set element.</summary>
		private static ITweenProto _ParseSetElement(XmlReader xmlReader)
		{
			SetTweenProto tweenProto = new SetTweenProto();
			
			if (xmlReader.AttributeCount > 0)
			{
				for (int i = 0; i < xmlReader.AttributeCount; ++i)
				{
					xmlReader.MoveToAttribute(i);
					switch (xmlReader.Name.ToLower())
					{
						case SET_TARGET:
						{
							// Matches an enum member name regardless of case; a name that is not a
							// member throws and is caught in Parse.
							tweenProto.tweenTarget = (TweenTarget)Enum.Parse(typeof(TweenTarget), xmlReader.Value, true);
							break;
						}
						
						case SET_VALUES:
						{
							// Values are separated by semicolons, so "1;0.5" gives {1, 0.5}.
							// float.Parse uses the invariant culture, so the decimal separator
							// is always a point.
							var strValues = xmlReader.Value.Split(';').Select((s) => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
							// strValues already holds floats; the loop copies them into a new
							// array of the same length.
							var floatValues = new float[strValues.Length];
							for (int j = 0; j < floatValues.Length; ++j)
								floatValues[j] = strValues[j];
							tweenProto.targetValues = floatValues;
							break;
						}
						
						default:
						{
							Log.e("Invalid {0} attribute \"{1}\".", TWEEN, xmlReader.Name);
							break;
						}
					}
				}
				
				// Returns from the last attribute to the element node so the following Skip
				// consumes the whole element.
				xmlReader.MoveToElement();
			}
			
			// Moves past the element and any content, leaving the reader on the next sibling or on
			// the parent's end tag.
			xmlReader.Skip();
			
			return tweenProto;
		}
		
		/// <summary>Parse wait element.</summary>
		private static ITweenProto _ParseWaitElement(XmlReader xmlReader)
		{
			WaitTweenProto tweenProto = new WaitTweenProto();
			
			if (xmlReader.AttributeCount > 0)
			{
				for (int i = 0; i < xmlReader.AttributeCount; ++i)
				{
					xmlReader.MoveToAttribute(i);
					switch (xmlReader.Name.ToLower())
					{
						case WAIT_LENGTH:
						{
							// Parsed with the invariant culture, so "0.5" is read with a point;
							// without this attribute the prototype's initial length stays.
							tweenProto.length = float.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
							break;
						}
						
						default:
						{
							Log.e("Invalid {0} attribute \"{1}\".", TWEEN, xmlReader.Name);
							break;
						}
					}
				}
				
				xmlReader.MoveToElement();
			}
			
			xmlReader.Skip();
			
			return tweenProto;
		}
		
		/// <summary>Parse tween element.</summary>
		private static ITweenProto _ParseTweenElement(XmlReader xmlReader)
		{
			SimpleTweenProto tweenProto = new SimpleTweenProto();
			
			if (xmlReader.AttributeCount > 0)
			{
				for (int i = 0; i < xmlReader.AttributeCount; ++i)
				{
					xmlReader.MoveToAttribute(i);
					switch (xmlReader.Name.ToLower())
					{
						case TWEEN_TARGET:
						{
							tweenProto.tweenTarget = (TweenTarget)Enum.Parse(typeof(TweenTarget), xmlReader.Value, true);
							break;
						}
						
						case TWEEN_VALUES:
						{
							// Same semicolon-separated, invariant-culture format as the set
							// element's values.
							var strValues = xmlReader.Value.Split(';').Select((s) => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
							var floatValues = new float[strValues.Length];
							for (int j = 0; j < floatValues.Length; ++j)
								floatValues[j] = strValues[j];
							tweenProto.targetValues = floatValues;
							break;
						}
						
						case TWEEN_DELAY:
						{
							// Delay and length are read the same way, e.g. delay="0.25"
							// length="1.5".
							tweenProto.delay = float.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
							break;
						}
						
						case TWEEN_LENGTH:
						{
							tweenProto.length = float.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
							break;
						}
						
						case TWEEN_EASING_TYPE:
						{
							// Easing names map to equations through _getEasingType; an
							// unrecognised name still yields a prototype.
							tweenProto.easingType = _getEasingType(xmlReader.Value);
							break;
						}
						
						default:
						{
							Log.e("Invalid {0} attribute \"{1}\".", TWEEN, xmlReader.Name);
							break;
						}
					}
				}
				
				xmlReader.MoveToElement();
			}
			
			xmlReader.Skip();
			
			return tweenProto;
		}
		
		/// <summary>Return type of easing from string.</summary>
		private static TweenEquation _getEasingType(string easingType)
		{
			// Exact, case-sensitive matching on family and direction, unlike tag and target names:
			// "quad.in" matches no case.
			switch (easingType)
			{
				case "Linear.INOUT": return Equations.Linear.INOUT;
				
				case "Quad.IN": return Equations.Quad.IN;
				case "Quad.OUT": return Equations.Quad.OUT;
				case "Quad.INOUT": return Equations.Quad.INOUT;
				
				case "Cubic.IN": return Equations.Cubic.IN;
				case "Cubic.OUT": return Equations.Cubic.OUT;
				case "Cubic.INOUT": return Equations.Cubic.INOUT;
				
				case "Quart.IN": return Equations.Quart.IN;
				case "Quart.OUT": return Equations.Quart.OUT;
				case "Quart.INOUT": return Equations.Quart.INOUT;
				
				case "Quint.IN": return Equations.Quint.IN;
				case "Quint.OUT": return Equations.Quint.OUT;
				case "Quint.INOUT": return Equations.Quint.INOUT;
				
				case "Circ.IN": return Equations.Circ.IN;
				case "Circ.OUT": return Equations.Circ.OUT;
				case "Circ.INOUT": return Equations.Circ.INOUT;
				
				case "Sine.IN": return Equations.Sine.IN;
				case "Sine.OUT": return Equations.Sine.OUT;
				case "Sine.INOUT": return Equations.Sine.INOUT;
				
				case "Expo.IN": return Equations.Expo.IN;
				case "Expo.OUT": return Equations.Expo.OUT;
				case "Expo.INOUT": return Equations.Expo.INOUT;
				
				case "Back.IN": return Equations.Back.IN;
				case "Back.OUT": return Equations.Back.OUT;
				case "Back.INOUT": return Equations.Back.INOUT;
				
				case "Bounce.IN": return Equations.Bounce.IN;
				case "Bounce.OUT": return Equations.Bounce.OUT;
				case "Bounce.INOUT": return Equations.Bounce.INOUT;
				
				case "Elastic.IN": return Equations.Elastic.IN;
				case "Elastic.OUT": return Equations.Elastic.OUT;
				case "Elastic.INOUT": return Equations.Elastic.INOUT;
			}
			
			// Unknown, misspelled or wrongly cased names fall back to linear easing without any
			// log message.
			return Equations.Linear.INOUT;
		}
	}
}
