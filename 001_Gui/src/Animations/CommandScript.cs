/*
 * Parses an animation action script from XML into a tree of nodes and runs it against a symbol.
 * The tree holds command blocks, no-ops, random branches and named functions. CommandScript builds
 * a root CommandsBlock, verifies it, and on ApplyTo passes a Context holding the target symbol
 * down the tree. Functions resolve their first parameter as a dotted path from that symbol before
 * acting. Serialization walks the same tree back into elements, so a parsed script can be written
 * out and read again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using System.Globalization;

namespace Animations
{
	public class CommandScript : ICommand
	{
		class Context
		{
			public Symbol pThis;
		}

		class Node
		{
			public virtual void Verify() {}
			public virtual void ApplyTo(Context context) {}

			public virtual void Serialize(XmlWriter xml) {}

			/// <summary>
			/// Maps an element name to a node type; unknown names yield null, and the caller drops
			/// them.
			/// </summary>
			protected Node CreateNode(XmlReader xml)
			{
				switch (xml.Name)
				{
				case "nop": return new NopCommand(xml);
				case "action": return new CommandsBlock(xml);
				case "function": return Function.CreateFunction(xml);
				case "if_prob": return new IfProb(xml);

				default:
					return null;
				}
			}
		}

		class NopCommand : Node
		{
			public NopCommand(XmlReader xml) {}

			public override void Verify() {}
			public override void ApplyTo(Context context)
			{}

			public override void Serialize(XmlWriter xml)
			{
				xml.WriteStartElement("nop");
				xml.WriteEndElement();
			}
		}

		class CommandsBlock : Node
		{
			public List<Node> mChildren = new List<Node>();

			public CommandsBlock(XmlReader xml)
			{
				int depth = xml.Depth;
				// Reads forward until the reader leaves this element's subtree; a child that is
				// itself a block consumes its own children before control returns here.
				while (xml.Read() && xml.Depth > depth)
					if (xml.NodeType == XmlNodeType.Element)
					{
						Node node = CreateNode(xml);
						if (node != null)
							AddChild(node);
					}
			}
 
			public void AddChild(Node child)
			{
				mChildren.Add(child);
			}

			public override void Verify()
			{
				for (int i = 0, count = mChildren.Count; i < count; ++i)
					mChildren[i].Verify();
			}

			public override void ApplyTo(Context context)
			{
				for (int i = 0, count = mChildren.Count; i < count; ++i)
					mChildren[i].ApplyTo(context);
			}

			/// <summary>
			/// Writes only the children, with no element of its own; the caller supplies the
			/// wrapping action, then or else element.
			/// </summary>
			public override void Serialize(XmlWriter xml)
			{
				for (int i = 0, count = mChildren.Count; i < count; ++i)
					mChildren[i].Serialize(xml);
			}
		}

		class Function : Node
		{
			protected string mName = string.Empty;
			protected List<object> mParams;

			class TargetPath
			{
				/// <summary>
				/// Null means the path is "this" and resolves to the symbol itself.
				/// </summary>
				string[] vPath;
				string sPath = string.Empty;

				public TargetPath(string path)
				{
					if (path != "this")
						vPath = path.Split('.');

					sPath = path;
				}

				public override string ToString()
				{
					return sPath;
				}

				public Symbol Resolve(Symbol pThis)
				{
					if (vPath == null)
						return pThis;

					Symbol symbol = pThis;
					// Segment 0 stands for the starting symbol and is skipped. For example,
					// "this.~.arm" steps to the parent and then to its active child "arm".
					for (int i = 1, count = vPath.Length; i < count; ++i)
 					{
						// A failed child lookup earlier in the path ends the walk with null.
						if (symbol == null)
							return null;
						if (vPath[i] == "~")
							symbol = symbol.mParent;
						else
						if (vPath[i] == "~~")
 						{
 							// "~~" climbs until it reaches a symbol marked root or one with no
 							// parent.
 							for (; symbol.IsRoot == false && symbol.mParent != null; symbol = symbol.mParent)
 							{
 							}
 						}
 						else
 							symbol = symbol.GetActiveChild(vPath[i]);
					}

					return symbol;
				}
			}

			public Function(XmlReader xml)
			{
				mName = xml.GetAttribute("name");
				if (mName == null)
					mName = string.Empty;

				List<string> vParams = new List<string>();

				// Collects param1, param2, … in order and stops at the first missing number, so a
				// gap hides every later parameter.
				while (true)
				{
					string param = xml.GetAttribute("param" + (vParams.Count + 1));
					if (param == null)
						break;

					vParams.Add(param);
				}

				// make param bag
				mParams = new List<object>();

				// param1 is always the target path and sits at index 0; ProcessParams appends the
				// remaining values after it.
				if (vParams.Count > 0)
					mParams.Add(new TargetPath(vParams[0]));

				bool optionsSuccess = ProcessParams(vParams);

				// A null bag marks unsupported names or arities; ApplyTo and Serialize then skip
				// the command.
				if (optionsSuccess == false)
					mParams = null;
			}

			/// <summary>
			/// Names with their own behaviour get a subclass; playEyes, stopEyes, notify and
			/// handOpen all share the notify handler.
			/// </summary>
			public static Function CreateFunction(XmlReader xml)
			{
				string name = xml.GetAttribute("name");

				switch (name)
				{
				case "playEyes": return new Function_notify(xml);
				case "stopEyes": return new Function_notify(xml);
				case "startWeaponEffect": return new Function_startWeaponEffect(xml);
				case "notify": return new Function_notify(xml);
				case "playHead": return new Function_playHead(xml);
				case "handOpen": return new Function_notify(xml);
				case "weaponAlpha": return new Function_weaponAlpha(xml);
				default:
					return new Function(xml);
				}
			}

			/// <summary>
			/// The base handles only stop (exactly one parameter) and gotoAndPlay or gotoAndStop
			/// (exactly two), so any other name or count fails.
			/// </summary>
			protected virtual bool ProcessParams(List<string> vParams)
			{
				bool success = false;

				if (vParams.Count >= 1)
					switch (mName)
					{
					case "stop":
						if (vParams.Count == 1)
							success = true;
						break;

					case "gotoAndPlay":
						if (vParams.Count == 2)
						{
							success = true;

							int frameNum = 1;
							// A numeric param2 is kept as a frame number, and anything else is
							// kept as a label string to look up when the command runs.
							if (TryToInt(vParams[1], ref frameNum))
								mParams.Add(frameNum);
							else 
								mParams.Add(vParams[1]);
						}
						break;

					case "gotoAndStop":
						if (vParams.Count == 2)
						{
							success = true;

							int frameNum = 1;
							if (TryToInt(vParams[1], ref frameNum))
								mParams.Add(frameNum);
							else 
								mParams.Add(vParams[1]);
						}
						break;
					}

				return success;
			}

			public override void Verify()
			{
			}
			
			public override void ApplyTo(Context context)
			{
				if (mParams == null)
					return;
				// The path is resolved fresh on every run, so it follows the symbol tree as it is
				// at that moment.
				Symbol symbol = (mParams[0] as TargetPath).Resolve(context.pThis);
				if (symbol != null)
					_ApplyTo(context, symbol);
			}

			protected virtual void _ApplyTo(Context context, Symbol pThis)
			{
				switch (mName)
				{
				case "stop": 
					pThis.PlayThis(0); 
					break;

				case "gotoAndPlay":
					// The frame is set before play or stop, so the symbol continues from the new
					// position.
					pThis.CurrentFrame = FindPosition(pThis, mParams[1]);
					pThis.PlayThis(1);
					break;

				case "gotoAndStop":
					pThis.CurrentFrame = FindPosition(pThis, mParams[1]);
					pThis.PlayThis(0);
					break;

				default:
					break;
				}
			}

			public override void Serialize(XmlWriter xml)
			{
				if (mParams == null)
					return;
				xml.WriteStartElement("function");

				xml.WriteAttributeString("name", mName);
				// TargetPath type used for param1
				xml.WriteAttributeString("param1", mParams[0].ToString());

				_Serialize(xml);

				xml.WriteEndElement();
			}

			protected virtual void _Serialize(XmlWriter xml)
			{
				switch (mName)
				{
				case "stop":
					break;

				case "gotoAndPlay":
					if (mParams[1] is int)
						xml.WriteAttributeString("param2", ((int)(mParams[1])).ToString());
					else 
						xml.WriteAttributeString("param2", ((string)(mParams[1])).ToString());	// label
					break;

				case "gotoAndStop":
					if (mParams[1] is int)
						xml.WriteAttributeString("param2", ((int)(mParams[1])).ToString());
					else 
						xml.WriteAttributeString("param2", ((string)(mParams[1])).ToString());	// label
					break;

				default:
					break;
				}
			}

			protected bool TryToInt(string val, ref int res)
			{
				int v;

				if (int.TryParse(val, out v))
				{
					res = v;
					return true;
				}

				return false;
			}

			/// <summary>
			/// Integers are used as they are, and strings are resolved through the symbol's labels;
			/// with no labels, or a value of another type, the result is frame 1.
			/// </summary>
			protected int FindPosition(Symbol symbol, object position)
			{
				int frameNum = 1;

				if (position is int)
					frameNum = (int)position;
				else
					if (symbol.Labels != null && position is string)
						symbol.Labels.TryToFind(position as string, out frameNum);
 
				return frameNum;
			}
		}

		class Function_startWeaponEffect : Function
		{
			public Function_startWeaponEffect(XmlReader xml) : base(xml){}

			protected override void _ApplyTo(Context context, Symbol pThis)
			{
				// The walk starts at the resolved target and stops as soon as a child is missing;
				// a full match jumps the effect symbol to frame 2 and plays it.
				string[] vPath = { "anims", "Larm4", "arm", "weapons", "effect" };
				int len = vPath.Length;
				for (int i = 0; (i < len) && (pThis != null); ++i)
					pThis = pThis.GetActiveChild(vPath[i]);
				
				if (pThis != null)
				{
					pThis.CurrentFrame = FindPosition(pThis, 2);
					pThis.PlayThis(1);
				}
			}

			/// <summary>
			/// Accepts any parameter count and stores nothing beyond the target path.
			/// </summary>
			protected override bool ProcessParams(List<string> vParams)
			{
				return true;
			}

			protected override void _Serialize(XmlWriter xml){}
		}

		class Function_playHead : Function
		{
			public Function_playHead(XmlReader xml) : base(xml){}

			/// <summary>
			/// The three paths are walked from the script's own symbol in the context, not from the
			/// resolved param1 target; each one that is found starts playing.
			/// </summary>
			protected override void _ApplyTo(Context context, Symbol pThis)
			{
				string[] pathHead = { "anims", "head_play", "head_shake" };
				string[] pathHair = { "anims", "hair_play", "hair_shake" };
				string[] pathFoot = { "anims", "Rfoot3_play", "foot_shake" };
				
				Symbol symbolHead = GoTo(context.pThis, pathHead);
				Symbol symbolHair = GoTo(context.pThis, pathHair);
				Symbol symbolFoot = GoTo(context.pThis, pathFoot);	
				
				if (symbolHead != null)
				{
					symbolHead.PlayThis(1);
				}
				if (symbolHair != null)
				{
					symbolHair.PlayThis(1);
				}
				if (symbolFoot != null)
				{
					symbolFoot.PlayThis(1);
				}
			}

			private Symbol GoTo(Symbol symbol, string[] vPath)
			{
				int len = vPath.Length;
				Symbol s = symbol;
				for (int i = 0; (i < len) && (s != null); ++i)
					s = s.GetActiveChild(vPath[i]);
				return s;
			}

			protected override bool ProcessParams(List<string> vParams)
			{
				return true;
			}

			protected override void _Serialize(XmlWriter xml){}
		}
		class Function_notify : Function
		{
			public Function_notify(XmlReader xml) : base(xml){}

			/// <summary>
			/// The notify handler stores the event name at index 1. Known names raise a HeroEvent
			/// whose arguments are the entries from index 2 on; any other name raises a generic
			/// event on this symbol whose arguments start with the name itself.
			/// </summary>
			protected override void _ApplyTo(Context context, Symbol pThis)
			{
				Logic.GameEvent type = 0;
				if (mParams.Count >= 2 && (mParams[1] is string))
					switch (mParams[1] as string)
					{
					case "event_playEyes":
						type = Logic.GameEvent.EVENT_PLAY_EYES;
						break;
					case "event_stopEyes":
						type = Logic.GameEvent.EVENT_STOP_EYES;
						break;
					case "event_handOpen":
						type = Logic.GameEvent.EVENT_HAND_OPEN;
						break;
					case "hide_weapon":
						type = Logic.GameEvent.HIDE_WEAPON;
						break;
					case "pose_changed":
						type = Logic.GameEvent.POSE_CHANGED;
						break;
					case "snd_balance":
						type = Logic.GameEvent.SND_BALANCE;
						break;
					case "snd_add":
						type = Logic.GameEvent.SND_ADD;
						break;
					case "snd_play":
						type = Logic.GameEvent.SND_PLAY;
						break;						
					default:
						break;
					}
					
				if (type != 0)
				{
					object[] param = null;
				
					if (mParams.Count >= 3)
					{
						// For example, four entries (path, name, a, b) give the argument array [a,
						// b].
						param = new object[mParams.Count - 2];
						for (int i = 2; i < mParams.Count; ++i)
							param[i-2] = mParams[i];
					}
					
					pThis.dispatchEvent(new HeroEvent(type, param));
				}
				else
				{
					type = (Logic.GameEvent)GenericAnimationEvent.EVENT_THIS_SYMBOL;
					object[] param = null;
					if (mParams.Count >= 2)
					{
						param = new object[mParams.Count - 1];
						for (int i = 1; i < mParams.Count; ++i)
							param[i-1] = mParams[i];
					}
					pThis.dispatchEvent(new GenericAnimationEvent(type, param));
				}
			}

			protected override bool ProcessParams(List<string> vParams)
			{
				// Passes with exactly two parameters; only notify also takes more than two.
				bool success = vParams.Count == 2 || (vParams.Count >= 2 && mName == "notify");

				// group additional params
				if (success == true)
				{
					bool bVal = false;
					int iVal = 0;
					
					// The three named variants store a fixed event name, so their param2 only adds
					// an optional typed value, while notify stores every raw string from param2
					// on.
					switch (mName)
					{
					case "playEyes":
						mParams.Add("event_playEyes");
						// The parsed number is optional; if param2 is not an int nothing is
						// appended and Serialize writes no param2.
						if (int.TryParse(vParams[1], out iVal)) mParams.Add(iVal);
						break;
					case "stopEyes":
						mParams.Add("event_stopEyes");
						if (int.TryParse(vParams[1], out iVal)) mParams.Add(iVal);
						break;
					case "notify":
						for (int i=1; i < vParams.Count; ++i) mParams.Add(vParams[i]);						
						break;
					case "handOpen":
						mParams.Add("event_handOpen");
						if (bool.TryParse(vParams[1], out bVal)) mParams.Add(bVal);
						break;
					}
					
					return true;
				}

				return false;
			}

			protected override void _Serialize(XmlWriter xml)
			{
				switch (mName)
				{
				case "playEyes":
					if (mParams.Count > 2)
						xml.WriteAttributeString("param2", mParams[2].ToString());
					break;
				case "stopEyes":
					if (mParams.Count > 2)
						xml.WriteAttributeString("param2", mParams[2].ToString());
					break;
				case "notify":
					xml.WriteAttributeString("param2", mParams[1].ToString());	
					// mParams keeps the same indexes as the parsed parameters for notify, so entry
					// i is written back as param(i+1).
					for (int i=2; i < mParams.Count; ++i)
						xml.WriteAttributeString("param"+(i+1), mParams[i].ToString());
					break;
				case "handOpen":
					if (mParams.Count > 2)
						xml.WriteAttributeString("param2", mParams[2].ToString());
					break;
				}
			}

		}

		class Function_weaponAlpha : Function
		{
			public Function_weaponAlpha(XmlReader xml) : base(xml){}

			protected override void _ApplyTo(Context context, Symbol pThis)
			{
				string[] vPath = { "anims", "Larm4", "arm", "weapons" };
				for (int i = 0; i < vPath.Length; i++)
				{
					if (pThis != null) 
						pThis = pThis.GetActiveChild(vPath[i]); 
				}

				if (pThis != null)
				{
					// mParams[1] was stored as a float by ProcessParams and is unboxed here as the
					// new transparency.
					pThis.CurTransparencyModifier = new TransparencyModifier((float)mParams[1]);
				}
			}

			protected override bool ProcessParams(List<string> vParams)
			{
				if (vParams.Count == 2)
				{
					float v = 0;
					// Parsed with the invariant culture so that "0.5" reads the same in every
					// locale; if parsing fails the value is 0 and the command is still accepted.
					float.TryParse(vParams[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v);
					mParams.Add(v);

					return true;
				}

				return false;
			}

			protected override void _Serialize(XmlWriter xml)
			{
				xml.WriteAttributeString("param2", ((float)mParams[1]).ToString(CultureInfo.InvariantCulture));	
			}
		}

		class IfProb : Node
		{
			/// <summary>
			/// Each instance seeds its generator from a static counter that increments, so the
			/// draws depend on the order in which IfProb nodes are created.
			/// </summary>
			System.Random mRND = new System.Random(mSeed++);
			float mProbability;
			CommandsBlock mThen,mElse;
			static int mSeed = 777; // constanta to generate same for serializeTO/Load

			public IfProb(XmlReader xml)
			{
				bool parsed = float.TryParse(xml.GetAttribute("value"), NumberStyles.Float, CultureInfo.InvariantCulture, out mProbability);

				int depth = xml.Depth;
				// Scans forward to the first then element without a depth limit, then looks for
				// else only inside this element.
				while (xml.Read()) // then
				{
					if (xml.NodeType == XmlNodeType.Element && xml.Name == "then")
					{
						mThen = new CommandsBlock(xml);
						break;
					}
				}

				while (xml.Read() && xml.Depth > depth)
				{
					if (xml.NodeType == XmlNodeType.Element && xml.Name == "else")
					{
						mElse = new CommandsBlock(xml);
						break;
					}
				}
			}

			public override void Verify()
			{
				if (mThen != null)
					mThen.Verify();
				if (mElse != null)
					mElse.Verify();
			}

			public override void ApplyTo(Context context)
			{
				// Draws one of 10001 even steps from 0 to 1 inclusive. With a probability of 0.25,
				// draws 0 to 0.25 (2501 steps) take the then branch.
				float val = mRND.Next(10001) / 10000.0f;

				if (val <= mProbability)
				{
					if (mThen != null)
						mThen.ApplyTo(context);
				}
				else
					if (mElse != null)
						mElse.ApplyTo(context);
			}

			public override void Serialize(XmlWriter xml)
			{
				xml.WriteStartElement("if_prob");
				xml.WriteAttributeString("value", mProbability.ToString(CultureInfo.InvariantCulture));

				if (mThen != null)
				{
					xml.WriteStartElement("then");
					mThen.Serialize(xml);
					xml.WriteEndElement();
				}

				if (mElse != null)
				{
					xml.WriteStartElement("else");
					mElse.Serialize(xml);
					xml.WriteEndElement();
				}

				xml.WriteEndElement();
			}
		}

		/// <summary>
		/// Replaced by the parsed block in the constructor; the initial empty node only ensures the
		/// field is never null.
		/// </summary>
		Node root = new Node();

		public CommandScript(XmlReader xml)
		{
			root = new CommandsBlock(xml);
			root.Verify();
		}

		public override void ApplyTo(Symbol symbol)
		{
 			// A fresh context for each run, so nothing is carried over between applications.
 			Context context = new Context();
 			context.pThis = symbol;
 
 			root.ApplyTo(context);
		}

		public override void SerializeTo(XmlWriter xml)
		{
			xml.WriteStartElement("action");
			root.Serialize(xml);
			xml.WriteEndElement();
		}

		/// <summary>
		/// Serializes with no indentation into an in-memory string, including the XML declaration
		/// from WriteStartDocument.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			XmlTextWriter xw = new XmlTextWriter(sw);

			xw.Formatting = System.Xml.Formatting.None;

			xw.WriteStartDocument();

			SerializeTo(xw);

			xw.WriteEndDocument();
			xw.Close();
			sw.Close();

			return sb.ToString();
		}
	}
}
