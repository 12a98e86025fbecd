/*
 * Holds the client's global game state as static members: prototype tables loaded from data
 * resources, the logged-in hero, a time-expiring cache of other heroes, and lists for quests,
 * concerts, groups, promo events, mail, gifts, dungeons and totes that network responses fill. The
 * static constructor creates every prototype dictionary and registers one ProtoDataLoader per
 * table in protoDataList. It also subscribes onDataChanged, so notify() calls reach listeners
 * grouped by DataEvent subtype. Most parse and init methods merge a server model into the cached
 * object with the same id and create a new one only when none exists. initFirstLogin runs the
 * post-login sequence, and clear() resets per-session state while the prototype dictionaries keep
 * their entries.
 */
namespace Logic
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Xml;
	using GameUtils;
	using static GameCore;
	using static Logic.GameEnum;
	using UnityEngine;

    /// <summary>
    /// The static Instance, created in the static constructor, is the dispatcher that notify()
    /// fires through and that onDataChanged listens on for GameEvent.DATA_CHANGED.
    /// </summary>
    public class GameData : EventDispatcher
	{
        /// <summary>
        /// Prefix joined to every prototype resource name by loadProtoXmlData and loadProtoData, so
        /// "items" is loaded from "prototypes/items".
        /// </summary>
        private const string	PROTOTYPES_PATH = "prototypes/";
        private const int NPC_VERSION = 1;
        private const int PET_VERSION = 2;
		private const int ARENA_VERSION = 1;

        /// <summary>
        /// Bit masks that checkOfflineEvents tests against the notifications value from the login
        /// response; a value of 3 has both bits set and raises both notifications.
        /// </summary>
        private const int NOTIFICATION_ATTACKED_WIN = 1;
        private const int NOTIFICATION_ATTACKED_LOSE = 2;

        /// <summary>
        /// The static constructor sets this to null. initFirstLogin reads session.serverTime to
        /// stamp hero.itemsTime and hero.abilitiesTime, so it must be assigned before login data is
        /// processed.
        /// </summary>
        static public LogicSession session;

        /// <summary>
        /// Prototype tables keyed by prototype id. Each dictionary is created once in the static
        /// constructor and passed to a ProtoDataLoader in _fillProtoDataList. The lookup methods
        /// below read these same instances, and no shown code reassigns them.
        /// </summary>
        private static Dictionary<int, AbilityProto>				_abilityPrototypes;
        private static Dictionary<int, ItemProto>					_itemPrototypes;
        private static Dictionary<int, QuestPrototype>				_quetsPrototypes;
        private static Dictionary<int, QuestAnswer>					_quetsAnswers;
        private static Dictionary<int, HeroClassData>				_heroClasses;
        private static Dictionary<int, MasterData>					_trainingMasters;
        private static Dictionary<int, HitAnim>						_hitAnimations;
        private static Dictionary<int, NominationData>				_nominations;
        private static Dictionary<int, StudioRoomData>				_studioRooms;
        private static Dictionary<int, RegionData>					_regions;
        private static Dictionary<int, TextQuestProto>				_textQuetsPrototypes;
        private static Dictionary<int, TQReward>						_textQuetsRewards;
        private static Dictionary<int, ConcertPlace>					_concertPlaces;
        private static Dictionary<int, BattlePlace>					_arenas;
        private static Dictionary<int, Tournament>					_tournaments;
        private static Dictionary<int, MapBonusData>					_mapBonuses;
        private static Dictionary<int, CollectionPrototype>			_collections;
        private static Dictionary<int, Logic.Group.GroupClubProto>	_groupClubs;
        private static Dictionary<int, News>							_news;
        private static Dictionary<int, NPCProto>						_npcs;
        private static Dictionary<int, NPCEquipData>					_npc_equip;
        /// <summary>
        /// Unlike the other tables, NPC names are kept in two lists split by gender. They are
        /// filled record by record through _addNpcName, and getNpcName reads them by index.
        /// </summary>
        private static List<NpcNameData>								_npc_male_names;
        private static List<NpcNameData>								_npc_female_names;
        private static Dictionary<int, BattleCondition>				_conditions;
        private static Dictionary<int, BattleConditionCompare>		_conditionCmpTypes;
        private static Dictionary<int, BattleConditionType>			_conditionTypes;
        private static Dictionary<int, TrophyProto>					_trophies;
        private static Dictionary<int, EquipClass>					_equipClasses;
        private static Dictionary<int, QuestAvatar>					_taskQuestAvatars;
        private static Dictionary<int, QuestResource>				_taskQuestResources;
        private static Dictionary<int, TaskQuestProto>				_taskQuestPrototypes;
        private static Dictionary<int, CarProto>						_cars;
        private static Dictionary<int, FactoryProto>					_factories;
        private static Dictionary<int, FactoryResource>				_factoryResources;
        private static Dictionary<int, StemCellJarProto>				_stemJars;		
        private static Dictionary<int, AchievementProto>				_achievements;
        private static Dictionary<int, global::LeaderboardProto>		_leaderboards;
        private static Dictionary<int, global::BankItemProto>			_bankItems;
        private static Dictionary<int, global::InAppItemProto>		_inappItems;

		
		public static ProtocolModels.GetCursResponseProtocolModel exchangeCurs = null;
        #region CURRENT_MASTER
        /// <summary>
        /// -1 is the starting value and the value _clearCommon restores on clear(). The setter only
        /// writes when the value changes.
        /// </summary>
        private static int _currentMasterID = -1;
        public static int currentMasterID
        {
            get { return _currentMasterID; }
            set 
            { 
                if(_currentMasterID != value)
                {
                    _currentMasterID = value;
                }
            }
        }
        #endregion
		
		/// <summary>
		/// Holds the last fights response; updateFights compares the next response against it
		/// before replacing it.
		/// </summary>
		public static ProtocolModels.UpdateHeroFightResponseProtocolModel	licenseShopData = null;
		public static void updateFights(ProtocolModels.UpdateHeroFightResponseProtocolModel licenseItems)
		{
			// A purchase statistic is logged only when previous data exists with a non-empty
			// fights list and the previous price count equals the new fights count; in every case
			// the new model becomes licenseShopData at the end, even when it is null.
			if(licenseItems!=null && licenseShopData!=null && licenseShopData.fights!=null && licenseShopData.fights.Count>0)
				if(licenseShopData.fightPrices.Count == licenseItems.fights.Count)
				{
					// Pairs old and new fights by position. For example, old [5,3,0] against new
					// [5,2,0] differs only at index 1, so numFights becomes the old value 3 and
					// the FightLicense format is logged with 3; if the first differing old value
					// is 0, the RefreshFightLicenses format is used instead.
					IEnumerable<int> ii = licenseShopData.fights.Where( (elm, index) => elm != licenseItems.fights[index]);
					if ( ii != null && ii.Count() > 0 )
					{
						int numFights = ii.First();
						string fev = Statistics.VirtualGoods.FightLicense;
						if(numFights==0)
							fev = Statistics.VirtualGoods.RefreshFightLicenses;
						Statistics.GlobalLogEvent.fireEvent( "purchaseVirtual", String.Format(fev, numFights) );
					}
				}
			licenseShopData = licenseItems;
		}
		/// <summary>
		/// Resets session leftovers shared by several screens. Training masters stay in the
		/// prototype table, but each one's program is set to null. The tutorial notification
		/// subscription and its flags are also dropped.
		/// </summary>
		private static void _clearCommon()
		{
			exchangeCurs = null;
            _currentMasterID = -1;
            foreach (KeyValuePair<int, MasterData> pair in _trainingMasters)
            {
                pair.Value.program = null;
            }
			licenseShopData = null;
            Tutorial.TutorialDescription.unsubscribeOnNotifications();
            Gui.TutorialForm.isMainTutorialFinished = false;
            Tutorial.TutorialDescription.clearAllNotificationFlags();
		}
        ////////////////////////////////////////////////////////////////////////
        public static ClubItemProto ticket { get; private set; }
        public static Dictionary<int, int> fightsProto { get; private set; }
        ////////////////////////////////////////////////////////////////////////
        public static List<ProtoDataLoader> protoDataList = new List<ProtoDataLoader>();
        /// <summary>
        /// Registers one loader per prototype table, each with a resource name, a record type and
        /// the target dictionary. Items and NPC names also pass add callbacks (_addItemProto,
        /// _addNpcName). The NPC names loader passes null as its dictionary because names go into
        /// the gender lists instead. The tutorial supplies its own loader, placed between the equip
        /// classes and task quests.
        /// </summary>
        static private void _fillProtoDataList()
        {
            protoDataList.Add(new ProtoDataLoader("abilities", typeof(AbilityProto), _abilityPrototypes));
            protoDataList.Add(new ProtoDataLoader("items", typeof(ItemProto), _itemPrototypes, ItemProto.createItemPrototype, _addItemProto));
            protoDataList.Add(new ProtoDataLoader("bquests", typeof(QuestPrototype), _quetsPrototypes));
            protoDataList.Add(new ProtoDataLoader("bqanswers", typeof(QuestAnswer), _quetsAnswers));
            protoDataList.Add(new ProtoDataLoader("heroclasses", typeof(HeroClassData), _heroClasses));
            protoDataList.Add(new ProtoDataLoader("masters", typeof(MasterData), _trainingMasters));
            protoDataList.Add(new ProtoDataLoader("hitanims", typeof(HitAnim), _hitAnimations));
            protoDataList.Add(new ProtoDataLoader("nominations", typeof(NominationData), _nominations));
            protoDataList.Add(new ProtoDataLoader("studioroom", typeof(StudioRoomData), _studioRooms));
            protoDataList.Add(new ProtoDataLoader("regions", typeof(RegionData), _regions));
            protoDataList.Add(new ProtoDataLoader("tquests", typeof(TextQuestProto), _textQuetsPrototypes));
            protoDataList.Add(new ProtoDataLoader("tqrewards", typeof(TQReward), _textQuetsRewards));
            protoDataList.Add(new ProtoDataLoader("concert_places", typeof(ConcertPlace), _concertPlaces));
            protoDataList.Add(new ProtoDataLoader("arenas", typeof(BattlePlace), _arenas));
            protoDataList.Add(new ProtoDataLoader("npcs", typeof(NPCProto), _npcs));
            protoDataList.Add(new ProtoDataLoader("npc_equip", typeof(NPCEquipData), _npc_equip));
            protoDataList.Add(new ProtoDataLoader("npc_names", typeof(NpcNameData), null, null, _addNpcName));
            protoDataList.Add(new ProtoDataLoader("tournaments", typeof(Tournament), _tournaments));
            protoDataList.Add(new ProtoDataLoader("map_bonuses", typeof(MapBonusData), _mapBonuses));
            protoDataList.Add(new ProtoDataLoader("collections", typeof(CollectionPrototype), _collections));
            protoDataList.Add(new ProtoDataLoader("group_clubs", typeof(Logic.Group.GroupClubProto), _groupClubs));
            protoDataList.Add(new ProtoDataLoader("news", typeof(News), _news));
            protoDataList.Add(new ProtoDataLoader("battleconditions", typeof(BattleCondition), _conditions));
            protoDataList.Add(new ProtoDataLoader("battleconditionscmp", typeof(BattleConditionCompare), _conditionCmpTypes));
            protoDataList.Add(new ProtoDataLoader("battleconditiontypes", typeof(BattleConditionType), _conditionTypes));
            protoDataList.Add(new ProtoDataLoader("trophies", typeof(TrophyProto), _trophies));
            protoDataList.Add(new ProtoDataLoader("equipclasses", typeof(EquipClass), _equipClasses));
            protoDataList.Add(Tutorial.getProtoDataLoader());
            protoDataList.Add(new ProtoDataLoader("taskquests", typeof(TaskQuestProto), _taskQuestPrototypes));
            protoDataList.Add(new ProtoDataLoader("questavatars", typeof(QuestAvatar), _taskQuestAvatars));
            protoDataList.Add(new ProtoDataLoader("questresources", typeof(QuestResource), _taskQuestResources));
            protoDataList.Add(new ProtoDataLoader("factory_resources", typeof(FactoryResource), _factoryResources));
            protoDataList.Add(new ProtoDataLoader("factories", typeof(FactoryProto), _factories));
            protoDataList.Add(new ProtoDataLoader("cars", typeof(CarProto), _cars));
            protoDataList.Add(new ProtoDataLoader("stemcelljars", typeof(StemCellJarProto), _stemJars));
            protoDataList.Add(new ProtoDataLoader("achievements", typeof(AchievementProto), _achievements));
            protoDataList.Add(new ProtoDataLoader("leaderboards", typeof(global::LeaderboardProto), _leaderboards));
            protoDataList.Add(new ProtoDataLoader("bank_items", typeof(global::BankItemProto), _bankItems));

            // Only one in-app list is registered. The Editor uses the Google Play list like
            // Android, iOS uses its own list, and on any other platform no loader is added, so
            // _inappItems stays empty.
            if ((global::Config.Platform.Android || global::Config.Platform.Editor))
            {
                protoDataList.Add(new ProtoDataLoader("inapps_googleplay", typeof(global::InAppItemProto), _inappItems));

            }
            else if (global::Config.Platform.iOS)
            {
                protoDataList.Add(new ProtoDataLoader("inapps_ios", typeof(global::InAppItemProto), _inappItems));
            }
        }

		//------------------------
		public static XmlNode loadProtoXmlData(string resourceName)
		{
			XmlNode result = ResourceLoader.loadDataXml(PROTOTYPES_PATH + resourceName);
            if (result == null)
            {
                Log.e("{0}.xml not loaded", resourceName);
            }
            return result;
        }
        //------------------------
		public static Resource<TextAsset> loadProtoData(string resourceName)
		{
			Resource<TextAsset> result = ResourceLoader.loadData(PROTOTYPES_PATH + resourceName);
			if (result == null)
			{
				Log.e("{0} not loaded", resourceName);
			}
			return result;
		}
		//------------------------
		private static void _updatePrototypes(XmlNode overrides)
		{
            foreach (ProtoDataLoader pdl in protoDataList)
            {
                pdl.overridePrototype(overrides);
            }
            postInit();
		}
		//------------------------
        public static void postInit()
        {
            Tutorial.LoadTutorialDescription("tutorial");   //должно быть после прототипов квестов, итемов, ask.ref
        }
        //------------------------
		private static void _addItemProto(AbstractData data)
		{
			ItemProto ip = data as ItemProto;
			if(ip==null)
				return;

			if(ip is ClubItemProto)
			{
				ClubItemProto cip = ip as ClubItemProto;
				if(cip.isTicket())
					ticket = cip;
				else
				{
					// All three recognised short names store cip.id, so every fightsProto entry
					// maps an id to itself. Any other short name leaves nFights at -1, and the
					// item is not indexed.
					int nFights = -1;
					switch(cip.shortName)
					{
						case "cFights1" : 
							nFights = cip.id;
							break;
						case "cFights2" : 
							nFights = cip.id;
							break;
						case "cFights3" :
							nFights = cip.id;
							break;
					}
					if(nFights>=0)
					{
						if(fightsProto == null)
						{
							fightsProto = new Dictionary<int, int>();
						}
						fightsProto.Add(nFights, cip.id);
					}
				}
			}
		}
		//------------------------
		private static void _addNpcName(AbstractData data)
		{
			NpcNameData nip = data as NpcNameData;
			if(nip == null)
				return;
			List<NpcNameData> lst = nip.isMale() ? _npc_male_names : _npc_female_names;
			if(nip.checkLocale(isRussianLocale))
				lst.Add(nip);
		}
		//------------------------
		public static ItemProto getItemProto(int protoId)
        {
            // Id 0 returns null without logging. A missing or null entry for any other id is
            // logged and also returns null.
            if (_itemPrototypes == null || protoId == 0)
            {
                return null;
            }
            ItemProto result = null;
            if (!_itemPrototypes.TryGetValue(protoId, out result) || result == null)
            {
				Log.e("Item prototype not found, id: {0}", protoId);
			}
			return result;
		}
		//------------------------
        /// <summary>
        /// Поиск предмета по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ItemProto getItemProtoByName(string name)
        {
            foreach(KeyValuePair<int, ItemProto> pair in _itemPrototypes)
			{
                if (pair.Value != null && pair.Value.shortName == name)
                    return pair.Value;
			}
            return null;
        }
		//------------------------
        public static HeroClassData getClass(int classId)
        {
            HeroClassData result = null;
            // Logs both when the class table is missing and when the id is absent or maps to null;
            // the result is null in either case.
            if (_heroClasses == null || !_heroClasses.TryGetValue(classId, out result) || result == null)
            {
                Log.e("Hero class {0} not found", classId);
            }
            return result;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy. Changes made by a caller are seen by
        /// every later lookup, and the same holds for the other get...s() accessors here.
        /// </summary>
        public static Dictionary<int, HeroClassData> getClasses()
        {
            return _heroClasses;
        }

        public static AbilityProto abilityProto(int abilId)
        {
            AbilityProto result = null;
            // Like most id lookups in this class, a missing or null entry is logged through Log.e
            // and null is returned, so callers must null-check the result.
            if (!_abilityPrototypes.TryGetValue(abilId, out result) || result == null)
            {
                Log.e("Ability prototype {0} not found", abilId);
            }
            return result;
        }

        /// <summary>
        /// Linear scan by shortName, returning the first non-null match or null; it does not log on
        /// a miss.
        /// </summary>
        public static AbilityProto abilityProtoByShortName(string name)
        {
            foreach (KeyValuePair<int, AbilityProto> pair in _abilityPrototypes)
            {
                if (pair.Value != null && pair.Value.shortName == name)
                    return pair.Value;
            }
            return null;
        }

        public static HitAnim getHitAnim(int id)
        {
            HitAnim result = null;
            if (!_hitAnimations.TryGetValue(id, out result) || result == null)
            {
                Log.e("Hit animation {0} not found", id);
            }
            return result;
        }

        public static NominationData getNomination(int id)
        {
            NominationData result = null;
            if (!_nominations.TryGetValue(id, out result) || result == null)
            {
                Log.e("Nomination data {0} not found", id);
            }
            return result;
        }

        public static StemCellJarProto getStemJar(int id)
        {
            StemCellJarProto result = null;
            if (!_stemJars.TryGetValue(id, out result) || result == null)
            {
                Log.e("StemJar data {0} not found", id);
            }
            return result;
        }

        public static Dictionary<int, AchievementProto> getAchievements()
        {
            return _achievements;
        }

        public static AchievementProto getAchievement(int id)
        {
            AchievementProto result = null;
            if (!_achievements.TryGetValue(id, out result) || result == null)
            {
                Log.e("Achievement with id {0} not found", id);
            }
            return result;
        }

        public static Dictionary<int, global::LeaderboardProto> getLeaderboards()
        {
            return _leaderboards;
        }

        public static global::LeaderboardProto getLeaderboard(int id)
        {
            global::LeaderboardProto result = null;
            if (!_leaderboards.TryGetValue(id, out result) || result == null)
            {
                Log.e("Leaderboard with id {0} not found", id);
            }
            return result;
        }

        public static Dictionary<int, global::BankItemProto> getBankItems()
        {
            return _bankItems;
        }

        public static Dictionary<int, global::InAppItemProto> getInAppItems()
        {
            return _inappItems;
        }

        /// <summary>
        /// Matches the shortName exactly through Equals, scanning whichever in-app list
        /// _fillProtoDataList loaded for the platform. It logs and returns null when nothing
        /// matches.
        /// </summary>
        public static global::InAppItemProto getInAppItem(string shortName)
        {
            foreach (KeyValuePair<int, global::InAppItemProto> pair in _inappItems)
            {
                if (pair.Value.shortName.Equals(shortName))
                    return pair.Value;
            }
            Log.e("InApp item with shortName {0} not found", shortName);
            return null;
        }

        public static StudioRoomData getStudioRoom(int id)
        {
            StudioRoomData result = null;
            if (!_studioRooms.TryGetValue(id, out result) || result == null)
            {
                Log.e("Studio room data {0} not found", id);
            }
            return result;
        }

        public static RegionData getRegion(int id)
        {
            RegionData result = null;
            if (!_regions.TryGetValue(id, out result) || result == null)
            {
                Log.e("Map region data {0} not found", id);
            }
            return result;
        }

        public static Dictionary<int, RegionData> getRegions()
        {
            return _regions;
        }

        public static NPCProto getNpc(int id)
        {
            NPCProto result = null;
            if (!_npcs.TryGetValue(id, out result) || result == null)
            {
                Log.e("NPC data {0} not found", id);
            }
            return result;
        }

        public static BattlePlace getBattlePlace(int id)
        {
            BattlePlace result = null;
            if (!_arenas.TryGetValue(id, out result) || result == null)
            {
                Log.e("Battle place data {0} not found", id);
            }
            return result;
        }

        /// <summary>
        /// Unlike the other id lookups, a miss here is not logged; it only returns null.
        /// </summary>
        public static NPCEquipData getNpcEquip(int id)
        {
            NPCEquipData result = null;
            _npc_equip.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Linear scan by equip name; returns null without logging when nothing matches.
        /// </summary>
        public static NPCEquipData getNpcEquipByName(string name)
        {
            foreach (KeyValuePair<int, NPCEquipData> pair in _npc_equip)
            {
                if (pair.Value.name == name)
                    return pair.Value;
            }
            return null;
        }

        /// <summary>
        /// Looks up the equip set by id and passes the seed on to its generate method. It returns
        /// null when the id is unknown.
        /// </summary>
        public static UnitRenderData generateNpcEquip(int id, int seed)
        {
            NPCEquipData equip = getNpcEquip(id);
            return equip != null ? equip.generate(seed) : null;
        }

        /// <summary>
        /// Returns one type per nomination entry in enumeration order, so types shared by several
        /// nominations appear more than once.
        /// </summary>
        public static List<int> getNominationTypes()
        {
            List<int> result = new List<int>(_nominations.Count);
            foreach (KeyValuePair<int, NominationData> pair in _nominations)
            {
                result.Add(pair.Value.type);
            }
            return result;
        }

        /// <summary>
        /// A positive index picks the male list and a negative one picks the female list. The
        /// absolute value minus one wraps around the list length. For example, with 3 male names,
        /// index 5 gives (5-1)%3 = 1 and selects the second male name, while index -1 selects the
        /// first female name.
        /// </summary>
        public static string getNpcName(int nameIndex)
        {
            List<NpcNameData> names = nameIndex > 0 ? _npc_male_names : _npc_female_names;
            NpcNameData nameData = names[(Math.Abs(nameIndex) - 1) % names.Count];
            return nameData.name;
        }

        public static CollectionPrototype getCollection(int id)
        {
            CollectionPrototype result = null;
            if (!_collections.TryGetValue(id, out result) || result == null)
            {
                Log.e("Collection data {0} not found", id);
            }
            return result;
        }

        /// <summary>
        /// Looks up the collection first (logging if it is unknown) and then asks it for the
        /// element; the result is null if either step finds nothing.
        /// </summary>
        public static CollectionItemPrototype getCollectionElement(int id, int elementId)
        {
            CollectionPrototype collection = getCollection(id);
            return collection != null ? collection.findElement(elementId) : null;
        }

        public static BattleCondition getCondition(int id)
        {
            BattleCondition result = null;
            if (!_conditions.TryGetValue(id, out result) || result == null)
            {
                Log.e("Battle condition data {0} not found", id);
            }
            return result;
        }

        public static BattleConditionType getConditionType(int id)
        {
            BattleConditionType result = null;
            if (!_conditionTypes.TryGetValue(id, out result) || result == null)
            {
                Log.e("Battle condition types data {0} not found", id);
            }
            return result;
        }

        public static BattleConditionCompare getConditionCompare(int id)
        {
            BattleConditionCompare result = null;
            if (!_conditionCmpTypes.TryGetValue(id, out result) || result == null)
            {
                Log.e("Battle compare condition data {0} not found", id);
            }
            return result;
        }

        public static Tournament getTournament(int id)
        {
            Tournament result = null;
            if (!_tournaments.TryGetValue(id, out result) || result == null)
            {
                Log.e("Tournament data {0} not found", id);
            }
            return result;
        }

        public static TrophyProto getTrophy(int id)
        {
            TrophyProto result = null;
            if (!_trophies.TryGetValue(id, out result) || result == null)
            {
                Log.e("Trophy data {0} not found", id);
            }
            return result;
        }

        public static ConcertPlace getConcertPlace(int id)
        {
            ConcertPlace result = null;
            if (!_concertPlaces.TryGetValue(id, out result) || result == null)
            {
                Log.e("Concert place data {0} not found", id);
            }
            return result;
        }

        public static Logic.Group.GroupClubProto getGroupClub(int id)
        {
            Logic.Group.GroupClubProto result = null;
            if (!_groupClubs.TryGetValue(id, out result) || result == null)
            {
                Log.e("Group club data {0} not found", id);
            }
            return result;
        }

        public static CarProto getCar(int id)
        {
            CarProto result = null;
            if (!_cars.TryGetValue(id, out result) || result == null)
            {
                Log.e("Car data {0} not found", id);
            }
            return result;
        }

        public static FactoryProto getFactory(int id)
        {
            FactoryProto result = null;
            if (!_factories.TryGetValue(id, out result) || result == null)
            {
                Log.e("Factory data {0} not found", id);
            }
            return result;
        }

        /// <summary>
        /// Linear scan returning the first factory prototype with a matching type, or null.
        /// </summary>
        public static FactoryProto getFactoryByType(int type)
        {
            foreach (KeyValuePair<int, FactoryProto> pair in _factories)
            {
                if (pair.Value.type == type)
                    return pair.Value;
            }
            return null;
        }

        public static FactoryResource getFactoryResource(int id)
        {
            FactoryResource result = null;
            if (!_factoryResources.TryGetValue(id, out result) || result == null)
            {
                Log.e("Factory resourse data {0} not found", id);
            }
            return result;
        }

        public static Dictionary<int, MasterData> getMasters()
        {
            return _trainingMasters;
        }

        public static MasterData getMaster(int id)
        {
            MasterData result = null;
            if (!_trainingMasters.TryGetValue(id, out result) || result == null)
            {
                Log.e("Training data {0} not found", id);
            }
            return result;
        }

        public static Dictionary<int, News> getNews()
        {
            return _news;
        }

        public static Dictionary<int, Logic.Group.GroupClubProto> getGroupClubs()
        {
            return _groupClubs;
        }

        /// <summary>
        /// Per-tick hook that only refreshes the expiry timer of the heroes cache with the current
        /// time.
        /// </summary>
        internal static void Quant(float deltaTime, float time)
        {
            heroes.refreshTimer(time);
        }

        public static MapBonusData getMapBonus(int id)
        {
            MapBonusData result = null;
            if (!_mapBonuses.TryGetValue(id, out result) || result == null)
            {
                Log.e("MapBonusData {0} not found", id);
            }
            return result;
        }
		//------------------------
        internal static void clear()
        {
            // Resets per-session state in this fixed order. _clearHeroData replaces hero,
            // notificationData and the other hero objects near the end. The steps before it still
            // work on the previous session's instances, and Gui.HotNewsForm.clear runs last.
            HeroInventory.clear();
            _clearCommon();
            _clearQuests();
            _clearGroups();
            _clearConcerts();
            _clearNotepad();
            _clearCollections();
            _clearCars();
            _clearChangedDataHandlers();
            _clearAtomic();
            _clearPromo();
            _clearDungeons();
            _clearAchivements();
            _clearSpecialOffers();
            _clearHeroData();
            _clearInvitesData();
            _clearGiftsForVIP();
            _clearMapRegions();
            Gui.HotNewsForm.clear();
        }

        /// <summary>
        /// Returns false until the hero is initialised. After that, the level threshold depends on
        /// whether the share follows a level-up or another reward.
        /// </summary>
        internal static bool canShareReward(bool levelUp = false)
        {
            if (!hero.isInited())
            {
                return false;
            }
            return levelUp ? hero.lvl >= HeroData.SHARE_REWARD_LEVELUP_START_LEVEL : hero.lvl >= HeroData.SHARE_REWARD_START_LEVEL;
        }

        #region ACHIEVEMENTS
        private static void _clearAchivements()
        {
            achivements = null;
        }

        /// <summary>
        /// Applies a full achievement list from the server. When logged in to the Google Play or
        /// Game Center social API, the platform's default completion banner is turned off during
        /// the replay. The finally block turns it back on even if an update throws.
        /// </summary>
        public static void initAchievements(List<ProtocolModels.AchievementProtocolModel> list)
        {
            if (list == null)
            {
                return;
            }
            bool hideBanner = GameCore.MainSocialApi.isLogin && (GameCore.MainSocialApi is GooglePlaySocialApi || GameCore.MainSocialApi is GameCenterSocialApi);
            try
            {
                if (hideBanner)
                {
                    GameCore.MainSocialApi.ShowDefaultAchievementCompletionBanner(false);
                }
                foreach (ProtocolModels.AchievementProtocolModel item in list)
                {
                    updateAchievement(item);
                }
            }
            finally
            {
                if (hideBanner)
                {
                    GameCore.MainSocialApi.ShowDefaultAchievementCompletionBanner(true);
                }
            }
        }

        /// <summary>
        /// Merges one achievement by id into achivements, creating the list and entry on first
        /// sight. Only an update to an existing entry refreshes the HUD claim state. Every update,
        /// new or existing, is forwarded to the Google Play or Game Center API when the player is
        /// logged in there.
        /// </summary>
        public static void updateAchievement(ProtocolModels.AchievementProtocolModel protocol)
        {
            if (protocol == null)
            {
                return;
            }
            if (achivements == null)
            {
                achivements = new List<Achievement>();
            }
            Achievement achievement = achivements.Find(item => item.id == protocol.id);
            bool exists = true;
            if (achievement == null)
            {
                achievement = new Achievement();
                achivements.Add(achievement);
                exists = false;
            }
            achievement.parse(protocol, exists);
            if (exists)
            {
                Gui.Hud.HudForm.UpdateClaimAchievementRewards();
            }
            bool sendToSocial = GameCore.MainSocialApi.isLogin && (GameCore.MainSocialApi is GooglePlaySocialApi || GameCore.MainSocialApi is GameCenterSocialApi);
            if (sendToSocial)
            {
                GameCore.MainSocialApi.SendAchievement(achievement);
            }
        }
        #endregion

        private static void _clearAtomic()
        {
            // Replaces the object instead of clearing it, so any reference taken before clear()
            // keeps the old data.
            atomicGame = new AtomicGameData();
        }

        #region CARS
        private static void _clearCars()
        {
            if (heroFactories != null)
            {
                heroFactories.Clear();
            }
        }

        /// <summary>
        /// Linear search of the hero's factories by id. It returns null when the list has not been
        /// set or the id is absent.
        /// </summary>
        public static CarFactory findFactory(int factoryId)
        {
            if (heroFactories != null)
            {
                foreach (CarFactory factory in heroFactories)
                {
                    if (factory.id == factoryId)
                        return factory;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first hero factory whose prototype lists the resource id, skipping factories
        /// whose prototype cannot be found.
        /// </summary>
        public static CarFactory findFactoryByResId(int resourceId)
        {
            if (heroFactories != null)
            {
                foreach (CarFactory factory in heroFactories)
                {
                    FactoryProto proto = factory.proto();
                    if (proto != null && proto.hasResource(resourceId))
                        return factory;
                }
            }
            return null;
        }

        /// <summary>
        /// For every hero car that is not ready at the current server time, records it as
        /// upgradedCar on the factory with the car's fid. Ready cars leave whatever their factory
        /// already holds unchanged.
        /// </summary>
        public static void updateFactoryCars()
        {
            if (hero.cars != null)
            {
                foreach (Car car in hero.cars)
                {
                    if (!car.isReady(GameCore.LogicSession.serverTimeL))
                    {
                        CarFactory factory = findFactory(car.fid);
                        if (factory != null)
                        {
                            factory.upgradedCar = car;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks factories in list order and keeps the last one that is ready and can upgrade the
        /// car. It returns early at the first such factory whose upgrade the hero can also buy. For
        /// example, if factories A and B both fit but only B is affordable, B is returned; if
        /// neither is affordable, B is returned as the last fit.
        /// </summary>
        public static CarFactory findBestUpgrade(Car car)
        {
            if (heroFactories == null)
            {
                return null;
            }
            CarFactory result = null;
            foreach (CarFactory factory in heroFactories)
            {
                if (factory.isReady(GameCore.LogicSession.serverTimeL, true) && car.canUpgrade(factory.id))
                {
                    result = factory;
                    if (car.canBuyUpgrade(hero, factory.id))
                    {
                        return result;
                    }
                }
            }
            return result;
        }
        #endregion

        #region DATA_CHANGES
        private static void _clearChangedDataHandlers()
        {
            if (_changesHandlers != null)
            {
                _changesHandlers.Clear();
            }
        }

        public static void notify(DataEvent.SubType type)
        {
            notify(type, null);
        }

        /// <summary>
        /// Dispatches through Instance. The static constructor subscribed onDataChanged to
        /// GameEvent.DATA_CHANGED on that same dispatcher, and it routes DataEvent objects to the
        /// handlers registered for their subtype.
        /// </summary>
        public static void notify(DataEvent.SubType type, object data)
        {
            Instance.dispatchEvent(new DataEvent(type, data));
        }

        /// <summary>
        /// Registers a handler under its subtype key, creating the table and per-type list lazily.
        /// A null handler or subtype 0 is ignored. Nothing prevents duplicates, so a handler added
        /// twice for one subtype is invoked twice.
        /// </summary>
        public static void addDataChangeListener(DataEvent.SubType type, dispatchGameDataHandlerDelegate handler)
        {
            if (handler == null || type == 0)
            {
                return;
            }
            if (_changesHandlers == null)
            {
                _changesHandlers = new Dictionary<int, List<dispatchGameDataHandlerDelegate>>();
            }
            List<dispatchGameDataHandlerDelegate> handlers = null;
            int key = (int)type;
            if (!_changesHandlers.TryGetValue(key, out handlers))
            {
                handlers = new List<dispatchGameDataHandlerDelegate>();
                _changesHandlers.Add(key, handlers);
            }
            handlers.Add(handler);
        }

        /// <summary>
        /// Removes the handler from every subtype list. List.Remove drops only the first occurrence
        /// per list, so a handler added twice for one type stays registered once.
        /// </summary>
        public static void removeDataChangeListener(dispatchGameDataHandlerDelegate handler)
        {
            if (_changesHandlers == null || handler == null)
            {
                return;
            }
            foreach (KeyValuePair<int, List<dispatchGameDataHandlerDelegate>> pair in _changesHandlers)
            {
                pair.Value.Remove(handler);
            }
        }

        /// <summary>
        /// Routes a dispatched DataEvent to the handlers registered for its subtype. It returns
        /// false on every path, and the handlers' own return values are ignored.
        /// </summary>
        private static bool onDataChanged(Event evt)
        {
            if (_changesHandlers == null)
            {
                return false;
            }
            DataEvent dataEvent = evt as DataEvent;
            if (dataEvent == null)
            {
                return false;
            }
            List<dispatchGameDataHandlerDelegate> handlers = null;
            int key = (int)dataEvent.subType;
            if (!_changesHandlers.TryGetValue(key, out handlers) || handlers == null)
            {
                return false;
            }
            // Handlers are invoked while this list is being enumerated. A handler that adds or
            // removes a listener of the same subtype during the call changes the list mid-foreach,
            // which makes List throw InvalidOperationException.
            foreach (dispatchGameDataHandlerDelegate handler in handlers)
            {
                handler.Invoke(dataEvent);
            }
            return false;
        }
        #endregion

        #region COLLECTIONS
        private static void _clearCollections()
        {
            if (collectionsData != null)
            {
                collectionsData.Clear();
            }
        }

        /// <summary>
        /// Merges server collection progress by prototype id, creating the list on first use.
        /// Existing entries are re-parsed as updates, and new ones are parsed fresh and appended.
        /// In both cases the matching prototype is notified so its listeners refresh.
        /// </summary>
        public static void parseCollectionsData(List<ProtocolModels.HeroCollectionProtocolModel> data)
        {
            if (collectionsData == null)
            {
                collectionsData = new List<CollectionData>();
            }
            foreach (ProtocolModels.HeroCollectionProtocolModel item in data)
            {
                CollectionData collection = getCollectionData(item.id);
                if (collection != null)
                {
                    collection.parse(item, true);
                }
                else
                {
                    collection = new CollectionData();
                    collection.parse(item);
                    collectionsData.Add(collection);
                }
                CollectionPrototype proto = collection.prototype;
                if (proto != null)
                {
                    proto.notify();
                }
            }
        }

        /// <summary>
        /// Linear search by prototype id. It returns null if no collection data has been received
        /// yet.
        /// </summary>
        public static CollectionData getCollectionData(int protoId)
        {
            if (collectionsData == null)
            {
                return null;
            }
            foreach (CollectionData collection in collectionsData)
            {
                if (collection.protoId == protoId)
                    return collection;
            }
            return null;
        }

        /// <summary>
        /// Adds one found element to its collection's count at data.pos and notifies the
        /// collection. The found screen is shown only when this call completes the collection. For
        /// example, with proto.size 5, going from 4 to 5 distinct items shows it, but a duplicate
        /// that leaves the count at 5 does not.
        /// </summary>
        public static void notifyCollectionElement(CollectionElementData data, bool showScreen = true)
        {
            if (data == null || data.id == 0)
            {
                return;
            }
            CollectionData collection = getCollectionData(data.protoId);
            CollectionPrototype proto = getCollection(data.protoId);
            if (collection != null && proto != null)
            {
                int collectedBefore = collection.differentItemCollected;
                collection.updateCount(data.pos, 1);
                collection.notify();
                int collectedAfter = collection.differentItemCollected;
                if (collectedAfter == proto.size && collectedAfter > collectedBefore)
                {
                    notificationData.showCollectionFound(collection);
                }
            }
        }
        #endregion

        #region CONCERTS
        /// <summary>
        /// Resets concert state to its starting values, including ticketPrice back to 1, and clears
        /// the studio's new-ticket marker.
        /// </summary>
        private static void _clearConcerts()
        {
            concerts.Clear();
            hasFreeTicket = false;
            Gui.StudioForm.setNewTicket(false);
            _lastConcertUpdateTime = 0;
            _concertCooldownTime = 0;
            lastConcertId = 0;
            lastConcertUpdateLevel = 0;
            ticketPrice = 1;
        }

        /// <summary>
        /// Replaces the concert list with a full server snapshot and records the update and
        /// cooldown times. The incoming list is sorted by time in place, so the caller's list is
        /// reordered too. lastConcertId is not reset here and only grows as a running maximum of
        /// the ids seen.
        /// </summary>
        public static void initConcertList(List<ProtocolModels.ConcertFullProtocolModel> concerts, long serverTime, long lastWinTime, int price)
        {
            GameData.concerts.Clear();
            _lastConcertUpdateTime = serverTime;
            _concertCooldownTime = lastWinTime;
            ticketPrice = price;
            concerts.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (ProtocolModels.ConcertFullProtocolModel item in concerts)
            {
                ConcertData concert = new ConcertData();
                concert.parse(item);
                if (lastConcertId < concert.id)
                {
                    lastConcertId = concert.id;
                }
                GameData.concerts.Add(concert);
            }
            Gui.ConcertsForm.updateConcerts();
        }

        public static long getConcertUpdateTime()
        {
            return _lastConcertUpdateTime;
        }

        public static void resetConcertUpdateTime()
        {
            _lastConcertUpdateTime = 0;
        }

        public static int getLastConcertId()
        {
            return lastConcertId;
        }

        public static long getConcertCooldownTime()
        {
            return _concertCooldownTime;
        }

        public static ConcertData getConcert(int id)
        {
            foreach (ConcertData concert in concerts)
            {
                if (concert.id == id)
                    return concert;
            }
            return null;
        }

        /// <summary>
        /// Merges one short concert model by id, or creates and appends a new entry. A
        /// lastConcertWinTime of 0 or less leaves the stored cooldown as it is. New ids also raise
        /// lastConcertId.
        /// </summary>
        public static ConcertData updateConcert(ProtocolModels.ConcertShortProtocolModel concert, int lastConcertWinTime)
        {
            if (lastConcertWinTime > 0)
            {
                _concertCooldownTime = lastConcertWinTime;
            }
            ConcertData result = getConcert(concert.concertId);
            if (result != null)
            {
                result.parse(concert, true);
            }
            else
            {
                result = new ConcertData();
                concerts.Add(result);
                result.parse(concert);
                if (lastConcertId < result.id)
                {
                    lastConcertId = result.id;
                }
            }
            return result;
        }

        /// <summary>
        /// Applies incremental concert updates. A known concert is re-parsed from the whole update
        /// item, while an unknown one is built only from its concertFull part and appended. The
        /// update time is always stored, but the cooldown only when positive.
        /// </summary>
        public static void updateConcertList(List<ProtocolModels.ConcertUpdateInfoProtocolModel> concerts, long serverTime, int lastConcertWinTime)
        {
            _lastConcertUpdateTime = serverTime;
            if (lastConcertWinTime > 0)
            {
                _concertCooldownTime = lastConcertWinTime;
            }
            foreach (ProtocolModels.ConcertUpdateInfoProtocolModel item in concerts)
            {
                ConcertData concert = getConcert(item.concertFull.concertId);
                if (concert != null)
                {
                    concert.parse(item, true);
                }
                else
                {
                    concert = new ConcertData();
                    concert.parse(item.concertFull);
                    if (lastConcertId < concert.id)
                    {
                        lastConcertId = concert.id;
                    }
                    GameData.concerts.Add(concert);
                }
            }
            Gui.ConcertsForm.updateConcerts();
        }

        /// <summary>
        /// Builds team data sorted by tid and hands it to the group request form if that form
        /// exists. A null input passes null to the form rather than an empty list.
        /// </summary>
        public static void initConcertTeams(List<ProtocolModels.ConcertTeamDataProtocolModel> teams_data)
        {
            List<ConcertTeamData> teams = null;
            if (teams_data != null)
            {
                teams = new List<ConcertTeamData>();
                for (int i = 0; i < teams_data.Count; i++)
                {
                    ConcertTeamData team = new ConcertTeamData();
                    team.parse(teams_data[i]);
                    teams.Add(team);
                }
                teams.Sort((left, right) => left.tid.CompareTo(right.tid));
            }
            Gui.GroupRequestForm form = Gui.GroupRequestForm.instance();
            if (form != null)
            {
                form.InitTeams(teams);
            }
        }

        public static void initConcertResults(ProtocolModels.ConcertResultResponseProtocolModel protocol)
        {
            if (protocol == null)
            {
                return;
            }
            // Uses the short model when present and otherwise the full one; the concert id below
            // is read from the same source.
            AbstractData concertData;
            if (protocol.concertShort != null)
            {
                concertData = protocol.concertShort;
            }
            else
            {
                concertData = protocol.concert;
            }
            int concertId = protocol.concertShort != null ? protocol.concertShort.concertId : protocol.concert.concertId;
            ConcertData concert = getConcert(concertId);
            // A result for an unknown concert creates a new entry, which is appended and counted
            // toward lastConcertId before parsing.
            if (concert == null)
            {
                concert = new ConcertData();
                concerts.Add(concert);
                if (lastConcertId < concertId)
                {
                    lastConcertId = concertId;
                }
            }
            concert.parse(concertData, true);
            concert.res.parse(protocol.result, true);
            // When the result belongs to the local hero, pst is set to "reg" before the results
            // form and concert list are refreshed.
            if (concert.res.hid == hero.id)
            {
                concert.pst = "reg";
            }
            Gui.ResultsForm.init(concert);
            Gui.ConcertsForm.updateConcerts();
        }
        #endregion

        private static void _clearGiftsForVIP()
        {
            if (giftsForVIPData != null)
            {
                giftsForVIPData.Clear();
            }
        }

		//------------------------
		static GameData()
		{
			// Static constructor. The prototype dictionaries must exist before _fillProtoDataList
			// runs, because each loader receives the dictionary reference at registration. Static
			// field initializers run before this body, so heroes, emblemsCache and the other
			// initialised fields already exist here.
			_abilityPrototypes = new Dictionary<int, AbilityProto>();
			_itemPrototypes = new Dictionary<int, ItemProto>();
			_quetsPrototypes = new Dictionary<int, QuestPrototype>();
			_quetsAnswers = new Dictionary<int, QuestAnswer>();
			_heroClasses = new Dictionary<int, HeroClassData>();
			_trainingMasters = new Dictionary<int, MasterData>();
			_hitAnimations = new Dictionary<int, HitAnim>();
			_nominations = new Dictionary<int, NominationData>();
			_studioRooms = new Dictionary<int, StudioRoomData>();
			_regions = new Dictionary<int, RegionData>();
			_textQuetsPrototypes = new Dictionary<int, TextQuestProto>();
			_textQuetsRewards = new Dictionary<int, TQReward>();
			_concertPlaces = new Dictionary<int, ConcertPlace>();
			_arenas = new Dictionary<int, BattlePlace>();
			_tournaments = new Dictionary<int, Tournament>();
			_mapBonuses = new Dictionary<int, MapBonusData>();
			_collections = new Dictionary<int, CollectionPrototype>();
            _groupClubs = new Dictionary<int, Logic.Group.GroupClubProto>();
			_news = new Dictionary<int,News>();
			_npcs = new Dictionary<int, NPCProto >();
			_npc_equip = new Dictionary<int, NPCEquipData>();
			_npc_male_names = new List<NpcNameData>();
			_npc_female_names = new List<NpcNameData>();
			_conditions = new Dictionary<int, BattleCondition>();
			_conditionCmpTypes = new Dictionary<int, BattleConditionCompare>();
			_conditionTypes = new Dictionary<int, BattleConditionType>();
			_trophies = new Dictionary<int, TrophyProto>();
			_equipClasses = new Dictionary<int, EquipClass>();
			_taskQuestAvatars = new Dictionary<int, QuestAvatar>();
			_taskQuestResources = new Dictionary<int, QuestResource>();
			_taskQuestPrototypes = new Dictionary<int, TaskQuestProto>();
			_cars = new Dictionary<int, CarProto>();
			_factories = new Dictionary<int, FactoryProto>();
			_factoryResources = new Dictionary<int, FactoryResource>();
            _stemJars = new Dictionary<int, StemCellJarProto>();
            _achievements = new Dictionary<int, AchievementProto>();
            _leaderboards = new Dictionary<int, global::LeaderboardProto>();
            _bankItems = new Dictionary<int, global::BankItemProto>();
			_inappItems = new Dictionary<int, global::InAppItemProto>();

			// Cleared here; it must be assigned elsewhere before initFirstLogin reads
			// session.serverTime.
			session = null;
			//------------------------
			Instance = null;
			
			Instance = new GameData();

            // Both caches get the same 180 expiry setting. getHero and getEmblems consult
            // isExpired to decide whether to request fresh data.
            heroes.setExpiredTimeout(180);
            emblemsCache.setExpiredTimeout(180);
            
            // Created here because its field initializer is null. _clearHeroData replaces it with
            // a new instance on every clear().
            notificationData = new NotificationData();

            _fillProtoDataList();

			// Adds the four stat hint entries whose indexes 0 to 3 the hint methods rely on.
			_initCharacteristicHints();
			// Subscribed last, once Instance exists. This is the single link that makes notify()
			// reach the handlers registered through addDataChangeListener.
			Instance.addEventListener(GameEvent.DATA_CHANGED, onDataChanged);
        }

        public static GameData Instance;

        /// <summary>
        /// Read by _addNpcName while NPC names load, so it must be set before the prototypes are
        /// loaded to affect the name lists.
        /// </summary>
        public static bool isRussianLocale = false;

        //------------------------
        public static List<Achievement> achivements = null;
        public static AtomicGameData atomicGame = new AtomicGameData();
        /// <summary>
        /// Stays null until assigned elsewhere. Every factory method here checks for null, and
        /// _clearCars empties the list without dropping it.
        /// </summary>
        public static List<CarFactory> heroFactories = null;

        /// <summary>
        /// Subtype key to handlers, created on the first addDataChangeListener call; cleared, not
        /// nulled, by clear().
        /// </summary>
        private static Dictionary<int, List<dispatchGameDataHandlerDelegate>> _changesHandlers = null;

        public static List<CollectionData> collectionsData = null;

        public static List<ConcertData> concerts = new List<ConcertData>();
        private static long _lastConcertUpdateTime = 0;
        private static long _concertCooldownTime = 0;
        /// <summary>
        /// Running maximum of every concert id seen through the init, update and result paths,
        /// reset to 0 only by _clearConcerts.
        /// </summary>
        private static int lastConcertId = 0;
        public static int lastConcertUpdateLevel = 0;
		public static int ticketPrice = 1;

        public static List<GiftForVIP> giftsForVIPData = null;
        public static string giftShortName = String.Empty;

        /// <summary>
        /// The readonly instance is never replaced. On login it is put into groupsCache, so
        /// parseGroup merges the hero's group data into this same object.
        /// </summary>
        public static readonly Logic.Group.GroupData heroGroup = new Logic.Group.GroupData();
        public static Dictionary<int, Logic.Group.GroupData> groupsCache = new Dictionary<int, Logic.Group.GroupData>();
        public static List<WarInfoData> warInfoDataList = new List<WarInfoData>();

        /// <summary>
        /// Group emblems keyed by group id. Entries may be uninitialised placeholders that wait for
        /// a network response.
        /// </summary>
        public static GameUtils.Cache emblemsCache = new GameUtils.Cache(100);
        public static Logic.Group.ClubCooldownsList clubCooldowns = new Logic.Group.ClubCooldownsList();

        /// <summary>
        /// _clearHeroData reassigns these along with storedHeroData and the other hero objects. A
        /// reference captured earlier keeps pointing at the previous session's object.
        /// </summary>
        public static HeroData			hero = new HeroData();
        public static HeroClassData		heroClass = new HeroClassData();

        public static StoredHeroData		storedHeroData = new StoredHeroData();
        /// <summary>
        /// Always four entries in the order strength, dexterity, vitality, talent.
        /// initHeroParamsHints and initHeroData address them by index 0 to 3.
        /// </summary>
        public static List<CharacterData>	heroParamsHints = new List<CharacterData>();
        public static NotificationData		notificationData = null;
        #region Stem cells data
        public static StemCellsData stemCellsData = new StemCellsData();
        public static bool waitingStemCellsData = false;
        #endregion

        public static Dictionary<Units.UnitData.EquipClass, EquipClassData> equips = new Dictionary<Units.UnitData.EquipClass, EquipClassData>();
        /// <summary>
        /// Cache of hero data by hero id. After login it also holds the local hero under its own
        /// id, added by initHeroData.
        /// </summary>
        public static GameUtils.Cache heroes = new GameUtils.Cache(1000);
        public static bool hasFreeTicket = false;
        public static int importantMailCount = 0;

        /// <summary>
        /// Average point data keyed by the level index it had in the login response list; see
        /// initAverage.
        /// </summary>
        private static Dictionary<int, AveragePointData>	_averagePoints = new Dictionary<int, AveragePointData>();
		private static List<PointsData>						_pointsArray = new List<PointsData>();
        public static List<string> ratings = null;
        /// <summary>
        /// структура, в которой хранятся доступные для покупки в данный момент из айдешника "Фениксы-студия"
        /// </summary>
		public static ProtocolModels.NextAvailableListResponseProtocolModel phantomStudioItems = null;

		#region ShopData
		public static List<AbstractData>	accountsShopData	= null;	// vip-аккаунты
		public static List<AbstractData>	staminaShopData		= null;	// здоровье и разрядки
		public static List<AbstractData>	buffShopData		= null;	// боевые усиления	// боевые усиления Скалы
		public static List<AbstractData>	stemCellsShopData	= null;	// "Запас стволовых клеток" - бумеранг, Пятигранная головоломка
		#endregion
		//
		public static readonly Map.FightRegionData curFightRegion = new Map.FightRegionData();
		//
		public static long			nextMapGenerateTime			= 0;
		//
		public static TacticConditionData	tactic = null;
        //
        public static List<ProtocolModels.BattleFindHeroProtocolModel> searchResult = null;
        //
        public static int invSlotPrice;
        /// <summary>
        /// Both slot prices come from the login response, fall back to 0 when missing, and are
        /// zeroed again by _clearHeroData.
        /// </summary>
        public static int battleSlotPrice;
        //
        public static ConfigData configData = new ConfigData();
        //
        public static bool isLogin = false;


        /// <summary>
        /// Container for the three friend-invite responses. _getInviteFriendsData creates it before
        /// sending the three requests, and _clearInvitesData empties and drops it.
        /// </summary>
        public class InviteFriendsData
        {
            public FriendInvitesDataConfig configData;
            public FriendInvitesDataLastTimeInvite lastTimeData;
            public FriendInvitesDataUserInvites userInvites;
            public InviteFriendsData()
            {
            }
            /// <summary>
            /// Empties the nested lists before dropping each reference, so lists shared with other
            /// holders are emptied as well, not just detached.
            /// </summary>
            public void Clear()
            {
                if (configData != null)
                {
                    if (configData.allowedSocialNetworks != null)
                    {
                        configData.allowedSocialNetworks.Clear();
                        configData.allowedSocialNetworks = null;
                    }
                    configData = null;
                }
                if (userInvites != null)
                {
                    if (userInvites.confirmed != null)
                    {
                        userInvites.confirmed.Clear();
                        userInvites.confirmed = null;
                    }
                    if (userInvites.waitConfirm != null)
                    {
                        userInvites.waitConfirm.Clear();
                        userInvites.waitConfirm = null;
                    }
                    if (userInvites.rewardsPrototype != null)
                    {
                        userInvites.rewardsPrototype.Clear();
                        userInvites.rewardsPrototype = null;
                    }
                    userInvites = null;
                }
                if (lastTimeData != null)
                {
                    lastTimeData = null;
                }
            }
        }

        /// <summary>
        /// Null outside a session; created when invite data is requested after login.
        /// </summary>
        public static InviteFriendsData invitesData = null;

        /// <summary>
        /// Notepad lists hold only the page last received. The counts below are server totals taken
        /// from the init calls and moved by one on single adds and removes.
        /// </summary>
        private static List<NoteFriendData> _friends = new List<NoteFriendData>();
        private static List<NoteEnemyData> _enemies = new List<NoteEnemyData>();
        private static List<MailData> _letters = new List<MailData>();
        private static List<MailData> _importantLetters = new List<MailData>();
        private static int _friendsCount = 0;
        private static int _enemiesCount = 0;
        private static int _lettersCount = 0;        
        ////------------------------
        public static readonly SharedValue<List<PromoEventData>> PromoEventList = new SharedValue<List<PromoEventData>>();
        public static readonly SharedValue<List<PromoEventData>> PromoEventRatingsList = new SharedValue<List<PromoEventData>>();
        public static readonly SharedValue<PromoEventData> RatingEvent = new SharedValue<PromoEventData>();
        public static PromoEventCurrency eventCurrency = new PromoEventCurrency();
        public static List<ShopData> promoCooldownBuff = null;
        public static List<ShopData> promoFreeCooldownBuff = null;
        public static List<ShopData> promoItemBuff = null;
        public static PromoLotteryData promoLottery = new PromoLotteryData();
        public static PromoEventTitleGroupData promoEventTitleGroup = new PromoEventTitleGroupData();
        public static List<EventTitleData> promoEventTitles = new List<EventTitleData>();
        /// <summary>
        /// Set from the login response. When it is non-zero and server time passes it,
        /// checkEventsNeedToUpdate reports that promo events need refreshing.
        /// </summary>
        public static long promoNextTime = 0;
        public static long promoEventTitleEndTime = 0;

		// данные по активным подземельям
		//
		public static List<DungeonData> dungeons = new List<DungeonData>();
        // ивентовый рейтинг
        public static RatingEventProgressData ratingEventProgress = new RatingEventProgressData();
		
		// данные pvp-аренки
        public static PvpData pvp = new PvpData();
        ////////////////////////
		//
        public static int nextTextQuestTime { get; set; }
        public static int nextQuestTime { get; set; }
        public static readonly QuestList questList = new QuestList();   // смешанный список ежедневных квестов трех типов
        // дейли квесты
        public static readonly TaskQuestList taskQuestList = new TaskQuestList();
        //спешл оферы
        public static List<SpecialOfferData> specialOffers = new List<SpecialOfferData>();
        /// <summary>
        /// Created by _requestSpecialOffers after login and dropped by _clearSpecialOffers; null in
        /// between.
        /// </summary>
        public static SpecialOfferConditionChecker specialOfferChecker = null;
        public static SpecialOfferEventsData specialOfferEventsData = null;

		/// <summary>
		/// Prototypes of all quests, [QuestId, QuestPrototype] pairs
		/// </summary>
		public static QuestPrototype getQuestProto(int id)
		{
			QuestPrototype result = null;
			// A missing or null battle quest prototype is logged and null is returned.
			if (!_quetsPrototypes.TryGetValue(id, out result) || result == null)
			{
				Log.e("Batle quest prototype not found, id: {0}", id);
			}
			return result;
		}

		public static TextQuestProto getTextQuestProto(int id)
		{
			TextQuestProto result = null;
			if (!_textQuetsPrototypes.TryGetValue(id, out result) || result == null)
			{
				Log.e("Text quest prototype not found, id: {0}", id);
			}
			return result;
		}

		public static TQReward getTextQuestReward(int id)
		{
			TQReward result = null;
			if (!_textQuetsRewards.TryGetValue(id, out result) || result == null)
			{
				Log.e("Text quest reward not found, id: {0}", id);
			}
			return result;
		}
		
        public static QuestAvatar getQuestAvatar(int id)
        {
			QuestAvatar result = null;
			if (!_taskQuestAvatars.TryGetValue(id, out result) || result == null)
			{
				Log.e("Qest Avatar not found, id {0}", id);
			}
			return result;
		}

        /// <summary>
        /// Linear scan by short name; returns null without logging when nothing matches.
        /// </summary>
        public static QuestAvatar getQuestAvatarByShortName(string short_name)
        {
            foreach (KeyValuePair<int, QuestAvatar> pair in _taskQuestAvatars)
            {
                if (pair.Value.shortName == short_name)
                    return pair.Value;
            }
            return null;
        }

        public static QuestResource getQuestResource(int id)
        {
			QuestResource result = null;
			if (!_taskQuestResources.TryGetValue(id, out result) || result == null)
			{
				Log.e("Qest Resource not found, id {0}", id);
			}
			return result;
		}

        public static TaskQuestProto getTaskQuestProto(int id)
        {
			TaskQuestProto result = null;
			if (!_taskQuestPrototypes.TryGetValue(id, out result) || result == null)
			{
				Log.e("Task Qest prototype not found, id {0}", id);
			}
			return result;
		}

        /// <summary>
        /// Matches on questId, whereas removeTaskQuest matches on qid.
        /// </summary>
        public static TaskQuestData getTaskQuest(int questId)
        {
            return taskQuestList.value.Find(x => x.questId == questId);
        }

		/// <summary>
		/// Replaces every battle quest in the mixed quest list with the server set. It may also
		/// append a placeholder for the next quest, then sorts by time. It rebuilds the map heroes
		/// and clears the quest history before notifying listeners.
		/// </summary>
		public static void parseBattleQuests(List<ProtocolModels.BattleQuestProtocolModel> questsData, int nextTime, int nextQuestClassId)
        {
            nextQuestTime = nextTime;
            _clearQuests(QuestBase.QuestTypes.TYPE_BATTLE);
            bool hasQuests = questsData != null && questsData.Count > 0;
            if (hasQuests)
            {
                foreach (var item in questsData)
                {
                    var quest = new BattleQuestData();
                    quest.parse(item);
                    questList.value.Add(quest);
                }
            }
            // The placeholder for the upcoming quest is added only when a next time is given, the
            // hero is initialised and the hero's level reaches the battle quest threshold.
            if (nextTime != 0 && hero.isInited() && hero.lvl >= (int)LevelQuest.BATTLE_QUEST_REGION)
            {
                BattleQuestData future = new BattleQuestData();
                future.tm = nextTime;
                future.cl = nextQuestClassId;
                // Derives the region from the time itself. For a non-negative nextTime the result
                // falls in 1 to 20; for example, nextTime 1234 gives 1 + 14 = 15.
                future.rgn = 1 + (nextTime % 20); //sic!
                questList.value.Add(future);
            }
            _sortQuests();
            Gui.Map.BattleQuestHelper.GenHeroes();
            Gui.BattleQuestForm.clearQuestHistory();
            questList.notify();
        }

		/// <summary>
		/// Same flow as parseBattleQuests for text quests. The placeholder takes the region id from
		/// the server, and the helper processes the sorted list before listeners are notified.
		/// </summary>
		public static void parseTextQuests(List<ProtocolModels.TextQuestProtocolModel> questsData, int nextTime, int nextQuestRegionId)
        {
            nextTextQuestTime = nextTime;
            _clearQuests(QuestBase.QuestTypes.TYPE_TEXT);

            if (questsData != null)
            {
                foreach (var item in questsData)
                {
                    var quest = new TextQuestData();
                    quest.parse(item);
                    questList.value.Add(quest);
                }
            }
            if (nextTime != 0 && hero.isInited() && hero.lvl >= (int)LevelQuest.TEXT_QUEST_REGION)
            {
                TextQuestData future = new TextQuestData();
                future.tm = nextTime;
                future.rgn = nextQuestRegionId;
                questList.value.Add(future);
            }
            _sortQuests();
            Gui.TextQuestHelper.ProcessQuestList(questList.value);
            questList.notify();
        }

        /// <summary>
        /// Synchronises task quests with the server list. Existing quests that match an item are
        /// re-parsed, and unmatched ones are removed and unsubscribed. Items not yet held are added
        /// only when their prototype is known. A null list counts as empty and removes every quest.
        /// For example, holding [A,B,C] and receiving [B,D] leaves [B,D], with D present only if
        /// its prototype exists.
        /// </summary>
        public static void parseTaskQuests(List<ProtocolModels.TaskQuestProtocolModel> questsData, bool notify)
        {
            if (questsData == null)
                questsData = new List<ProtocolModels.TaskQuestProtocolModel>();
            // Per-quest notifications are turned off during the sync and turned back on at the
            // end, after one aggregate QuestManager notify.
            QuestManager.instance.turnNotification(false);
            for (int i = 0; i < taskQuestList.value.Count; i++)
            {
                TaskQuestData quest = taskQuestList.value[i];
                bool find = false;
                foreach (ProtocolModels.TaskQuestProtocolModel item in questsData)
                {
                    if (quest != null && quest.equal(item))
                    {
                        quest.parse(item, notify);
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    taskQuestList.value.RemoveAt(i);
                    quest.notify();
                    quest.removeEventListener(GameEvent.DATA_INITED, QuestManager.instance.onQuestChange);
                    // Steps the index back after RemoveAt so the element that shifted into slot i
                    // is still checked.
                    i--;
                }
            }
			bool isStory = false;
            foreach (ProtocolModels.TaskQuestProtocolModel item in questsData)
            {
                // Skips items already held (matched by questId) and items whose prototype is
                // unknown; getTaskQuestProto logs the latter.
                if (getTaskQuest(item.questId) == null && getTaskQuestProto(item.questId) != null)
                {
                    TaskQuestData quest = new TaskQuestData(item);
                    taskQuestList.value.Add(quest);
                    quest.addEventListener(GameEvent.DATA_INITED, QuestManager.instance.onQuestChange);
					QuestManager.updateQuestAvatarScreen(quest);
					if(quest.getPrototype().type == "Story")
					{
						isStory = true;
					}
				}
            }
			// Set from this sync only: true when at least one newly added quest has a "Story"
			// prototype, false otherwise, even if a story quest was already held.
			global::Parse.storyQuestPresent = isStory;
            QuestManager.instance.notify();
            QuestManager.instance.turnNotification(true);
            checkPromoQuest();
            Gui.TutorialForm.UpdateTaskQuestState();
            //
            taskQuestList.notify();
        }

        /// <summary>
        /// Removes the first quest whose qid matches, detaches its DATA_INITED listener and
        /// notifies both QuestManager and the list. It returns false if no quest matches.
        /// </summary>
        public static bool removeTaskQuest(int questId)
        {
            for (int i = 0; i < taskQuestList.value.Count; i++)
            {
                TaskQuestData quest = taskQuestList.value[i];
                if (quest.qid == questId)
                {
                    taskQuestList.value.RemoveAt(i);
                    _clearTaskQuestEventHandler(quest);
                    QuestManager.instance.notify();
                    //
                    taskQuestList.notify();
                    return true;
                }
            }
            return false;
        }

        private static void _clearTaskQuestEventHandler(TaskQuestData quest)
        {
            quest.removeEventListener(GameEvent.DATA_INITED, QuestManager.instance.onQuestChange);
        }

		/// <summary>
		/// Full reset used by clear(). It empties both quest lists, notifies each, zeroes the
		/// next-quest times, and detaches every task quest from QuestManager before the list is
		/// cleared.
		/// </summary>
		private static void _clearQuests()
		{
			questList.value.Clear();
            questList.notify();
			nextTextQuestTime = 0;
			nextQuestTime = 0;

            for (int i = 0; i < taskQuestList.value.Count;i++)
            {
                _clearTaskQuestEventHandler(taskQuestList.value[i]);
            }

            taskQuestList.value.Clear();
            taskQuestList.notify();
            
			QuestManager.instance.clear();
			Gui.Map.BattleQuestHelper.ClearHeroes();
		}

        /// <summary>
        /// Also removes null entries along with quests of the given type.
        /// </summary>
        private static void _clearQuests(QuestBase.QuestTypes type)
        {
            questList.value.RemoveAll(quest => quest == null || quest.isType(type));
            questList.notify();
        }

		private static void _sortQuests()
        {
            if (questList != null)
            {
                questList.value.Sort(_OnTime);
            }
        }

        /// <summary>
        /// Orders quests by tm ascending. A null quest counts as time 0 and sorts ahead of any
        /// positive time.
        /// </summary>
        private static int _OnTime(QuestBase q1, QuestBase q2)
        {
            int time1 = q1 != null ? q1.tm : 0;
            int time2 = q2 != null ? q2.tm : 0;
            if (time1 > time2)
                return 1;
            if (time1 < time2)
                return -1;
            return 0;
        }

        /// <summary>
        /// Counts only text quests that the text quest helper reports as active; battle quests are
        /// never counted.
        /// </summary>
        public static int ActiveQuestCount()
        {
            int res = 0;
            for (int i = 0; i < questList.value.Count; i++)
            {
                QuestBase quest = questList.value[i];
			  if(quest is TextQuestData)
                {
                    TextQuestData td = quest as TextQuestData;
                    if (Gui.TextQuestHelper.IsActive(td))
                        res++;
                }
            }
            return res;
        }

        public static QuestBase UpdateQuest(AbstractData data, QuestBase.QuestTypes type, bool notify)
        {
            if (questList == null || data == null)
            {
                return null;
            }
            // A temporary quest is parsed only so equal() can compare it with the held quests. The
            // matching quest of the requested type is then re-parsed from the same data and
            // returned, or null if none matches.
            QuestBase item = new BattleQuestData();//для дейких квестов не нужен
            item.parse(data); 
            foreach (QuestBase quest in questList.value)
            {
                if (quest.isType(type) && quest.equal(item))
                {
                    quest.parse(data, notify);
                    return quest;
                }
            }
            return null;
        }

        public static QuestBase getQuest(int qid)
        {
            if (questList == null || qid == 0)
            {
                return null;
            }
            foreach (QuestBase quest in questList.value)
            {
                if (quest.qid == qid)
                    return quest;
            }
            return null;
        }
		
		public static void tryRegenQuestsOnServer()
        {
            // The query is sent only for an initialised hero at or above the text quest level
            // while checkConversionFlag(20) is false. After sending, setConversionFlag(20, false)
            // is called.
            if (hero.isInited() && hero.lvl >= (int)LevelQuest.TEXT_QUEST_REGION && !hero.checkConversionFlag(20))
            {
                NetworkClient.SendQuery("update.genq", null, true, 15);
                hero.setConversionFlag(20, false);
            }
        }

        public static QuestAnswer getQuestAnswer(int questionId)
        {
            QuestAnswer result = null;
            // A missing answer returns null without logging.
            _quetsAnswers.TryGetValue(questionId, out result);
            return result;
        }

        /// <summary>
        /// Sends a finish request for every held task quest whose prototype type is "Present". It
        /// runs on each parseTaskQuests call, so a "Present" quest still in the list gets another
        /// request each time.
        /// </summary>
        private static void checkPromoQuest()
        {
            foreach (TaskQuestData quest in taskQuestList.value)
            {
                if (quest.getPrototype().type == "Present")
                {
                    ProtocolModels.TaskQuestFinishRequestProtocolModel model =
                        new ProtocolModels.TaskQuestFinishRequestProtocolModel { id = quest.questId };
                    ClientMsg msg = NetworkClient.SendQuery("aquest.finish", model);
                    if (msg != null)
                        msg.addEventListener(onQuestFinish);
                }
            }
        }
		
		/// <summary>
		/// True if any task quest is in progress and accepts the given name through checkName.
		/// </summary>
		public static bool isQuestActive(string questName)
		{
			foreach(TaskQuestData quest in taskQuestList.value)
			{
				if(quest.isInProgress() && quest.checkName(questName))
					return true;
			}
            return false;
		}
		
        /// <summary>
        /// On a successful response with a reward, shows the task reward for the quest id. It
        /// returns true in every case.
        /// </summary>
        private static bool onQuestFinish(Event evt)
        {
            NetworkQueryEvent queryEvt = evt as NetworkQueryEvent;
            if (queryEvt != null)
            {
                ClientMsg msg = evt.owner as ClientMsg;
                if (queryEvt.isSuccess && msg != null && msg.hasNetworkData)
                {
                    ProtocolModels.TaskQuestFinishResponseProtocolModel protocol = msg.GetModel<ProtocolModels.TaskQuestFinishResponseProtocolModel>();
                    if (protocol != null && protocol.reward != null)
                    {
                        RewardData reward = new RewardData();
                        reward.parse(protocol.reward);
                        int questId = protocol.questId;
                        Gui.PresentForm.showTaskReward(questId, reward);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the gift short name even when the list is absent. It appends each received gift
        /// to whatever the list already holds and then prunes expired entries.
        /// </summary>
        public static void parseGiftsForVip(ProtocolModels.ClubGetListGiftForVipResponseProtocolModel protocol)
        {
            if (protocol == null)
            {
                return;
            }

            giftShortName = protocol.giftShortName;

            if (protocol.list == null)
            {
                return;
            }
            if (giftsForVIPData == null)
            {
                giftsForVIPData = new List<GiftForVIP>();
            }
            foreach (ProtocolModels.ClubGetListGiftForVipItemProtocolModel item in protocol.list)
            {
                GiftForVIP itemData = new GiftForVIP();
                itemData.parse(item);
                giftsForVIPData.Add(itemData);
            }
            clearOldGiftsForVIP();
        }

        /// <summary>
        /// Compares expiry against server time in whole seconds. For example, serverTimeL 90500 ms
        /// gives 90, so a gift with expireTime 89 is removed and one with 90 is kept. The index
        /// only advances when nothing was removed.
        /// </summary>
        public static void clearOldGiftsForVIP()
        {
            if (giftsForVIPData == null)
            {
                return;
            }

            int currentTime = (int)(GameCore.LogicSession.serverTimeL / 1000);
            for (int i = 0; i < giftsForVIPData.Count; )
            {
                GiftForVIP itemData = giftsForVIPData[i];
                if (itemData.expireTime < currentTime)
                {
                    giftsForVIPData.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Prunes expired gifts first, then removes only the first gift with the matching token.
        /// </summary>
        public static void removeGiftsForVIP(int tokenId)
        {
            if (giftsForVIPData == null)
            {
                return;
            }
            clearOldGiftsForVIP();
            for (int i = 0; i < giftsForVIPData.Count; ++i)
            {
                GiftForVIP itemData = giftsForVIPData[i];
                if (itemData.token == tokenId)
                {
                    giftsForVIPData.RemoveAt(i);
                    break;
                }
            }            
        }

        /// <summary>
        /// Prunes expired gifts, then appends the new gift without checking for an existing token.
        /// </summary>
        public static void addGiftForVIP(ProtocolModels.PartialDonateVipProtocolModel protocol)
        {
            if (protocol == null)
            {
                return;
            }
            clearOldGiftsForVIP();
            if (giftsForVIPData == null)
            {
                giftsForVIPData = new List<GiftForVIP>();
            }
            GiftForVIP itemData = new GiftForVIP();
            itemData.heroId = protocol.donatorId;
            itemData.token = protocol.token;
            itemData.expireTime = protocol.expireTime;
            giftsForVIPData.Add(itemData);
        }

        /// <summary>
        /// A gift is valid while expireTime is at least the current server second, the same
        /// boundary clearOldGiftsForVIP uses. Only the first matching token is considered.
        /// </summary>
        public static bool isValidGiftForVIP(int tokenId)
        {
            if (giftsForVIPData == null || giftsForVIPData.Count == 0)
            {
                return false;
            }
            int currentTime = (int)(GameCore.LogicSession.serverTimeL / 1000);
            foreach (GiftForVIP item in giftsForVIPData)
            {
                if (item.token == tokenId)
                {
                    return item.expireTime >= currentTime;
                }
            }
            return false;
        }

        public static string getGiftForVIPShortName()
        {
            return giftShortName;
        }

        private static void _clearGroups()
        {
            // Clears the hero group in place, because the readonly instance cannot be replaced,
            // but replaces clubCooldowns with a new list.
            heroGroup.clear();
            groupsCache.Clear();
            emblemsCache.clear();
            warInfoDataList.Clear();
            clubCooldowns = new Logic.Group.ClubCooldownsList();
        }

		public static Logic.Group.GroupData getGroup(int groupId)
        {
			Logic.Group.GroupData result = null;
            groupsCache.TryGetValue(groupId, out result);
            return result;
        }
        /// <summary>
        /// Ids of 0 or below are ignored.
        /// </summary>
        public static void removeGroup(int groupId)
        {
			if(groupId>0)
            groupsCache.Remove(groupId);
        }

		/// <summary>
		/// Adds a group under its id. An already cached group is replaced only when force is true,
		/// otherwise the cached instance is kept. Groups with id 0 or below are ignored.
		/// </summary>
		public static void addGroup(Logic.Group.GroupData group, bool force)
		{
			if (group == null || group.id <= 0)
            {
                return;
            }    
            int key = group.id;
			Logic.Group.GroupData value = null;
            if (!groupsCache.TryGetValue(key, out value) || force)
            {
                if (value != null)
                {
                    groupsCache[key] = group;
                }
                else
                {
                    groupsCache.Add(key, group);
                }   
            }
		}

		/// <summary>
		/// Merges a group info response into the cached group, creating and caching it if absent.
		/// The emblem, members and bundled heroes are parsed along the way. It notifies the group
		/// and, when ranks were sent, its members. A missing or non-positive group id makes it
		/// return early.
		/// </summary>
		public static void parseGroup(ProtocolModels.GroupInfoResponseProtocolModel data, bool requestOnlineStatus)
		{
			int groupId = data.group.groupInfo.id.GetValueOrDefault();
			if (groupId <= 0)
			{
				return;
			}
			bool notifyMembers = false;
			if (data.groupEmblem != null)
			{
				parseEmblem(groupId, data.groupEmblem);
			}

			Logic.Group.GroupData groupData = getGroup(groupId);
			if (groupData == null)
			{
				groupData = new Logic.Group.GroupData();
				groupData.parse(data);
				addGroup(groupData, true);
			}
			else
			{
				groupData.parse(data, true);
			}
			if (data.group.groupMembersInfo != null)
			{
				groupData.parseMembers(data.group.groupMembersInfo, false, requestOnlineStatus);
			}
			if (data.group.ranks != null)
			{
				notifyMembers = true;
			}

			if (data.heroes != null)
			{
				PropertyBinder binder = new PropertyBinder(null);
				// Inside this loop, hero is the loop variable from the response, not
				// GameData.hero. One binder is reused and pointed at each hero model before
				// parseHero reads from it.
				foreach (var hero in data.heroes)
				{
					binder.setAcceptor(hero);
					parseHero(binder, hero, hero.id, true);
				}
			}

			groupData.notify();
			if (notifyMembers)
			{
				groupData.notifyMembers();
			}
		}

		public static Logic.Group.GroupEmblemData getEmblem(int groupId)
        {
            return getEmblem(groupId, null);
        }

		public static Logic.Group.GroupEmblemData getEmblem(int groupId, EventDispatcher.dispatchHandlerDelegate handler)
		{
			return getEmblem(groupId, handler, false);
		}

		/// <summary>
		/// Returns the cached emblem, or creates and caches an empty placeholder and requests it
		/// when it is missing or forceRequest is set. The handler is always attached. It fires at
		/// once only for an already initialised emblem that was not re-requested.
		/// </summary>
		public static Logic.Group.GroupEmblemData getEmblem(int groupId, EventDispatcher.dispatchHandlerDelegate handler, bool forceRequest)
		{
			if (groupId < 1)
			{
				return null;
			}
			bool inited = true;
			Logic.Group.GroupEmblemData result = emblemsCache.Get(groupId) as Logic.Group.GroupEmblemData;
			if (result == null || forceRequest)
			{
				if(result==null)
				{
					result = new Logic.Group.GroupEmblemData();
					emblemsCache.add(groupId, result);
				}
				inited = false;
				ProtocolModels.GetGroupEmblemRequestProtocolModel model = new ProtocolModels.GetGroupEmblemRequestProtocolModel();
				model.ids = new List<int>() { groupId };
				NetworkClient.SendQuery("get.grem", model);
			}
			if (handler != null)
			{
				result.addEventListener(GameEvent.DATA_INITED, handler);
				if (inited && result.isInited())
				{
					result.notify();
				}
			}
			return result;
		}

        public delegate void getEmblemsHandler(Dictionary<int, Logic.Group.GroupEmblemData> emblems);

        /// <summary>
        /// Handlers return a bool, but onDataChanged ignores the value.
        /// </summary>
        public delegate bool dispatchGameDataHandlerDelegate(DataEvent evt);

        /// <summary>
        /// Batch form of getEmblem. Missing or expired emblems get fresh placeholders in the cache
        /// and are requested together. The handler gets the dictionary when the response arrives,
        /// or at once if nothing needed fetching. Ids below 1 are skipped. groupIds must not repeat
        /// an id, because result.Add throws on a duplicate key.
        /// </summary>
        public static Dictionary<int, Logic.Group.GroupEmblemData> getEmblems(List<int> groupIds, getEmblemsHandler handler)
        {
            Dictionary<int, Logic.Group.GroupEmblemData> result = new Dictionary<int, Logic.Group.GroupEmblemData>();
            List<int> filtered = new List<int>();
            foreach(int grouId in groupIds)
            {
                if(grouId<1)
                    continue;
                bool forceRequest = emblemsCache.isExpired(grouId);
                Logic.Group.GroupEmblemData emblem = emblemsCache.Get(grouId) as Logic.Group.GroupEmblemData;
                if(emblem==null || forceRequest)
                {
                    emblem = new Logic.Group.GroupEmblemData();
                    emblemsCache.add(grouId, emblem);
                    filtered.Add(grouId);
                }
                result.Add(grouId, emblem);
            }
            if(filtered.Count>0)
            {
                ProtocolModels.GetGroupEmblemRequestProtocolModel model = new ProtocolModels.GetGroupEmblemRequestProtocolModel();
				model.ids = filtered;
                ClientMsg cm = NetworkClient.SendQuery("get.grem", model);
                if(cm!=null)
                {
                    cm.addEventListener(onEmblemsResponse);
                    // The result dictionary and handler travel with the request so
                    // onEmblemsResponse can hand the same dictionary back.
                    cm.reqDataObj = IDataParams.Create.Add("emblems", result).Add("handler", handler);
                }
            }
            else
                if(handler!=null)
                    handler.Invoke(result);
            return result;
        }

        /// <summary>
        /// Returns true in every case; the handler is called only for a successful response that
        /// still carries its stored data.
        /// </summary>
        private static bool onEmblemsResponse(Event evt)
        {
            NetworkQueryEvent queryEvt = evt as NetworkQueryEvent;
            ClientMsg cm = queryEvt.owner as ClientMsg;

            if (cm == null || !queryEvt.isSuccess || cm.reqDataObj == null)
                return true;
            IDataParams p = cm.reqDataObj as IDataParams;
            Dictionary<int, Logic.Group.GroupEmblemData> emblems = p.Get("emblems") as Dictionary<int, Logic.Group.GroupEmblemData>;
            getEmblemsHandler handler = p.Get("handler") as getEmblemsHandler;
            if(emblems!=null && handler!=null)
                handler.Invoke(emblems);
            return true;
        }

        /// <summary>
        /// True only for a positive id whose cached emblem exists and is initialised.
        /// </summary>
        public static bool hasEmblem(int groupId)
        {
            if(groupId<=0)
                return false;
            Logic.Group.GroupEmblemData result = emblemsCache.Get(groupId) as Logic.Group.GroupEmblemData;
            return result != null && result.isInited();
        }

        /// <summary>
        /// Merges emblem data into the cached object, or creates and caches a new one. Ids of 0 or
        /// below return null.
        /// </summary>
        public static Logic.Group.GroupEmblemData parseEmblem(int groupId, ProtocolModels.GroupEmblemProtocolModel data)
        {
            if (groupId <= 0)
                return null;
            Logic.Group.GroupEmblemData result = emblemsCache.Get(groupId) as Logic.Group.GroupEmblemData;
            if (result != null)
            {
                result.parse(data, true);
            }
            else
            {
                result = new Logic.Group.GroupEmblemData();
                result.parse(data);
                emblemsCache.add(groupId, result);
            }
            return result;
        }

        public static WarInfoData getWarInfoData(int wid)
        {
            foreach (WarInfoData wid_ in warInfoDataList)
                if (wid_.id == wid)
                    return wid_;
            return null;
        }

        /// <summary>
        /// Merges a war info response by id. When the war is new, every cached group whose wid
        /// matches is notified so it can pick up the war data.
        /// </summary>
        public static WarInfoData parseWarInfoData(ProtocolModels.WarInfoResponseProtocolModel data, bool notify)
        {
            WarInfoData result = getWarInfoData(data.id);
            if (result != null)
                result.parse(data, true);
            else
            {
                result = new WarInfoData();
                result.parse(data, false);
                warInfoDataList.Add(result);
                foreach (KeyValuePair<int, Logic.Group.GroupData> pair in groupsCache)
                    if (pair.Value.wid == result.id)
                        pair.Value.notify();
            }
            return result;
        }

        /// <summary>
        /// Applies revenge timeouts only to members of the hero's own group and notifies each
        /// updated member. It does nothing without a group, members or changes.
        /// </summary>
        public static void updateRevengeTimeouts(ProtocolModels.PartialGroupUpdateInviteRevengeTimeoutProtocolModel protocol)
        {
            if (protocol == null || protocol.changeList == null || protocol.changeList.Count == 0)
                return;
            if (heroGroup.id <= 0 || heroGroup.members == null || heroGroup.members.Count == 0)
                return;
            foreach (ProtocolModels.InviteRevengeTimeoutProtocolModel val in protocol.changeList)
            {
                var mem = heroGroup.members.Find(itm => itm.id == val.heroId);
                if (mem != null)
                {
                    mem.inviteRevengeTimeout = val.timeout;
                    mem.notify();
                }
            }
        }

        /// <summary>
        /// Resets all hero-bound session state. The push listener is removed before
        /// notificationData is replaced, so it is taken off the instance _startPushProcess
        /// subscribed to. The four stat hints are rebuilt, and hero, class, stored data, stem
        /// cells, notifications and config are recreated.
        /// </summary>
        private static void _clearHeroData()
        {
            isLogin = false;
            Gui.RateUsForm.StopSession();
            Gui.DailyRewardForm.StopSession();
            Gui.HotNewsForm.StopSession();
            _stopPushProcess();
            storedHeroData.clear();
            heroParamsHints.Clear();
            _initCharacteristicHints();
            notificationData.clear();
            equips.Clear();
            heroes.clear();
            hasFreeTicket = false;
            importantMailCount = 0;
            _averagePoints.Clear();
            _pointsArray.Clear();
            if (ratings != null)
                ratings.Clear();
            accountsShopData = null;
            staminaShopData = null;
            buffShopData = null;
            stemCellsShopData = null;
            if (tactic != null)
            {
                tactic.clearHandlers();
                tactic = null;
            }
            searchResult = null;
            curFightRegion.RegionId = 0;
            curFightRegion.notify();
            nextMapGenerateTime = 0;
            invSlotPrice = 0;
            battleSlotPrice = 0;
            hero = new HeroData();
            heroClass = new HeroClassData();
            storedHeroData = new StoredHeroData();
            stemCellsData = new StemCellsData();
            notificationData = new NotificationData();
            configData = new ConfigData();
        }

        public static AveragePointData getAveragePoints(int level)
        {
            AveragePointData result = null;
            if (!_averagePoints.TryGetValue(level, out result) || result == null)
            {
				Log.e("AveragePointData data for level {0} is not found", level);
			}
            return result;
        }

        /// <summary>
        /// Returns the total for the level, or 100 when the level is 0 or below or no data exists
        /// for it. For example, level 0 returns 100 without any lookup.
        /// </summary>
        public static int getAverageTotalPoints(int level)
        {
            AveragePointData ap = null;
            if (level > 0)
            {
                ap = getAveragePoints(level);
            }
            return ap != null ? ap.total : 100;
        }

        /// <summary>
        /// Also true while the local hero id is still 0, so before login every id counts as self.
        /// </summary>
        public static bool isSelf(int id)
        {
            return hero.id == 0 || hero.id == id;
        }
        
        public static HeroLook getLook(int heroId, EventDispatcher.dispatchHandlerDelegate handler, bool needRequest = true, bool blockExistingNotification = false)
        {
            return getHero(heroId, handler, needRequest, false, blockExistingNotification);
        }
        
        /// <summary>
        /// Forces a fresh request when the cached hero exists but lacks stats.
        /// </summary>
        public static HeroLook getStats(int heroId, EventDispatcher.dispatchHandlerDelegate handler, bool needRequest)
        {
            bool forceRequest = false;
            HeroData heroData = findHero(heroId);
            if (heroData != null && !heroData.haveStats())
            {
                forceRequest = true;
            }
            return getHero(heroId, handler, needRequest, forceRequest, false);
        }

        public static HeroData findHero(int heroId)
        {
            return heroes.Get(heroId) as HeroData;
        }

        public static HeroData getHero(int heroId)
        {
            return getHero(heroId, null, false, false, false);
        }

        public static HeroData getHero(int heroId, EventDispatcher.dispatchHandlerDelegate handler, bool needRequest = true)
        {
            return getHero(heroId, handler, needRequest, false, false);
        }

        /// <summary>
        /// Returns the cached hero. When it is missing, expired or forceRequest is set, a
        /// placeholder is cached for a positive id, the handler is attached and, if needRequest,
        /// the hero is requested. For a fresh cached hero, the handler is attached and fired at
        /// once when data is already initialised, unless blockExistingNotification is set.
        /// </summary>
        public static HeroData getHero(int heroId, EventDispatcher.dispatchHandlerDelegate handler, bool needRequest, bool forceRequest, bool blockExistingNotification)
        {
            HeroData result = heroes.Get(heroId) as HeroData;
            bool isHeroDataExpired = forceRequest || heroes.isExpired(heroId);
            if (result == null || isHeroDataExpired)
            {
                if (result == null && heroId > 0)
                {
                    result = new HeroData();
                    result.id = heroId;
                    heroes.add(heroId, result);
                }
                if (handler != null)
                {
                    result.addEventListener(GameEvent.DATA_INITED, handler);
                }
                if (needRequest)
                {
                    requestHero(heroId);
                }
            }
            else if (handler != null && !blockExistingNotification)
            {
                result.addEventListener(GameEvent.DATA_INITED, handler);
                if (result.isInited())
                {
                    result.notify();
                }
            }
            return result;
        }

        /// <summary>
        /// Sends a get.hero request for the id without attaching a response listener here.
        /// </summary>
        public static void requestHero(int id)
        {
            ProtocolModels.GetHeroRequestProtocolModel request = new ProtocolModels.GetHeroRequestProtocolModel();
            request.heroId = id;
            NetworkClient.SendQuery("get.hero", request);
        }

        /// <summary>
        /// Points heroClass at the prototype object itself, or null when the class id is unknown,
        /// since getClass returns null after logging.
        /// </summary>
        public static void initHeroClassData(int classID)
        {
            heroClass = getClass(classID);
        }

        private static void _initCharacteristicHints()
        {
            heroParamsHints.Add(new CharacterData("LABEL_STR", "HINT_STR"));
            heroParamsHints.Add(new CharacterData("LABEL_DEX", "HINT_DEX"));
            heroParamsHints.Add(new CharacterData("LABEL_VIT", "HINT_VIT"));
            heroParamsHints.Add(new CharacterData("LABEL_TAL", "HINT_TAL"));
        }

        /// <summary>
        /// Fills the four hint entries from the response in the fixed order strength, dexterity,
        /// vitality, talent. A null container leaves the hints as they were.
        /// </summary>
        public static void initHeroParamsHints(ProtocolModels.CharacterHintContainerProtocolModel data)
        {
            if (data != null)
            {
                _applyParamsHints(heroParamsHints[0], data.strength);
                _applyParamsHints(heroParamsHints[1], data.dexterity);
                _applyParamsHints(heroParamsHints[2], data.vitality);
                _applyParamsHints(heroParamsHints[3], data.talent);
            }
        }

        /// <summary>
        /// Always empties the target's hint list, so a null source list leaves that stat with no
        /// hints.
        /// </summary>
        private static void _applyParamsHints(CharacterData dest, List<ProtocolModels.CharacterHintProtocolModel> data)
        {
            if (dest.hints == null)
            {
                dest.hints = new List<CharsHintData>();
            }
            else
            {
                dest.hints.Clear();
            }
            if (data == null)
            {
                return;
            }
            foreach (ProtocolModels.CharacterHintProtocolModel item in data)
            {
                CharsHintData hint = new CharsHintData(item);
                dest.hints.Add(hint);
            }
        }

        /// <summary>
        /// Registers the global hero in the cache under heroId the first time and binds
        /// storedHeroData to it. It parses the data into the cached entry and optionally refreshes
        /// the class. It copies base and actual stats into the four hints. Notification is
        /// optional.
        /// </summary>
        public static void initHeroData(PropertyBinder binder, AbstractData data, int heroId, bool needUpdateHeroClass, bool notify)
        {
            if (heroId != 0 && !heroes.contains(heroId))
            {
                heroes.add(heroId, hero);
                storedHeroData.setHeroData(hero);
            }
            parseHero(binder, data, heroId, false);
            if (needUpdateHeroClass)
            {
                initHeroClassData(hero.classID);
            }
            heroParamsHints[0].baseVal = hero.heroBase.str;
            heroParamsHints[1].baseVal = hero.heroBase.dex;
            heroParamsHints[2].baseVal = hero.heroBase.vit;
            heroParamsHints[3].baseVal = hero.heroBase.talent;
            heroParamsHints[0].totalVal = hero.heroActual.str;
            heroParamsHints[1].totalVal = hero.heroActual.dex;
            heroParamsHints[2].totalVal = hero.heroActual.vit;
            heroParamsHints[3].totalVal = hero.heroActual.talent;
            if (notify)
            {
                hero.notify();
            }
        }

        /// <summary>
        /// Parses hero data into the cached entry and rebuilds inventory and abilities from the
        /// binder, which the caller must point at the same model. The two change flags are OR-ed
        /// together, for example INVENTORY | ABILITIES when both are present. They are dispatched
        /// now or stored with setNotifyFlags for later.
        /// </summary>
        public static HeroData parseHero(PropertyBinder binder, AbstractData data, int heroId, bool notify)
        {
            if (data == null || heroId <= 0)
            {
                return null;
            }
            HeroData result = heroes.parse<HeroData>(data, heroId, false, true);
            if (result != null)
            {
                int notifyFlags = 0;
                
                List<ProtocolModels.ItemProtocolModel> items = null;
                items = (List<ProtocolModels.ItemProtocolModel>)binder.getPropertyValue("items", true);
                if (items != null && initInventory(result.id, items) != null)
                {
                    if (isSelf(result.id))
                    {
                        HeroInventory.updateSelfInventory();
                    }
                    notifyFlags |= HeroData.INVENTORY_NOTIFY_FLAG;
                }
                List<ProtocolModels.HeroAbilityProtocolModel> abilities = null;
                abilities = binder.getPropertyValue("abilities", true) as List<ProtocolModels.HeroAbilityProtocolModel>;
                if (initHeroAbilities(result.id, abilities, null, false))
                {
                    notifyFlags |= HeroData.ABILITIES_NOTIFY_FLAG;
                }
                if (notify)
                {
                    result.notify(notifyFlags);
                }
                else
                {
                    result.setNotifyFlags(notifyFlags);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Applies the full login response in one pass. It covers config, tutorial and
        /// notifications, server time, inventory, abilities, buffs, ratings, chat, collections,
        /// promo data, dungeons, achievements, group and war. It then sends the follow-up requests,
        /// starts pushes and, if flagged, shows the offline activity summary.
        /// </summary>
        public static void initFirstLogin(ProtocolModels.HeroLoginDataResponseProtocolModel data)
        {
            isLogin = true;
            if (data.config != null)
            {
                configData = new ConfigData();
                configData.parse(data.config);
            }

            Tutorial.TutorialDescription.subscribeOnNotifications();
            QuestManager.instance.checkTutorial();
            notificationData.resetTimers();
            curFightRegion.Restore();
            curFightRegion.notify();
            notificationData.musboxGameTime = data.match3NextTime;
            Gui.MusBoxForm.PayCount = data.match3PayCount;
            notificationData.parse(data.restoreHints, true);
            if (data.averagePoints != null)
            {
                initAverage(data.averagePoints);
            }
            // Server time is set here, before the inventory and collections are parsed and before
            // the time-dependent checks later in this method.
            GameCore.LogicSession.setServerTime(data.now);
            invSlotPrice = data.backpackSlotPrice.GetValueOrDefault();
            battleSlotPrice = data.battleSlotPrice.GetValueOrDefault();
            initInventory(hero.id, data.items);
            HeroInventory.updateSelfInventory();
            initHeroAbilities(hero.id, data.abilities, null, false);
            initHeroBuffs(hero, data.buffs, false);
            parseTopRating(data.topRatedHeroes);
            initHeroParamsHints(data.characterHints);
            ChatClient.Enter(data.chatToken, GameCore.Instance.getChat());
            // Uses session rather than GameCore.LogicSession, so session must already be set.
            hero.itemsTime = session.serverTime;
            hero.abilitiesTime = session.serverTime;
            if (data.collections != null)
            {
                parseCollectionsData(data.collections);
            }
            if (data.collectionMiniGame != null && getCollection(data.collectionMiniGame.collectionId) != null)
            {
            }
			if(data.hero.warCoinsForSale.GetValueOrDefault() > 0 && data.hero.warCoinsForSaleTime.GetValueOrDefault() > 0)
			{
				notificationData.warCoinsForSale = data.hero.warCoinsForSale.GetValueOrDefault();
				notificationData.warCoinsForSaleTime = data.hero.warCoinsForSaleTime.GetValueOrDefault();
			}
            //
            if (data.notifications != 0)
            {
                // notifications is nullable, and a null value also passes the != 0 test;
                // GetValueOrDefault then passes 0, which sets no bits.
                checkOfflineEvents(data.notifications.GetValueOrDefault());
            }
            // инфа промо акциям
            parsePromoBuffs(data.promoBuffs);
            parsePromoEvents(data.eventList);
            parsePromoEventRatings(data.eventRatings);
            if (data.eventCurrency != null)
            {
                eventCurrency.parse(data.eventCurrency, true);
            }

			//
			// данные подземелий
			//
			if (data.dungeons != null)
				parseDungeonList(data.dungeons.list);

            if (data.promoLottery != null)
            {
                promoLottery.parse(data.promoLottery, true);
            }
            if (data.eventNextTimeMs.HasValue)
            {
                promoNextTime = data.eventNextTimeMs.GetValueOrDefault();
            }
            if (data.titles != null)
                parseEventTitlesList(data.titles);
            if (data.eventTitleProtection.HasValue)
                promoEventTitleGroup.protection = data.eventTitleProtection.GetValueOrDefault();
            // Multiplied by 1000, the same factor by which serverTimeL is divided elsewhere to get
            // seconds.
            promoEventTitleEndTime = data.eventTitleTime * 1000;
            //
            // данные по ивентовому рейтингу
            //
            if (data.eventStats != null)
                hero.parseEventStats(data.eventStats);

            initAchievements(data.achievements);
            hero.notify(7);
            // ------------------------------------
            if (data.group != null)
            {
                // Skipped only when the group id is explicitly 0. A missing id still enters, and
                // heroGroup.id then becomes 0, which addGroup ignores.
                if(data.group.groupId.GetValueOrDefault()!=0 || !data.group.groupId.HasValue)
                {                    
                    heroGroup.id = data.group.groupId.GetValueOrDefault();
                    // Caches heroGroup itself with force, so parseGroup finds it through getGroup
                    // and merges the response into that instance.
                    addGroup(heroGroup, true);
                    parseGroup(data.group, false);
                    if(hero.gmsgtm < heroGroup.msgtm)
                        notificationData.sendNotification("group_message");
                    if(heroGroup.canPutFlag(GameCore.LogicSession.serverTimeL))
                        notificationData.sendNotification("group_flag");
                }
            }
            if (data.war != null)
            {
                parseWarInfoData(data.war, false);
                if (heroGroup != null && heroGroup.warInfo != null && heroGroup.warInfo.status == (int)WarParams.WarState.WAR_STATE_FIGHT)
                    notificationData.sendNotification("war");
            }
            // Creates the points entries and requests their prices once per session; later calls
            // return early.
            createPointsData();
            NetworkClient.SendQuery("club.lgfv"); // очень важно запросить после get.hero
			NetworkClient.SendQuery("inv.gur");
			NetworkClient.SendQuery("mail.imc"); // количество непрочитанных писем из личных сообщений
            StemCellsHandler.requestStemCells(hero, 0, true);
            ToteHandler.requestTotes();
            if (data.offlineNotifications != null)
            {
                initOfflineNotifications(data.offlineNotifications);
            }
            if (data.quests != null)
            {
                parseTaskQuests(data.quests, true);
            }
			if(data.promoBuffUnlockTime.HasValue)
			{
                hero.pbutm = data.promoBuffUnlockTime.GetValueOrDefault();
			}
			Gui.RateUsForm.StartSession();
			Gui.Map.MapForm mf = Gui.Map.MapForm.Get();
			if(mf!=null)
				mf.Invalidate();
            _startPushProcess();
            // Starts the summary screen with the money before deduction, then subtracts the
            // summary total from both the hero and the stored copy. For example, money 10000 and
            // total 3000 opens the form with 10000 and leaves 7000.
            if (data.hero.showOfflineActivitySummary.GetValueOrDefault())
            {
                OfflineActivitySummary oas = new OfflineActivitySummary();
                oas.parse(data.hero);
                Gui.AttackInfoForm.StartSession(oas, hero.money);
                int total = oas.GetTotal();
                hero.money -= total;
                storedHeroData.money -= total;
                storedHeroData.removeFlag(StoredHeroData.MONEY_DATA_FLAG);
            }
            _getInviteFriendsData();
            _requestSpecialOffers();
            // отправляем запрос лидерборда для пушей
            Leaderboard.RequestData();
            // инит рулетки
            Logic.Roulette.RouletteModel.Initialize();
        }

        /// <summary>
        /// Builds a sample offline summary from fixed numbers and fixed hero ids, not from server
        /// data. Each getHero call may request that hero from the server.
        /// </summary>
        public static void showFakeOfflineActivity(bool robbery)
        {
            OfflineActivitySummary oas = new OfflineActivitySummary();
            oas.incs = 200;
            oas.inct = 300;
            oas.incw = 5000;
            if (robbery)
            {
                LoseAttackHeroInfo info = null;
                HeroData hero = null;
                hero = GameData.getHero(3, null, true);
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -350000;
                info.hero = hero;
                hero = GameData.getHero(2401, null, true);
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -34000;
                info.isBestRobbery = true;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -1200;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -27900;
                info.hero = hero;
                hero = GameData.getHero(4, null, true);
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -21700;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -1700;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -2100;
                info.hero = hero;
                hero = GameData.getHero(3101, null, true);
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -51000;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -1710;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -5920;
                info.hero = hero;
                hero = GameData.getHero(312, null, true);
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -14600;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -3680;
                info.hero = hero;
                info = new LoseAttackHeroInfo();
                oas.attackers.Add(info);
                info.lostMoney = -580;
                info.hero = hero;
            }
            // The local hero declared inside the if block is out of scope here, so this reads
            // GameData.hero.
            Gui.AttackInfoForm.StartSession(oas, hero.money);
        }

        /// <summary>
        /// Each list position is the level. For example, ["a", null, "c"] produces entries for
        /// levels 0 and 2 only. A null or empty list leaves the existing data untouched rather than
        /// clearing it.
        /// </summary>
        private static void initAverage(List<string> strArray)
        {
            if (strArray == null || strArray.Count == 0)
            {
                return;
            }
            _averagePoints.Clear();
            for (int i = 0; i < strArray.Count; ++i)
            {
                string str = strArray[i];
                if (str != null)
                {
                    AveragePointData averagePoint = new AveragePointData(str);
                    averagePoint.level = i;
                    _averagePoints.Add(averagePoint.level, averagePoint);
                }
            }
        }

        /// <summary>
        /// A negative heroId means the local hero. The hero is looked up through getHero without a
        /// network request, and the first item with the prototype id is returned.
        /// </summary>
        public static Item findItemByProtoId(int protoId, int heroId)
        {
            if (heroId < 0)
            {
                heroId = hero.id;
            }
            HeroData hd = getHero(heroId);
            if (hd != null && hd.items != null)
            {
                foreach (Item item in hd.items)
                {
                    if (item != null && item.protoId == protoId)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as findItemByProtoId but matches the item instance id; heroId defaults to
        /// the local hero.
        /// </summary>
        public static Item findItem(int id, int heroId = -1)
        {
            if (heroId < 0)
            {
                heroId = hero.id;
            }
            HeroData hd = getHero(heroId);
            if (hd != null && hd.items != null)
            {
                foreach (Item item in hd.items)
                {
                    if (item != null && item.id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the whole item when allInStack is set, or when it is the last one and not a
        /// Pandora box. Otherwise a non-Pandora stack loses one, for example count 3 becomes 2.
        /// Pandora boxes are never decremented unless allInStack is set. Returning right after
        /// Remove keeps the modified list from being enumerated further.
        /// </summary>
        public static Item removeSelfItem(int id, bool allInStack = false)
        {
            if (hero.items != null)
            {
                foreach (Item item in hero.items)
                {
                    if (item != null && item.id == id)
                    {
                        if (allInStack || (item.count <= 1 && item.isPandora() == false))
                        {
                            item.count = 0;
                            hero.items.Remove(item);
                        }
                        else if(item.isPandora() == false)
                        {
                            --item.count;
                        }
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends without checking for an existing item with the same id; the list is created if
        /// absent.
        /// </summary>
        public static void addSelfItem(Item item)
        {
            if (hero.items == null)
            {
                hero.items = new List<Item>();
            }
            hero.items.Add(item);
        }

        /// <summary>
        /// Prototype id 0 yields null. The itemType number is cast to eItems to choose the concrete
        /// item class, and null is returned if Item.createItem produces none.
        /// </summary>
        public static Item createItem(ProtocolModels.ItemUpgradeProtocolModel model)
        {
            if (model == null || model.protoId == 0)
            {
                return null;
            }
            eItems typeId = (eItems)model.itemType;
            Item result = Item.createItem(typeId);
            if (result != null)
            {
                result.parse(model);
            }
            return result;
        }

        public static Item createItem(ProtocolModels.ItemProtocolModel model)
        {
            if (model == null || model.protoId == 0)
            {
                return null;
            }
            eItems typeId = (eItems)model.itemType;
            Item result = Item.createItem(typeId);
            if (result != null)
            {
                result.parse(model);
            }
            return result;
        }

        /// <summary>
        /// Merges into the hero's existing item with the same id, or creates, tags and appends a
        /// new one. It returns null when the hero is not cached or the item cannot be created.
        /// </summary>
        public static Item parseItem(int heroId, ProtocolModels.ItemProtocolModel model, bool needNotify = true)
        {
            Item result = null;
            HeroData h = getHero(heroId);
            if (h != null)
            {
                result = h.findItem(model.id);
                if (result != null)
                {
                    result.parse(model, needNotify);
                }
                else
                {
                    result = createItem(model);
                    if (result != null)
                    {
                        result.heroId = h.id;
                        h.items.Add(result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts a rewarded collection element without opening the found screen, then refreshes
        /// the tutorial form.
        /// </summary>
        public static void handleReward(RewardData rewardData)
        {
            if (rewardData.element != null)
            {
                notifyCollectionElement(rewardData.element, false);
            }
            Gui.TutorialForm.Update();
        }

        /// <summary>
        /// Always replaces the hero's item list with a new one. A null inventory returns null after
        /// leaving the list empty, which parseHero reads as no inventory change. Each present
        /// raises a "gift" notification, and each Pandora box with tc above 0 raises "pandora".
        /// </summary>
        public static HeroData initInventory(int heroId, List<ProtocolModels.ItemProtocolModel> inv)
        {
            HeroData h = getHero(heroId);
            if (h == null)
            {
                return null;
            }
            h.items = new List<Item>();
            if (inv == null)
            {
                return null;
            }
            foreach (ProtocolModels.ItemProtocolModel item in inv)
            {
                Item newItem = createItem(item);
                if (newItem != null)
                {
                    newItem.heroId = h.id;
                    h.items.Add(newItem);
                }
                if (newItem != null && newItem.isPresent())
                {
                    notificationData.sendNotification("gift");
                }
                if (newItem != null && newItem.isPandora() && (newItem as PandoraBox).tc > 0)
                {
                    notificationData.sendNotification("pandora");
                }
            }
            return h;
        }

        /// <summary>
        /// Replaces the hero's ability list only when the id is positive, the list is non-null and
        /// the hero is cached. It returns true only in that case.
        /// </summary>
        public static bool initHeroAbilities(int heroId, List<ProtocolModels.HeroAbilityProtocolModel> abilities, object amulets, bool notify)
        {
            if (heroId > 0 && abilities != null)
            {
                HeroData h = getHero(heroId);
                if (h != null)
                {
                    h.abilities = new List<Ability>();
                    foreach (ProtocolModels.HeroAbilityProtocolModel ability in abilities)
                    {
                        Ability na = new Ability(h.id);
                        na.parse(ability);
                        h.abilities.Add(na);
                    }
                    if (notify)
                    {
                        h.notify(HeroData.ABILITIES_NOTIFY_FLAG);
                    }
                    return true;
                }
            }
            return false;
        }

        public static int getAbilityLevel(int protoId, int heroId)
        {
            Ability item = findAbility(protoId, heroId);
            return item != null ? item.lvl : 0;
        }

        /// <summary>
        /// A negative heroId means the local hero; returns the first ability with the prototype id,
        /// or null.
        /// </summary>
        public static Ability findAbility(int protoId, int heroId)
        {
            if (heroId < 0)
            {
                heroId = hero.id;
            }
            HeroData hd = getHero(heroId);
            if (hd != null && hd.abilities != null)
            {
                foreach (Ability ability in hd.abilities)
                {
                    if (ability.protoId == protoId)
                    {
                        return ability;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Always replaces the buff list. The incoming models are sorted in place by endTime, so
        /// the earliest-ending buff comes first.
        /// </summary>
        public static void initHeroBuffs(HeroData heroData, List<ProtocolModels.BuffProtocolModel> buffs, bool notify)
        {
            if (heroData == null)
            {
                return;
            }
            heroData.buffs = new List<Buff>();
            if (buffs != null && buffs.Count > 0)
            {
                buffs.Sort((item1, item2) => item1.endTime.CompareTo(item2.endTime));
                foreach (ProtocolModels.BuffProtocolModel buff in buffs)
                {
                    Buff newBuff = new Buff();
                    newBuff.parse(buff);
                    heroData.buffs.Add(newBuff);
                }
            }
            if (notify)
            {
                heroData.notify(HeroData.BUFFS_NOTIFY_FLAG);
            }
        }

        /// <summary>
        /// For example, a flag of 3 sends "attacked_lose" and then "attacked_win", while 0 sends
        /// nothing.
        /// </summary>
        private static void checkOfflineEvents(int flag)
        {
            if ((NOTIFICATION_ATTACKED_LOSE & flag) != 0)
            {
                notificationData.sendNotification("attacked_lose");
            }
            if ((NOTIFICATION_ATTACKED_WIN & flag) != 0)
            {
                notificationData.sendNotification("attacked_win");
            }
        }

        /// <summary>
        /// Keeps exactly three names in order name1, name2, name3, replacing any earlier contents.
        /// </summary>
        public static void parseTopRating(ProtocolModels.GetRatingTopResponseProtocolModel data)
        {
            if (data == null)
            {
                return;
            }
            if (ratings == null)
            {
                ratings = new List<string>();
            }
            else
            {
                ratings.Clear();
            }
            ratings.Add(data.name1);
            ratings.Add(data.name2);
            ratings.Add(data.name3);
        }

        public static bool isPointsDataInited()
        {
            return _pointsArray.Count > 0;
        }

        public static PointsData getPointsData(PointsData.PointsType pointType)
        {
            foreach (PointsData point in _pointsArray)
            {
                if (point.type == pointType)
                {
                    return point;
                }
            }
            return null;
        }

        public static void createPointsData()
        {
            if (isPointsDataInited())
            {
                return;
            }
            // One entry per PointsType from TYPE_MONEY through TYPE_COIN inclusive, relying on
            // those enum values being consecutive.
            for (PointsData.PointsType point = PointsData.PointsType.TYPE_MONEY; point <= PointsData.PointsType.TYPE_COIN; point = point + 1)
            {
                PointsData newType = new PointsData();
                newType.type = point;
                _pointsArray.Add(newType);
            }
            NetworkClient.SendQuery("points.get");            
        }

        /// <summary>
        /// Matches each points entry to every price model of the same type and parses it. A type
        /// missing from the response leaves that entry unchanged. Either overload ends by updating
        /// the notification data.
        /// </summary>
        public static void initPointsData(List<ProtocolModels.CharPointPriceProtocolModel> prices)
        {
            if (prices == null)
            {
                return;
            }
            foreach (PointsData point in _pointsArray)
            {
                foreach (ProtocolModels.CharPointPriceProtocolModel price in prices)
                {
                    if (point.t == price.type)
                    {
                        point.parse(price, true);
                    }
                }
            }
            notificationData.updatePointsData();
        }

        public static void initPointsData(List<ProtocolModels.CharPointDataProtocolModel> points)
        {
            if (points == null)
            {
                return;
            }
            foreach (PointsData point in _pointsArray)
            {
                foreach (ProtocolModels.CharPointDataProtocolModel pointData in points)
                {
                    if (point.t == pointData.type)
                    {
                        point.parse(pointData, true);
                    }
                }
            }
            notificationData.updatePointsData();
        }

		/// <summary>
		/// Updates only regions already known from prototypes. An unknown region id is logged by
		/// getRegion and skipped.
		/// </summary>
		public static void parseMapRegions(List<ProtocolModels.RegionMapDataProtocolModel> map)
		{
			if (map != null)
			{
				foreach (ProtocolModels.RegionMapDataProtocolModel regionData in map)
				{
					RegionData r = null;
					r = getRegion(regionData.regionId);
					if (r != null)
					{
						r.init(regionData, true);
					}
				}
			}
		}

		/// <summary>
		/// Resets per-session region state without removing prototype entries.
		/// </summary>
		private static void _clearMapRegions()
		{
			foreach (KeyValuePair<int, RegionData> pair in _regions)
			{
				pair.Value.reset();
			}
		}

		/// <summary>
		/// Returns the id of the region whose starting owner is this class and whose bonusClassMask
		/// has the class bit set, choosing the highest attackBonus. For example, classId 2 tests
		/// bit value 4. Ties keep the first region met, and 0 means none qualified.
		/// </summary>
		public static int findBestRegion(int classId)
		{
			RegionData findData = null;
			foreach (KeyValuePair<int, RegionData> pair in _regions)
			{
				bool bonus = (1 << classId & pair.Value.bonusClassMask) != 0;
				if(pair.Value.startOwner==classId && bonus)
				{
					if (findData == null || findData.attackBonus < pair.Value.attackBonus)
					{
						findData = pair.Value;
					}
				}
			}
			return findData != null ? findData.id : 0;
		}

		public static void ClearFightList()
        {
            searchResult = null;
        }
        
        /// <summary>
        /// Creates and stores an empty entry the first time a class is asked for, so this never
        /// returns null.
        /// </summary>
        public static EquipClassData getEquip(Units.UnitData.EquipClass equipClass)
        {
            EquipClassData result = null;
            if (!equips.TryGetValue(equipClass, out result))
            {
                result = new EquipClassData(equipClass);
                equips.Add(equipClass, result);
            }
            return result;
        }
        
        public static void initEquip(ProtocolModels.GetEquipResponseProtocolModel data)
        {
            // Applies the response only if its class value, narrowed to byte, is a defined
            // EquipClass, and uses the hero's sex when initialising it.
            if (Enum.IsDefined(typeof(Units.UnitData.EquipClass), (byte)data.equipClass))
            {
                EquipClassData equipClass = getEquip((Units.UnitData.EquipClass)((byte)data.equipClass));
                if (equipClass != null)
                {
                    equipClass.init(data, hero.sex);
                }
            }
        }

        public static void resetEquip()
        {
            equips.Clear();
        }

        /// <summary>
        /// Replays stored notifications through the shared change handler, the same path live
        /// partial updates take; nothing happens when no handler instance exists.
        /// </summary>
        private static void initOfflineNotifications(List<ProtocolModels.PartialResponseProtocolModel> notifications)
        {
            ChangedHandler handler = ChangedHandler.instance;
            if (handler != null)
            {
                foreach (ProtocolModels.PartialResponseProtocolModel ntf in notifications)
                {
                    handler.handlePartialNotificationChanges(ntf);
                }
            }
        }

        public static void waitingCall(Action handler)
        {
            storedHeroData.waitingCall(handler);
        }

        private static void _clearInvitesData()
        {
            if (invitesData != null)
            {
                invitesData.Clear();
                invitesData = null;
            }
        }

        /// <summary>
        /// Creates the holder if needed and sends the three invite queries. Their responses are
        /// handled outside this class.
        /// </summary>
        private static void _getInviteFriendsData()
        {
            if (invitesData == null)
            {
                invitesData = new InviteFriendsData();
            }
            _getInvitesConfig();
            _getLastInviteData();
            _getInvitedFriendsList();

        }

        private static void _getInvitedFriendsList()
        {
            NetworkClient.SendQuery("get.sn_gif", null, true, 10);
        }

        private static void _getLastInviteData()
        {
            NetworkClient.SendQuery("get.sn_glid", null, true, 10);
        }

        private static void _getInvitesConfig()
        {
            NetworkClient.SendQuery("get.sn_gc", null, true, 10);
        }

        private static void _clearNotepad()
        {
            _friends.Clear();
            _enemies.Clear();
            _letters.Clear();
			_importantLetters.Clear();
            _friendsCount = 0;
            _enemiesCount = 0;
            _lettersCount = 0;
        }

        public static List<NoteFriendData> getFriends()
        {
            return _friends;
        }

        public static int getFriendsCount()
        {
            return _friendsCount;
        }

        public static List<NoteEnemyData> getEnemies()
        {
            return _enemies;
        }

        public static int getEnemiesCount()
        {
            return _enemiesCount;
        }

        public static List<MailData> getLetters()
        {
            return _letters;
        }
		
		public static void clearLettersList()
		{
			_letters.Clear();
		}

        public static int getLettersCount()
        {
            return _lettersCount;
        }

        public static List<MailData> getImportantLetters()
        {
            return _importantLetters;
        }

        private static List<MailData> getAllImportantMessages()
        {
            List<MailData> result = new List<MailData>();
            foreach (MailData letter in _letters)
            {
                if (letter.im)
                {
                    result.Add(letter);
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the friends list with the received page and stores the server total. An open
        /// notepad is refreshed from index 0. The skip argument is not used here.
        /// </summary>
        public static void initFriendsList(List<ProtocolModels.FriendProtocolModel> friends, int skip, int total)
        {
            _friendsCount = total;
            _friends.Clear();
            if (friends != null)
            {
				foreach (ProtocolModels.FriendProtocolModel item in friends)
				{
                    NoteFriendData friendData = new NoteFriendData();
                    friendData.parse(item);
                    _friends.Add(friendData);
                }
            }
            Gui.NotepadForm notepad = Gui.NotepadForm.Get();
            if (notepad != null)
            {
                notepad.initFriends(_friends, 0);
            }
        }

        public static void initEnemiesList(List<ProtocolModels.EnemyProtocolModel> enemies, int skip, int total)
        {
            _enemiesCount = total;
            _enemies.Clear();
            if (enemies != null)
            {
                foreach (ProtocolModels.EnemyProtocolModel item in enemies)
                {
                    NoteEnemyData enemyData = new NoteEnemyData();
                    enemyData.parse(item);
                    _enemies.Add(enemyData);
                }
            }
            Gui.NotepadForm notepad = Gui.NotepadForm.Get();
            if (notepad != null)
            {
                notepad.initEnemies(_enemies, 0);
            }
        }

        /// <summary>
        /// Appends and increments the total. Unlike removeFriend, it does not refresh the notepad.
        /// </summary>
        public static void addFriend(ProtocolModels.FriendProtocolModel friend)
        {
            NoteFriendData friendData = new NoteFriendData();
            friendData.parse(friend);
            _friends.Add(friendData);
            ++_friendsCount;
        }

        public static void addEnemy(ProtocolModels.EnemyProtocolModel enemy)
        {
            NoteEnemyData enemyData = new NoteEnemyData();
            enemyData.parse(enemy);
            _enemies.Add(enemyData);
            ++_enemiesCount;
        }

        /// <summary>
        /// Removes the first friend with the hero id and decrements the total only if one was
        /// found. The notepad is refreshed either way.
        /// </summary>
        public static void removeFriend(int heroId)
        {
            for (int i = 0; i < _friends.Count; ++i)
            {
                NoteFriendData friendData = _friends[i];
                if (friendData.hid == heroId)
                {
                    _friends.RemoveAt(i);
                    --_friendsCount;
                    break;
                }
            }
            Gui.NotepadForm notepad = Gui.NotepadForm.Get();
            if (notepad != null)
            {
                notepad.friendRemoved(_friends);
            }
        }

        public static void removeEnemy(int heroId)
        {
            for (int i = 0; i < _enemies.Count; ++i)
            {
                NoteEnemyData enemyData = _enemies[i];
                if (enemyData.hid == heroId)
                {
                    _enemies.RemoveAt(i);
                    --_enemiesCount;
                    break;
                }
            }
            Gui.NotepadForm notepad = Gui.NotepadForm.Get();
            if (notepad != null)
            {
                notepad.enemyRemoved(_enemies);
            }
        }

        /// <summary>
        /// Replaces the mail page and stores the total; lastViewTime is passed to an open notepad.
        /// </summary>
        public static void initMailList(List<ProtocolModels.HeroMailProtocolModel> messages, int total, int lastViewTime)
        {
            _lettersCount = total;
            _letters.Clear();
            if (messages != null)
            {
                for (int i = 0; i < messages.Count; ++i)
                {
                    MailData msg = new MailData();
                    msg.parse(messages[i]);
                    _letters.Add(msg);
                }
            }
            Gui.NotepadForm notepad = Gui.NotepadForm.Get();
            if (notepad != null)
            {
                notepad.initMail(_letters, 0, lastViewTime);
            }
        }

        /// <summary>
        /// Replaces the important mail list and re-initialises the form if it is open.
        /// </summary>
        public static void initImportantMailList(List<ProtocolModels.HeroMailProtocolModel> messages)
        {
            _importantLetters.Clear();
            if (messages != null)
            {
                for (int i = 0; i < messages.Count; ++i)
                {
                    MailData msg = new MailData();
                    msg.parse(messages[i]);
                    _importantLetters.Add(msg);
                }
            }
            Gui.ImportantMailForm form = Gui.ImportantMailForm.Instance();
            if (form != null)
            {
                form.init();
            }
        }

        /// <summary>
        /// Shared values are set to null, with the true flag passed to Set, and the other promo
        /// fields return to fresh or zero values.
        /// </summary>
        private static void _clearPromo()
        {
            PromoEventList.Set(null, true);
            PromoEventRatingsList.Set(null, true);
            RatingEvent.Set(null, true);
            promoCooldownBuff = null;
            promoFreeCooldownBuff = null;
            promoItemBuff = null;
            promoLottery = new PromoLotteryData();
            promoNextTime = 0;
            eventCurrency = new PromoEventCurrency();
            promoEventTitleGroup = new PromoEventTitleGroupData();
            promoEventTitles.Clear();
            promoEventTitleEndTime = 0;
        }

		/// <summary>
		/// Also resets the rating progress and PvP data, replacing them with new objects.
		/// </summary>
		private static void _clearDungeons()
		{
			dungeons.Clear();
			ratingEventProgress = new RatingEventProgressData();
            pvp = new PvpData();
		}

		#region PROMO_EVENTS
        #region EVENT_LIST
        /// <summary>
        /// Synchronises the active promo event list with the server. Known ids are re-parsed and
        /// new ones appended. Events absent from the incoming list are then removed, and a null
        /// list clears everything. For example, holding [1,2,3] and receiving [2,4] leaves [2,4].
        /// Listeners are notified and the rating event is re-selected.
        /// </summary>
        public static void parsePromoEvents(List<ProtocolModels.PromoEventProtocolModel> active)
        {
            if (PromoEventList.Value == null)
            {
                PromoEventList.Set(new List<PromoEventData>(), true);
            }
            if (active != null)
            {
                foreach (ProtocolModels.PromoEventProtocolModel item in active)
                {
                    PromoEventData data = findActivePromoEvent(item.id);
                    if (data != null)
                    {
                        data.parse(item, true);
                    }
                    else
                    {
                        data = new PromoEventData();
                        data.parse(item);
                        PromoEventList.Value.Add(data);
                    }
                }
                // проверка на то, все ли ивенты пришли
                for (int i = 0; i < PromoEventList.Value.Count; )
                {
                    PromoEventData data = PromoEventList.Value[i];
                    // Despite its name, isActive ends true when the held event's id is not in the
                    // incoming list, and those events are removed.
                    bool isActive = true;
                    foreach (ProtocolModels.PromoEventProtocolModel item in active)
                    {
                        if (item.id == data.id)
                        {
                            isActive = false;
                            break;
                        }
                    }
                    if (isActive)
                    {
                        PromoEventList.Value.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
            else
            {
                PromoEventList.Value.Clear();
            }
            PromoEventList.Notify();
            notify(DataEvent.SubType.PROMO_EVENTS, PromoEventList);
            selectRatingEvent();
        }
        #endregion
        #region RATINGS_LIST
        /// <summary>
        /// Builds the rating event list. When an id is also in the active list, that same object is
        /// re-parsed and shared by both lists. Entries are appended to whatever the list already
        /// holds, and only a null argument clears it. Event currency is requested once if an active
        /// shared event has evc set and currency data is not yet initialised.
        /// </summary>
        public static void parsePromoEventRatings(List<ProtocolModels.PromoEventRatingProtocolModel> ratings)
        {
            if (PromoEventRatingsList.Value == null)
            {
                PromoEventRatingsList.Set(new List<PromoEventData>(), true);
            }
            if (ratings != null)
            {
                bool isNeedCurrencyInfo = false;
                foreach (ProtocolModels.PromoEventRatingProtocolModel item in ratings)
                {
                    PromoEventData data = findActivePromoEvent(item.id);
                    if (data != null)
                    {
                        data.parse(item, true);
                        if (data.evc)// если есть активный ивент с евентовой валютой - запросить информацию
                        {
                            isNeedCurrencyInfo = true;
                        }
                    }
                    else
                    {
                        data = new PromoEventData();
                        data.parse(item);
                    }
                    PromoEventRatingsList.Value.Add(data);
                }
                if (isNeedCurrencyInfo && !eventCurrency.isInited())
                {
                    NetworkClient.SendQuery("promo.evc");
                }
            }
            else
            {
                PromoEventRatingsList.Value.Clear();
            }
            PromoEventRatingsList.Notify();
            notify(DataEvent.SubType.PROMO_EVENTS, PromoEventRatingsList);
            selectRatingEvent();
        }
        /// <summary>
        /// Applies progress data and then re-selects the rating event, since the progress carries
        /// the event id.
        /// </summary>
        public static void parseRatingEventProgres(ProtocolModels.PartialEventScoresProtocolModel data)
        {
            ratingEventProgress.parse(data, true);
            selectRatingEvent();
        }

        /// <summary>
        /// Picks the rating event named by the progress eid and drops it when server time is before
        /// its start or after its etm. Set is called only when the selection changes, so an
        /// unchanged event does not fire again.
        /// </summary>
        private static void selectRatingEvent()
        {
            PromoEventData data = null;
            if (ratingEventProgress != null)
            {
                int activeEventId = ratingEventProgress.eid;
                data = findRatingPromoEvent(activeEventId);
                if (data != null)
                {
                    // проверка на корректность информации по ивенту
                    long t0 = GameCore.LogicSession.serverTimeL;
                    if (t0 < data.start || t0 > data.etm)
                    {
                        // данные протухли
                        data = null;
                    }
                }
            }
            if (RatingEvent.Value != data)
            {
                RatingEvent.Set(data);
            }
        }
        #endregion

        /// <summary>
        /// Reads the property named by type from each active event through a PropertyBinder. It
        /// returns true as soon as one event has that property as boolean true.
        /// </summary>
        public static bool isPromoEventActive(string type)
        {
            PropertyBinder binder = new PropertyBinder(null);
            foreach (PromoEventData item in PromoEventList.Value)
            {
                binder.setAcceptor(item);
                object value = binder.getPropertyValue(type, true);
                if (value != null && value is bool && (bool)value == true)
                {
                    return true;
                }
            }
            return false;
        }

        public static PromoEventData findActivePromoEvent(int id)
        {
            return _findPromoEvent(PromoEventList, id);
        }

        public static PromoEventData findActivePromoEventByName(string shortname)
        {
            return _findPromoEventByName(PromoEventList, shortname);
        }

        public static PromoEventData findRatingPromoEvent(int id)
        {
            return _findPromoEvent(PromoEventRatingsList, id);
        }

        
        public static PromoEventData findRatingPromoEventByName(string shortname)
        {
            return _findPromoEventByName(PromoEventRatingsList, shortname);
        }

        /// <summary>
        /// Linear search by id in either shared list; returns null if the list or its value is
        /// missing.
        /// </summary>
        private static PromoEventData _findPromoEvent(SharedValue<List<PromoEventData>> eventsList, int id)
        {
            if (eventsList != null && eventsList.Value != null)
            {
                foreach (PromoEventData item in eventsList.Value)
                {
                    if (item != null && item.id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public static PromoEventData _findPromoEventByName(SharedValue<List<PromoEventData>> eventsList, string shortname)
        {
            if (eventsList != null && eventsList.Value != null)
            {
                foreach (PromoEventData item in eventsList.Value)
                {
                    if (item != null && item.label == shortname)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the active list, not the ratings list, for events whose rtperm equals the flag,
        /// and returns the one with the latest start.
        /// </summary>
        public static PromoEventData findLastRatingEvent(bool permanent)
        {
            PromoEventData last = null;
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item != null && item.rtperm == permanent)
                    {
                        if (last == null || last.start < item.start)
                        {
                            last = item;
                        }
                    }
                }
            }
            return last;
        }

        /// <summary>
        /// True when a non-zero promoNextTime has passed, or when any active event's etm is at or
        /// before the given time. For example, an event with etm 100 and stm 100 counts as ended.
        /// </summary>
        public static bool checkEventsNeedToUpdate(long stm)
        {
            if (stm > promoNextTime && promoNextTime != 0)
            {
                return true;
            }
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.etm <= stm)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each of the three lists is replaced only when its field is present. A missing field
        /// keeps the previous list.
        /// </summary>
        public static void parsePromoBuffs(ProtocolModels.PromoEventListBuffsResponseProtocolModel data)
        {
            if (data == null)
            {
                return;
            }
            if (data.buffsCd != null)
            {
                promoCooldownBuff = new List<ShopData>(data.buffsCd.Count);
                foreach (ProtocolModels.ItemPrototypeShopProtocolModel item in data.buffsCd)
                {
                    ShopData newData = new ShopData();
                    newData.parse(item);
                    promoCooldownBuff.Add(newData);
                }
            }
            if (data.buffsFree != null)
            {
                promoFreeCooldownBuff = new List<ShopData>(data.buffsFree.Count);
                foreach (ProtocolModels.ItemPrototypeShopProtocolModel item in data.buffsFree)
                {
                    ShopData newData = new ShopData();
                    newData.parse(item);
                    promoFreeCooldownBuff.Add(newData);
                }
            }
            if (data.itemBuffs != null)
            {
                promoItemBuff = new List<ShopData>(data.itemBuffs.Count);
                foreach (ProtocolModels.ItemPrototypeShopProtocolModel item in data.itemBuffs)
                {
                    ShopData newData = new ShopData();
                    newData.parse(item);
                    promoItemBuff.Add(newData);
                }
            }
        }

        /// <summary>
        /// cooldown true searches the cooldown buffs and false searches the free-cooldown buffs.
        /// </summary>
        public static ShopData getPromoBuff(int id, bool cooldown)
        {
            List<ShopData> buffs = cooldown ? promoCooldownBuff : promoFreeCooldownBuff;
            if (buffs != null)
            {
                foreach (ShopData item in buffs)
                {
                    if (item != null && item.id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public static ShopData getPromoItemBuff(int id)
        {
            if (promoItemBuff != null)
            {
                foreach (ShopData item in promoItemBuff)
                {
                    if (item != null && item.id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends to the existing titles; the list is emptied only by _clearPromo.
        /// </summary>
        public static void parseEventTitlesList(List<ProtocolModels.EventTitleDataProtocolModel> list)
        {
            if (list == null)
                return;
            foreach (ProtocolModels.EventTitleDataProtocolModel item in list)
            {
                EventTitleData data = new EventTitleData();
                data.parse(item);
                promoEventTitles.Add(data);
            }
        }

        public static EventTitleData findEventTitle(int titleLevel)
        {
            foreach (EventTitleData item in promoEventTitles)
            {
                if (item.lvl == titleLevel)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the presents event with the latest start; ties keep the first one met.
        /// </summary>
        public static PromoEventData getLatestPresentsEvent()
        {
            PromoEventData latest = null;
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.presents)
                    {
                        if (latest == null || item.start > latest.start)
                        {
                            latest = item;
                        }
                    }
                }
            }
            return latest;
        }

        public static PromoEventData getLatestLotteryEvent()
        {
            PromoEventData latest = null;
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.lottery)
                    {
                        if (latest == null || item.start > latest.start)
                        {
                            latest = item;
                        }
                    }
                }
            }
            return latest;
        }

        public static bool isLotteryPromoEventActive()
        {
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.lottery)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool isPresentsPromoEventActive()
        {
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.presents)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool isPresentsPromoEventActive(string eventName)
        {
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.presents && item.label == eventName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool checkAdvertPromoItems()
        {
            if (PromoEventList.Value != null)
            {
                foreach (PromoEventData item in PromoEventList.Value)
                {
                    if (item.items)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
		#endregion

		#region DUNGEONS
		public static DungeonData findDungeon(int dungeonId)
		{
			// Dungeons are unique by id in this list because parseDungeon only adds ids it cannot
			// find.
			return dungeons.Find(dungeon => dungeon.id == dungeonId);
		}

		public static void parseDungeonList(List<ProtocolModels.HeroDungeonProtocolModel> list)
		{
			if (list != null)
				foreach (ProtocolModels.HeroDungeonProtocolModel item in list)
					parseDungeon(item, true);
		}

		/// <summary>
		/// Dungeon id 0 is ignored and returns null. A new dungeon is parsed without notification
		/// and appended, while an existing one is re-parsed with the caller's notify setting.
		/// </summary>
		public static DungeonData parseDungeon(ProtocolModels.HeroDungeonProtocolModel data, bool notifyChanges = false)
		{
			DungeonData result = null;
			if (data != null && data.dungeonId != 0)
			{
				result = findDungeon(data.dungeonId);
				if (result == null)
				{
					result = new DungeonData();
					result.parse(data);
					dungeons.Add(result);
				}
				else
				{
					result.parse(data, notifyChanges);
				}
			}
			return result;
		}

		/// <summary>
		/// Always parses into the single shared pvp object and returns it.
		/// </summary>
		public static PvpData parsePvp(AbstractData data, bool notifyChanges = false)
        {
			pvp.parse(data, notifyChanges);
			return pvp;
		}
		#endregion

		#region PUSH
		/// <summary>
		/// Last values seen by _onPushNotification. Both are set to 0 at start, so the first
		/// notification re-registers a push for any non-zero value.
		/// </summary>
		static int	_pushEnergy;	// кол-во жизни героя
		static int	_pushFights;	// кол-во лицензий героя
		//
		private static void _startPushProcess()
        {
			// Subscribes to notificationData changes and registers the long-absence push. For a
			// VIP account with under 3 days left, it schedules an expiry push for the remaining
			// time. It adds a second push one day earlier when more than a day remains. For
			// example, 2.5 days left gives pushes at 216000 and 129600 seconds.
			_pushEnergy = 0;
			_pushFights = 0;
            notificationData.addEventListener(GameEvent.DATA_INITED, _onPushNotification);
            int t = 86400; // 24 hour
			Parse.RegisterLocalPush(t, "PM_LONG_TIME_NO_SEE");
			if(hero.hasVipAccount())
			{
				// acu is multiplied by 1000 before the conversion, and the remaining time is
				// measured against the session's server time.
				DateTime dt = (DateTime)LogicSession.UnixTimeToDateTime(hero.acu * 1000); 
				TimeSpan tsp = dt - GameCore.LogicSession.serverTime; 
				if(tsp.TotalDays < 3)
				{
					// сгенерить пуш на сгорание
					Parse.RegisterLocalPush((int)tsp.TotalSeconds, "PM_VIP_DEPLETED");
					// напрмить два дня из данных 
					if(tsp.TotalDays > 1)
						Parse.RegisterLocalPush((int)tsp.Subtract(new TimeSpan(1,0,0,0)).TotalSeconds, "PM_VIP_SUDDEN_END"); 
				}
			}
        }

        private static void _stopPushProcess()
        {
            notificationData.removeEventListener(GameEvent.DATA_INITED, _onPushNotification);
        }
		
		/// <summary>
		/// Re-registers the restore pushes whenever energy or fights changed since the last call.
		/// The delay is the next restore time plus one period per missing point, minus the current
		/// server second. For example, a restore time of 1000, a period of 60, max 10, energy 7 and
		/// now 900 give 1000 + 180 - 900 = 280. When the stat is full, the push is registered with
		/// delay 0. It returns false.
		/// </summary>
		private static bool _onPushNotification(Event evt)
		{
			// нет разницы, какое значение в дата эвенте придет - это просто триггер, который говорит пересчитать значения 
			// если энергия изменилась
			if(_pushEnergy != hero.energy)
			{
				_pushEnergy = hero.energy;
				if(_pushEnergy < hero.max_enrg)
				{
					// send push
					int deltaTime = notificationData.restoreEnergyTime + 
						(notificationData.restoreEnergyPeriod * (hero.max_enrg - _pushEnergy)) 
						- (int)(GameCore.LogicSession.serverTimeL / 1000);
					Parse.RegisterLocalPush(deltaTime, "PM_STAMINA_RESTORED");
				}
				else
				{
					Parse.RegisterLocalPush(0, "PM_STAMINA_RESTORED");
				}
			}
			// если количество лицензий изменилось
			if(_pushFights != hero.fights)
			{
				_pushFights = hero.fights;
				if(_pushFights < hero.ftmx)
				{
					// send push
					int deltaTime = notificationData.restoreFightsTime + 
						(notificationData.restoreFightsPeriod * (hero.ftmx - _pushFights)) 
						- (int)(GameCore.LogicSession.serverTimeL / 1000);
					Parse.RegisterLocalPush(deltaTime, "PM_LICENSE_RESTORED");
				}
				else
				{
					Parse.RegisterLocalPush(0, "PM_LICENSE_RESTORED");
				}
			}
			
			return false;
		}
		#endregion

		#region SPECIAL_OFFERS
        #region NETWORK 
        /// <summary>
        /// Creates the condition checker once per session, refreshes its table and requests the
        /// offer list.
        /// </summary>
        private static void _requestSpecialOffers()
        {
            if (specialOfferChecker == null)
            {
                specialOfferChecker = new SpecialOfferConditionChecker(hero);
            }

            specialOfferChecker.UpdateInfoTable();
            NetworkClient.SendQuery("soff.list");
        }

        /// <summary>
        /// Checks for an existing subscription first so the hero handler is never attached twice.
        /// </summary>
        public static void SubscribeSOHeroUpdate()
        {
            if (hero != null && !hero.hasEventListener(GameEvent.DATA_INITED, _HandleHeroChange))
            {
                hero.addEventListener(GameEvent.DATA_INITED, _HandleHeroChange);
            }
        }

        public static void RemoveSOHeroUpdateSubscription()
        {
            if (hero != null && hero.hasEventListener(GameEvent.DATA_INITED, _HandleHeroChange))
            {
                hero.removeEventListener(GameEvent.DATA_INITED, _HandleHeroChange);
            }
        }

        /// <summary>
        /// On any hero change, refreshes the offer conditions and re-notifies the special offer
        /// subtype when offers exist; it returns false.
        /// </summary>
        private static bool _HandleHeroChange(Event evt)
        {
            if (specialOfferChecker != null)
            {
                specialOfferChecker.UpdateInfoTable();

                if(specialOffers != null)
                    notify(DataEvent.SubType.SPECIAL_OFFER, specialOffers);

            }
            return false;
        }
        #endregion
        /// <summary>
        /// Drops the offers, checker and event data, and removes the hero subscription so a later
        /// session starts clean.
        /// </summary>
        private static void _clearSpecialOffers()
        {
            if (specialOffers != null)
            {
                specialOffers.Clear();
                specialOffers = null;
            }

            if (specialOfferChecker != null)
            {
                specialOfferChecker.Clear();
                specialOfferChecker = null;
            }
            RemoveSOHeroUpdateSubscription();

            if (specialOfferEventsData != null)
            {
                specialOfferEventsData.ClearAll();
                specialOfferEventsData = null;
            }
        }

        /// <summary>
        /// Получить спешл-оффер по id спешл-оффера
        /// </summary>
        /// <param name="specialOfferId"></param>
        /// <returns></returns>
        public static SpecialOfferData findSpecialOffer(int specialOfferId)
        {
            // Linear search by offer id; returns null when no offers are held.
            if (specialOffers == null)
                return null;
            foreach (SpecialOfferData specOffer in specialOffers)
            {
                if (specOffer.offerId == specialOfferId)
                    return specOffer;
            }
            return null;
        }
		#endregion
		
        #region TOTES
        /// <summary>
        /// totes keeps every tote ever seen, while activeTotes lists the ids currently active in
        /// the order the server sent them.
        /// </summary>
        public static List<ToteData> totes = new List<ToteData>();
        public static List<int> activeTotes = new List<int>();
        public static bool isTotesInited = false;

        /// <summary>
        /// Rebuilds the active id list from the server. A tote whose id is already known is not
        /// replaced or re-parsed; the newly parsed copy is discarded. isTotesInited becomes true
        /// even for a null list.
        /// </summary>
        public static void initToteList(List<ProtocolModels.ToteActiveInfoProtocolModel> totes)
        {
            activeTotes.Clear();
            if (totes != null)
            {
                foreach (ProtocolModels.ToteActiveInfoProtocolModel model in totes)
                {
                    ToteData data = new ToteData();
                    data.parse(model);
                    if (getTote(data.id) == null)
                        GameData.totes.Add(data);
                    activeTotes.Add(data.id);
                }
            }
            isTotesInited = true;
        }

        /// <summary>
        /// Returns the tote for the first active id, or null when none is active.
        /// </summary>
        public static ToteData getCurrentTote()
        {
            if (activeTotes != null && activeTotes.Count > 0)
            {
                return getTote(activeTotes[0]);
            }
            return null;
        }

        public static ToteData getTote(int id)
        {
            return totes.Find(a => a.id == id);
        }

        /// <summary>
        /// Appends without checking for an existing id, unlike initToteList.
        /// </summary>
        public static void addTote(ToteData tote)
        {
            totes.Add(tote);
        }
        #endregion
    }

}
