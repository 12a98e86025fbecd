/*
 * Wraps analytics event logging in one static class: callers build lists of typed key/value pairs
 * and pass them, with an event name from the EVT_ constants, to a logEvent overload. Every
 * overload funnels into one of two platform-branching methods: the plain event form or the form
 * that takes a parameter list and a timed flag. Both check Config.Platform. On an Android device
 * the list is flattened into a string-to-string dictionary for AndroidJavaWrapper.FlurrySDK. On an
 * iOS device the typed list goes to IOSNative as it is. On any other platform, such as the editor,
 * nothing is sent and no error is raised.
 */
using System.Collections.Generic;

namespace Statistics
{
	public class FlurryStatistics
	{	
		/// <summary>
		/// Tags how a parameter value is meant to be read; String is 0, so a KeyValueTyped built
		/// without setting type counts as String.
		/// </summary>
		public enum ValueType
		{
			String = 0,
			Numeric = 1
		};
		
		/// <summary>
		/// value is an object so it can hold text or a number; nothing checks that type matches
		/// what value actually holds.
		/// </summary>
		public struct KeyValueTyped
		{
			public string		key;
			public object		value;
			public ValueType	type;
			
			/// <summary>
			/// Produces "key|value|type", e.g. key "price", value 5, Numeric gives
			/// "price|5|Numeric"; a null value throws here because value.ToString() is called.
			/// </summary>
			public override string ToString ()
			{
				return string.Format("{0}|{1}|{2}", key, value.ToString(), type.ToString());
			}
		}
		
		public class KeyValueTypedList : List<KeyValueTyped>
		{
			public KeyValueTypedList(int capacity) : base(capacity){}
			
			/// <summary>
			/// Joins each item's text followed by ';', so two items give "a|1|String;b|2|Numeric;"
			/// and an empty list gives an empty string.
			/// </summary>
			public override string ToString ()
			{
				string str = string.Empty;
				foreach (var item in this)
				{
					str += item.ToString() + ";";
				}
				return str;
			}
		}
		
		public const string EVT_OPEN_FORM = "openForm";
        public const string EVT_CLOSE_FORM = "closeForm";	
		public const string EVT_LEVELUP = "levelUp";
		public const string EVT_QUEST_START = "questStart";
		public const string EVT_QUEST_FINISH = "questFinish";
		public const string EVT_QUEST_CANCEL = "questCancel";
		public const string EVT_PURCHASE_REAL_START = "purchaseRealStart";
		public const string EVT_PURCHASE_REAL_FAILED = "purchaseRealFailed";
		public const string EVT_PURCHASE_REAL_COMPLETED = "purchaseRealCompleted";
		public const string EVT_PURCHASE_VIRTUAL = "purchaseVirtual";
		public const string EVT_OPEN_VIRTUAL_SHOP = "openVirtualShop";
		public const string EVT_ACHIEVEMENT_UNLOCKED = "achievementUnlocked";
        public const string EVT_TOTURIAL_FINISHED = "tutorialFinished";
        public const string EVT_TOTURIAL_CONVERSION = "conversion";
		public const string EVT_OPENGRAPH = "opengraph";
        public const string EVT_UNITY_AD_QUEST_ACCEPT = "unityAdQuestAccept";
        public const string EVT_UNITY_AD_QUEST_DECLINE = "unityAdQuestDecline";
        public const string EVT_UNITY_AD_SHOW_STATUS = "unityAdShowStatus";
        public const string EVT_UNITY_AD_RETURNED_DURING_THE_DAY = "unityAdReturnedDuringTheDay";

		public const string EVT_SPLASH_SCREEN_ANIM = "splashScreenAnim";
		public const string EVT_START_LOADING = "startLoading";
		public const string EVT_LOADING_PROGRESS = "loadingProgress_";
		public const string EVT_LOGIN_START = "loginStart";
		public const string EVT_LOGIN_END = "loginEnd";
        public const string EVT_CREATE_PLAYER_CLOSED = "createPlayerClosed";
		
		/// <summary>
		/// Builds a one-entry list; type is left at its default, String.
		/// </summary>
		public static FlurryStatistics.KeyValueTypedList makeParamList(string key, string value)
		{
			return new KeyValueTypedList (1)
			{
				new KeyValueTyped{key = key, value = value}
			};
		}
		
		/// <summary>
		/// price is stored boxed as an int and tagged Numeric, while itemId stays text; calling
		/// ToString on a null itemId throws.
		/// </summary>
		public static FlurryStatistics.KeyValueTypedList makePurchaseSuccessParamList(string itemId, int price)
		{
			return new KeyValueTypedList (2)
			{
				new KeyValueTyped{key = "itemId", value = itemId.ToString()},
				new KeyValueTyped{key = "price", value = price, type = ValueType.Numeric}
			};
		}
		
		public static FlurryStatistics.KeyValueTypedList makePurchaseFailedParamList(string itemId, string errorCode)
		{
			return new KeyValueTypedList (2)
			{
				new KeyValueTyped{key = "itemId", value = itemId.ToString()},
				new KeyValueTyped{key = "error", value = errorCode}
			};
		}

        /// <summary>
        /// Only forwarded on Android or iOS devices; on any other platform the call does nothing.
        /// </summary>
        public static void setUserID(string userId)
        {
            if (Config.Platform.Android_Device)
            {
                AndroidJavaWrapper.FlurrySDK.setUserID(userId);    
            }
            else if (Config.Platform.iOS_Device)
            {
                IOSNative.IOSFlurrySetUserID(userId);
            }
            
        }

        public static void setAge(int age)
        {
            if (Config.Platform.Android_Device)
            {
                AndroidJavaWrapper.FlurrySDK.setAge(age);
            }
            else if (Config.Platform.iOS_Device)
            {
                IOSNative.IOSFlurrySetAge(age);
            }
        }

        public static void logEvent(string eventId)
        {
            logEvent(eventId, false);
        }

        public static void logEvent(string eventId, bool timed)
        {
            if (Config.Platform.Android_Device)
            {
                AndroidJavaWrapper.FlurrySDK.logEvent(eventId, timed);    
            }
            else if (Config.Platform.iOS_Device)
            {
                IOSNative.IOSFlurryLogEvent(eventId, timed);
            }
        }

        /// <summary>
        /// The single string is wrapped under the key "param", so logEvent("x", "abc") sends the
        /// parameters {param: "abc"}.
        /// </summary>
        public static void logEvent(string eventId, string paramData)
        {
			logEvent(eventId, makeParamList("param", paramData));
        }

        public static void logEvent(string eventId, KeyValueTypedList parameters)
        {
            logEvent(eventId, parameters, false);
        }

        /// <summary>
        /// Android takes only string values, so each value is converted with ToString and the type
        /// tag is dropped. A duplicate key makes Dictionary.Add throw, and so does a null key or
        /// value. The iOS branch receives the typed list unchanged.
        /// </summary>
        public static void logEvent(string eventId, KeyValueTypedList parameters, bool timed)
        {
            if (Config.Platform.Android_Device)
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                foreach (KeyValueTyped param in parameters)
                {
                    dictionary.Add(param.key, param.value.ToString());
                }
                AndroidJavaWrapper.FlurrySDK.logEvent(eventId, dictionary, timed);
            }
            else if (Config.Platform.iOS_Device)
            {
                IOSNative.IOSFlurryLogEvent(eventId, parameters, timed);
            }
        }
	}
}
