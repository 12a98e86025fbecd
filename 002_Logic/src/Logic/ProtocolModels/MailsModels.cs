/*
 * Declares the protobuf-net wire contracts for hero mail payloads. Fight and quest payloads each
 * have a non-sealed base class that holds an int subtype at tag 1 and registers its subclasses
 * with ProtoInclude tags 1001 and 1002. When a base reference is serialized, protobuf-net writes
 * the base field and nests the concrete subclass under its include tag, and deserializing rebuilds
 * that concrete type. The event classes here derive from HeroMailEventDataProtocolModel, and news
 * is one sealed class. Every shown subclass numbers its own fields from tag 11 up, so they clash
 * with neither tag 1 nor the include tags. Each ToString prints its own fields, then a space and
 * the base's text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    /// <summary>
    /// Fight-result payload, selected on the wire by ProtoInclude tag 1001 on the base; its
    /// DataModel(1) differs from the run model's DataModel(2).
    /// </summary>
    [ProtoContract, DataModel(1)]
    public sealed class HeroMailFightDataFightProtocolModel : HeroMailFightDataProtocolModel
    {
        /// <summary>
        /// Nullable, so when no battle is set nothing is written and the value reads back as null
        /// rather than 0.
        /// </summary>
        [DataModelProperty(11, "bid", true, false, false, false, "0"), ProtoMember(11)]
        public int? battleId;
        [DataModelProperty(12, "npc", false, false, false, false), ProtoMember(12)]
        public int npcId;
        [DataModelProperty(13, "n", true, false, false, false), ProtoMember(13)]
        public string opponentName;
        [DataModelProperty(14, "hid", true, false, false, false, "0"), ProtoMember(14)]
        public int? heroId;
        [DataModelProperty(15, "money", false, false, false, false), ProtoMember(15)]
        public int money;
        /// <summary>
        /// A false bool is skipped like a zero int, so a missing tag reads back as false.
        /// </summary>
        [DataModelProperty(16, "at", false, false, false, false), ProtoMember(16)]
        public bool isAttacker;
        [DataModelProperty(17, "wr", false, false, false, false), ProtoMember(17)]
        public bool isWinner;
        /// <summary>
        /// Three states (null, true, false), unlike the run model's isRetry at tag 14, which is a
        /// plain bool with only two.
        /// </summary>
        [DataModelProperty(18, "rt", true, false, false, false), ProtoMember(18)]
        public bool? isRetry;
        /// <summary>
        /// Nullable and independent of opponentName, so either, both or neither may arrive.
        /// </summary>
        [DataModelProperty(19, "nid", true, false, false, false), ProtoMember(19)]
        public int? opponentNameIndex;
        /// <summary>
        /// Nullable like the other optional fields here, so a missing value reads back as null, not
        /// as false.
        /// </summary>
        [DataModelProperty(20, "cr", true, false, false, false), ProtoMember(20)]
        public bool? canRevenge;

        /// <summary>
        /// protobuf-net creates the instance through this parameterless constructor before it fills
        /// fields, so it must remain even though it is empty.
        /// </summary>
        public HeroMailFightDataFightProtocolModel()
        {
        }

        /// <summary>
        /// Builds a debug string. Nullables and strings that are null concatenate as empty text and
        /// bools print as True/False. For example, npcId 7, money 0, subtype 3 and every nullable
        /// null gives "HeroMailFightDataFightProtocolModel{battleId=, npcId=7, opponentName='',
        /// ...}" followed by " HeroMailFightDataProtocolModel{subtype=3}".
        /// </summary>
        public override string ToString()
        {
            // The char literals '\'' and '}' are appended as characters only because the left
            // operand is already a string; at the start of a chain, char plus char would add
            // numerically.
            return "HeroMailFightDataFightProtocolModel{" +
                          "battleId=" + battleId +
                          ", npcId=" + npcId +
                          ", opponentName='" + opponentName + '\'' +
                          ", heroId=" + heroId +
                          ", money=" + money +
                          ", isAttacker=" + isAttacker +
                          ", isWinner=" + isWinner +
                          ", isRetry=" + isRetry +
                          ", opponentNameIndex=" + opponentNameIndex +
                          ", canRevenge=" + canRevenge +
                          '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// Payload for the other fight subtype, selected by ProtoInclude tag 1002 on the base.
    /// </summary>
    [ProtoContract, DataModel(2)]
    public sealed class HeroMailFightDataRunProtocolModel : HeroMailFightDataProtocolModel
    {
        /// <summary>
        /// Null is left off the wire and round-trips as null.
        /// </summary>
        [DataModelProperty(11, "hid", true, false, false, false, "0"), ProtoMember(11)]
        public int? heroId;
        [DataModelProperty(12, "n", true, false, false, false), ProtoMember(12)]
        public string heroName;
        [DataModelProperty(13, "at", false, false, false, false), ProtoMember(13)]
        public bool isSendToAttacker;
        /// <summary>
        /// Plain bool, so false and "not sent" are indistinguishable, unlike the bool? isRetry in
        /// the fight model.
        /// </summary>
        [DataModelProperty(14, "rt", false, false, false, false), ProtoMember(14)]
        public bool isRetry;

        public HeroMailFightDataRunProtocolModel()
        {
        }

        /// <summary>
        /// Same format as the fight model: own fields in braces, a space, then the base's
        /// "{subtype=...}" text.
        /// </summary>
        public override string ToString()
        {
            return "HeroMailFightDataRunProtocolModel{" +
                          "heroId=" + heroId +
                          ", heroName='" + heroName + '\'' +
                          ", isSendToAttacker=" + isSendToAttacker +
                          ", isRetry=" + isRetry +
                          '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// Base of the fight hierarchy, neither abstract nor sealed. The include tags 1001 and 1002
    /// decide which subclass a nested message becomes, so renumbering or reusing them would make
    /// stored or in-flight data deserialize as the wrong type.
    /// </summary>
    [ProtoContract, ProtoInclude(1001, typeof(HeroMailFightDataFightProtocolModel)),
     ProtoInclude(1002, typeof(HeroMailFightDataRunProtocolModel)), DataModel]
    public class HeroMailFightDataProtocolModel : AbstractData
    {
        /// <summary>
        /// Tag 1 sits below every subclass tag (11 and up) and the include tags. In this file the
        /// sixth attribute argument is true only on the three subtype fields.
        /// </summary>
        [DataModelProperty(1, "t", false, false, false, true), ProtoMember(1)]
        public int subtype;

        /// <summary>
        /// Required for protobuf-net instantiation; the empty body sets nothing.
        /// </summary>
        public HeroMailFightDataProtocolModel()
        {
        }

        /// <summary>
        /// Subclasses call this last, so a full dump lists the subclass fields first and subtype at
        /// the end.
        /// </summary>
        public override string ToString()
        {
            return "HeroMailFightDataProtocolModel{" +
                          "subtype=" + subtype +
                          '}';
        }
    }

    /// <summary>
    /// Sealed and without ProtoInclude, so it carries only its subtype and builds no hierarchy.
    /// </summary>
    [ProtoContract, DataModel]
    public sealed class HeroMailNewsDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "t", false, false, false, true), ProtoMember(1)]
        public int subtype;

        public HeroMailNewsDataProtocolModel()
        {
        }

        /// <summary>
        /// For subtype 4 this returns "HeroMailNewsDataProtocolModel{subtype=4}", with no trailing
        /// base text.
        /// </summary>
        public override string ToString()
        {
            return "HeroMailNewsDataProtocolModel{" +
                          "subtype=" + subtype +
                          '}';
        }
    }

    /// <summary>
    /// Base of the quest hierarchy: tag 1001 maps to the battle-quest subclass and 1002 to the
    /// text-quest subclass, with the same renumbering constraint as the fight base.
    /// </summary>
    [ProtoContract, DataModel, ProtoInclude(1001, typeof(HeroMailQuestDataBattleQuestProtocolModel)),
     ProtoInclude(1002, typeof(HeroMailQuestDataTextQuestProtocolModel))]
    public class HeroMailQuestDataProtocolModel : AbstractData
    {
        /// <summary>
        /// Same tag-1 layout as the fight and news subtype fields.
        /// </summary>
        [DataModelProperty(1, "t", false, false, false, true), ProtoMember(1)]
        public int subtype;

        public HeroMailQuestDataProtocolModel()
        {
        }

        public override string ToString()
        {
            return "HeroMailQuestDataProtocolModel{" +
                          "subtype=" + subtype +
                          '}';
        }
    }

    /// <summary>
    /// Every field here is nullable, so a mail may carry any subset of battle and prize values, and
    /// each omitted one reads back as null.
    /// </summary>
    [ProtoContract, DataModel(1)]
    public sealed class HeroMailQuestDataBattleQuestProtocolModel : HeroMailQuestDataProtocolModel
    {
        [DataModelProperty(11, "bid", true, false, false, false, "0"), ProtoMember(11)]
        public int? battleId;
        /// <summary>
        /// bool? here, while the fight model keeps isWinner as a plain bool.
        /// </summary>
        [DataModelProperty(12, "wr", true, false, false, false), ProtoMember(12)]
        public bool? isWinner;
        [DataModelProperty(13, "at", true, false, false, false), ProtoMember(13)]
        public bool? isAttacker;
        [DataModelProperty(14, "qid", true, false, false, false, "0"), ProtoMember(14)]
        public int? battleQuestId;
        /// <summary>
        /// The prize fields at tags 15 to 20 are independent: one can be present while the others
        /// stay null.
        /// </summary>
        [DataModelProperty(15, "money", true, false, false, false, "0"), ProtoMember(15)]
        public int? prizeMoney;
        [DataModelProperty(16, "stars", true, false, false, false, "0"), ProtoMember(16)]
        public int? prizeStars;
        [DataModelProperty(17, "itm", true, false, false, false, "0"), ProtoMember(17)]
        public int? prizeItem;
        [DataModelProperty(18, "il", true, false, false, false, "0"), ProtoMember(18)]
        public int? prizeItemLevel;
        [DataModelProperty(19, "exp", true, false, false, false, "0"), ProtoMember(19)]
        public int? experience;
        [DataModelProperty(20, "fame", true, false, false, false, "0"), ProtoMember(20)]
        public int? fame;

        public HeroMailQuestDataBattleQuestProtocolModel()
        {
        }

        /// <summary>
        /// With nothing set the output is "battleId=, isWinner=, ..." for every field, then the
        /// base's subtype text.
        /// </summary>
        public override string ToString()
        {
            return "HeroMailQuestDataBattleQuestProtocolModel{" +
                          "battleId=" + battleId +
                          ", isWinner=" + isWinner +
                          ", isAttacker=" + isAttacker +
                          ", battleQuestId=" + battleQuestId +
                          ", prizeMoney=" + prizeMoney +
                          ", prizeStars=" + prizeStars +
                          ", prizeItem=" + prizeItem +
                          ", prizeItemLevel=" + prizeItemLevel +
                          ", experience=" + experience +
                          ", fame=" + fame +
                          '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// Work-completion event tagged DataModel(8); its ToString appends whatever the event base's
    /// ToString returns.
    /// </summary>
    [ProtoContract, DataModel(8)]
    public sealed class HeroMailEventDataWorkFinishedProtocolModel : HeroMailEventDataProtocolModel
    {
        /// <summary>
        /// workType, workStart and workLength are plain ints, so zeros are omitted and read back as
        /// 0.
        /// </summary>
        [DataModelProperty(11, "wt", false, false, false, false), ProtoMember(11)]
        public int workType;
        [DataModelProperty(12, "ws", false, false, false, false), ProtoMember(12)]
        public int workStart;
        [DataModelProperty(13, "wl", false, false, false, false), ProtoMember(13)]
        public int workLength;
        /// <summary>
        /// Nullable: when it is absent, ToString prints "workResourceId=".
        /// </summary>
        [DataModelProperty(14, "wr", true, false, false, false), ProtoMember(14)]
        public int? workResourceId;
        /// <summary>
        /// The only field that differs from the canceled model's layout, which uses workCancel with
        /// key "wc" at this same tag.
        /// </summary>
        [DataModelProperty(15, "wf", false, false, false, false), ProtoMember(15)]
        public bool workFinish;
        /// <summary>
        /// Reward fields at tags 16 to 21 are all nullable and match the canceled model tag for
        /// tag.
        /// </summary>
        [DataModelProperty(16, "money", true, false, false, false), ProtoMember(16)]
        public int? money;
        [DataModelProperty(17, "stars", true, false, false, false), ProtoMember(17)]
        public int? stars;
        [DataModelProperty(18, "itm", true, false, false, false), ProtoMember(18)]
        public int? itemId;
        [DataModelProperty(19, "il", true, false, false, false), ProtoMember(19)]
        public int? itemLevel;
        [DataModelProperty(20, "exp", true, false, false, false), ProtoMember(20)]
        public int? experience;
        [DataModelProperty(21, "fame", true, false, false, false), ProtoMember(21)]
        public int? fame;

        public HeroMailEventDataWorkFinishedProtocolModel()
        {
        }

        /// <summary>
        /// Prints fields in declaration order, then a space and the event base's text.
        /// </summary>
        public override string ToString()
        {
            return "HeroMailEventDataWorkFinishedProtocolModel{" +
                          "workType=" + workType +
                          ", workStart=" + workStart +
                          ", workLength=" + workLength +
                          ", workResourceId=" + workResourceId +
                          ", workFinish=" + workFinish +
                          ", money=" + money +
                          ", stars=" + stars +
                          ", itemId=" + itemId +
                          ", itemLevel=" + itemLevel +
                          ", experience=" + experience +
                          ", fame=" + fame +
                          '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// Same layout as the work-finished model apart from tag 15, with DataModel(9) in place of 8.
    /// </summary>
    [ProtoContract, DataModel(9)]
    public sealed class HeroMailEventDataWorkCanceledProtocolModel : HeroMailEventDataProtocolModel
    {
        [DataModelProperty(11, "wt", false, false, false, false), ProtoMember(11)]
        public int workType;
        [DataModelProperty(12, "ws", false, false, false, false), ProtoMember(12)]
        public int workStart;
        [DataModelProperty(13, "wl", false, false, false, false), ProtoMember(13)]
        public int workLength;
        [DataModelProperty(14, "wr", true, false, false, false), ProtoMember(14)]
        public int? workResourceId;
        /// <summary>
        /// Plain bool: false is omitted on the wire and reads back as false.
        /// </summary>
        [DataModelProperty(15, "wc", false, false, false, false), ProtoMember(15)]
        public bool workCancel;
        [DataModelProperty(16, "money", true, false, false, false), ProtoMember(16)]
        public int? money;
        [DataModelProperty(17, "stars", true, false, false, false), ProtoMember(17)]
        public int? stars;
        [DataModelProperty(18, "itm", true, false, false, false), ProtoMember(18)]
        public int? itemId;
        [DataModelProperty(19, "il", true, false, false, false), ProtoMember(19)]
        public int? itemLevel;
        [DataModelProperty(20, "exp", true, false, false, false), ProtoMember(20)]
        public int? experience;
        [DataModelProperty(21, "fame", true, false, false, false), ProtoMember(21)]
        public int? fame;

        public HeroMailEventDataWorkCanceledProtocolModel()
        {
        }

        public override string ToString()
        {
            return "HeroMailEventDataWorkCanceledProtocolModel{" +
                          "workType=" + workType +
                          ", workStart=" + workStart +
                          ", workLength=" + workLength +
                          ", workResourceId=" + workResourceId +
                          ", workCancel=" + workCancel +
                          ", money=" + money +
                          ", stars=" + stars +
                          ", itemId=" + itemId +
                          ", itemLevel=" + itemLevel +
                          ", experience=" + experience +
                          ", fame=" + fame +
                          '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// Trade event tagged DataModel(15); every field here is non-nullable.
    /// </summary>
    [ProtoContract, DataModel(15)]
    public sealed class HeroMailEventDataTradeProtocolModel : HeroMailEventDataProtocolModel
    {
        /// <summary>
        /// Plain int, so an id of 0 is omitted and reads back as 0.
        /// </summary>
        [DataModelProperty(11, "bid", false, false, false, false), ProtoMember(11)]
        public int buyerId;
        /// <summary>
        /// A null name is not written and reads back as null.
        /// </summary>
        [DataModelProperty(12, "bnm", false, false, false, false), ProtoMember(12)]
        public string buyerName;
        [DataModelProperty(13, "tx", false, false, false, false), ProtoMember(13)]
        public int taxRate;
        [DataModelProperty(14, "pid", false, false, false, false), ProtoMember(14)]
        public int itemDbId;
        /// <summary>
        /// itemCostMoney and itemCostStars are separate plain ints; either may be 0 on its own.
        /// </summary>
        [DataModelProperty(15, "m", false, false, false, false), ProtoMember(15)]
        public int itemCostMoney;
        [DataModelProperty(16, "s", false, false, false, false), ProtoMember(16)]
        public int itemCostStars;

        public HeroMailEventDataTradeProtocolModel()
        {
        }

        /// <summary>
        /// Strings are wrapped in single quotes so empty and null names show as ''.
        /// </summary>
        public override string ToString()
        {
            return "HeroMailEventDataTradeProtocolModel{" +
                   "buyerId=" + buyerId +
                   ", buyerName='" + buyerName + '\'' +
                   ", taxRate=" + taxRate +
                   ", itemDbId=" + itemDbId +
                   ", itemCostMoney=" + itemCostMoney +
                   ", itemCostStars=" + itemCostStars +
                   '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// War-start event tagged DataModel(25).
    /// </summary>
    [ProtoContract, DataModel(25)]
    public sealed class HeroMailEventDataWarStartProtocolModel : HeroMailEventDataProtocolModel
    {
        [DataModelProperty(11, "at", false, false, false, false), ProtoMember(11)]
        public bool isAttacker;
        /// <summary>
        /// The key string here is "hid", while the field name is initiatorId.
        /// </summary>
        [DataModelProperty(12, "hid", false, false, false, false), ProtoMember(12)]
        public int initiatorId;
        [DataModelProperty(13, "name", false, false, false, false), ProtoMember(13)]
        public string initiatorName;
        [DataModelProperty(14, "gid", false, false, false, false), ProtoMember(14)]
        public int groupId;
        [DataModelProperty(15, "gn", false, false, false, false), ProtoMember(15)]
        public string groupName;
        /// <summary>
        /// startTime and endTime are plain ints, each read back as 0 when absent.
        /// </summary>
        [DataModelProperty(16, "st", false, false, false, false), ProtoMember(16)]
        public int startTime;
        [DataModelProperty(17, "end", false, false, false, false), ProtoMember(17)]
        public int endTime;

        public HeroMailEventDataWarStartProtocolModel()
        {
        }

        public override string ToString()
        {
            return "HeroMailEventDataWarStartProtocolModel{" +
                          "isAttacker=" + isAttacker +
                          ", initiatorId=" + initiatorId +
                          ", initiatorName='" + initiatorName + '\'' +
                          ", groupId=" + groupId +
                          ", groupName='" + groupName + '\'' +
                          ", startTime=" + startTime +
                          ", endTime=" + endTime +
                          '}' + " " + base.ToString();
        }
    }

    /// <summary>
    /// War-end event tagged DataModel(26).
    /// </summary>
    [ProtoContract, DataModel(26)]
	public sealed class HeroMailEventDataWarFinishProtocolModel : HeroMailEventDataProtocolModel
    {
        [DataModelProperty(11, "wid", false, false, false, false), ProtoMember(11)]
        public int warId;
		/// <summary>
		/// groupId/groupName and warGroupId/warGroupName at tags 12 to 15 are two separate id/name
		/// pairs.
		/// </summary>
		[DataModelProperty(12, "gid", false, false, false, false), ProtoMember(12)]
		public int groupId;
		[DataModelProperty(13, "gn", false, false, false, false), ProtoMember(13)]
		public string groupName;
		[DataModelProperty(14, "wgid", false, false, false, false), ProtoMember(14)]
		public int warGroupId;
		[DataModelProperty(15, "wgn", false, false, false, false), ProtoMember(15)]
		public string warGroupName;
		[DataModelProperty(16, "win", false, false, false, false), ProtoMember(16)]
		public bool win;
	    /// <summary>
	    /// Payout fields at tags 17 to 20 are nullable, so each reward kind may be missing on its
	    /// own and prints as empty in ToString.
	    /// </summary>
	    [DataModelProperty(17, "m", true, false, false, false), ProtoMember(17)]
	    public int? money;
	    [DataModelProperty(18, "c", true, false, false, false), ProtoMember(18)]
	    public int? coins;
	    [DataModelProperty(19, "gbc", true, false, false, false), ProtoMember(19)]
	    public int? groupBonusCoins;
	    [DataModelProperty(20, "hbc", true, false, false, false), ProtoMember(20)]
	    public int? heroBonusCoins;

		public HeroMailEventDataWarFinishProtocolModel()
		{
		}

		/// <summary>
		/// Same format as the other event models, with the nullable payouts printed after win.
		/// </summary>
		public override string ToString()
		{
			return "HeroMailEventDataWarFinishProtocolModel{" +
			       "warId=" + warId +
			       ", groupId=" + groupId +
			       ", groupName='" + groupName + '\'' +
			       ", warGroupId=" + warGroupId +
			       ", warGroupName='" + warGroupName + '\'' +
			       ", win=" + win +
                   ", money=" + money +
                   ", coins=" + coins +
                   ", groupBonusCoins=" + groupBonusCoins +
                   ", heroBonusCoins=" + heroBonusCoins +
                   '}' + " " + base.ToString();
		}
	}
    /// <summary>
    /// VIP-donation event tagged DataModel(27).
    /// </summary>
    [ProtoContract, DataModel(27)]
	public sealed class HeroMailEventDataVipDonatedProtocolModel : HeroMailEventDataProtocolModel
    {
		[DataModelProperty(11, "id", false, false, false, false), ProtoMember(11)]
		public int donatorId;
        [DataModelProperty(12, "n", false, false, false, false), ProtoMember(12)]
        public string donatorName;
		/// <summary>
		/// The only long field in the file; protobuf-net writes it as a varint, so values above int
		/// range survive the round trip.
		/// </summary>
		[DataModelProperty(13, "until", false, false, false, false), ProtoMember(13)]
		public long accountUntil;
        /// <summary>
        /// Target fields at tags 14 to 17 are nullable and may be absent on their own.
        /// </summary>
        [DataModelProperty(14, "tid", true, false, false, false), ProtoMember(14)]
        public int? targetId;
        [DataModelProperty(15, "tn", true, false, false, false), ProtoMember(15)]
        public string targetName;
        [DataModelProperty(16, "to", true, false, false, false), ProtoMember(16)]
        public int? token;
        [DataModelProperty(17, "et", true, false, false, false), ProtoMember(17)]
        public int? expireTime;

		public HeroMailEventDataVipDonatedProtocolModel()
		{
		}

		/// <summary>
		/// A null targetName prints as '', and null token or expireTime prints as an empty value.
		/// </summary>
		public override string ToString()
		{
			return "HeroMailEventDataVipDonatedProtocolModel{" +
			       "donatorId=" + donatorId +
			       ", donatorName='" + donatorName + '\'' +
			       ", accountUntil=" + accountUntil +
                   ", targetId=" + targetId +
                   ", targetName='" + targetName + '\'' +
                   ", token=" + token +
                   ", expireTime=" + expireTime +
                   '}' + " " + base.ToString();
		}
	}
}
