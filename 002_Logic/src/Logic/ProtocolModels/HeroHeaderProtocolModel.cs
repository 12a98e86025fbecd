/*
 * Packs a hero's header state into one protobuf-net message. It covers level and experience
 * progress, several currencies and counters, toxication, wins, losses and fame, VIP state, energy
 * and fight limits, free-fight and ticket timers, group, war and club data, and event and reward
 * values. Tags 1 to 43 run without gaps, then jump to 50 and 51, for forty-five members in all.
 * Most members are plain ints. The exceptions are one short, one long, one string, two bools and
 * two Nullable ints.
 */
using System;
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroHeaderProtocolModel : AbstractData
    {
        /// <summary>
        /// Plain int members such as this one read back as 0 when absent, because protobuf-net
        /// skips zero defaults. Unlike toxicTime and eventTitleLevel, a reader cannot tell a
        /// missing value from a real 0.
        /// </summary>
        [DataModelProperty(1, "id", false, false, true, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int id;

        [DataModelProperty(2, "lvl", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int level;

        [DataModelProperty(3, "money", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int money;

        /// <summary>
        /// savedMoney is a separate counter from money under its own tag 4. Values are not combined
        /// anywhere in this model.
        /// </summary>
        [DataModelProperty(4, "svm", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public int savedMoney;

        [DataModelProperty(5, "stars", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public int stars;

        /// <summary>
        /// The three ad score counters sit under consecutive tags 6 to 8 and keys "ads1" to "ads3",
        /// in the same order as their numeric suffixes.
        /// </summary>
        [DataModelProperty(6, "ads1", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public int adScores1;

        [DataModelProperty(7, "ads2", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(7)]
        public int adScores2;

        [DataModelProperty(8, "ads3", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(8)]
        public int adScores3;

        /// <summary>
        /// reals, stemCells and spirit are independent ints under tags 9 to 11, each with its own
        /// short key.
        /// </summary>
        [DataModelProperty(9, "reals", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(9)]
        public int reals;

        [DataModelProperty(10, "stcl", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(10)]
        public int stemCells;

        [DataModelProperty(11, "sp", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(11)]
        public int spirit;

        /// <summary>
        /// experience and expNextLevel are sent side by side as plain ints, and nothing in this
        /// model computes one from the other.
        /// </summary>
        [DataModelProperty(12, "exp", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(12)]
        public int experience;

        [DataModelProperty(13, "expNext", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(13)]
        public int expNextLevel;

        [DataModelProperty(14, "ups", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(14)]
        public int levelUpCount;

        /// <summary>
        /// The same key "dexp" is used by HeroConversionProtocolModel for its own dailyExpLimit,
        /// under tag 4 there and tag 15 here.
        /// </summary>
        [DataModelProperty(15, "dexp", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(15)]
        public int dailyExpLimit;

        /// <summary>
        /// toxication is a short, so it is limited to -32768 to 32767.
        /// </summary>
        [DataModelProperty(16, "toxic", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(16)]
        public short toxication;

        /// <summary>
        /// toxicTime is Nullable, so an unset time stays null and prints empty, while 0 is written
        /// and kept.
        /// </summary>
        [DataModelProperty(17, "txtm", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(17)]
        public Nullable<int> toxicTime;

        /// <summary>
        /// wins and losses are separate counters; any ratio between them has to be computed by the
        /// reader.
        /// </summary>
        [DataModelProperty(18, "wins", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(18)]
        public int wins;

        [DataModelProperty(19, "loss", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(19)]
        public int losses;

        /// <summary>
        /// fame and monthFame (tag 40) are distinct members, so updating one does not change the
        /// other.
        /// </summary>
        [DataModelProperty(20, "fame", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(20)]
        public int fame;

        /// <summary>
        /// The key "acc" does not follow the field name; the bool prints as True or False.
        /// </summary>
        [DataModelProperty(21, "acc", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(21)]
        public bool vip;

        /// <summary>
        /// This is the only long member, holding values up to 64 bits. It prints as a plain number.
        /// </summary>
        [DataModelProperty(22, "acu", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(22)]
        public long vipAccountExpirationTime;

        /// <summary>
        /// energy and maxEnergy are sent together, and nothing here clamps energy to the maximum.
        /// </summary>
        [DataModelProperty(23, "energy", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(23)]
        public int energy;

        [DataModelProperty(24, "max_enrg", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(24)]
        public int maxEnergy;

        /// <summary>
        /// fightsToday and maxFights are plain ints under tags 25 and 26, and no relation between
        /// them is enforced in this model.
        /// </summary>
        [DataModelProperty(25, "fights", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(25)]
        public int fightsToday;

        [DataModelProperty(26, "ftmx", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(26)]
        public int maxFights;

        /// <summary>
        /// freeFightReady, nextFreeFightTime and freeFightLimit, under tags 27 to 29, are carried
        /// as independent values.
        /// </summary>
        [DataModelProperty(27, "ff", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(27)]
        public bool freeFightReady;

        [DataModelProperty(28, "fft", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(28)]
        public int nextFreeFightTime;

        [DataModelProperty(29, "ffl", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(29)]
        public int freeFightLimit;

        [DataModelProperty(30, "grtm", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(30)]
        public int lastGroupTime;

        /// <summary>
        /// concertTickets and ticketsRestoreTime under tags 31 and 32 are sent as separate ints.
        /// </summary>
        [DataModelProperty(31, "cts", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(31)]
        public int concertTickets;

        [DataModelProperty(32, "trtm", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(32)]
        public int ticketsRestoreTime;

        [DataModelProperty(33, "atm", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(33)]
        public int nextAttackTime;

        /// <summary>
        /// totalLoot and totalLost are cumulative counters kept as plain ints, limited to the
        /// 32-bit signed range.
        /// </summary>
        [DataModelProperty(34, "loot", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(34)]
        public int totalLoot;

        [DataModelProperty(35, "lost", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(35)]
        public int totalLost;

        [DataModelProperty(36, "grId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(36)]
        public int groupId;

        /// <summary>
        /// groupName is the only string member; it stays null when absent and prints in single
        /// quotes, as groupName=''.
        /// </summary>
        [DataModelProperty(37, "gr", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(37)]
        public string groupName;

        /// <summary>
        /// warGroupId and groupId (tag 36) are separate ids, each under its own tag.
        /// </summary>
        [DataModelProperty(38, "wgr", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(38)]
        public int warGroupId;

        [DataModelProperty(39, "wcoins", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(39)]
        public int warCoins;

        [DataModelProperty(40, "mofame", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(40)]
        public int monthFame;

        /// <summary>
        /// groupClubId and groupClubTime under tags 41 and 42 are sent as plain ints.
        /// </summary>
        [DataModelProperty(41, "clubId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(41)]
        public int groupClubId;

        [DataModelProperty(42, "clubtm", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(42)]
        public int groupClubTime;

        [DataModelProperty(43, "atoms", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(43)]
        public int atomicCoins;

        /// <summary>
        /// Tags 44 to 49 are unused and the jump to 50 has no effect on encoding. Reusing those
        /// numbers for new members keeps existing tags unchanged. eventTitleLevel is Nullable, so
        /// an absent level stays null.
        /// </summary>
        [DataModelProperty(50, "evtl", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(50)]
        public Nullable<int> eventTitleLevel;

        /// <summary>
        /// mechRewardCoins under tag 51 is the highest tag in this model.
        /// </summary>
        [DataModelProperty(51, "mrc", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(51)]
        public int mechRewardCoins;

        /// <summary>
        /// Prints every member in declaration order. A null Nullable or null groupName gives an
        /// empty value, as in "toxicTime=, ... groupName=''".
        /// </summary>
        public override string ToString()
        {
            return "HeroHeaderProtocolModel{" +
                   "id=" + id +
                   ", level=" + level +
                   ", money=" + money +
                   ", savedMoney=" + savedMoney +
                   ", stars=" + stars +
                   ", adScores1=" + adScores1 +
                   ", adScores2=" + adScores2 +
                   ", adScores3=" + adScores3 +
                   ", reals=" + reals +
                   ", stemCells=" + stemCells +
                   ", spirit=" + spirit +
                   ", experience=" + experience +
                   ", expNextLevel=" + expNextLevel +
                   ", levelUpCount=" + levelUpCount +
                   ", dailyExpLimit=" + dailyExpLimit +
                   ", toxication=" + toxication +
                   ", toxicTime=" + toxicTime +
                   ", wins=" + wins +
                   ", losses=" + losses +
                   ", fame=" + fame +
                   ", vip=" + vip +
                   ", vipAccountExpirationTime=" + vipAccountExpirationTime +
                   ", energy=" + energy +
                   ", maxEnergy=" + maxEnergy +
                   ", fightsToday=" + fightsToday +
                   ", maxFights=" + maxFights +
                   ", freeFightReady=" + freeFightReady +
                   ", nextFreeFightTime=" + nextFreeFightTime +
                   ", freeFightLimit=" + freeFightLimit +
                   ", lastGroupTime=" + lastGroupTime +
                   ", concertTickets=" + concertTickets +
                   ", ticketsRestoreTime=" + ticketsRestoreTime +
                   ", nextAttackTime=" + nextAttackTime +
                   ", totalLoot=" + totalLoot +
                   ", totalLost=" + totalLost +
                   ", groupId=" + groupId +
                   ", groupName='" + groupName + '\'' +
                   ", warGroupId=" + warGroupId +
                   ", warCoins=" + warCoins +
                   ", monthFame=" + monthFame +
                   ", groupClubId=" + groupClubId +
                   ", groupClubTime=" + groupClubTime +
                   ", atomicCoins=" + atomicCoins +
                   ", eventTitleLevel=" + eventTitleLevel +
                   ", mechRewardCoins=" + mechRewardCoins +
                   '}';
        }
    }
}
