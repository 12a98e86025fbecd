/*
 * AbstractData is a base class for data models that fill themselves from an XmlNode or from
 * another object's properties, then tell subscribers through an EVENT_CHANGED event. parse runs
 * _parseData, which sends XML to the attribute and child-node readers and sends any other object
 * to the property reader. Subclasses take part through the _parseElement and _parseNode hooks and
 * isValidData. Change flags live in _notify_flags only while notify(int) dispatches, so listeners
 * read them with isChanged inside their handler. Static helpers cover int-list parsing, JSON
 * output, hint dictionaries and copying fields into a derived type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using LitJson;
using proto.protobuf.util;

namespace Logic
{
	/// <summary>
	/// Общий класс, описывающий некоторые данные.
	///
	/// Предполагается, что будут присутствовать некоторые интерфейсы, в том числе и графические,
	/// позволяющие работать с данными. Предлагается обязательно сопровождать данные методами notify,
	/// для сообщения подписавшимся объектам, что данные изменились.
	/// </summary>
	public abstract class AbstractData : EventDispatcher, IAbstractData
	{
		/// <summary>
		/// Sets all low 24 bits, so isChanged returns true for each NotifyFlags value.
		/// </summary>
		public const  int NOTIFY_ALL  = 0xffffff;
		protected int _notify_flags;

		/// <summary>
		/// Notify flags: the hero's inventory (2), the PvP state and the PvP win streak.
		/// </summary>
		public enum NotifyFlags
		{
			/// <summary>
			/// Each member is a separate bit (2, 0x10, 0x20), so they can be combined with | and
			/// tested one at a time with isChanged.
			/// </summary>
			INVENTORY = 2,
			PVP_DATA = 0x10,
			PVP_STREAK_PROGRESS = 0x20
		}

		public AbstractData()
		{
		}

		public virtual int getId()
		{
			return -1;
		}

		~AbstractData()
		{
		}

		public virtual void notify()
		{
			notify(0);
		}

		/// <summary>
		/// Flags are visible to listeners only during dispatchEvent and are reset to 0 afterwards.
		/// The assignment replaces, rather than merges, anything set earlier with setNotifyFlags,
		/// and notify() passes 0.
		/// </summary>
		public virtual void notify(int flags)
		{
			_notify_flags = flags;
			dispatchEvent(new Event(GameEvent.EVENT_CHANGED));
			_notify_flags = 0;
		}

		public void setNotifyFlags(int flags)
		{
			_notify_flags |= flags;
		}

		public void replcaceNotifyFlags(int flags)
		{
			_notify_flags = flags;
		}

		public bool isChanged(int flag)
		{
			return ((_notify_flags & flag) != 0);
		}

		/** Метод парсит данные и информирует в методе notify об изменениях состояния объекта.
		 *
		 * @param obj		Объект с данными (System.Xml.XmlNode или объект со свойствами)
		 * @param notifyChanges	Оповестить об изменениях данных
		 * @return 			true - был хоть какой-то успешный парсинг
		 */
		public bool parse(object obj, bool compareData = false)
		{
			// The second argument is passed on as notifyChanges. Inline targets are ignored and
			// unknown names raise no warning.
			return parse(obj, compareData, true, false);
		}

		public virtual bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool bSuccess = _parseData(obj, ignoreTargetInlines, warningUnknown);
			if (bSuccess)
			{
				if (notifyChanges)
				{
					// Listeners are told only when at least one element was parsed and the caller
					// asked for it.
					notify();
				}
			}
			
			// Validity is checked even after a failed parse. A failure is only logged and does not
			// change the return value.
			if(isValidData() == false)
			{
				Log.e("Invalid AbstractData content: type = {0}, id = {1}", GetType(), getId());
			}
			return bSuccess;
		}

		/** Метод приведения данных в состояние класса
		 *  (данные парсятся и заносятся в поля класса)
		 * @param obj	Данные в формате XML или объект со свойствами
		 * @return 		<b>true</b> - был успешный парсинг
		 */
		protected virtual bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool bSuccess = false;
			if(obj is XmlNode)
			{
				XmlNode node = obj as XmlNode;
				bSuccess = _parseDataXml(node, ignoreTargetInlines, warningUnknown);
			}
			else
			{
				// Every non-XML value, null included, goes here, and null yields false.
				bSuccess = _parseDataObject(obj, ignoreTargetInlines, warningUnknown);
			}
			return bSuccess;
		}

		public virtual bool isValidData()
		{
			return true;
		}

		protected virtual bool _parseElement(string fieldName, object fieldValue)
		{
			return false;
		}

		protected virtual bool _parseNode(XmlNode childNode)
		{
		    return false;
		}

		private bool _parseDataObject(object objSrc, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool bSuccess = false;
			if (objSrc == null)
			{
				return bSuccess;
			}

			PropertyBinder reader = new PropertyBinder(objSrc);
			PropertyBinder writer = new PropertyBinder(this);

			foreach (KeyValuePair<string, object> pair in reader.getPropertiesValues())
			{
				// Subclass hooks come first. A handled key is not bound again.
				if (_parseElement(pair.Key, pair.Value))
				{
					bSuccess = true;
					continue;
				}

				object writerObj = writer.getPropertyValue(pair.Key, ignoreTargetInlines);
				// When the matching target property already holds nested data, that object parses
				// the value itself without sending its own notification. Otherwise the value is
				// bound directly.
				if (writerObj != null && (writerObj is AbstractData))
				{
					bSuccess |= (writerObj as AbstractData).parse(pair.Value, false, ignoreTargetInlines, warningUnknown);
				}
				else
				{
					bSuccess |= writer.bindPropertyAttribute(pair.Key, pair.Value, ignoreTargetInlines, warningUnknown);
				}
			}
			return bSuccess;
		}

		private bool _parseXmlAttributes(PropertyBinder writer, XmlNode node, bool ignoreTargetInlines, bool warningUnknown)
	    {
			bool bSuccess = false;
			if (node == null || (node.Attributes == null || node.Attributes.Count == 0))
			{
				return bSuccess;
			}

			foreach (XmlAttribute attr in node.Attributes)
            {
				if (_parseElement(attr.Name, attr.Value))
				{
					bSuccess = true;
					continue;
				}

				// Attributes are bound as flat values. Unlike object properties, they do not
				// recurse into nested AbstractData.
				bSuccess |= writer.bindPropertyAttribute(attr.Name, attr.Value, ignoreTargetInlines, warningUnknown);
            }
	        return bSuccess;
	    }

		private bool _parseXmlChildNodes(PropertyBinder writer, XmlNode node)
	    {
			bool bSuccess = false;
			if (node.ChildNodes == null || node.ChildNodes.Count == 0)
			{
				return bSuccess;
			}

			foreach (XmlNode childNode in node.ChildNodes)
			{
				// The base _parseNode returns false, so child nodes count as success only in
				// subclasses that override it.
				bSuccess |= _parseNode(childNode);
			}
	        return bSuccess;
	    }

		private bool _parseDataXml(XmlNode node, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool bSuccess = false;
		    PropertyBinder writer = new PropertyBinder(this);

			// Attributes are read before child nodes, and both steps always run.
			bSuccess |= _parseXmlAttributes(writer, node, ignoreTargetInlines, warningUnknown);
			bSuccess |= _parseXmlChildNodes(writer, node);

			return bSuccess;
		}

		public static int getArrayValue(int[] data, int index)
		{
			// Returns 0 when the array is null or the index is past the end.
			return (data == null || data.Length <= index) ? 0 : data[index];
		}

		public static int[] parseAsArray(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return null;
			}
			
			string[] chunks = data.Split(',');
			if (chunks == null || chunks.Length == 0)
			{
				return null;
			}

			int[] values = new int[chunks.Length];
			for (int i=0; i<chunks.Length; i++)
			{
				int value = 0;
				// A chunk that fails to parse becomes 0, so "1,x,3" gives [1, 0, 3]. An empty or
				// null string gives null.
				int.TryParse(chunks[i], out value);
				values[i] = value;
			}
			return values;
		}

		public JsonData ToJson()
		{
			return ToJson(this);
		}

		public string ToJsonString()
		{
			return ToJsonString(this);
		}

		public static JsonData ToJson(AbstractData data)
		{
			if(data == null)
			{
				return null;
			}
			return PropertyBinder.writeDataModel_Json(data);
		}

		public static string ToJsonString(AbstractData data)
		{
			if(data == null)
			{
				return string.Empty;
			}
			// A null model gives an empty string rather than the text "null".
			return JsonMapper.ToJson(ToJson(data));
		}

		/// <summary>
		/// A Dictionary&lt;string, object&gt; is returned as the same instance. An ObjectValue
		/// dictionary is converted. Other types log a warning, and null returns null without a log.
		/// </summary>
		public static Dictionary<string, object> GetHints(object source)
        {
			if(source != null)
			{
				if(source is Dictionary<string, object>)
				{
					return (Dictionary<string, object>)source;
				}
				
				if(source is Dictionary<string, ObjectValue>)
				{
					return ObjectValue.convertHintData((Dictionary<string, ObjectValue>)source);
				}
				
				Log.w("Parse hints failed, bad source type: " + source.GetType());
			}
			return null;
        }
		
		/// <summary>
		/// Creates a TTarget and copies into it every public instance field declared on or
		/// inherited by the source's runtime type. Properties and non-public fields are not copied.
		/// This works only when TTarget strictly derives from that type, for example source A and
		/// TTarget B : A. If TTarget is the source's own type, it logs an error and returns null. A
		/// null source also returns null.
		/// </summary>
		public static TTarget ChangeType<TTarget>(AbstractData source)
			where TTarget : AbstractData, new()
		{
			if(source != null)
			{
				var targetType = typeof(TTarget);
				var sourceType = source.GetType();
	
				if(targetType.IsSubclassOf(sourceType) == true)
				{
					var fields = sourceType.GetFields(BindingFlags.Public | BindingFlags.Instance);
					// A source type with no public instance fields returns null without any log.
					if(fields != null && fields.Length > 0)
					{
						var target = new TTarget();
						foreach(var item in fields)
						{
							item.SetValue(target, item.GetValue(source));
						}
	
						Log.i("[CONVERSION]: " + sourceType.Name + " => " + targetType.Name);
	
						return target;
					}
				}
				else
				{
					Log.e("[CONVERSION failed]: type " + targetType.Name + " is not subtype of " + sourceType.Name);
				}
			}
			return null;
		}
	}
}
