/*
 * Keeps a name-to-object map of hints. The map is filled whole by setData or parseHints (through
 * HintHelper), filled one key at a time by setHint, and emptied by resetHints. Every lookup goes
 * through the static getHint, which returns null unless the data is a Dictionary<string, object>
 * and the name is present. The generic form then converts the raw value to T and falls back to
 * default(T). A null map means the hints are not initialised.
 */
using Common;
using System;
using System.Collections.Generic;
namespace Logic
{
	public class HintData : EventDispatcher, IHintData
	{
		private Dictionary<string, object> _hints;

		public HintData()
		{
		}

		public void setData(Dictionary<string, object> data)
		{
			this._hints = data;
		}

		public Dictionary<string, object> getData()
		{
			return this._hints;
		}

		public void resetHints()
		{
			this._hints = null;
		}

		public void parseHints(Dictionary<string, object> data)
		{
			this._hints = HintHelper.parseHints(data);
		}

		public bool hintsInited()
		{
			return this._hints != null;
		}

		public object getHint(string name)
		{
			return HintData.getHint((object)this._hints, name);
		}

		public T getHint<T>(string name) where T : IConvertible
		{
			return HintData._getHint<T>(this._hints, name);
		}

		public void setHint(string name, object value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			// The map is created lazily, so after resetHints any named setHint makes hintsInited
			// true again.
			if (this._hints == null)
			{
				this._hints = new Dictionary<string, object>();
			}
			if (this._hints.ContainsKey(name))
			{
				this._hints[name] = value;
			}
			else
			{
				this._hints.Add(name, value);
			}
		}

		public static object getHint(object data, string name)
		{
			Dictionary<string, object> dictionary = data as Dictionary<string, object>;
			if (dictionary != null)
			{
				return HintData._getHint(dictionary, name);
			}
			return null;
		}

		private static object _getHint(Dictionary<string, object> data, string name)
		{
			if (data == null || string.IsNullOrEmpty(name))
			{
				return null;
			}
			object result;
			// TryGetValue leaves result null for an absent key, so callers cannot tell a missing
			// hint from a stored null.
			data.TryGetValue(name, out result);
			return result;
		}

		private static T _getHint<T>(Dictionary<string, object> data, string name) where T : IConvertible
		{
			object hint = HintData.getHint((object)data, name);
			if (hint == null)
			{
				return default(T);
			}
			if (hint is string)
			{
				// Strings are parsed by Common.Convert.Parse for the target type; other values go
				// on to ChangeType.
				return (T)Common.Convert.Parse(typeof(T), (string)hint);
			}
			// A value that is not IConvertible, such as a nested dictionary, returns default(T)
			// instead of throwing.
			if (typeof(IConvertible).IsAssignableFrom(hint.GetType()))
			{
				return (T)System.Convert.ChangeType(hint, typeof(T));
			}
			return default(T);
		}
	}
}
