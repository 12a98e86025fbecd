/*
 * Describes analytics events as a name, a timestamp and two keyed sets of typed properties, and
 * turns them into JSON. The StatEvent base constructor stamps the time and then calls the virtual
 * Init, which a subclass overrides to build its property schema. The subclass constructor body
 * runs afterwards and fills values into that schema by key. EventKey is one schema entry with its
 * type, whether it is required, an optional list of allowed names, and its value. EventCollection
 * indexes keys by name and clones every key it is built from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Logic;
using LitJson;
using Common.Logger;

namespace Ext.MarketingStatistics
{
    using JsonArray = List<JsonData>;
    using JsonMap = JsonObject;

    public class StatEvent
    {
        /// <summary>
        /// Null when the subclass Init does not create it; Validate and GetJson then skip
        /// properties.
        /// </summary>
        public EventCollection Properties;
        public EventCollection MetaProperties;
        /// <summary>
        /// Not read in this class, and the copy constructor does not copy it.
        /// </summary>
        public StatisticsManager.SendStatisticsCallback ResponseCallback;

        protected static Logger _log = Logger.Get(typeof (StatEvent));

        public StatEvent() : this(true) {}

        protected StatEvent(bool shouldInit)
        {
            // Integer division by 1000 truncates, so a server time of 1234567 gives 1234. Every
            // event, copies included, takes its own time here.
            TimeStamp = GameData.session.serverTimeL/1000;
            if (shouldInit)
            {
                // Init runs from the base constructor before any subclass constructor body, so
                // subclass constructors can index Properties["..."] straight away. Init itself
                // cannot use the subclass constructor's arguments.
                Init();
            }
        }

        /// <summary>
        /// Init runs first through this(). Properties is then replaced by clones of props, so later
        /// changes to the keys in props do not reach this event.
        /// </summary>
        public StatEvent(string eventName, IList<EventKey> props) : this()
        {
            EventName = eventName;
            Properties = new EventCollection(props);
        }

        /// <summary>
        /// Skips Init and copies the name plus clones of both collections. TimeStamp is the current
        /// time, not the source's. A null source.Properties gives an empty collection.
        /// </summary>
        public StatEvent(StatEvent source) : this(false)
        {
            if (source != null)
            {
                EventName = source.EventName;
                Properties = new EventCollection(source.Properties);
                if(source.MetaProperties != null)
                {
                    MetaProperties = new EventCollection(source.MetaProperties);
                }
            }
            else
            {
                throw new ArgumentNullException();
            }
        }

        public string EventName { get; protected set; }
        public long TimeStamp { get; protected set; }

        /// <summary>
        /// Fails when any enum-typed property holds a value outside its allowed list. An unset enum
        /// key holds null, which matches no name, so it also fails even when it is not required.
        /// </summary>
        public bool Validate(bool verbose)
        {
            bool result = true;
            if (Properties != null)
            {
                foreach (var property in Properties)
                {
                    if (property != null)
                    {
                        if (property.ValueType == EventKey.EnumType && !property.ValidateEnumValue())
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        if (property.IsRequired && property.Value == null)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        public JsonData GetJson()
        {
            var opJson = new JsonObject();

            opJson.Add("key", EventName);

            var metaJson = new JsonObject();

            // Meta values are copied as they are. Then "t" is overwritten with this event's
            // TimeStamp, and "t2" with TimeStamp minus the stored "t": a stored t of 1000 and a
            // TimeStamp of 1060 give t2 = 60. The stored "t" must hold a boxed long, or the
            // unboxing cast throws.
            if(MetaProperties != null && MetaProperties.Count > 0)
            {
                foreach (var p in MetaProperties)
                {
                    metaJson.Add(p.Name, p.Value);
                }
                metaJson["t"] = TimeStamp;
                metaJson["t2"] = TimeStamp - (long) MetaProperties["t"].Value;
            }

            // "meta" is always written, as an empty object when there are no meta properties.
            opJson.Add("meta", metaJson);

            if(Properties != null && Properties.Count >0)
            {
                var propsJson = new JsonObject();

                foreach (var p in Properties)
                {
                    // Properties with a null value, such as unset optional keys, are left out.
                    // "props" appears only when the collection is non-empty.
                    if(p.Value != null)
                    {
                        propsJson.Add(p.Name, p.Value);
                    }
                }

                opJson.Add("props", propsJson);
            }

            return opJson;
        }


        /// <summary>
        /// The base version builds no schema, leaving Properties and MetaProperties null;
        /// subclasses override it to create their keys.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Returns a new collection on each call, holding the 12 meta keys with null values.
        /// os_name and net are enum-like, and carrier is the only optional key.
        /// </summary>
        public static EventCollection createMetaPropertiesCollection()
        {
            var properties = new EventCollection(new[]
                                          {
                                                  new EventKey("app_v",     typeof(String), true)
                                                , new EventKey("app_push",  typeof(bool), true)

                                                , new EventKey("d_model",   typeof(String), true)
                                                , new EventKey("d_screen",  typeof(String), true)

                                                , new EventKey("os_name",   new[]{"iOS", "Android", "Editor"}, true)
                                                , new EventKey("os_v",      typeof(String), true)
                                                , new EventKey("os_lang",   typeof(String), true)
                                                , new EventKey("os_j9",     typeof(bool), true)

                                                , new EventKey("net",       new[]{"no", "wifi", "wwan"}, true)
                                                , new EventKey("carrier",   typeof(String), false)

                                                , new EventKey("t",         typeof(int), true)
                                                , new EventKey("t2",        typeof(int), true)
                                          });
            return properties;
        }

        /// <summary>
        /// A null source throws. An empty or missing MetaProperties gets clones of source; a
        /// non-empty one is kept. "t2" is then added if absent and set to TimeStamp minus
        /// StatisticsManager.SessionStartedTime, e.g. 1060 - 1000 = 60. When GetJson writes meta,
        /// it overwrites "t2" from "t".
        /// </summary>
        public void EnsureMetaProperties_CollectionInitialized(EventCollection source)
        {
            if(source == null)
                throw new ArgumentException();

            if (MetaProperties == null || MetaProperties.Count == 0)
            {
                MetaProperties = new EventCollection(source);
            }
            if (!MetaProperties.Contains("t2"))
                MetaProperties.Add(new EventKey("t2", typeof(int), true));
            MetaProperties["t2"].SetData(TimeStamp - StatisticsManager.SessionStartedTime);
        }

        /// <summary>
        /// A ValueType of EnumType marks a key whose value must be one of PossibleValues.
        /// </summary>
        public class EventKey
        {
            public static readonly Type EnumType = typeof(Enum);

            public readonly string                  Name;
            public readonly Type                    ValueType;
            public readonly bool                    IsRequired;
            public readonly string[]                PossibleValues;


            public EventKey(string keyName, Type keyType, bool isRequired)
            {
                Name = keyName;
                ValueType = keyType;
                IsRequired = isRequired;
            }

            /// <summary>
            /// Stores the given array as it is, while the protected constructor used by Clone
            /// copies it.
            /// </summary>
            public EventKey(string keyName, string[] enumValues, bool isRequired) : this(keyName, EnumType, isRequired)
            {
                PossibleValues = enumValues;
            }

            protected EventKey(string keyName, Type keyType, string[] enumValues, bool isRequired) : this(keyName, keyType, isRequired)
            {
                PossibleValues = enumValues != null ? (string[]) enumValues.Clone() : null;
            }

            public object Value             { get; protected set; }

            /// <summary>
            /// Keys that are not enum-typed, or that have no allowed names, always pass. Contains
            /// compares with object equality, so the string "iOS" matches, but null or a non-string
            /// never does.
            /// </summary>
            public bool ValidateEnumValue()
            {
                if (ValueType == EnumType && PossibleValues != null && PossibleValues.Length > 0)
                {
                    return PossibleValues.Contains(Value);
                }
                return true;
            }

            /// <summary>
            /// Gives "[iOS,Android,Editor]" for os_name and "[]" for keys without allowed names.
            /// </summary>
            public string EnumToString()
            {
                if (ValueType == EnumType && PossibleValues != null && PossibleValues.Length > 0)
                {
                    return "[" + string.Join(",", PossibleValues) + "]";
                }
                return "[]";
            }

            public void SetData(object value)
            {
                Value = value;
            }

            /// <summary>
            /// Copies the allowed-name array but shares the Value object itself.
            /// </summary>
            public EventKey Clone()
            {
                return new EventKey(Name, ValueType, PossibleValues, IsRequired) {Value = Value};
            }
        }


        /// <summary>
        /// Keys are looked up by Name. Adding a second key with the same name throws
        /// ArgumentException, and indexing a missing name throws KeyNotFoundException.
        /// </summary>
        public class EventCollection : KeyedCollection<String, EventKey>
        {
            public EventCollection() {}

            /// <summary>
            /// Each key is cloned, so values can be set here without touching the source keys. Null
            /// or empty input gives an empty collection.
            /// </summary>
            public EventCollection(IList<EventKey> eventKey)
            {
                Clear();
                if (eventKey != null && eventKey.Count > 0)
                {
                    foreach (var key in eventKey)
                    {
                        Add(key.Clone());
                    }
                }
            }

            protected override string GetKeyForItem(EventKey item)
            {
                return item.Name;
            }
        }
    }

    #region Session Events
    // User events
    public class SessionStarted_Event : StatEvent
    {
        /// <summary>
        /// "t" gets this event's TimeStamp and "t2" gets 0, so GetJson then writes t2 = 0 for this
        /// event.
        /// </summary>
        public SessionStarted_Event(string os, string os_v, string device, string screen_r, string lang, string ip_addr, string carrier, string net, string app_v, bool is_1, bool push_enabled, bool push_received, bool jailbroken)
        {
            EventName = "session_started";

            Properties["is_1"].SetData(is_1);

            MetaProperties["app_v"].SetData(app_v);
            MetaProperties["app_push"].SetData(push_enabled);
            MetaProperties["d_model"].SetData(device);
            MetaProperties["d_screen"].SetData(screen_r);
            MetaProperties["os_name"].SetData(os);
            MetaProperties["os_v"].SetData(os_v);
            MetaProperties["os_lang"].SetData(lang);
            MetaProperties["os_j9"].SetData(jailbroken);
            MetaProperties["net"].SetData(net);
            MetaProperties["carrier"].SetData(carrier);
            MetaProperties["t"].SetData(TimeStamp);
            MetaProperties["t2"].SetData(0);
        }

        /// <summary>
        /// The copy has a new TimeStamp but its "t" still holds the source's value, so GetJson
        /// gives "t2" as the gap between the two.
        /// </summary>
        public SessionStarted_Event(SessionStarted_Event source) : base(source) {}

        /// <summary>
        /// The only event here whose Init creates meta properties. The others leave MetaProperties
        /// null unless it is set later, e.g. through EnsureMetaProperties_CollectionInitialized.
        /// </summary>
        protected override void Init()
        {
            Properties = new EventCollection(new []
                       {new EventKey("is_1",        typeof(bool),   true)});
            MetaProperties = createMetaPropertiesCollection();
        }
    }

    public class SessionConfirmed_Event : StatEvent
    {
        /// <summary>
        /// With an empty Init, Properties stays null. GetJson then writes only "key" and an empty
        /// "meta", unless meta properties are added first.
        /// </summary>
        public SessionConfirmed_Event()
        {
            EventName = "session_loaded";
        }

        protected override void Init()
        {}
    }

    public class SessionEnded_Event : StatEvent
    {
        public SessionEnded_Event()
        {
            EventName = "session_ended";
        }
        protected override void Init()
        {}
    }

    public class ErrorRaised_Event : StatEvent
    {
        public ErrorRaised_Event(string type, string msg)
        {
            EventName = "error_raised";
            Properties["type"].SetData(type);
            Properties["msg"].SetData(msg);
        }
        protected override void Init()
        {
            // A type outside the six listed names fails Validate. msg may be null, and is then
            // left out of the JSON.
            Properties = new EventCollection(new[]
            {
                new EventKey("type",    new[]{"net", "gameserver", "ppserver", "mmpserver", "gamecenter", "facebook"},   true)
              , new EventKey("msg",     typeof(String),     false)
            });
        }
    }
    #endregion


    #region Social events
    public class UserIdentified_Event : StatEvent
    {
        public UserIdentified_Event()
        {
            EventName = "user_identified";

            // GameCenter maps to "apple_gc", GooglePlus to "google_pg", and any other network to
            // "gameserver".
            switch (GameCore.MainSocialApi.snID)
            {
                case SocialApi.SocialID.GameCenter:
                    Properties["type"].SetData("apple_gc");
                    break;
                case SocialApi.SocialID.GooglePlus:
                    Properties["type"].SetData("google_pg");
                    break;
                default:
                    Properties["type"].SetData("gameserver");
                    break;
            }
            
            Properties["id"].SetData(GameData.hero.getId());
        }
        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("type",   typeof(String), false)
                          , new EventKey("id",     typeof(String), false)
                       });
        }
    }
    #endregion


    #region IAP events
    public class PurchaseStarted_Event : StatEvent
    {
        public PurchaseStarted_Event()
        {
            EventName = "purchase_started";
        }

        protected override void Init()
        {}
    }

    public class PurchaseCanceled_Event : StatEvent
    {
        public PurchaseCanceled_Event()
        {
            EventName = "purchase_canceled";
        }

        protected override void Init()
        {}
    }

    public class PurchaseConfirmed_Event : StatEvent
    {
        public PurchaseConfirmed_Event()
        {
            EventName = "purchase_confirmed";
        }

        protected override void Init()
        {}
    }

    public class PurchaseMade_Event : StatEvent
    {
        public PurchaseMade_Event(string sku, float price, string currency, bool is_valid)
        {
            EventName = "purchase_made";

            Properties["sku"].SetData(sku);
            Properties["currency"].SetData(currency);
            Properties["price"].SetData(price);
            Properties["is_valid"].SetData(is_valid);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("sku",        typeof(String), true)
                          , new EventKey("currency",   typeof(String), true)
                          , new EventKey("price",      typeof(float),  true)
                          , new EventKey("is_valid",   typeof(bool),   true)
                       });
        }
    }
    #endregion


    #region User Progression events
    /// <summary>
    /// The tutorial, level and achievement events below share one required "name" key and differ
    /// only in their event name.
    /// </summary>
    public class TutorialStepStarted_Event : StatEvent
    {
        public TutorialStepStarted_Event(string name)
        {
            EventName = "tutorial_step_started";
            Properties["name"].SetData(name);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("name", typeof(String), true)
                       });
        }
    }

    public class TutorialStepCompleted_Event : StatEvent
    {
        public TutorialStepCompleted_Event(string name)
        {
            EventName = "tutorial_step_completed";
            Properties["name"].SetData(name);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("name", typeof(String), true)
                       });
        }
    }

    public class LevelStarted_Event : StatEvent
    {
        public LevelStarted_Event(string name)
        {
            EventName = "level_started";
            Properties["name"].SetData(name);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("name", typeof(String), true)
                       });
        }
    }

    public class LevelCompleted_Event : StatEvent
    {
        public LevelCompleted_Event(string name)
        {
            EventName = "level_completed";
            Properties["name"].SetData(name);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("name", typeof(String), true)
                       });
        }
    }

    public class AchievementsUnlocked_Event : StatEvent
    {
        public AchievementsUnlocked_Event(string name)
        {
            EventName = "achievement_unlocked";
            Properties["name"].SetData(name);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("name", typeof(String), true)
                       });
        }
    }

    public class ExpLevelUpdated_Event : StatEvent
    {
        public ExpLevelUpdated_Event(int val)
        {
            EventName = "exp_level_updated";
            Properties["val"].SetData(val);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("val", typeof(int), true)
                       });
        }
    }
    #endregion


    #region Virtual Currency events
    public class VirtualStoreOpened_Event : StatEvent
    {
        public VirtualStoreOpened_Event(string name)
        {
            EventName = "v_storecat_visited";
            Properties["name"].SetData(name);
        }

        protected override void Init()
        {
            // Here "name" is optional, and a null name is dropped from the JSON.
            Properties = new EventCollection(new []
                       {
                            new EventKey("name", typeof(String), false)
                       });
        }
    }

    public class VirtualPurchaseMade_Event : StatEvent
    {
        public VirtualPurchaseMade_Event(string sku)
        {
            EventName = "v_purchase_made";
            Properties["sku"].SetData(sku);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("sku", typeof(String), true)
                       });
        }
    }

    public class VirtualBalanceChanged_Event : StatEvent
    {
        /// <summary>
        /// Adds one optional float key per balance entry, named by the entry's key. Dictionary keys
        /// are unique, so Add cannot hit a duplicate. A null or empty balance leaves "props" out of
        /// the JSON.
        /// </summary>
        public VirtualBalanceChanged_Event(IDictionary<string, float> balance)
        {
            EventName = "v_balance_updated";

            if (balance != null && balance.Count > 0)
            {
                foreach (var kvp in balance)
                {
                    Properties.Add(new EventKey(kvp.Key, typeof(float), false));
                    Properties[kvp.Key].SetData(kvp.Value);
                }
            }
        }

        protected override void Init()
        {
            Properties = new EventCollection();
        }
    }
    #endregion


    #region Social Network events
    public class SocialNetworkConnected_Event : StatEvent
    {
        public SocialNetworkConnected_Event(string type, string id, string email, string name, string gender, string dob)
        {
            EventName = "sn_connected";

            // Null or empty arguments are skipped, leaving that key null so GetJson omits it.
            // Skipped or unlisted type and gender values fail Validate.
            if (!string.IsNullOrEmpty(type))
                Properties["type"].SetData(type);

            if (!String.IsNullOrEmpty(id))
                Properties["id"].SetData(id);

            if (!String.IsNullOrEmpty(email))
                Properties["email"].SetData(email);

            if (!String.IsNullOrEmpty(name))
                Properties["name"].SetData(name);

            if (!String.IsNullOrEmpty(gender))
                Properties["gender"].SetData(gender);

            if (!String.IsNullOrEmpty(dob))
                Properties["dob"].SetData(dob);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("type",    new[]{"facebook", "google", "twitter"},   false)
                          , new EventKey("id",      typeof(String),  false)
                          , new EventKey("email",   typeof(String),  false)
                          , new EventKey("name",    typeof(String),  false)
                          , new EventKey("gender",  new[]{"male", "female"},   false)
                          , new EventKey("dob",     typeof(String),  false)
                       });
        }
    }

    public class SocialNetworkDisconnected_Event : StatEvent
    {
        public SocialNetworkDisconnected_Event(string type)
        {
            EventName = "sn_disconnected";
            Properties["type"].SetData(type);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("type", new[]{"facebook", "google", "twitter"},   false)
                       });
        }
    }

    public class ShareContentClicked_Event : StatEvent
    {
        public ShareContentClicked_Event(string type)
        {
            EventName = "content_shared";
            Properties["type"].SetData(type);
        }

        protected override void Init()
        {
            // Here type is required, unlike in the connect and disconnect events; the three
            // allowed names are the same.
            Properties = new EventCollection(new[]
                       {
                            new EventKey("type", new[]{"facebook", "twitter", "google"}, true)
                       });
        }
    }

    public class InviteFriendsClicked_Event : StatEvent
    {
        public InviteFriendsClicked_Event(string type)
        {
            EventName = "friends_invited";
            Properties["type"].SetData(type);
        }

        protected override void Init()
        {
            Properties = new EventCollection(new[]
                       {
                            new EventKey("type", new[]{"facebook", "twitter", "google"}, true)
                       });
        }
    }
    #endregion
}
