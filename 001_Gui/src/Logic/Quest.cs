/*
 * Holds client-side quest data parsed from server fields and builds localisation tag keys from
 * numeric ids. Battle quests (QuestBase, QuestPrototype, QuestAnswer), task quests (TaskQuestData
 * with its TaskQuestProto, avatar and resource) and text quests (TextQuestData with
 * TextQuestProto) keep ids that the shown getters resolve through GameData on each call.
 * QuestAnswer also fills placeholders in quest text: OnContextParam tries a name, then a
 * sex-dependent choice, then a style name, against a dictionary of substitutions keyed by
 * PlayerTypes index. Reward fields arrive under their own keys and are taken in _parseElement
 * before the base parser sees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Logic.ProtocolModels;

namespace Logic
{
    /// <summary>
    /// An answer option of a battle quest; besides its text tag, the static part fills placeholders
    /// in quest text.
    /// </summary>
    public class QuestAnswer : AbstractData
    {
        [PropertyBinder]
        public int id = 0;

        /// <summary>
        /// The enum order matches the order of _substitutions, so an index found in that list
        /// equals the PlayerTypes value used as the key in the substitution dictionary; SUB_MAX
        /// equals the entry count, 11.
        /// </summary>
        public enum PlayerTypes
        {
            SUB_PLAYER = 0,
            SUB_SPEAKER,
            SUB_FRIEND1,
            SUB_FRIEND2,
            SUB_FRIEND3,
            SUB_ENEMY1,
            SUB_ENEMY2,
            SUB_ENEMY3,
            SUB_ENEMY4,
            SUB_REWARD,
            SUB_DURATION,

            SUB_MAX
        }
    
        /// <summary>
        /// Placeholder names in the same order as PlayerTypes; filled once by the static
        /// constructor and only read afterwards.
        /// </summary>
        static List<string> _substitutions;

        static QuestAnswer()
        {
            _substitutions = new List<string>();
            _substitutions.Add("player");
            _substitutions.Add("speaker");
            _substitutions.Add("friend1");
            _substitutions.Add("friend2");
            _substitutions.Add("friend3");
            _substitutions.Add("enemy1");
            _substitutions.Add("enemy2");
            _substitutions.Add("enemy3");
            _substitutions.Add("enemy4");
            _substitutions.Add("reward");
            _substitutions.Add("duration");
        }

        /// <summary>
        /// Zero-pads the id to six digits, so id 42 gives TBL_BATTLE_QUEST_ANSWER_000042_TEXT; zero
        /// or negative ids give an empty string, as in the other tag helpers here.
        /// </summary>
        public static string getBattleQuestTagAnswer(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_BATTLE_QUEST_ANSWER_{0:D6}_TEXT", id);
        }

        public string text
        {
            get { return getBattleQuestTagAnswer(id); }
        }

        public override int getId()
        {
            return id;
        }

        /// <summary>
        /// Handles a bare placeholder: the name must equal a _substitutions entry exactly, e.g.
        /// "enemy2" gives index 6, and the substitution under that key supplies its name. Unknown
        /// names or missing keys leave theValue untouched and return false.
        /// </summary>
        static bool _replaceName(Dictionary<int, Gui.BattleQuestForm.Substitution> names, string theName, ref string theValue)
        {
            int findIndex = _substitutions.FindIndex(str =>
            {
                if (str == theName)
                    return true;

                return false;
            });

            // friends or enemies?
            if (findIndex >= 0 && names.ContainsKey(findIndex))
            {
                theValue = names[findIndex].name;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles "key?first,second" placeholders such as "friend1?he,she": the first substitution
        /// name contained in the placeholder picks the entry (index 2 here), the text after the
        /// question mark is split on commas, and the entry's sex indexes that list, so sex 1 yields
        /// "she"; a negative sex falls back to the first token.
        /// </summary>
        static bool _replaceSex(Dictionary<int, Gui.BattleQuestForm.Substitution> names, string theName, ref string theValue)
        {
            if (theName.Contains('?') == false)
                return false;

            // FindIndex returns the first match in list order, so a placeholder containing two
            // names resolves to the earlier one.
            int findIndex = _substitutions.FindIndex(str =>
            {
                if (theName.Contains(str))
                    return true;

                return false;
            });

            int ns = theName.IndexOf('?');
            string ts = theName.Substring(ns + 1);

            char[] splitter = { ',' };
            
            string[] npr = ts.Split(splitter);
            // Without a substitution under this index the method reports no match and the caller
            // moves on to style handling.
            if (names.ContainsKey(findIndex))
            {
                // target sex is available?
                if (names[findIndex].sex >= 0)
                {
                    // set up sex related text
                    theValue = npr[names[findIndex].sex];
                }
                else
                {
                    // use the first token
                    theValue = npr[0];
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles "style#param|set" placeholders. For "Style#enemy1|3": the part before '|' must
        /// start with "style" in any case, the type "Style" starts with a capital S so isSmall is
        /// true, isStyles is false because the type is not "styles", the set id is 3, and "enemy1"
        /// matches index 5, whose classId is used if present. Otherwise the parameter is parsed as
        /// a number, so "Style#7" gives class 7, and a non-numeric parameter leaves class 0.
        /// </summary>
        static bool _replaceStyle(Dictionary<int, Gui.BattleQuestForm.Substitution> names, string theName, ref string theValue)
        {
            char[] styleSplitter = { '|' };
            string[] stylePartsAll = theName.Split(styleSplitter);
            if (stylePartsAll == null || stylePartsAll.Length == 0)
                return false;

            string styleString = stylePartsAll[0];
            if (!styleString.StartsWith("style", StringComparison.InvariantCultureIgnoreCase))
                return false;

            char[] styleParamSplitter = { '#' };
            string[] styleParams = styleString.Split(styleParamSplitter);
            if (styleParams == null || styleParams.Length == 0)
                return false;

            string type = styleParams[0];
            // Only an uppercase S marks the small variant; lower-case "style" and "styles" are not
            // small.
            bool isSmall = type[0] == 'S';
            bool isStyles = String.Compare(type, "styles", true) == 0;
                    
            int id = 0;
            // A missing or non-numeric set part leaves id at 0, since TryParse writes 0 on
            // failure.
            if (stylePartsAll.Length >= 2)
            {
                // get the style set
                int.TryParse(stylePartsAll[1], out id);
            }

            int styleClassId = 0; // default!
            if (styleParams.Length >= 2)
            {
                // find player-object indexes
                int findIndex = _substitutions.FindIndex(str =>
                {
                    // The test is whether the substitution name contains the parameter, so a
                    // partial parameter such as "enemy" matches the first enemy entry, index 5.
                    if (str.Contains(styleParams[1]))
                        return true;

                    return false;
                });

                if (names.ContainsKey(findIndex))
                {
                    styleClassId = names[findIndex].classId;
                }
                else
                {
                    // or use the class itself
                    int.TryParse(styleParams[1], out styleClassId);
                }
            }

            // update the target value
            theValue = Common.TextHelper.makeStyleName(styleClassId, isSmall, isStyles, id);
            return true;
        }

        /// <summary>
        /// A null dictionary sets theResult false, the first replacer that succeeds sets it true,
        /// and when none succeed theValue and theResult stay as the caller passed them. The
        /// exact-name check can run first because sex placeholders carry a question mark, which no
        /// substitution name contains.
        /// </summary>
        public static void OnContextParam(Dictionary<int, Gui.BattleQuestForm.Substitution> names, string theName, ref string theValue, ref bool theResult)
        {
            // no names? default value!
            if (names == null)
            {
                theResult = false;
                return;
            }
            
            if (_replaceName(names, theName, ref theValue))
            {
                theResult = true;
                return;
            }

            if (_replaceSex(names, theName, ref theValue))
            {
                theResult = true;
                return;
            }

            if (_replaceStyle(names, theName, ref theValue))
            {
                theResult = true;
                return;
            }            
        }
    }

    /// <summary>
    /// Shared base for quests with a quest id, a time value, a region, a unique flag, a reward and
    /// an avatar id; _type stays TYPE_NONE unless a subclass sets it, as TextQuestData does in its
    /// constructor.
    /// </summary>
    public class QuestBase : AbstractData
    {
        public enum QuestTypes
        {
            TYPE_NONE = 0,
            TYPE_BATTLE,
            TYPE_TEXT
        }

        protected QuestTypes _type = QuestTypes.TYPE_NONE;

        [PropertyBinder]
        public int qid;
        [PropertyBinder]
        public int tm;

        [PropertyBinder]
        public int rgn;
        [PropertyBinder]
        public bool unq;
        /// <summary>
        /// The "rwd" field is parsed into the reward object instead of being bound by name; an
        /// existing RewardData is reused and parsed again, and a null value falls through to the
        /// base parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if ("rwd" == fieldName && null != fieldValue) // time quest data
            {
                if (null == reward)
                    reward = new RewardData();
                reward.parse(fieldValue, true);

                return true;
            }
            // else
            return base._parseElement(fieldName, fieldValue);
        }

        public RewardData reward;
        [PropertyBinder]
        public int avid;

        /// <summary>
        /// Two quests are equal when both the quest id and the time value match; other fields are
        /// not compared, and null gives false.
        /// </summary>
        public bool equal(QuestBase data)
        {
            return null != data && data.qid == qid && data.tm == tm;
        }
        
        /// <summary>
        /// A non-positive quest id means the data has not been filled yet.
        /// </summary>
        public bool isInited()
        {
            return qid > 0;
        }

        public bool isType(QuestTypes type)
        {
            return _type == type;
        }

        public bool isText()
        {
            return _type == QuestTypes.TYPE_TEXT;
        }

        public bool isBattle()
        {
            return _type == QuestTypes.TYPE_BATTLE;
        }

        /// <summary>
        /// Hides experience and fame by zeroing them on the reward object only for the buildText
        /// call and restoring the saved values right after, so the stored reward is unchanged;
        /// returns an empty string when no reward was parsed.
        /// </summary>
        public string reward2str(bool showExp, bool showFame, GameRender.IconSize iconSize, bool showItemNames)
        {
            string res = string.Empty;
            if (null != reward)
            {
                int temp = reward.exp;
                int temp2 = reward.fame;

                if (!showExp)
                    reward.exp = 0;
                if (!showFame)
                    reward.fame = 0;

                res = reward.buildText(iconSize, true, true, " ", showItemNames);

                reward.exp = temp;
                reward.fame = temp2;
            }

            return res;
        }

        public List<ItemProtocolModel> getRewardItems()
        {
            return (null != reward) ? reward.items : null;
        }

        public string buildHintText()
        {
            return (null != reward) ? reward.buildHintText(true, true) : string.Empty;
        }

        /// <summary>
        /// Resets only the reward contents, qid and tm; afterwards isInited returns false while the
        /// other fields keep their values.
        /// </summary>
        public virtual void clear()
        {
            if (null != reward)
                reward.clear();

            qid = 0;
            tm = 0;
        }

        /// <summary>
        /// Avatar id 0 or less means no avatar, so null is returned without a GameData lookup.
        /// </summary>
        public QuestAvatar getAvatar()
        {
            return (avid > 0) ? GameData.getQuestAvatar(avid) : null;
        }
    }

    // battle quests list
    public sealed class QuestList : AbstractData
    {
        /// <summary>
        /// The list reference cannot be replaced; only its contents change.
        /// </summary>
        public readonly List<QuestBase> value = new List<QuestBase>();
    }

    /// <summary>
    /// Static description of a battle quest: place, energy cost and duration, plus tag helpers for
    /// the name, win, lose and description texts built from the id.
    /// </summary>
    public class QuestPrototype : AbstractData
    {
        [PropertyBinder]
        public int id = 0;
        [PropertyBinder]
        public string placeId = null;
        [PropertyBinder]
        public string shortName = null;
        [PropertyBinder]
        public int energy = 0;
        // in percentage from max hero energy
        [PropertyBinder]
        public int energyPercent = 0;
        [PropertyBinder]
        public int duration = 0;

        public override int getId()
        {
            return id;
        }

        public static string getBattleQuestTagName(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_BATTLE_QUEST_{0:D6}_NAME", id);
        }

        public static string getBattleQuestTagWin(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_BATTLE_QUEST_{0:D6}_WIN_TEXT", id);
        }

        public static string getBattleQuestTagLoose(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_BATTLE_QUEST_{0:D6}_LOSE_TEXT", id);
        }

        public static string getBattleQuestTagDesc(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_BATTLE_QUEST_{0:D6}_DESCRIPTION", id);
        }

        public string name
        {
            get { return getBattleQuestTagName(id); }
        }

        public string winText
        {
            get { return getBattleQuestTagWin(id); }
        }

        public string loseText
        {
            get { return getBattleQuestTagLoose(id); }
        }

        public string description
        {
            get { return getBattleQuestTagDesc(id); }
        }

        /// <summary>
        /// A non-zero energyPercent takes that share of the hero's maximum energy with integer
        /// division, e.g. 15 percent of 130 is 1950 / 100 = 19; otherwise the flat energy value is
        /// used. Any result of zero or less becomes 1, so each quest costs at least one point.
        /// </summary>
        public int reqEnergy(HeroData hero)
        {
            int reqEnergy = 0;
            if (energyPercent != 0)
            {
                // floor round 
                reqEnergy = (energyPercent * hero.max_enrg) / 100;
            }
            else
            {
                reqEnergy = energy;
            }
            // minimal energy for any activity
            if (reqEnergy <= 0)
                reqEnergy = 1;
            return reqEnergy;                
        }

        public string getEnergyText(HeroData hero)
        {
            return getEnergyText(hero, HintHelper.MINUS_COLOR);
        }

        /// <summary>
        /// The cost is shown as plain digits and colored with the given color only when it exceeds
        /// the hero's current energy; the one-argument overload uses HintHelper.MINUS_COLOR.
        /// </summary>
        public string getEnergyText(HeroData hero, uint color)
        {
            int reqEnergy = this.reqEnergy(hero);
            string text = reqEnergy.ToString();
            if (reqEnergy > hero.energy)
            {
                text = Gui.FormattedText.getColored(text, color); 
            }

            return text;
        }
        
    }

    /// <summary>
    /// Reward entry of a text quest; it carries only an id from which its description tag is built.
    /// </summary>
    public class TQReward : AbstractData
    {
        [PropertyBinder]
        public int id = 0;

        public override int getId()
        {
            return id;
        }

        public static string getTextQuestRewardTagDesc(int id)
        {
            return (id > 0) ? string.Format("TBL_TEXT_QUEST_REWARD_{0:D6}_DESCRIPTION", id) : string.Empty;
        }

        public string desc
        {
            get 
            {
                return getTextQuestRewardTagDesc(id);
            }
        }
    }

    // quest progress
    public sealed class TaskQuestList : AbstractData
    {
        public readonly List<TaskQuestData> value = new List<TaskQuestData>();
    }
    
    /// <summary>
    /// Task quest avatar; both constructors run parse, the parameterless one with null.
    /// </summary>
    public class QuestAvatar : AbstractData
    {
        public QuestAvatar()
            : this(null)
        {}

        public QuestAvatar(object data)
        {
            parse(data);
        }

        [PropertyBinder]
        public int id;
        [PropertyBinder]
        public string image;
        [PropertyBinder]
        public string screen;
        [PropertyBinder]
        public string shortName;
        [PropertyBinder]
        public bool phone;

        /// <summary>
        /// The suffix is appended as given, so id 7 with "NAME" yields
        /// TBL_TASK_QUEST_AVATAR_000007_NAME.
        /// </summary>
        public static string getQuestAvatarTag(int id, string prefix)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_TASK_QUEST_AVATAR_{0:D6}_{1}", id, prefix);
        }

        public string name
        {
            get { return getQuestAvatarTag(id, "NAME"); }
        }

        public string notificationText
        {
            get { return getQuestAvatarTag(id, "NOTIFICATION_TEXT"); }
        }

        public override int getId()
        {
            return id;
        }
    }

    /// <summary>
    /// Task quest resource with an icon and name, description and progress text tags built from the
    /// id.
    /// </summary>
    public class QuestResource : AbstractData
    {
        public QuestResource()
            : this(null)
        {}

        public QuestResource(object data)
        {
            parse(data);
        }

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public string icon;

        public static string getQuestResourceTag(int id, string prefix)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_TASK_QUEST_RES_{0:D6}_{1}", id, prefix);
        }

        public string name
        {
            get { return getQuestResourceTag(id, "NAME"); }
        }

        public string desc
        {
            get { return getQuestResourceTag(id, "DESCRIPTION"); }
        }

        public string progressText
        {
            get { return getQuestResourceTag(id, "PROGRESS_TEXT"); }
        }

        public override int getId()
        {
            return id;
        }
    }

    /// <summary>
    /// A player's state in one task quest as parsed from server data: status, progress, times,
    /// regions and reward; type flags and texts come from the TaskQuestProto found by qid.
    /// </summary>
    public class TaskQuestData : AbstractData
    {
        /// <summary>
        /// AVAILABLE is another name for NOT_ACCEPTED, so both are 0, IN_PROGRESS is 1, FINISHED 2
        /// and FAILED 3; st stores these values as an int.
        /// </summary>
        public enum Status
        {
            UNDEFINED = -1,
            NOT_ACCEPTED,
            AVAILABLE = NOT_ACCEPTED,
            IN_PROGRESS,
            FINISHED,
            FAILED
        }

        public TaskQuestData()
            : this(null)
        {}

        public TaskQuestData(object data)
        {
            parse(data);
        }

        [PropertyBinder]
        public int qid;
        [PropertyBinder]
        public int st; // status
        [PropertyBinder]
        public int pr; // progress
        [PropertyBinder]
        public int max; // max progress
        [PropertyBinder]
        public int tm; // start time
        [PropertyBinder]
        public int etm; // end time
        [PropertyBinder]
        public int ex; // expire time
        [PropertyBinder]
        public int[] rgns; // regions for quest 
        public RewardData reward;

        public int questId
        {
            get { return qid; }
        }

        public Status status
        {
            get { return (Status)st; }
            // The setter is protected, so outside code changes the status through changeStatus,
            // which also notifies listeners.
            protected set { st = (int)value; }
        }

        public int startTime
        {
            get { return tm; }
        }

        public int expiredTime
        {
            get { return ex; }
        }

        public int endTime
        {
            get { return etm; }
        }

        public int progress
        {
            get { return pr; }
        }

        public int[] regions
        {
            get { return rgns; }
        }

        /// <summary>
        /// Each type flag looks the prototype up again and compares its type string; a quest
        /// without a known prototype has no type.
        /// </summary>
        public bool isDaily
        {
            get
            {
                var proto = getPrototype();
                return null != proto && TaskQuestProto.TYPE_DAILY == proto.type;
            }
        }

        public bool isUnique
        {
            get
            {
                var proto = getPrototype();
                return null != proto && TaskQuestProto.TYPE_UNIQUE == proto.type;
            }
        }

        public bool isRepeated
        {
            get
            {
                var proto = getPrototype();
                return null != proto && TaskQuestProto.TYPE_REPEATED == proto.type;
            }
        }

        public bool isPromo
        {
            get
            {
                var proto = getPrototype();
                return null != proto && TaskQuestProto.TYPE_PROMO == proto.type;
            }
        }

        /// <summary>
        /// True whenever the quest is not running: finished, failed or not yet accepted.
        /// </summary>
        public bool dialogActive
        {
            get { return Status.FINISHED == status || Status.FAILED == status || Status.NOT_ACCEPTED == status; }
        }

        /// <summary>
        /// For rgns {3,5} the fold gives "[3,5," and TrimEnd drops the last comma before "]" is
        /// added, giving "[3,5]"; doubled braces in the format string print literal braces.
        /// </summary>
        public override string ToString()
        {
            string regionsString = (null != rgns && rgns.Length > 0) ? rgns.Aggregate("[", (res, x) => res += x + ",").TrimEnd(',') + "]" : "[]";
            return string.Format("{{qid:{0},st:{1},pr:{2},tm:{3},rgns:{4}}}", qid, status, pr, tm, regionsString);
        }

        public override int getId()
        {
            return qid;
        }
        /// <summary>
        /// As in QuestBase, "rwd" is parsed into a reused RewardData, here with false as the second
        /// argument.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if ("rwd" == fieldName && null != fieldValue) // time quest data
            {
                if (null == reward)
                    reward = new RewardData();
                reward.parse(fieldValue, false);

                return true;
            }
            // else
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Matches only by quest id against the protocol model.
        /// </summary>
        public bool equal(TaskQuestProtocolModel data)
        {
            return null != data && data.questId == qid;
        }

        public TaskQuestProto getPrototype()
        {
            return (questId > 0) ? GameData.getTaskQuestProto(questId) : null;
        }

        public string buildRewardText(GameRender.IconSize iconSize, int bgColor)
        {
            return (null != reward) ? reward.buildText(iconSize, true, true) : string.Empty;
        }

        public List<ItemProtocolModel> getRewardItems()
        {
            return (null != reward) ? reward.items : null;
        }

        /// <summary>
        /// Returns progress as a fraction of max, e.g. pr 3 and max 4 give 0.75, or 0 when the
        /// quest has no prototype; the result is not clamped to 1.
        /// </summary>
        public float getProgressPercent()
        {
            var proto = getPrototype();
            return (null != proto) ? progress / (float)max : 0;
        }

        /// <summary>
        /// Assigns and calls notify only on a real change, so setting the same status again raises
        /// no notification.
        /// </summary>
        public void changeStatus(Status newStatus)
        {
            if (status != newStatus)
            {
                status = newStatus;
                notify();
            }
        }

        /// <summary>
        /// Progress of 1 or more counts as success, anything less marks the quest failed.
        /// </summary>
        public void finishQuest()
        {
            changeStatus((progress >= 1) ? Status.FINISHED : Status.FAILED);
        }

        /// <summary>
        /// Compares the raw status with 1, the value of Status.IN_PROGRESS.
        /// </summary>
        public bool isInProgress()
        {
            return 1 == this.st;
        }

        /// <summary>
        /// Exact, case-sensitive match against the prototype's shortName; false without a
        /// prototype.
        /// </summary>
        public bool checkName(string name)
        {
            var proto = getPrototype();
            return null != proto && proto.shortName == name;
        }
    }

    /// <summary>
    /// Static task quest definition: type, avatar and resource ids, behaviour flags, duration and
    /// text tags; the type string also maps to a sort weight.
    /// </summary>
    public class TaskQuestProto : AbstractData
    {
        public const string TYPE_UNIQUE = "Unique";
        public const string TYPE_PROMO = "Promo";
        public const string TYPE_DAILY = "Daily";
        public const string TYPE_PRESENT = "Present";
        public const string TYPE_STORY = "Story";
        public const string TYPE_REPEATED = "Repeated";

        /// <summary>
        /// Weight per type string, set once in the static constructor; Story is highest at 10000,
        /// Present lowest at 10.
        /// </summary>
        static Dictionary<string, int> weights;

        static TaskQuestProto()
        {
            var tempDictionary = new Dictionary<string, int>();
            tempDictionary.Add(TYPE_STORY, 10000);
            tempDictionary.Add(TYPE_PROMO, 2000);
            tempDictionary.Add(TYPE_REPEATED, 1500);
            tempDictionary.Add(TYPE_UNIQUE, 1000);
            tempDictionary.Add(TYPE_DAILY, 100);
            tempDictionary.Add(TYPE_PRESENT, 10);
            weights = tempDictionary;
        }

        public TaskQuestProto()
            : this(null)
        { }

        public TaskQuestProto(object data)
        {
            parse(data);
        }

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public string type;

        [PropertyBinder]
        public int avatarId;

        [PropertyBinder]
        public int resourceId;

        [PropertyBinder]
        public string shortName;
        
        [PropertyBinder]
        public bool autoAccept;

        [PropertyBinder]
        public bool autoFinish;

        [PropertyBinder]
        public bool phoneIcon;

        [PropertyBinder]
        public bool mustHave;

        [PropertyBinder]
        public bool canCancel;

        [PropertyBinder]
        public int duration;

        public static string getTaskQuestTag(int id, string prefix)
        {
            return (id <= 0) ? string.Empty : string.Format("TBL_TASK_QUEST_{0:D6}_{1}", id, prefix);
        }

        public string name
        {
            get { return getTaskQuestTag(id, "NAME"); }
        }

        public string textStart
        {
            get { return getTaskQuestTag(id, "TEXT_START"); }
        }

        public string textProgress
        {
            get { return getTaskQuestTag(id, "TEXT_PROGRESS"); }
        }

        public string textSuccess
        {
            get { return getTaskQuestTag(id, "TEXT_SUCCESS"); }
        }

        public string textFailed
        {
            get { return getTaskQuestTag(id, "TEXT_FAILED"); }
        }

        public string textGoal
        {
            get { return getTaskQuestTag(id, "TEXT_GOAL"); }
        }

        public override int getId()
        {
            return id;
        }

        /// <summary>
        /// Unlike getResource, the avatar id is passed to GameData without checking that it is
        /// positive.
        /// </summary>
        public QuestAvatar getAvatar()
        {
            return GameData.getQuestAvatar(avatarId);
        }

        public QuestResource getResource()
        {
            return (resourceId > 0) ? GameData.getQuestResource(resourceId) : null;
        }

        public int typeWeight()
        {
            return typeWeight(type);
        }

        /// <summary>
        /// Returns the weight of a known type, e.g. "Daily" gives 100, and -1 for any other string;
        /// the lookup is case-sensitive, and a null type throws because Dictionary rejects null
        /// keys.
        /// </summary>
        public static int typeWeight(string type)
        {
            int weight = -1;
            if (!weights.TryGetValue(type, out weight))
            {
                return -1;
            }
            return weight;
        }
    }

    /// <summary>
    /// Text quest state of the player; the constructor marks it TYPE_TEXT so isText returns true,
    /// and its texts come from TextQuestProto tag helpers keyed by qid.
    /// </summary>
    public class TextQuestData : QuestBase
    {
        /// <summary>
        /// Values of st: 0 disabled, reported by isGenerating, 1 available, 2 in progress, 3
        /// finished.
        /// </summary>
        public const int STATUS_DISABLED = 0;
        public const int STATUS_ENABLED = 1;
        public const int STATUS_IN_PROGRESS = 2;
        public const int STATUS_FINISHED = 3;

        public TextQuestData()
        {
            this._type = QuestTypes.TYPE_TEXT;
        }

        public string name
        {
            get { return TextQuestProto.getTextQuestTagName(qid); }
        }

        public string desc
        {
            get { return TextQuestProto.getTextQuestTagDesc(qid); }
        }

        public string workDesc
        {
            get { return TextQuestProto.getTextQuestTagWorkDesc(qid); }
        }
        // quest data status
        [PropertyBinder]
        public int qrw; // quest reward ability
        [PropertyBinder]
        public int st; // status
        [PropertyBinder]
        public int dr; // duration or cooldown
        [PropertyBinder]
        public int wst; // quest work status

        public RewardData promoReward;
        /// <summary>
        /// "prmPrz" creates a fresh RewardData each time, so a later value replaces the previous
        /// promo reward rather than merging into it.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if ("prmPrz" == fieldName && null != fieldValue) // promo reward
            {
                promoReward = new RewardData();
                promoReward.parse(fieldValue);

                return true;
            }
            // else
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// qid 0 gives null; any other id, negatives included, is looked up.
        /// </summary>
        public TextQuestProto proto()
        {
            return qid != 0 ? GameData.getTextQuestProto(qid) : null;
        }

        public bool isFinished()
        {
            return st == STATUS_FINISHED;
        }

        public bool isInProgress()
        {
            return st == STATUS_IN_PROGRESS;
        }

        public bool isAvailable()
        {
            return st == STATUS_ENABLED;
        }

        public bool isGenerating()
        {
            return st == STATUS_DISABLED;
        }
    }

    /// <summary>
    /// Static text quest definition: level range, energy requirement, required item and region
    /// conditions, cooldown and duration, plus text tags built from the id.
    /// </summary>
    public class TextQuestProto : AbstractData
    {
        [PropertyBinder]
        public int id = 0;
        [PropertyBinder]
        public string shortName = null;
        [PropertyBinder]
        public string resId = null;
        [PropertyBinder]
        public string workResId = null;
        [PropertyBinder]
        public int reqMinLevel = 0;
        [PropertyBinder]
        public int reqMaxLevel = 0;
        [PropertyBinder]
        public int reqEnergyValue = 0;
        // in percentage from max hero energy
        [PropertyBinder]
        public int reqEnergyShare = 0;
        [PropertyBinder]
        public int reqItemId = 0;
        [PropertyBinder]
        public int reqRegMask = 0;
        [PropertyBinder]
        public int reqRegOwnClass = 0;
        [PropertyBinder]
        public int reqRegOwnSide = 0;
        [PropertyBinder]
        public int cooldown = 0;
        [PropertyBinder]
        public int duration = 0;

        public override int getId()
        {
            return id;
        }

        public static string getTextQuestTagName(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_TEXT_QUEST_{0:D6}_NAME", id);
        }

        public static string getTextQuestTagDesc(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_TEXT_QUEST_{0:D6}_DESCRIPTION", id);
        }

        public static string getTextQuestTagWorkDesc(int id)
        {
            return id <= 0 ? string.Empty : string.Format("TBL_TEXT_QUEST_{0:D6}_WORK_DESCRIPTION", id);
        }

        public string name
        {
            get { return getTextQuestTagName(id); }
        }

        public string desc
        {
            get { return getTextQuestTagDesc(id); }
        }

        public string workDesc
        {
            get { return getTextQuestTagWorkDesc(id); }
        }

        /// <summary>
        /// Same rule as QuestPrototype.reqEnergy: a non-zero reqEnergyShare is a percent of max
        /// energy rounded down, e.g. 25 of 90 gives 22, otherwise reqEnergyValue is used, and any
        /// result below 1 becomes 1.
        /// </summary>
        public int reqEnergy(HeroData hero)
        {
            int reqEnergy = 0;
            if (reqEnergyShare != 0)
            {
                // floor round 
                reqEnergy = (reqEnergyShare * hero.max_enrg) / 100;
            }
            else
            {
                reqEnergy = reqEnergyValue;
            }
            // minimal energy for any activity
            if (reqEnergy <= 0)
                reqEnergy = 1;
            return reqEnergy;                
        }

        public string getEnergyText(HeroData hero)
        {
            return getEnergyText(hero, HintHelper.MINUS_COLOR);
        }

        /// <summary>
        /// Colors the cost only when it exceeds the hero's current energy.
        /// </summary>
        public string getEnergyText(HeroData hero, uint color)
        {
            int reqEnergy = this.reqEnergy(hero);
            string text = reqEnergy.ToString();
            if (reqEnergy > hero.energy)
            {
                text = Gui.FormattedText.getColored(text, color); 
            }

            return text;
        }
    }
}
