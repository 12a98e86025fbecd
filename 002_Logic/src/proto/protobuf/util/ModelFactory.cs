/*
 * Maps protocol model classes to fixed numeric ids and converts them to and from protobuf bytes
 * carried inside a MessageWrapper envelope. The static constructor builds a two-way id/type table
 * and sets up a Rijndael CBC decryptor: the key is fixed, and the IV arrives later through
 * InitEncryptionSystem. Each type is registered with protobuf-net's default RuntimeTypeModel the
 * first time it is serialized or deserialized. Outgoing, SerializeModel wraps one model's bytes
 * with its id, and SerializeMessageList packs several wrappers into one, each preceded by a
 * base-128 varint length. Incoming, ConstructModel decrypts and gunzips as the flags say, then
 * builds a model, returns raw JSON bytes or unpacks a list recursively, and GetModel<T> picks a
 * typed result out of that. All state is static, shared by every caller and not locked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ProtoBuf;
using ProtoBuf.Meta;
using Ionic.Zlib;
using System.Linq;
using Logic.ProtocolModels;

namespace proto.protobuf.util
{
    /// <summary>
    /// Holds only static members, and its only instance constructor is private, so callers use the
    /// type directly and never create one. The tables, the registration flags and the decryptor are
    /// process-wide; every method below reads or changes the same shared state.
    /// </summary>
    public class ModelFactory
    {
        /// <summary>
        /// Envelope sent on the wire for every message. cmd is a free string, modelType is an id
        /// from the table built in the static constructor, data holds the payload bytes, and flags
        /// records how those bytes were transformed. A single wrapper can also hold a packed list
        /// of other wrappers; in that case modelType is zero or negative and the JSON flag is
        /// clear.
        /// </summary>
        [ProtoContract]
        public class MessageWrapper
        {
            /// <summary>
            /// Bit masks combined into flags; a payload that is both compressed and encrypted
            /// carries 0x0001 | 0x0002 = 0x0003. Each bit is tested independently, so any
            /// combination is valid.
            /// </summary>
            public static readonly int                  FLAG_COMPRESSED = 0x0001;
            public static readonly int                  FLAG_ENCODED    = 0x0002;
            /// <summary>
            /// When set on a wrapper whose modelType is not positive, ConstructModel returns data
            /// as a raw byte array and does no protobuf parsing.
            /// </summary>
            public static readonly int                  FLAG_JSON       = 0x0004;

            /// <summary>
            /// Cached table id of MessageWrapper itself, shared by all instances. -1 means "not
            /// looked up yet"; after the first toByteArray or getMessage call it holds the id and
            /// the lookup and registration are not repeated.
            /// </summary>
            private static int modelId = -1;

            /// <summary>
            /// Turns one bit of flags on or off. A null flags is first treated as 0, so setting a
            /// bit on a fresh wrapper yields just that bit, and clearing a bit on a fresh wrapper
            /// leaves flags at 0 rather than null.
            /// </summary>
            private void setFlag(bool isSet, int flagMask)
            {
                if (!flags.HasValue) { flags = 0; }
                if (isSet)
                {
                    // Example: flags 0x0002 with FLAG_COMPRESSED set gives 0x0002 | 0x0001 =
                    // 0x0003.
                    flags = flags | flagMask;
                }
                else
                {
                    // Example: flags 0x0003 with FLAG_COMPRESSED cleared gives 0x0003 & ~0x0001 =
                    // 0x0002; other bits are kept.
                    flags = flags & ~ flagMask;
                }
            }

            /// <summary>
            /// The ProtoMember numbers are the field tags on the wire, so changing them breaks
            /// compatibility with any peer that still uses the old numbers. Field names are not
            /// sent.
            /// </summary>
            [ProtoMember(1)]
            public string cmd;
            [ProtoMember(2)]
            public int modelType;
            [ProtoMember(3)]
            public byte[] data;
            /// <summary>
            /// Nullable so that a wrapper with no flags can be told apart from one whose flags were
            /// explicitly cleared. The getters below read null as all bits clear.
            /// </summary>
            [ProtoMember(4)]
            public int? flags = null;

            /// <summary>
            /// GetValueOrDefault makes a null flags read as false, so these properties never throw.
            /// The setters go through setFlag, so assigning any of them turns a null flags into a
            /// number.
            /// </summary>
            public bool IsCompressed            { get { return (flags.GetValueOrDefault() & FLAG_COMPRESSED) != 0; } set { setFlag(value, FLAG_COMPRESSED); } }
            public bool IsEncoded               { get { return (flags.GetValueOrDefault() & FLAG_ENCODED   ) != 0; } set { setFlag(value, FLAG_ENCODED); } }
            public bool IsContentTypeJSON       { get { return (flags.GetValueOrDefault() & FLAG_JSON      ) != 0; } set { setFlag(value, FLAG_JSON); } }

            /// <summary>
            /// Serializes this wrapper to plain protobuf bytes with no length prefix. On first use
            /// it looks up MessageWrapper's id and registers the type with the runtime model before
            /// serializing. SerializeMessageList calls it for each item and adds its own length
            /// prefix.
            /// </summary>
            public byte[] toByteArray()
            {
                byte[] result = null;

                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Lazy one-time registration. It checks the shared modelId, and
                        // RegisterModel also checks _wasInitialized, so repeated calls cost only
                        // the two comparisons.
                        if (modelId < 0)
                        {
                            // The static constructor always adds MessageWrapper under id 1, so
                            // this lookup finds it.
                            modelId = _indexTable[typeof(MessageWrapper)];

                            RegisterModel(modelId);
                        }

                        Serializer.Serialize(stream, this);
                        // ToArray returns only the written bytes, not the whole buffer
                        // MemoryStream has allocated.
                        result = stream.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return result;
            }

            /// <summary>
            /// Shortcut for parsing a whole array that carries no length prefix.
            /// </summary>
            public static MessageWrapper getMessage(byte[] data)
            {
                return getMessage(data, false);
            }

            public static MessageWrapper getMessage(byte[] data, bool withLengthPrefix)
            {
                // data must not be null here, because its Length is read before the four-argument
                // overload's null check runs.
                return getMessage(data, 0, data.Length, withLengthPrefix);
            }

            /// <summary>
            /// Parses one wrapper from the slice data[index .. index+count). It returns null
            /// instead of throwing when the slice is empty or does not fit, and registers the
            /// MessageWrapper type on first use, just as toByteArray does.
            /// </summary>
            public static MessageWrapper getMessage(byte[] data, int index, int count, bool withLengthPrefix)
            {
                MessageWrapper result = null;
                // Range guard. With a 10-byte array, index 4 and count 6 pass (4 + 6 = 10 ≤ 10),
                // while count 7 fails and the method returns null. A null or empty array and a
                // count of zero or less also return null without reading anything.
                if (data != null && data.Length > 0 && count > 0 && index < data.Length && index + count <= data.Length)
                {
                    // The stream is limited to the requested slice, so the deserializer cannot
                    // read bytes beyond index + count.
                    using (MemoryStream istream = new MemoryStream(data, index, count))
                    {
                        try
                        {
                            if (modelId < 0)
                            {
                                modelId = _indexTable[typeof(MessageWrapper)];

                                RegisterModel(modelId);
                            }

                            // With the prefix, the slice must start with a base-128 varint giving
                            // the message length. This is the same encoding WriteUInt32Variant
                            // produces, and only that many bytes are read.
                            if (withLengthPrefix)
                            {
                                result = Serializer.DeserializeWithLengthPrefix<MessageWrapper>(istream, PrefixStyle.Base128);
                            }
                            else
                            {
                                // Without the prefix, the whole slice is read as one message.
                                result = Serializer.Deserialize<MessageWrapper>(istream);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Id-to-type table, filled once in the static constructor and never changed afterward.
        /// ConstructModel and RegisterModel read it by id.
        /// </summary>
        protected static Dictionary<int, System.Type> _typeTable;
        /// <summary>
        /// Reverse of _typeTable, type to id. getIndexForModel uses it to tag outgoing models, and
        /// MessageWrapper uses it to find its own id.
        /// </summary>
        private static Dictionary<System.Type, int> _indexTable;
        /// <summary>
        /// Indexed by model id. An entry is true once that id's type has been added to
        /// RuntimeTypeModel.Default. Its length is one more than the largest id, so every id in the
        /// table is a valid index.
        /// </summary>
        private static List<bool> _wasInitialized;

        #region Cryptography
        /// <summary>
        /// Fixed key bytes applied to the Rijndael instance in the static constructor. Only the IV
        /// is supplied at run time.
        /// </summary>
        private static readonly byte[] _encryptionKey = Convert.FromBase64String("UExBQ0VIT0xERVJfS0VZIQ==");
        private static RijndaelManaged _cryptoManager;
        /// <summary>
        /// Stays null until InitEncryptionSystem runs. ConstructModel refuses encrypted payloads
        /// until then.
        /// </summary>
        private static ICryptoTransform _decoder;

        /// <summary>
        /// Sets the cipher's IV and builds the decryptor, so it must be called before any encrypted
        /// wrapper is processed. Calling it again with different bytes replaces the IV and the
        /// decryptor for all later messages. The key itself is not changed here.
        /// </summary>
        public static void InitEncryptionSystem(byte[] data)
        {
            // 16 bytes matches Rijndael's default 128-bit block size, which is also the IV length
            // CBC mode needs. Any other length is rejected before the cipher state is touched.
            if (data == null || data.Length != 16)
            {
                throw new ArgumentException("Encryption key should be 16 bytes long", "data");
            }

            _cryptoManager.IV = data;

            // The decryptor uses the Key and IV in effect when it is created. Changing the IV
            // later has no effect until a new decryptor is created, which ConstructModel does
            // after a failure or when the transform cannot be reused.
            _decoder = _cryptoManager.CreateDecryptor();
        }
        #endregion
        #region Fields

        /// <summary>
        /// Returns a fixed string. Nothing here computes it from the type table, so it changes only
        /// when the literal is edited.
        /// </summary>
        public static string ProtocolVersionHash {
            get{ return "06f0a99a67269df35d0d30cdf0eaeee3"; }
        }



        #endregion

        #region Constructors
        private ModelFactory()
        {
        }

        /// <summary>
        /// Runs once, before the first use of any static member. It fills the id table, derives the
        /// reverse index and the registration flags from it, and sets up the cipher. If it throws,
        /// for example on a duplicate id or a duplicate type, the whole class becomes unusable
        /// because every later access fails with a type-initialization error.
        /// </summary>
        static ModelFactory()
        {
            // Filled locally and published to _typeTable only after all entries are added.
            var protoTypeTable = new Dictionary<int, System.Type>();
            // Id 1 must stay MessageWrapper. DeserializeMessageList builds each packed entry with
            // ConstructModel(1, ...) and casts the result to MessageWrapper.
            protoTypeTable.Add(1, typeof(MessageWrapper));
	protoTypeTable.Add(2, typeof(ObjectValue));
	// The id sent in MessageWrapper.modelType is the key used here, so both ends must use
	// identical pairs. Dictionary.Add throws on a repeated id, so every id may appear only once.
	protoTypeTable.Add(3, typeof(Logic.ProtocolModels.InventorySelectContentResponseProtocolModel));
	protoTypeTable.Add(4, typeof(Logic.ProtocolModels.ChatRemoveMessageSetResponceProtocolModel));
	protoTypeTable.Add(5, typeof(Logic.ProtocolModels.HeroLoginDataResponseProtocolModel));
	protoTypeTable.Add(6, typeof(Logic.ProtocolModels.ToteEventRewardProtocolModel));
	protoTypeTable.Add(7, typeof(Logic.ProtocolModels.WarBuyCoinsResponseProtocolModel));
	protoTypeTable.Add(8, typeof(Logic.ProtocolModels.HeroMailEventDataRewardedForRegionProtocolModel));
	protoTypeTable.Add(9, typeof(Logic.ProtocolModels.MechMatchDequeueRequestProtocolModel));
	protoTypeTable.Add(10, typeof(Logic.ProtocolModels.HeroBodyProtocolModel));
	protoTypeTable.Add(11, typeof(Logic.ProtocolModels.PromoEventRatingProtocolModel));
	protoTypeTable.Add(12, typeof(Logic.ProtocolModels.GetShieldInfoResponseProtocolModel));
	protoTypeTable.Add(13, typeof(Logic.ProtocolModels.MechCommandRequestProtocolModel));
	protoTypeTable.Add(14, typeof(Logic.ProtocolModels.UpdateHeroChgDscRequestProtocolModel));
	protoTypeTable.Add(15, typeof(Logic.ProtocolModels.NoteListFriendsRequestProtocolModel));
	// The order of Add calls does not matter; here 17 is added before 16. Lookups go by key, and
	// the list of registration flags is sized from the largest key seen.
	protoTypeTable.Add(17, typeof(Logic.ProtocolModels.SpecialOfferDescProtocolModel));
	protoTypeTable.Add(16, typeof(Logic.ProtocolModels.ToteStakeProtocolModel));
	protoTypeTable.Add(19, typeof(Logic.ProtocolModels.TextQuestStatisticProtocolModel));
	protoTypeTable.Add(18, typeof(Logic.ProtocolModels.PandoraBoxUpgradeProtocolModel));
	protoTypeTable.Add(21, typeof(Logic.ProtocolModels.GetGroupEmblemResponseProtocolModel));
	protoTypeTable.Add(20, typeof(Logic.ProtocolModels.ChatExpireGagTimeProtocolModel));
	protoTypeTable.Add(23, typeof(Logic.ProtocolModels.HeroEquipProtocolModel));
	protoTypeTable.Add(22, typeof(Logic.ProtocolModels.ConcertProtocolModel));
	protoTypeTable.Add(25, typeof(Logic.ProtocolModels.PartialConcertChangeProtocolModel));
	protoTypeTable.Add(24, typeof(Logic.ProtocolModels.ShopListRequestProtocolModel));
	protoTypeTable.Add(27, typeof(Logic.ProtocolModels.TrainHeroGetResponseProtocolModel));
	protoTypeTable.Add(26, typeof(Logic.ProtocolModels.EventUpdateInviteRevengeTimeoutProtocolModel));
	protoTypeTable.Add(29, typeof(Logic.ProtocolModels.GroupMessageProtocolModel));
	protoTypeTable.Add(28, typeof(Logic.ProtocolModels.LoginSuccessResponseProtocolModel));
	protoTypeTable.Add(31, typeof(Logic.ProtocolModels.GetServiceTokenResponseProtocolModel));
	protoTypeTable.Add(30, typeof(Logic.ProtocolModels.HintDataItemProtocolModel));
	protoTypeTable.Add(34, typeof(Logic.ProtocolModels.ToteInfoResponseProtocolModel));
	protoTypeTable.Add(35, typeof(Logic.ProtocolModels.ConcertNominationBattleProtocolModel));
	protoTypeTable.Add(32, typeof(Logic.ProtocolModels.GetFreeFightResponseProtocolModel));
	protoTypeTable.Add(33, typeof(Logic.ProtocolModels.HeroNoteBlackListProtocolModel));
	protoTypeTable.Add(38, typeof(Logic.ProtocolModels.RepairCostProtocolModel));
	protoTypeTable.Add(39, typeof(Logic.ProtocolModels.GetHeroDescriptionResponseProtocolModel));
	protoTypeTable.Add(36, typeof(Logic.ProtocolModels.TextQuestProtocolModel));
	protoTypeTable.Add(37, typeof(Logic.ProtocolModels.LoginAgreementRequestProtocolModel));
	protoTypeTable.Add(42, typeof(Logic.ProtocolModels.NoteListEnemiesResponseProtocolModel));
	protoTypeTable.Add(43, typeof(Logic.ProtocolModels.Match3BuyRequestProtocolModel));
	protoTypeTable.Add(40, typeof(Logic.ProtocolModels.ClubGetListGiftForVipResponseProtocolModel));
	protoTypeTable.Add(41, typeof(Logic.ProtocolModels.SpecialOfferCheckResponseProtocolModel));
	protoTypeTable.Add(46, typeof(Logic.ProtocolModels.PromoEventRewardProtocolModel));
	protoTypeTable.Add(47, typeof(Logic.ProtocolModels.Match3StartResponseProtocolModel));
	protoTypeTable.Add(44, typeof(Logic.ProtocolModels.InventoryListRequestProtocolModel));
	protoTypeTable.Add(45, typeof(Logic.ProtocolModels.HintItemRequestProtocolModel));
	protoTypeTable.Add(51, typeof(Logic.ProtocolModels.ToteStatusProtocolModel));
	protoTypeTable.Add(50, typeof(Logic.ProtocolModels.ChatRoomProtocolModel));
	protoTypeTable.Add(49, typeof(Logic.ProtocolModels.CarFactoryProtocolModel));
	protoTypeTable.Add(48, typeof(Logic.ProtocolModels.GroupForumCommentRequestProtocolModel));
	protoTypeTable.Add(55, typeof(Logic.ProtocolModels.SpecialOfferFlagsResponseProtocolModel));
	protoTypeTable.Add(54, typeof(Logic.ProtocolModels.HeroMailEventDataGroupCreatedProtocolModel));
	protoTypeTable.Add(53, typeof(Logic.ProtocolModels.NoteAddBlackListRequestProtocolModel));
	protoTypeTable.Add(52, typeof(Logic.ProtocolModels.BattleConditionsListResponseProtocolModel));
	protoTypeTable.Add(59, typeof(Logic.ProtocolModels.SessionTokenProtocolModel));
	protoTypeTable.Add(58, typeof(Logic.ProtocolModels.BattleFindResponseProtocolModel));
	protoTypeTable.Add(57, typeof(Logic.ProtocolModels.HeroMailEventDataToteRewardProtocolModel));
	protoTypeTable.Add(56, typeof(Logic.ProtocolModels.FactoryResourceProtocolModel));
	protoTypeTable.Add(63, typeof(Logic.ProtocolModels.TaskQuestFinishRequestProtocolModel));
	protoTypeTable.Add(62, typeof(Logic.ProtocolModels.TrophyProtocolModel));
	protoTypeTable.Add(61, typeof(Logic.ProtocolModels.HeroMailEventDataNewLevelPointsProtocolModel));
	protoTypeTable.Add(60, typeof(Logic.ProtocolModels.CustomPriceProtocolModel));
	protoTypeTable.Add(68, typeof(Logic.ProtocolModels.ClubSendGiftForVipResponseProtocolModel));
	protoTypeTable.Add(69, typeof(Logic.ProtocolModels.ClubListRequestProtocolModel));
	protoTypeTable.Add(70, typeof(Logic.ProtocolModels.GetInviteFriendRequestProtocolModel));
	protoTypeTable.Add(71, typeof(Logic.ProtocolModels.LevelUpProtocolModel));
	protoTypeTable.Add(64, typeof(Logic.ProtocolModels.AttackInfoProtocolModel));
	protoTypeTable.Add(65, typeof(Logic.ProtocolModels.PromoEventListResponseProtocolModel));
	protoTypeTable.Add(66, typeof(Logic.ProtocolModels.HeroMailEventDataTradeProtocolModel));
	protoTypeTable.Add(67, typeof(Logic.ProtocolModels.ItemProtocolModel));
	protoTypeTable.Add(76, typeof(Logic.ProtocolModels.PartialScriptPrizeProtocolModel));
	protoTypeTable.Add(77, typeof(Logic.ProtocolModels.UpdateHeroFightResponseProtocolModel));
	protoTypeTable.Add(78, typeof(Logic.ProtocolModels.ChatRoomResponseProtocolModel));
	protoTypeTable.Add(79, typeof(Logic.ProtocolModels.BattleNextStepResponseProtocolModel));
	protoTypeTable.Add(72, typeof(Logic.ProtocolModels.TextQuestPrototypeProtocolModel));
	protoTypeTable.Add(73, typeof(Logic.ProtocolModels.HintItemUpRequestProtocolModel));
	protoTypeTable.Add(74, typeof(Logic.ProtocolModels.ChatRemoveMessageResponceProtocolModel));
	protoTypeTable.Add(75, typeof(Logic.ProtocolModels.CarUpgradeInfoResponseProtocolModel));
	protoTypeTable.Add(85, typeof(Logic.ProtocolModels.GetLastLoginRewardResponseProtocolModel));
	protoTypeTable.Add(84, typeof(Logic.ProtocolModels.BagUpgradeProtocolModel));
	protoTypeTable.Add(87, typeof(Logic.ProtocolModels.NoteListEnemiesRequestProtocolModel));
	protoTypeTable.Add(86, typeof(Logic.ProtocolModels.GetPlayerExistResponseProtocolModel));
	protoTypeTable.Add(81, typeof(Logic.ProtocolModels.ItemUpgradeDataProtocolModel));
	protoTypeTable.Add(80, typeof(Logic.ProtocolModels.PartialHeroShieldExpireTimeProtocolModel));
	protoTypeTable.Add(83, typeof(Logic.ProtocolModels.HeroShortProtocolModel));
	protoTypeTable.Add(82, typeof(Logic.ProtocolModels.HeroMailEventDataInAppSubscriptionExpiredProtocolModel));
	protoTypeTable.Add(93, typeof(Logic.ProtocolModels.CharSpiritAutoRequestProtocolModel));
	protoTypeTable.Add(92, typeof(Logic.ProtocolModels.BattleQuestCancelRequestProtocolModel));
	protoTypeTable.Add(95, typeof(Logic.ProtocolModels.UseResultProtocolModel));
	protoTypeTable.Add(94, typeof(Logic.ProtocolModels.CharSpiritMakeRequestProtocolModel));
	protoTypeTable.Add(89, typeof(Logic.ProtocolModels.ChatJoinRoomRequestProtocolModel));
	protoTypeTable.Add(88, typeof(Logic.ProtocolModels.SysMobilePaymentRequestProtocolModel));
	protoTypeTable.Add(91, typeof(Logic.ProtocolModels.GroupCommonErrorResponseProtocolModel));
	protoTypeTable.Add(90, typeof(Logic.ProtocolModels.MapTopDataProtocolModel));
	protoTypeTable.Add(102, typeof(Logic.ProtocolModels.NoteAddEnemyRequestProtocolModel));
	protoTypeTable.Add(103, typeof(Logic.ProtocolModels.ConcertDequeueResponseProtocolModel));
	protoTypeTable.Add(100, typeof(Logic.ProtocolModels.PartialPayProtocolModel));
	protoTypeTable.Add(101, typeof(Logic.ProtocolModels.EnemyProtocolModel));
	protoTypeTable.Add(98, typeof(Logic.ProtocolModels.SpecialOfferCheckRequestProtocolModel));
	protoTypeTable.Add(99, typeof(Logic.ProtocolModels.NoteListNotesResponseProtocolModel));
	protoTypeTable.Add(96, typeof(Logic.ProtocolModels.CarFactoryUpgradeRequestProtocolModel));
	protoTypeTable.Add(97, typeof(Logic.ProtocolModels.PartialLastLoginRewardProtocolModel));
	protoTypeTable.Add(110, typeof(Logic.ProtocolModels.ToteStatusResponseProtocolModel));
	protoTypeTable.Add(111, typeof(Logic.ProtocolModels.AchievementClaimRewardResponseProtocolModel));
	protoTypeTable.Add(108, typeof(Logic.ProtocolModels.PartialLastLoginPrizeProtocolModel));
	protoTypeTable.Add(109, typeof(Logic.ProtocolModels.HeroMechProtocolModel));
	protoTypeTable.Add(106, typeof(Logic.ProtocolModels.PromoEventCurrencyRequestProtocolModel));
	protoTypeTable.Add(107, typeof(Logic.ProtocolModels.BattleQuestBetRequestProtocolModel));
	protoTypeTable.Add(104, typeof(Logic.ProtocolModels.MechMatchTeamStatusRequestProtocolModel));
	protoTypeTable.Add(105, typeof(Logic.ProtocolModels.BlackListProtocolModel));
	protoTypeTable.Add(119, typeof(Logic.ProtocolModels.SpecialOfferExchangeResponseProtocolModel));
	protoTypeTable.Add(118, typeof(Logic.ProtocolModels.ConcertTopRowProtocolModel));
	protoTypeTable.Add(117, typeof(Logic.ProtocolModels.GetTimeForAttackResponseProtocolModel));
	protoTypeTable.Add(116, typeof(Logic.ProtocolModels.NoteDataProtocolModel));
	protoTypeTable.Add(115, typeof(Logic.ProtocolModels.PartialGroupWarImmunityProtocolModel));
	protoTypeTable.Add(114, typeof(Logic.ProtocolModels.GroupMembershipListnewResponseProtocolModel));
	protoTypeTable.Add(113, typeof(Logic.ProtocolModels.HeroMailEventDataPaymentProtocolModel));
	protoTypeTable.Add(112, typeof(Logic.ProtocolModels.RatingEventStatsProtocolModel));
	protoTypeTable.Add(127, typeof(Logic.ProtocolModels.EventRegionFighterProtocolModel));
	protoTypeTable.Add(126, typeof(Logic.ProtocolModels.MechChangeProtocolModel));
	protoTypeTable.Add(125, typeof(Logic.ProtocolModels.GroupEmblemProtocolModel));
	protoTypeTable.Add(124, typeof(Logic.ProtocolModels.CharPointPriceResponseProtocolModel));
	protoTypeTable.Add(123, typeof(Logic.ProtocolModels.AchievementProtocolModel));
	protoTypeTable.Add(122, typeof(Logic.ProtocolModels.HeroMailFightProtocolModel));
	protoTypeTable.Add(121, typeof(Logic.ProtocolModels.TextQuestListResponseProtocolModel));
	protoTypeTable.Add(120, typeof(Logic.ProtocolModels.CharPointTakeRequestProtocolModel));
	protoTypeTable.Add(137, typeof(Logic.ProtocolModels.PromoEventProtocolModel));
	protoTypeTable.Add(136, typeof(Logic.ProtocolModels.TextQuestRewardProtocolModel));
	protoTypeTable.Add(139, typeof(Logic.ProtocolModels.BattleNpcRequestProtocolModel));
	protoTypeTable.Add(138, typeof(Logic.ProtocolModels.GroupListEventsRequestProtocolModel));
	protoTypeTable.Add(141, typeof(Logic.ProtocolModels.ChatGetBanListResponseProtocolModel));
	protoTypeTable.Add(140, typeof(Logic.ProtocolModels.DungeonRequestProtocolModel));
	protoTypeTable.Add(143, typeof(Logic.ProtocolModels.InviteFriendsRequestProtocolModel));
	protoTypeTable.Add(142, typeof(Logic.ProtocolModels.HintBuffRequestProtocolModel));
	protoTypeTable.Add(129, typeof(Logic.ProtocolModels.UpdateHeroEnergyResponseProtocolModel));
	protoTypeTable.Add(128, typeof(Logic.ProtocolModels.MechBuyPointsResponseProtocolModel));
	protoTypeTable.Add(131, typeof(Logic.ProtocolModels.ChatPingRequestProtocolModel));
	protoTypeTable.Add(130, typeof(Logic.ProtocolModels.CharPointsGetRequestProtocolModel));
	protoTypeTable.Add(133, typeof(Logic.ProtocolModels.BattleQuestOpponentHeroProtocolModel));
	protoTypeTable.Add(132, typeof(Logic.ProtocolModels.UpdateHeroCnvRequestProtocolModel));
	protoTypeTable.Add(135, typeof(Logic.ProtocolModels.CheatMapChangeRegionsResponseProtocolModel));
	protoTypeTable.Add(134, typeof(Logic.ProtocolModels.MiniGameShopItemProtocolModel));
	protoTypeTable.Add(152, typeof(Logic.ProtocolModels.HeroCollectionsGameLookResponseProtocolModel));
	protoTypeTable.Add(153, typeof(Logic.ProtocolModels.PartialGroupWarUpdOnlineProtocolModel));
	protoTypeTable.Add(154, typeof(Logic.ProtocolModels.InventoryChargeRequestProtocolModel));
	protoTypeTable.Add(155, typeof(Logic.ProtocolModels.CharPointTakeResponseProtocolModel));
	protoTypeTable.Add(156, typeof(Logic.ProtocolModels.ConcertTeamsResponseProtocolModel));
	protoTypeTable.Add(157, typeof(Logic.ProtocolModels.RoulettePocketProtocolModel));
	protoTypeTable.Add(158, typeof(Logic.ProtocolModels.UpdateHeroInsuranceRequestProtocolModel));
	protoTypeTable.Add(159, typeof(Logic.ProtocolModels.UpdateHeroTtrRequestProtocolModel));
	protoTypeTable.Add(144, typeof(Logic.ProtocolModels.AtomicGameProtocolModel));
	protoTypeTable.Add(145, typeof(Logic.ProtocolModels.ClientLogDataProtocolModel));
	protoTypeTable.Add(146, typeof(Logic.ProtocolModels.GetHeroClassesResponseProtocolModel));
	protoTypeTable.Add(147, typeof(Logic.ProtocolModels.BattleQuestStartRequestProtocolModel));
	protoTypeTable.Add(148, typeof(Logic.ProtocolModels.HeroMailEventDataProtocolModel));
	protoTypeTable.Add(149, typeof(Logic.ProtocolModels.MechMatchEnqueueResponseProtocolModel));
	protoTypeTable.Add(150, typeof(Logic.ProtocolModels.ShopBuyRequestProtocolModel));
	protoTypeTable.Add(151, typeof(Logic.ProtocolModels.ClubGetListGiftForVipItemProtocolModel));
	protoTypeTable.Add(171, typeof(Logic.ProtocolModels.MechActionProtocolModel));
	protoTypeTable.Add(170, typeof(Logic.ProtocolModels.PromoEventMiniStatusResponseProtocolModel));
	protoTypeTable.Add(169, typeof(Logic.ProtocolModels.HeroCollectionsBuyResponseProtocolModel));
	protoTypeTable.Add(168, typeof(Logic.ProtocolModels.PartialTaskQuestProtocolModel));
	protoTypeTable.Add(175, typeof(Logic.ProtocolModels.CarUpgradeInfoRequestProtocolModel));
	protoTypeTable.Add(174, typeof(Logic.ProtocolModels.HeroCollectionsUnlockResponseProtocolModel));
	protoTypeTable.Add(173, typeof(Logic.ProtocolModels.PartialPvpProtocolModel));
	protoTypeTable.Add(172, typeof(Logic.ProtocolModels.HintItemUpResponseProtocolModel));
	protoTypeTable.Add(163, typeof(Logic.ProtocolModels.PartialSessionTokenProtocolModel));
	protoTypeTable.Add(162, typeof(Logic.ProtocolModels.WarShortInfoProtocolModel));
	protoTypeTable.Add(161, typeof(Logic.ProtocolModels.PvpFightResponseProtocolModel));
	protoTypeTable.Add(160, typeof(Logic.ProtocolModels.GroupMembershipApproveJoinRequestProtocolModel));
	protoTypeTable.Add(167, typeof(Logic.ProtocolModels.WarBuyMemberRequestProtocolModel));
	protoTypeTable.Add(166, typeof(Logic.ProtocolModels.UseRerollResponseProtocolModel));
	protoTypeTable.Add(165, typeof(Logic.ProtocolModels.PromoEventCurrencyProtocolModel));
	protoTypeTable.Add(164, typeof(Logic.ProtocolModels.ManagedBattleCheckpointDataProtocolModel));
	protoTypeTable.Add(186, typeof(Logic.ProtocolModels.GetForwardTokenResponseProtocolModel));
	protoTypeTable.Add(187, typeof(Logic.ProtocolModels.GroupEventConcertProtocolModel));
	protoTypeTable.Add(184, typeof(Logic.ProtocolModels.ChatBanNotifyDeleteResponseProtocolModel));
	protoTypeTable.Add(185, typeof(Logic.ProtocolModels.CheckPlayerNameRequestProtocolModel));
	protoTypeTable.Add(190, typeof(Logic.ProtocolModels.HeroMailEventDataRealsBackProtocolModel));
	protoTypeTable.Add(191, typeof(Logic.ProtocolModels.PartialEventScoresProtocolModel));
	protoTypeTable.Add(188, typeof(Logic.ProtocolModels.RouletteInfoResponseProtocolModel));
	protoTypeTable.Add(189, typeof(Logic.ProtocolModels.DungeonBaseProtocolModel));
	protoTypeTable.Add(178, typeof(Logic.ProtocolModels.RatingMyResponseProtocolModel));
	protoTypeTable.Add(179, typeof(Logic.ProtocolModels.HeroCreateDataProtocolModel));
	protoTypeTable.Add(176, typeof(Logic.ProtocolModels.LoseAttackInfoProtocolModel));
	protoTypeTable.Add(177, typeof(Logic.ProtocolModels.InventoryUseItemRequestProtocolModel));
	protoTypeTable.Add(182, typeof(Logic.ProtocolModels.EventWarStartProtocolModel));
	protoTypeTable.Add(183, typeof(Logic.ProtocolModels.HeroMailEventDataToteParticipantProtocolModel));
	protoTypeTable.Add(180, typeof(Logic.ProtocolModels.GetHeroClassChangeCostResponceProtocolModel));
	protoTypeTable.Add(181, typeof(Logic.ProtocolModels.CharPointsGetResponseProtocolModel));
	protoTypeTable.Add(205, typeof(Logic.ProtocolModels.WarCooldownResetResponseProtocolModel));
	protoTypeTable.Add(204, typeof(Logic.ProtocolModels.CheatPreCreateConcertsResponseProtocolModel));
	protoTypeTable.Add(207, typeof(Logic.ProtocolModels.HeroCollectionsListProtocolModel));
	protoTypeTable.Add(206, typeof(Logic.ProtocolModels.HeroAbilityProtocolModel));
	protoTypeTable.Add(201, typeof(Logic.ProtocolModels.ClientConfigProtocolModel));
	protoTypeTable.Add(200, typeof(Logic.ProtocolModels.PartialEventTitleGroupProtocolModel));
	protoTypeTable.Add(203, typeof(Logic.ProtocolModels.GetHeroDescriptionRequestProtocolModel));
	protoTypeTable.Add(202, typeof(Logic.ProtocolModels.GetEquipRequestProtocolModel));
	protoTypeTable.Add(197, typeof(Logic.ProtocolModels.PartialM3ProtocolModel));
	protoTypeTable.Add(196, typeof(Logic.ProtocolModels.PetEffectProtocolModel));
	protoTypeTable.Add(199, typeof(Logic.ProtocolModels.GetOnlineStatusResponseProtocolModel));
	protoTypeTable.Add(198, typeof(Logic.ProtocolModels.HeroPvpProtocolModel));
	protoTypeTable.Add(193, typeof(Logic.ProtocolModels.GetProduceTokenRequestProtocolModel));
	protoTypeTable.Add(192, typeof(Logic.ProtocolModels.ToteSetStakesRequestProtocolModel));
	protoTypeTable.Add(195, typeof(Logic.ProtocolModels.BattleConditionsBuyProtocolModel));
	protoTypeTable.Add(194, typeof(Logic.ProtocolModels.HeroMailEventDataGiftForVipProtocolModel));
	protoTypeTable.Add(220, typeof(Logic.ProtocolModels.CardProtocolModel));
	protoTypeTable.Add(221, typeof(Logic.ProtocolModels.PartialCollectionElementProtocolModel));
	protoTypeTable.Add(222, typeof(Logic.ProtocolModels.PromoEventListPresentsResponseProtocolModel));
	protoTypeTable.Add(223, typeof(Logic.ProtocolModels.PartialEventTitlePromotionProtocolModel));
	protoTypeTable.Add(216, typeof(Logic.ProtocolModels.ConcertWinnerPrizeProtocolModel));
	protoTypeTable.Add(217, typeof(Logic.ProtocolModels.GetMapResponseProtocolModel));
	protoTypeTable.Add(218, typeof(Logic.ProtocolModels.HeroMailQuestDataTextQuestProtocolModel));
	protoTypeTable.Add(219, typeof(Logic.ProtocolModels.StatusEntryProtocolModel));
	protoTypeTable.Add(212, typeof(Logic.ProtocolModels.SpecialOfferEventsProtocolModel));
	protoTypeTable.Add(213, typeof(Logic.ProtocolModels.HeroCollectionsCollectRequestProtocolModel));
	protoTypeTable.Add(214, typeof(Logic.ProtocolModels.SpecialOfferClientConditionEntryProtocolModel));
	protoTypeTable.Add(215, typeof(Logic.ProtocolModels.DungeonFightRequestProtocolModel));
	protoTypeTable.Add(208, typeof(Logic.ProtocolModels.InventoryContentResponseProtocolModel));
	protoTypeTable.Add(209, typeof(Logic.ProtocolModels.GetInvitedFriendsResponseProtocolModel));
	protoTypeTable.Add(210, typeof(Logic.ProtocolModels.SpecialOfferIdsProtocolModel));
	protoTypeTable.Add(211, typeof(Logic.ProtocolModels.ItemPrototypeShopProtocolModel));
	protoTypeTable.Add(239, typeof(Logic.ProtocolModels.GetRatingTopResponseProtocolModel));
	protoTypeTable.Add(238, typeof(Logic.ProtocolModels.NoteListFriendsResponseProtocolModel));
	protoTypeTable.Add(237, typeof(Logic.ProtocolModels.BattleStartResponseProtocolModel));
	protoTypeTable.Add(236, typeof(Logic.ProtocolModels.ToteRequestProtocolModel));
	protoTypeTable.Add(235, typeof(Logic.ProtocolModels.InventoryContentRequestProtocolModel));
	protoTypeTable.Add(234, typeof(Logic.ProtocolModels.CarResourceBuyRequestProtocolModel));
	protoTypeTable.Add(233, typeof(Logic.ProtocolModels.NoteListBlackListResponseProtocolModel));
	protoTypeTable.Add(232, typeof(Logic.ProtocolModels.ConcertWinnerProtocolModel));
	protoTypeTable.Add(231, typeof(Logic.ProtocolModels.SpecialOfferExchangeRequestProtocolModel));
	protoTypeTable.Add(230, typeof(Logic.ProtocolModels.ServiceActionMessageProtocolModel));
	protoTypeTable.Add(229, typeof(Logic.ProtocolModels.ScriptPrizeProtocolModel));
	protoTypeTable.Add(228, typeof(Logic.ProtocolModels.HeroCollectionsXelemRequestProtocolModel));
	protoTypeTable.Add(227, typeof(Logic.ProtocolModels.UpdateHeroLogRequestProtocolModel));
	protoTypeTable.Add(226, typeof(Logic.ProtocolModels.ConcertResultResponseProtocolModel));
	protoTypeTable.Add(225, typeof(Logic.ProtocolModels.TrainHeroApplyRequestProtocolModel));
	protoTypeTable.Add(224, typeof(Logic.ProtocolModels.HeroBanProtocolModel));
	protoTypeTable.Add(254, typeof(Logic.ProtocolModels.GroupForumListResponseProtocolModel));
	protoTypeTable.Add(255, typeof(Logic.ProtocolModels.ShopSellPriceResponseProtocolModel));
	protoTypeTable.Add(252, typeof(Logic.ProtocolModels.PromoEventRangeProtocolModel));
	protoTypeTable.Add(253, typeof(Logic.ProtocolModels.NoteAddEnemyResponseProtocolModel));
	protoTypeTable.Add(250, typeof(Logic.ProtocolModels.ShopMoneyExchangeRateProtocolModel));
	protoTypeTable.Add(251, typeof(Logic.ProtocolModels.InventoryNotifyFailResponseProtocolModel));
	protoTypeTable.Add(248, typeof(Logic.ProtocolModels.WarBuyRequestProtocolModel));
	protoTypeTable.Add(249, typeof(Logic.ProtocolModels.GroupChangeRankRequestProtocolModel));
	protoTypeTable.Add(246, typeof(Logic.ProtocolModels.UpdateHeroTicketsResponseProtocolModel));
	protoTypeTable.Add(247, typeof(Logic.ProtocolModels.Match3FinishRequestProtocolModel));
	protoTypeTable.Add(244, typeof(Logic.ProtocolModels.MailListImportantResponseProtocolModel));
	protoTypeTable.Add(245, typeof(Logic.ProtocolModels.AmuletAbilityProtocolModel));
	protoTypeTable.Add(242, typeof(Logic.ProtocolModels.ConcertBuyTicketResponseProtocolModel));
	protoTypeTable.Add(243, typeof(Logic.ProtocolModels.HintAbilityRequestProtocolModel));
	protoTypeTable.Add(240, typeof(Logic.ProtocolModels.GroupEventFightProtocolModel));
	protoTypeTable.Add(241, typeof(Logic.ProtocolModels.FriendProtocolModel));
	protoTypeTable.Add(275, typeof(Logic.ProtocolModels.ChatClearHistoryResponceProtocolModel));
	protoTypeTable.Add(274, typeof(Logic.ProtocolModels.GroupChangeRankResponseProtocolModel));
	protoTypeTable.Add(273, typeof(Logic.ProtocolModels.Match3StartRequestProtocolModel));
	protoTypeTable.Add(272, typeof(Logic.ProtocolModels.GetDestinyIdAttachTokenResponseProtocolModel));
	protoTypeTable.Add(279, typeof(Logic.ProtocolModels.SpecialOfferLotProtocolModel));
	protoTypeTable.Add(278, typeof(Logic.ProtocolModels.CharacterHintContainerProtocolModel));
	protoTypeTable.Add(277, typeof(Logic.ProtocolModels.ActiveBattleAbilitiesResponseProtocolModel));
	protoTypeTable.Add(276, typeof(Logic.ProtocolModels.ConcertEnqueueRequestProtocolModel));
	protoTypeTable.Add(283, typeof(Logic.ProtocolModels.InviteSnFriendsConfigProtocolModel));
	protoTypeTable.Add(282, typeof(Logic.ProtocolModels.HeroOtherDataOnLoginProtocolModel));
	protoTypeTable.Add(281, typeof(Logic.ProtocolModels.GroupModifyResponseProtocolModel));
	protoTypeTable.Add(280, typeof(Logic.ProtocolModels.ItemUpgradeRequestProtocolModel));
	protoTypeTable.Add(287, typeof(Logic.ProtocolModels.Match3ShopResponseProtocolModel));
	protoTypeTable.Add(286, typeof(Logic.ProtocolModels.EventLeaderWillChangedProtocolModel));
	protoTypeTable.Add(285, typeof(Logic.ProtocolModels.HeroDataOnLoginProtocolModel));
	protoTypeTable.Add(284, typeof(Logic.ProtocolModels.MechItemProtocolModel));
	protoTypeTable.Add(258, typeof(Logic.ProtocolModels.HeroMailEventDataAdminMessageProtocolModel));
	protoTypeTable.Add(259, typeof(Logic.ProtocolModels.PartialEventTitlesProtocolModel));
	protoTypeTable.Add(256, typeof(Logic.ProtocolModels.QuestItemProtocolModel));
	protoTypeTable.Add(257, typeof(Logic.ProtocolModels.CarFactoryListResponseProtocolModel));
	protoTypeTable.Add(262, typeof(Logic.ProtocolModels.WarCheckStartRequestProtocolModel));
	protoTypeTable.Add(263, typeof(Logic.ProtocolModels.RatingListRequestProtocolModel));
	protoTypeTable.Add(260, typeof(Logic.ProtocolModels.GetCharacterHintsRequestProtocolModel));
	protoTypeTable.Add(261, typeof(Logic.ProtocolModels.ShopMoneyExchangeResponseProtocolModel));
	protoTypeTable.Add(266, typeof(Logic.ProtocolModels.ConcertResultRequestProtocolModel));
	protoTypeTable.Add(267, typeof(Logic.ProtocolModels.WorkStartRequestProtocolModel));
	protoTypeTable.Add(264, typeof(Logic.ProtocolModels.HeroClassProtocolModel));
	protoTypeTable.Add(265, typeof(Logic.ProtocolModels.PartialGiftForVipProtocolModel));
	protoTypeTable.Add(270, typeof(Logic.ProtocolModels.HeroMailQuestDataBattleQuestProtocolModel));
	protoTypeTable.Add(271, typeof(Logic.ProtocolModels.PartialGroupWarStartedProtocolModel));
	protoTypeTable.Add(268, typeof(Logic.ProtocolModels.GroupEventDataProtocolModel));
	protoTypeTable.Add(269, typeof(Logic.ProtocolModels.TaskQuestStartResponseProtocolModel));
	protoTypeTable.Add(305, typeof(Logic.ProtocolModels.MechCommandProtocolModel));
	protoTypeTable.Add(304, typeof(Logic.ProtocolModels.ItemUpgradeResponseProtocolModel));
	protoTypeTable.Add(307, typeof(Logic.ProtocolModels.HeroDungeonProtocolModel));
	protoTypeTable.Add(306, typeof(Logic.ProtocolModels.GroupWarInfoProtocolModel));
	protoTypeTable.Add(309, typeof(Logic.ProtocolModels.GroupWarMemberTimeoutsProtocolModel));
	protoTypeTable.Add(308, typeof(Logic.ProtocolModels.MailConcertDataRewardProtocolModel));
	protoTypeTable.Add(311, typeof(Logic.ProtocolModels.HeroOtherDataResponseProtocolModel));
	protoTypeTable.Add(310, typeof(Logic.ProtocolModels.CarListResponseProtocolModel));
	protoTypeTable.Add(313, typeof(Logic.ProtocolModels.HeroMailEventDataGroupJoinRequestProtocolModel));
	protoTypeTable.Add(312, typeof(Logic.ProtocolModels.NoteRemoveEnemyResponseProtocolModel));
	protoTypeTable.Add(315, typeof(Logic.ProtocolModels.BattleQuestCancelResponseProtocolModel));
	protoTypeTable.Add(314, typeof(Logic.ProtocolModels.GroupModifyRequestProtocolModel));
	protoTypeTable.Add(317, typeof(Logic.ProtocolModels.GetServerTimeResponseProtocolModel));
	protoTypeTable.Add(316, typeof(Logic.ProtocolModels.ChatExpireGagTimeListProtocolModel));
	protoTypeTable.Add(319, typeof(Logic.ProtocolModels.InventoryCostSlotResponseProtocolModel));
	protoTypeTable.Add(318, typeof(Logic.ProtocolModels.HeroMailEventDataWorkCanceledProtocolModel));
	protoTypeTable.Add(288, typeof(Logic.ProtocolModels.BattleQuestListResponseProtocolModel));
	protoTypeTable.Add(289, typeof(Logic.ProtocolModels.NoteAddBlackListResponseProtocolModel));
	protoTypeTable.Add(290, typeof(Logic.ProtocolModels.GetSocialFriendRequestProtocolModel));
	protoTypeTable.Add(291, typeof(Logic.ProtocolModels.ClubBuyItemResponseProtocolModel));
	protoTypeTable.Add(292, typeof(Logic.ProtocolModels.PromoEventBuyStimulatorResponseProtocolModel));
	protoTypeTable.Add(293, typeof(Logic.ProtocolModels.SysBuyLinkRequestProtocolModel));
	protoTypeTable.Add(294, typeof(Logic.ProtocolModels.SysMobGeniePaymentResponseProtocolModel));
	protoTypeTable.Add(295, typeof(Logic.ProtocolModels.HeroMailEventDataNewMemberProtocolModel));
	protoTypeTable.Add(296, typeof(Logic.ProtocolModels.ChatRemoveMessageResponseProtocolModel));
	protoTypeTable.Add(297, typeof(Logic.ProtocolModels.ShopSellResponseProtocolModel));
	protoTypeTable.Add(298, typeof(Logic.ProtocolModels.ShopMoneyExchangeRatesResponseProtocolModel));
	protoTypeTable.Add(299, typeof(Logic.ProtocolModels.NoteRemoveEnemyRequestProtocolModel));
	protoTypeTable.Add(300, typeof(Logic.ProtocolModels.UpdateHeroChangeClassRequestProtocolModel));
	protoTypeTable.Add(301, typeof(Logic.ProtocolModels.GroupMembershipRemoveMemberRequestProtocolModel));
	protoTypeTable.Add(302, typeof(Logic.ProtocolModels.RatingDataProtocolModel));
	protoTypeTable.Add(303, typeof(Logic.ProtocolModels.ToteResultResponseProtocolModel));
	protoTypeTable.Add(343, typeof(Logic.ProtocolModels.OriginalPlatformDataProtocolModel));
	protoTypeTable.Add(342, typeof(Logic.ProtocolModels.HintMasterAbilityResponseProtocolModel));
	protoTypeTable.Add(341, typeof(Logic.ProtocolModels.EventWarFinishedProtocolModel));
	protoTypeTable.Add(340, typeof(Logic.ProtocolModels.PartialGroupWarFinishedProtocolModel));
	protoTypeTable.Add(339, typeof(Logic.ProtocolModels.ClubSendGiftForVipRequestProtocolModel));
	protoTypeTable.Add(338, typeof(Logic.ProtocolModels.DungeonFightResponseProtocolModel));
	protoTypeTable.Add(337, typeof(Logic.ProtocolModels.ConcertEnqueueFailResponseProtocolModel));
	protoTypeTable.Add(336, typeof(Logic.ProtocolModels.StimulatorUpgradeProtocolModel));
	protoTypeTable.Add(351, typeof(Logic.ProtocolModels.LoginErrorResponseProtocolModel));
	protoTypeTable.Add(350, typeof(Logic.ProtocolModels.GroupCreateRankResponseProtocolModel));
	protoTypeTable.Add(349, typeof(Logic.ProtocolModels.EventJoinRequestProtocolModel));
	protoTypeTable.Add(348, typeof(Logic.ProtocolModels.PartialEventCurrencyProtocolModel));
	protoTypeTable.Add(347, typeof(Logic.ProtocolModels.PartialFightProtocolModel));
	protoTypeTable.Add(346, typeof(Logic.ProtocolModels.TrainHeroRefreshRequestProtocolModel));
	protoTypeTable.Add(345, typeof(Logic.ProtocolModels.WarCheckStartResponseProtocolModel));
	protoTypeTable.Add(344, typeof(Logic.ProtocolModels.BattleQuestProtocolModel));
	protoTypeTable.Add(326, typeof(Logic.ProtocolModels.WorkFinishResponseProtocolModel));
	protoTypeTable.Add(327, typeof(Logic.ProtocolModels.GetCursResponseProtocolModel));
	protoTypeTable.Add(324, typeof(Logic.ProtocolModels.PartialChargeItemProtocolModel));
	protoTypeTable.Add(325, typeof(Logic.ProtocolModels.DestinyIdDataProtocolModel));
	protoTypeTable.Add(322, typeof(Logic.ProtocolModels.WorkSessionTextQuestProtocolModel));
	protoTypeTable.Add(323, typeof(Logic.ProtocolModels.TextQuestFinishRequestProtocolModel));
	protoTypeTable.Add(320, typeof(Logic.ProtocolModels.PartialResponseProtocolModel));
	protoTypeTable.Add(321, typeof(Logic.ProtocolModels.HintItemResponseProtocolModel));
	protoTypeTable.Add(334, typeof(Logic.ProtocolModels.ClubDonateVipResponseProtocolModel));
	protoTypeTable.Add(335, typeof(Logic.ProtocolModels.NotifyLoginSuccessResponseProtocolModel));
	protoTypeTable.Add(332, typeof(Logic.ProtocolModels.WarChatFightProtocolModel));
	protoTypeTable.Add(333, typeof(Logic.ProtocolModels.UpdateHeroToxicResponseProtocolModel));
	protoTypeTable.Add(330, typeof(Logic.ProtocolModels.CreateHeroRequestProtocolModel));
	protoTypeTable.Add(331, typeof(Logic.ProtocolModels.GetSocialFriendResponseProtocolModel));
	protoTypeTable.Add(328, typeof(Logic.ProtocolModels.HeroCollectionsBuyRequestProtocolModel));
	protoTypeTable.Add(329, typeof(Logic.ProtocolModels.ChatPrivateMessageRequestProtocolModel));
	protoTypeTable.Add(373, typeof(Logic.ProtocolModels.ChatKickUserResponseProtocolModel));
	protoTypeTable.Add(372, typeof(Logic.ProtocolModels.ChatMessageDataProtocolModel));
	protoTypeTable.Add(375, typeof(Logic.ProtocolModels.CharacterHintProtocolModel));
	protoTypeTable.Add(374, typeof(Logic.ProtocolModels.NoteRemoveBlackListResponseProtocolModel));
	protoTypeTable.Add(369, typeof(Logic.ProtocolModels.PartialPromoEventRewardProtocolModel));
	protoTypeTable.Add(368, typeof(Logic.ProtocolModels.HeroCollectionBonusProtocolModel));
	protoTypeTable.Add(371, typeof(Logic.ProtocolModels.ManagedBattleSplitDataProtocolModel));
	protoTypeTable.Add(370, typeof(Logic.ProtocolModels.OnlineStatusProtocolModel));
	protoTypeTable.Add(381, typeof(Logic.ProtocolModels.TextQuestListRequestProtocolModel));
	protoTypeTable.Add(380, typeof(Logic.ProtocolModels.RewardForInvitePrototypeProtocolModel));
	protoTypeTable.Add(383, typeof(Logic.ProtocolModels.BattleFindRequestProtocolModel));
	protoTypeTable.Add(382, typeof(Logic.ProtocolModels.PromoEventTitleGroupProtocolModel));
	protoTypeTable.Add(377, typeof(Logic.ProtocolModels.CardUpgradeProtocolModel));
	protoTypeTable.Add(376, typeof(Logic.ProtocolModels.ErrorResponseProtocolModel));
	protoTypeTable.Add(379, typeof(Logic.ProtocolModels.MechActionBuffRemoveDataProtocolModel));
	protoTypeTable.Add(378, typeof(Logic.ProtocolModels.GroupRemoveRankResponseProtocolModel));
	protoTypeTable.Add(356, typeof(Logic.ProtocolModels.SysBuyLinkResponseProtocolModel));
	protoTypeTable.Add(357, typeof(Logic.ProtocolModels.AbilityProtocolModel));
	protoTypeTable.Add(358, typeof(Logic.ProtocolModels.HeroProtocolModel));
	protoTypeTable.Add(359, typeof(Logic.ProtocolModels.ChatHeroCarmeInfoProtocolModel));
	protoTypeTable.Add(352, typeof(Logic.ProtocolModels.ToteRewardProtocolModel));
	protoTypeTable.Add(353, typeof(Logic.ProtocolModels.GroupListRankResponseProtocolModel));
	protoTypeTable.Add(354, typeof(Logic.ProtocolModels.NoteRemoveFriendRequestProtocolModel));
	protoTypeTable.Add(355, typeof(Logic.ProtocolModels.ItemDraculaUpRequestProtocolModel));
	protoTypeTable.Add(364, typeof(Logic.ProtocolModels.MechUnitBaseProtocolModel));
	protoTypeTable.Add(365, typeof(Logic.ProtocolModels.ConcertListResponseProtocolModel));
	protoTypeTable.Add(366, typeof(Logic.ProtocolModels.ToteBattleProtocolModel));
	protoTypeTable.Add(367, typeof(Logic.ProtocolModels.AtomicFightResponseProtocolModel));
	protoTypeTable.Add(360, typeof(Logic.ProtocolModels.CollectionItemProtocolModel));
	protoTypeTable.Add(361, typeof(Logic.ProtocolModels.WorkCancelResponseProtocolModel));
	protoTypeTable.Add(362, typeof(Logic.ProtocolModels.GetPlayerExistRequestProtocolModel));
	protoTypeTable.Add(363, typeof(Logic.ProtocolModels.BattleConditionsBuySlotResponseProtocolModel));
	protoTypeTable.Add(410, typeof(Logic.ProtocolModels.AtomicAccelerateDataProtocolModel));
	protoTypeTable.Add(411, typeof(Logic.ProtocolModels.GroupCreateRankRequestProtocolModel));
	protoTypeTable.Add(408, typeof(Logic.ProtocolModels.GroupClubStartResponseProtocolModel));
	protoTypeTable.Add(409, typeof(Logic.ProtocolModels.CharStemCellsBuyResponseProtocolModel));
	protoTypeTable.Add(414, typeof(Logic.ProtocolModels.MechActionStateChangedDataProtocolModel));
	protoTypeTable.Add(415, typeof(Logic.ProtocolModels.PartialGroupWarBuyProtocolModel));
	protoTypeTable.Add(412, typeof(Logic.ProtocolModels.PartialEventProgressRewardProtocolModel));
	protoTypeTable.Add(413, typeof(Logic.ProtocolModels.PartialGroupRegionProtocolModel));
	protoTypeTable.Add(402, typeof(Logic.ProtocolModels.HeroShortDataOnLoginProtocolModel));
	protoTypeTable.Add(403, typeof(Logic.ProtocolModels.HintBuffResponseProtocolModel));
	protoTypeTable.Add(400, typeof(Logic.ProtocolModels.InventoryChargeResponseProtocolModel));
	protoTypeTable.Add(401, typeof(Logic.ProtocolModels.CharPointApplyResponseProtocolModel));
	protoTypeTable.Add(406, typeof(Logic.ProtocolModels.ActiveSnDataEntryProtocolModel));
	protoTypeTable.Add(407, typeof(Logic.ProtocolModels.HeroClassOnlineProtocolModel));
	protoTypeTable.Add(404, typeof(Logic.ProtocolModels.HeroLevelUpDataProtocolModel));
	protoTypeTable.Add(405, typeof(Logic.ProtocolModels.SetActiveBattleAbilitiesRequestProtocolModel));
	protoTypeTable.Add(395, typeof(Logic.ProtocolModels.HeroCollectionsListResponseProtocolModel));
	protoTypeTable.Add(394, typeof(Logic.ProtocolModels.GroupProtocolModel));
	protoTypeTable.Add(393, typeof(Logic.ProtocolModels.HintAbilitiesRequestProtocolModel));
	protoTypeTable.Add(392, typeof(Logic.ProtocolModels.SpecialOfferCounterRequestProtocolModel));
	protoTypeTable.Add(399, typeof(Logic.ProtocolModels.ClubGetBuffItemInfoRequestProtocolModel));
	protoTypeTable.Add(398, typeof(Logic.ProtocolModels.ToteRewardInfoProtocolModel));
	protoTypeTable.Add(397, typeof(Logic.ProtocolModels.PvpFightRequestProtocolModel));
	protoTypeTable.Add(396, typeof(Logic.ProtocolModels.WeaponProtocolModel));
	protoTypeTable.Add(387, typeof(Logic.ProtocolModels.PlayerSysUserProtocolModel));
	protoTypeTable.Add(386, typeof(Logic.ProtocolModels.GetHeroRequestProtocolModel));
	protoTypeTable.Add(385, typeof(Logic.ProtocolModels.PromoEventRatingRankRewardProtocolModel));
	protoTypeTable.Add(384, typeof(Logic.ProtocolModels.HeroMailEventDataInAppSubscriptionExpiringProtocolModel));
	protoTypeTable.Add(391, typeof(Logic.ProtocolModels.GetOnlineStatusRequestProtocolModel));
	protoTypeTable.Add(390, typeof(Logic.ProtocolModels.StemCellJarsListResponseProtocolModel));
	protoTypeTable.Add(389, typeof(Logic.ProtocolModels.CarUpgradeResponseProtocolModel));
	protoTypeTable.Add(388, typeof(Logic.ProtocolModels.UpdateHeroResetQuestsResponseProtocolModel));
	protoTypeTable.Add(440, typeof(Logic.ProtocolModels.TrainHeroLookResponseProtocolModel));
	protoTypeTable.Add(441, typeof(Logic.ProtocolModels.ActiveSnDataProtocolModel));
	protoTypeTable.Add(442, typeof(Logic.ProtocolModels.MechBuffProtocolModel));
	protoTypeTable.Add(443, typeof(Logic.ProtocolModels.InventoryRepackItemRequestProtocolModel));
	protoTypeTable.Add(444, typeof(Logic.ProtocolModels.SpecialOfferListProtocolModel));
	protoTypeTable.Add(445, typeof(Logic.ProtocolModels.GetBuffResponseProtocolModel));
	protoTypeTable.Add(446, typeof(Logic.ProtocolModels.WarBuyResponseProtocolModel));
	protoTypeTable.Add(447, typeof(Logic.ProtocolModels.HeroMailEventDataGroupWillNewLeaderProtocolModel));
	protoTypeTable.Add(432, typeof(Logic.ProtocolModels.PromoEventMiniStatusRequestProtocolModel));
	protoTypeTable.Add(433, typeof(Logic.ProtocolModels.HeroHeaderProtocolModel));
	protoTypeTable.Add(434, typeof(Logic.ProtocolModels.CharStemCellsBuyRequestProtocolModel));
	protoTypeTable.Add(435, typeof(Logic.ProtocolModels.HeroResponseProtocolModel));
	protoTypeTable.Add(436, typeof(Logic.ProtocolModels.WeaponUpgradeProtocolModel));
	protoTypeTable.Add(437, typeof(Logic.ProtocolModels.GroupForumDeleteRequestProtocolModel));
	protoTypeTable.Add(438, typeof(Logic.ProtocolModels.RegionRewardProtocolModel));
	protoTypeTable.Add(439, typeof(Logic.ProtocolModels.EquipCostProtocolModel));
	protoTypeTable.Add(425, typeof(Logic.ProtocolModels.GetChatTokenResponseProtocolModel));
	protoTypeTable.Add(424, typeof(Logic.ProtocolModels.ConcertResultProtocolModel));
	protoTypeTable.Add(427, typeof(Logic.ProtocolModels.ShopMoneyExchangeRequestProtocolModel));
	protoTypeTable.Add(426, typeof(Logic.ProtocolModels.ManagedBattleDataProtocolModel));
	protoTypeTable.Add(429, typeof(Logic.ProtocolModels.BattleConditionsUpdateRequestProtocolModel));
	protoTypeTable.Add(428, typeof(Logic.ProtocolModels.HeroMailEventDataPromoBuffAppliedProtocolModel));
	protoTypeTable.Add(431, typeof(Logic.ProtocolModels.PartialM3DataProtocolModel));
	protoTypeTable.Add(430, typeof(Logic.ProtocolModels.HeroMailFightDataProtocolModel));
	protoTypeTable.Add(417, typeof(Logic.ProtocolModels.GroupMembershipSwapLeaderRequestProtocolModel));
	protoTypeTable.Add(416, typeof(Logic.ProtocolModels.HeroMailEventDataEventTitlePromotedProtocolModel));
	protoTypeTable.Add(419, typeof(Logic.ProtocolModels.DungeonChestProtocolModel));
	protoTypeTable.Add(418, typeof(Logic.ProtocolModels.HeroCollectionsGameFieldResponseProtocolModel));
	protoTypeTable.Add(421, typeof(Logic.ProtocolModels.GetMapRequestProtocolModel));
	protoTypeTable.Add(420, typeof(Logic.ProtocolModels.SysMobileReceiptResultProtocolModel));
	protoTypeTable.Add(423, typeof(Logic.ProtocolModels.ClubBuffItemRequestProtocolModel));
	protoTypeTable.Add(422, typeof(Logic.ProtocolModels.HeroMailNewsProtocolModel));
	protoTypeTable.Add(478, typeof(Logic.ProtocolModels.ChatHistoryRequestProtocolModel));
	protoTypeTable.Add(479, typeof(Logic.ProtocolModels.PartialGroupWarBattleUpdTimeoutsProtocolModel));
	protoTypeTable.Add(476, typeof(Logic.ProtocolModels.HeroCollectionsGameLookRequestProtocolModel));
	protoTypeTable.Add(477, typeof(Logic.ProtocolModels.InventoryRollRequestProtocolModel));
	protoTypeTable.Add(474, typeof(Logic.ProtocolModels.UpdateHeroFreeAccountResponseProtocolModel));
	protoTypeTable.Add(475, typeof(Logic.ProtocolModels.BattleConditionsTacticResponseProtocolModel));
	protoTypeTable.Add(472, typeof(Logic.ProtocolModels.HeroShieldInfoProtocolModel));
	protoTypeTable.Add(473, typeof(Logic.ProtocolModels.CarUpgradeRequestProtocolModel));
	protoTypeTable.Add(470, typeof(Logic.ProtocolModels.EventTitleProtocolModel));
	protoTypeTable.Add(471, typeof(Logic.ProtocolModels.CharSpiritInfoResponseProtocolModel));
	protoTypeTable.Add(468, typeof(Logic.ProtocolModels.ClubItemProtocolModel));
	protoTypeTable.Add(469, typeof(Logic.ProtocolModels.ChatLeaveRoomRequestProtocolModel));
	protoTypeTable.Add(466, typeof(Logic.ProtocolModels.HeroInfoProtocolModel));
	protoTypeTable.Add(467, typeof(Logic.ProtocolModels.BattleNpcResponseProtocolModel));
	protoTypeTable.Add(464, typeof(Logic.ProtocolModels.SpecialOfferFlagsRequestProtocolModel));
	protoTypeTable.Add(465, typeof(Logic.ProtocolModels.GroupSetMyRankRequestProtocolModel));
	protoTypeTable.Add(463, typeof(Logic.ProtocolModels.GroupClubUnlockRequestProtocolModel));
	protoTypeTable.Add(462, typeof(Logic.ProtocolModels.GetGroupEmblemRequestProtocolModel));
	protoTypeTable.Add(461, typeof(Logic.ProtocolModels.ChatComplainRequestProtocolModel));
	protoTypeTable.Add(460, typeof(Logic.ProtocolModels.SpecialOfferCounterListResponseProtocolModel));
	protoTypeTable.Add(459, typeof(Logic.ProtocolModels.UpdateHeroEquipRequestProtocolModel));
	protoTypeTable.Add(458, typeof(Logic.ProtocolModels.CarUpgradeProtocolModel));
	protoTypeTable.Add(457, typeof(Logic.ProtocolModels.MailListResponseProtocolModel));
	protoTypeTable.Add(456, typeof(Logic.ProtocolModels.TrainHeroChangeResponseProtocolModel));
	protoTypeTable.Add(455, typeof(Logic.ProtocolModels.GroupSetMyRankResponseProtocolModel));
	protoTypeTable.Add(454, typeof(Logic.ProtocolModels.ChatGetHistoryResponseProtocolModel));
	protoTypeTable.Add(453, typeof(Logic.ProtocolModels.InventoryBuySlotResponseProtocolModel));
	protoTypeTable.Add(452, typeof(Logic.ProtocolModels.GroupMembershipListNewRequestProtocolModel));
	protoTypeTable.Add(451, typeof(Logic.ProtocolModels.HeroMailEventDataPresentDonatedProtocolModel));
	protoTypeTable.Add(450, typeof(Logic.ProtocolModels.GroupJoinRequestProtocolModel));
	protoTypeTable.Add(449, typeof(Logic.ProtocolModels.WarChatBuySupportProtocolModel));
	protoTypeTable.Add(448, typeof(Logic.ProtocolModels.PetUpgradeProtocolModel));
	protoTypeTable.Add(508, typeof(Logic.ProtocolModels.MechUnitProtocolModel));
	protoTypeTable.Add(509, typeof(Logic.ProtocolModels.HeroMailEventDataNpcBattleProtocolModel));
	protoTypeTable.Add(510, typeof(Logic.ProtocolModels.HeroMailEventDataConcertProtocolModel));
	protoTypeTable.Add(511, typeof(Logic.ProtocolModels.HeroMailEventDataWorkFinishedProtocolModel));
	protoTypeTable.Add(504, typeof(Logic.ProtocolModels.Match3MainProtocolModel));
	protoTypeTable.Add(505, typeof(Logic.ProtocolModels.ClubDonateVipRequestProtocolModel));
	protoTypeTable.Add(506, typeof(Logic.ProtocolModels.ItemGetUpgradeInfoRequestProtocolModel));
	protoTypeTable.Add(507, typeof(Logic.ProtocolModels.CreatePlayerRequestProtocolModel));
	protoTypeTable.Add(500, typeof(Logic.ProtocolModels.HeroMailEventDataConfirmInviteProtocolModel));
	protoTypeTable.Add(501, typeof(Logic.ProtocolModels.SysMobGeniePaymentRequestProtocolModel));
	protoTypeTable.Add(502, typeof(Logic.ProtocolModels.InventoryListResponseProtocolModel));
	protoTypeTable.Add(503, typeof(Logic.ProtocolModels.NoteRemoveFriendResponseProtocolModel));
	protoTypeTable.Add(496, typeof(Logic.ProtocolModels.PromoEventRatingRangeRankRewardsProtocolModel));
	protoTypeTable.Add(497, typeof(Logic.ProtocolModels.BattleFindHeroProtocolModel));
	protoTypeTable.Add(498, typeof(Logic.ProtocolModels.ClubBuffItemResponseProtocolModel));
	protoTypeTable.Add(499, typeof(Logic.ProtocolModels.UpdateHeroBonusFightResponseProtocolModel));
	protoTypeTable.Add(493, typeof(Logic.ProtocolModels.PartialEventRatingBonusProtocolModel));
	protoTypeTable.Add(492, typeof(Logic.ProtocolModels.Match3ConfigProtocolModel));
	protoTypeTable.Add(495, typeof(Logic.ProtocolModels.GroupMembershipApproveJoinResponseProtocolModel));
	protoTypeTable.Add(494, typeof(Logic.ProtocolModels.ToteJackpotResultProtocolModel));
	protoTypeTable.Add(489, typeof(Logic.ProtocolModels.StudioItemUpgradeProtocolModel));
	protoTypeTable.Add(488, typeof(Logic.ProtocolModels.PromoEventBuyItemRequestProtocolModel));
	protoTypeTable.Add(491, typeof(Logic.ProtocolModels.CreateRandomPlayerRequestProtocolModel));
	protoTypeTable.Add(490, typeof(Logic.ProtocolModels.PromoMiniEventProtocolModel));
	protoTypeTable.Add(485, typeof(Logic.ProtocolModels.GetHeroClassesCountsResponseProtocolModel));
	protoTypeTable.Add(484, typeof(Logic.ProtocolModels.GroupTitleProtocolModel));
	protoTypeTable.Add(487, typeof(Logic.ProtocolModels.PartialHeroRateProtocolModel));
	protoTypeTable.Add(486, typeof(Logic.ProtocolModels.ChatRemoveMessagesResponseProtocolModel));
	protoTypeTable.Add(481, typeof(Logic.ProtocolModels.PartialGroupWarBattleProtocolModel));
	protoTypeTable.Add(480, typeof(Logic.ProtocolModels.GroupMembershipGetRequestProtocolModel));
	protoTypeTable.Add(483, typeof(Logic.ProtocolModels.HeroBattleNoteProtocolModel));
	protoTypeTable.Add(482, typeof(Logic.ProtocolModels.GroupClubStartRequestProtocolModel));
	protoTypeTable.Add(550, typeof(Logic.ProtocolModels.MechActionListProtocolModel));
	protoTypeTable.Add(551, typeof(Logic.ProtocolModels.PvpBuySpawnBonusResponseProtocolModel));
	protoTypeTable.Add(548, typeof(Logic.ProtocolModels.GroupMembershipAddJoinFailResponseProtocolModel));
	protoTypeTable.Add(549, typeof(Logic.ProtocolModels.WarChatFinishProtocolModel));
	protoTypeTable.Add(546, typeof(Logic.ProtocolModels.EventRegionSelectProtocolModel));
	protoTypeTable.Add(547, typeof(Logic.ProtocolModels.InventoryRollResponseProtocolModel));
	protoTypeTable.Add(544, typeof(Logic.ProtocolModels.PartialGroupWarCooldownPayProtocolModel));
	protoTypeTable.Add(545, typeof(Logic.ProtocolModels.ClubBuyTicketResponseProtocolModel));
	protoTypeTable.Add(558, typeof(Logic.ProtocolModels.HeroBaseProtocolModel));
	protoTypeTable.Add(559, typeof(Logic.ProtocolModels.PvpRevengeResponseProtocolModel));
	protoTypeTable.Add(556, typeof(Logic.ProtocolModels.PromoEventListRatingsResponseProtocolModel));
	protoTypeTable.Add(557, typeof(Logic.ProtocolModels.WarBuyCoinsRequestProtocolModel));
	protoTypeTable.Add(554, typeof(Logic.ProtocolModels.Match3BonusDataProtocolModel));
	protoTypeTable.Add(555, typeof(Logic.ProtocolModels.ClubGetBuffItemInfoResponseProtocolModel));
	protoTypeTable.Add(552, typeof(Logic.ProtocolModels.GroupMyRankProtocolModel));
	protoTypeTable.Add(553, typeof(Logic.ProtocolModels.ChatComplainResponseProtocolModel));
	protoTypeTable.Add(567, typeof(Logic.ProtocolModels.PartialGroupExtendProtocolModel));
	protoTypeTable.Add(566, typeof(Logic.ProtocolModels.InviteFriendsListProtocolModel));
	protoTypeTable.Add(565, typeof(Logic.ProtocolModels.NoteListNotesRequestProtocolModel));
	protoTypeTable.Add(564, typeof(Logic.ProtocolModels.ChatMessageRequestProtocolModel));
	protoTypeTable.Add(563, typeof(Logic.ProtocolModels.RouletteSpinResponseProtocolModel));
	protoTypeTable.Add(562, typeof(Logic.ProtocolModels.NotifyResponseProtocolModel));
	protoTypeTable.Add(561, typeof(Logic.ProtocolModels.PromoEventListItemsResponseProtocolModel));
	protoTypeTable.Add(560, typeof(Logic.ProtocolModels.ConcertEnqueueResponseProtocolModel));
	protoTypeTable.Add(575, typeof(Logic.ProtocolModels.TextQuestStartRequestProtocolModel));
	protoTypeTable.Add(574, typeof(Logic.ProtocolModels.GroupRemoveRankRequestProtocolModel));
	protoTypeTable.Add(573, typeof(Logic.ProtocolModels.CarBuyRequestProtocolModel));
	protoTypeTable.Add(572, typeof(Logic.ProtocolModels.GroupMembershipListResponseProtocolModel));
	protoTypeTable.Add(571, typeof(Logic.ProtocolModels.ItemUpgradeProtocolModel));
	protoTypeTable.Add(570, typeof(Logic.ProtocolModels.HintDataProtocolModel));
	protoTypeTable.Add(569, typeof(Logic.ProtocolModels.GroupMembershipAddJoinRequestProtocolModel));
	protoTypeTable.Add(568, typeof(Logic.ProtocolModels.PartialGroupWarCooldownResetProtocolModel));
	protoTypeTable.Add(516, typeof(Logic.ProtocolModels.GroupMembershipRevokeJoinResponseProtocolModel));
	protoTypeTable.Add(517, typeof(Logic.ProtocolModels.HeroMailFightDataFightProtocolModel));
	protoTypeTable.Add(518, typeof(Logic.ProtocolModels.BattleStartCowardiceProtocolModel));
	protoTypeTable.Add(519, typeof(Logic.ProtocolModels.BattleStartRequestProtocolModel));
	protoTypeTable.Add(512, typeof(Logic.ProtocolModels.AchievementClaimRewardRequestProtocolModel));
	protoTypeTable.Add(513, typeof(Logic.ProtocolModels.ToteActiveInfoProtocolModel));
	protoTypeTable.Add(514, typeof(Logic.ProtocolModels.GroupExtendResponseProtocolModel));
	protoTypeTable.Add(515, typeof(Logic.ProtocolModels.ItemRepairResponseProtocolModel));
	protoTypeTable.Add(524, typeof(Logic.ProtocolModels.ClubCooldownProtocolModel));
	protoTypeTable.Add(525, typeof(Logic.ProtocolModels.CharSpiritInfoRequestProtocolModel));
	protoTypeTable.Add(526, typeof(Logic.ProtocolModels.BattleFindNPCProtocolModel));
	protoTypeTable.Add(527, typeof(Logic.ProtocolModels.UpdateHeroFeResponseProtocolModel));
	protoTypeTable.Add(520, typeof(Logic.ProtocolModels.BattleNextStepRequestProtocolModel));
	protoTypeTable.Add(521, typeof(Logic.ProtocolModels.BattleQuestListRequestProtocolModel));
	protoTypeTable.Add(522, typeof(Logic.ProtocolModels.TaskQuestProtocolModel));
	protoTypeTable.Add(523, typeof(Logic.ProtocolModels.BattleQuestOpponentProtocolModel));
	protoTypeTable.Add(533, typeof(Logic.ProtocolModels.GroupMembershipListRequestProtocolModel));
	protoTypeTable.Add(532, typeof(Logic.ProtocolModels.HeroMailFightDataRunProtocolModel));
	protoTypeTable.Add(535, typeof(Logic.ProtocolModels.ChatBlackListProtocolModel));
	protoTypeTable.Add(534, typeof(Logic.ProtocolModels.HeroAbilityItemProtocolModel));
	protoTypeTable.Add(529, typeof(Logic.ProtocolModels.GroupInfoProtocolModel));
	protoTypeTable.Add(528, typeof(Logic.ProtocolModels.HeroRouletteProtocolModel));
	protoTypeTable.Add(531, typeof(Logic.ProtocolModels.PartialGroupRevokeProtocolModel));
	protoTypeTable.Add(530, typeof(Logic.ProtocolModels.GroupForumChangeResponseProtocolModel));
	protoTypeTable.Add(541, typeof(Logic.ProtocolModels.ItemDraculaUpResponseProtocolModel));
	protoTypeTable.Add(540, typeof(Logic.ProtocolModels.HeroMailEventDataWarStartProtocolModel));
	protoTypeTable.Add(543, typeof(Logic.ProtocolModels.StudioItemProtocolModel));
	protoTypeTable.Add(542, typeof(Logic.ProtocolModels.NoteAddFriendResponseProtocolModel));
	protoTypeTable.Add(537, typeof(Logic.ProtocolModels.ChatExpireGagTimeResponceProtocolModel));
	protoTypeTable.Add(536, typeof(Logic.ProtocolModels.GetRegistrationQuotaResponseProtocolModel));
	protoTypeTable.Add(539, typeof(Logic.ProtocolModels.PromoEventListBuffsResponseProtocolModel));
	protoTypeTable.Add(538, typeof(Logic.ProtocolModels.ActiveBattleAbilitySlotProtocolModel));
	protoTypeTable.Add(610, typeof(Logic.ProtocolModels.InventoryDropItemResponseProtocolModel));
	protoTypeTable.Add(611, typeof(Logic.ProtocolModels.EventWarCooldownProtocolModel));
	protoTypeTable.Add(608, typeof(Logic.ProtocolModels.InviteRevengeTimeoutProtocolModel));
	protoTypeTable.Add(609, typeof(Logic.ProtocolModels.CharPointPriceRequestProtocolModel));
	protoTypeTable.Add(614, typeof(Logic.ProtocolModels.HeroCollectionsXelemResponseProtocolModel));
	protoTypeTable.Add(615, typeof(Logic.ProtocolModels.MechActionDataProtocolModel));
	protoTypeTable.Add(612, typeof(Logic.ProtocolModels.HeroMailEventDataGroupNewLeaderProtocolModel));
	protoTypeTable.Add(613, typeof(Logic.ProtocolModels.CharPointDataProtocolModel));
	protoTypeTable.Add(618, typeof(Logic.ProtocolModels.CharPointApplyRequestProtocolModel));
	protoTypeTable.Add(619, typeof(Logic.ProtocolModels.InviteFriendResponseProtocolModel));
	protoTypeTable.Add(616, typeof(Logic.ProtocolModels.NotifyShouldDequeRequestProtocolModel));
	protoTypeTable.Add(617, typeof(Logic.ProtocolModels.SpiritProtocolModel));
	protoTypeTable.Add(622, typeof(Logic.ProtocolModels.GroupEmblemDataProtocolModel));
	protoTypeTable.Add(623, typeof(Logic.ProtocolModels.HintAbilityResponseProtocolModel));
	protoTypeTable.Add(620, typeof(Logic.ProtocolModels.ToteSetStakesResponseProtocolModel));
	protoTypeTable.Add(621, typeof(Logic.ProtocolModels.WorkSessionProtocolModel));
	protoTypeTable.Add(627, typeof(Logic.ProtocolModels.UpdateHeroExchangeRequestProtocolModel));
	protoTypeTable.Add(626, typeof(Logic.ProtocolModels.CarElementProtocolModel));
	protoTypeTable.Add(625, typeof(Logic.ProtocolModels.GroupWarMemberProtocolModel));
	protoTypeTable.Add(624, typeof(Logic.ProtocolModels.HintItemsResponseProtocolModel));
	protoTypeTable.Add(631, typeof(Logic.ProtocolModels.ChatHistoryDataProtocolModel));
	protoTypeTable.Add(630, typeof(Logic.ProtocolModels.ShopGraveyardResponseProtocolModel));
	protoTypeTable.Add(629, typeof(Logic.ProtocolModels.ClubTicketRequestProtocolModel));
	protoTypeTable.Add(628, typeof(Logic.ProtocolModels.GroupInfoResponseProtocolModel));
	protoTypeTable.Add(635, typeof(Logic.ProtocolModels.HeroMailEventDataDeleteGroupProtocolModel));
	protoTypeTable.Add(634, typeof(Logic.ProtocolModels.HeroMailProtocolModel));
	protoTypeTable.Add(633, typeof(Logic.ProtocolModels.EventTitleDataProtocolModel));
	protoTypeTable.Add(632, typeof(Logic.ProtocolModels.PresentUpgradeProtocolModel));
	protoTypeTable.Add(639, typeof(Logic.ProtocolModels.ChatGetRoomsListResponseProtocolModel));
	protoTypeTable.Add(638, typeof(Logic.ProtocolModels.HeroMailEventDataMailProtocolModel));
	protoTypeTable.Add(637, typeof(Logic.ProtocolModels.EventWarImmunityProtocolModel));
	protoTypeTable.Add(636, typeof(Logic.ProtocolModels.PartialPromoLotteryProtocolModel));
	protoTypeTable.Add(576, typeof(Logic.ProtocolModels.ConcertShortProtocolModel));
	protoTypeTable.Add(577, typeof(Logic.ProtocolModels.GetInvitedListResponseProtocolModel));
	protoTypeTable.Add(578, typeof(Logic.ProtocolModels.GetAbilityResponseProtocolModel));
	protoTypeTable.Add(579, typeof(Logic.ProtocolModels.CreateSocialNetworkPlayerRequestProtocolModel));
	protoTypeTable.Add(580, typeof(Logic.ProtocolModels.ListGPISResponseProtocolModel));
	protoTypeTable.Add(581, typeof(Logic.ProtocolModels.HeroCollectionsGameTurnResponseProtocolModel));
	protoTypeTable.Add(582, typeof(Logic.ProtocolModels.GroupForumCreateTopicRequestProtocolModel));
	protoTypeTable.Add(583, typeof(Logic.ProtocolModels.MechFieldProtocolModel));
	protoTypeTable.Add(584, typeof(Logic.ProtocolModels.SharedMessageRewardProtocolModel));
	protoTypeTable.Add(585, typeof(Logic.ProtocolModels.ConcertTeamDataProtocolModel));
	protoTypeTable.Add(586, typeof(Logic.ProtocolModels.BuffProtocolModel));
	protoTypeTable.Add(587, typeof(Logic.ProtocolModels.MailConcertDataProtocolModel));
	protoTypeTable.Add(588, typeof(Logic.ProtocolModels.ClubItemUpgradeProtocolModel));
	protoTypeTable.Add(589, typeof(Logic.ProtocolModels.ChatHistoryResponseProtocolModel));
	protoTypeTable.Add(590, typeof(Logic.ProtocolModels.ChatGetOnlineUsersResponseProtocolModel));
	protoTypeTable.Add(591, typeof(Logic.ProtocolModels.ToteStaticInfoProtocolModel));
	protoTypeTable.Add(593, typeof(Logic.ProtocolModels.GroupCheckRequestProtocolModel));
	protoTypeTable.Add(592, typeof(Logic.ProtocolModels.BagProtocolModel));
	protoTypeTable.Add(595, typeof(Logic.ProtocolModels.UpdateHeroLevelUpResponseProtocolModel));
	protoTypeTable.Add(594, typeof(Logic.ProtocolModels.MechMatchInfoResponseProtocolModel));
	protoTypeTable.Add(597, typeof(Logic.ProtocolModels.GetTimeForAttackRequestProtocolModel));
	protoTypeTable.Add(596, typeof(Logic.ProtocolModels.GroupEventProtocolModel));
	protoTypeTable.Add(599, typeof(Logic.ProtocolModels.GetFreeTicketResponseProtocolModel));
	protoTypeTable.Add(598, typeof(Logic.ProtocolModels.RatingFindResponseProtocolModel));
	protoTypeTable.Add(601, typeof(Logic.ProtocolModels.ChargeItemProtocolModel));
	protoTypeTable.Add(600, typeof(Logic.ProtocolModels.EventLeaderChangedProtocolModel));
	protoTypeTable.Add(603, typeof(Logic.ProtocolModels.HeroMailEventDataConcertCancelProtocolModel));
	protoTypeTable.Add(602, typeof(Logic.ProtocolModels.ClubUseRequestProtocolModel));
	protoTypeTable.Add(605, typeof(Logic.ProtocolModels.GroupInfoRequestProtocolModel));
	protoTypeTable.Add(604, typeof(Logic.ProtocolModels.GetAbilityRequestProtocolModel));
	protoTypeTable.Add(607, typeof(Logic.ProtocolModels.SpecialOfferClientConditionProtocolModel));
	protoTypeTable.Add(606, typeof(Logic.ProtocolModels.CollectionMiniGameProtocolModel));
	protoTypeTable.Add(687, typeof(Logic.ProtocolModels.QuestItemUpgradeProtocolModel));
	protoTypeTable.Add(686, typeof(Logic.ProtocolModels.PromoEventRatingRankResponseProtocolModel));
	protoTypeTable.Add(685, typeof(Logic.ProtocolModels.Match3BuyResponseProtocolModel));
	protoTypeTable.Add(684, typeof(Logic.ProtocolModels.HeroMailQuestDataProtocolModel));
	protoTypeTable.Add(683, typeof(Logic.ProtocolModels.ItemRepairRequestProtocolModel));
	protoTypeTable.Add(682, typeof(Logic.ProtocolModels.NoteAddFriendRequestProtocolModel));
	protoTypeTable.Add(681, typeof(Logic.ProtocolModels.Match3DataProtocolModel));
	protoTypeTable.Add(680, typeof(Logic.ProtocolModels.InsuranceProtocolModel));
	protoTypeTable.Add(679, typeof(Logic.ProtocolModels.SocialFriendDataProtocolModel));
	protoTypeTable.Add(678, typeof(Logic.ProtocolModels.ChatRemoveMessageSetResponseProtocolModel));
	protoTypeTable.Add(677, typeof(Logic.ProtocolModels.ConcertResultDataProtocolModel));
	protoTypeTable.Add(676, typeof(Logic.ProtocolModels.MechBattleInfoRequestProtocolModel));
	protoTypeTable.Add(675, typeof(Logic.ProtocolModels.ConcertTeamsRequestProtocolModel));
	protoTypeTable.Add(674, typeof(Logic.ProtocolModels.GroupMembershipSwapLeaderResponseProtocolModel));
	protoTypeTable.Add(673, typeof(Logic.ProtocolModels.ChatBanProtocolModel));
	protoTypeTable.Add(672, typeof(Logic.ProtocolModels.ConcertNominationDataProtocolModel));
	protoTypeTable.Add(702, typeof(Logic.ProtocolModels.EquipColorCostProtocolModel));
	protoTypeTable.Add(703, typeof(Logic.ProtocolModels.InventorySelectContentRequestProtocolModel));
	protoTypeTable.Add(700, typeof(Logic.ProtocolModels.GetEquipResponseProtocolModel));
	protoTypeTable.Add(701, typeof(Logic.ProtocolModels.SysMobileReceiptProtocolModel));
	protoTypeTable.Add(698, typeof(Logic.ProtocolModels.PvpRevengeRequestProtocolModel));
	protoTypeTable.Add(699, typeof(Logic.ProtocolModels.ShopGraveyardRequestProtocolModel));
	protoTypeTable.Add(696, typeof(Logic.ProtocolModels.UpdateHeroFbuyRequestProtocolModel));
	protoTypeTable.Add(697, typeof(Logic.ProtocolModels.HeroConversionProtocolModel));
	protoTypeTable.Add(694, typeof(Logic.ProtocolModels.Match3FinishResponseProtocolModel));
	protoTypeTable.Add(695, typeof(Logic.ProtocolModels.WorkStartResponseProtocolModel));
	protoTypeTable.Add(692, typeof(Logic.ProtocolModels.GroupClubUnlockResponseProtocolModel));
	protoTypeTable.Add(693, typeof(Logic.ProtocolModels.PartialPvpStreakRewardProtocolModel));
	protoTypeTable.Add(690, typeof(Logic.ProtocolModels.EventLeaveGroupProtocolModel));
	protoTypeTable.Add(691, typeof(Logic.ProtocolModels.GetShieldInfoRequestProtocolModel));
	protoTypeTable.Add(688, typeof(Logic.ProtocolModels.BattleQuestViewResponseProtocolModel));
	protoTypeTable.Add(689, typeof(Logic.ProtocolModels.GroupCreateRequestProtocolModel));
	protoTypeTable.Add(653, typeof(Logic.ProtocolModels.HeroMailEventDataGroupRankChangeProtocolModel));
	protoTypeTable.Add(652, typeof(Logic.ProtocolModels.EventOtherProtocolModel));
	protoTypeTable.Add(655, typeof(Logic.ProtocolModels.ShopMoneyExchangeRatesRequestProtocolModel));
	protoTypeTable.Add(654, typeof(Logic.ProtocolModels.ClubBuyRequestProtocolModel));
	protoTypeTable.Add(649, typeof(Logic.ProtocolModels.SysMobilePaymentResponseProtocolModel));
	protoTypeTable.Add(648, typeof(Logic.ProtocolModels.UpdateHeroInsuranceResponseProtocolModel));
	protoTypeTable.Add(651, typeof(Logic.ProtocolModels.HeroCollectionProtocolModel));
	protoTypeTable.Add(650, typeof(Logic.ProtocolModels.ChatUserProtocolModel));
	protoTypeTable.Add(645, typeof(Logic.ProtocolModels.ConcertFullProtocolModel));
	protoTypeTable.Add(644, typeof(Logic.ProtocolModels.HeroMailEventDataItemLostProtocolModel));
	protoTypeTable.Add(647, typeof(Logic.ProtocolModels.TrainHeroRollbackRequestProtocolModel));
	protoTypeTable.Add(646, typeof(Logic.ProtocolModels.HeroMailEventDataVipDonatedProtocolModel));
	protoTypeTable.Add(641, typeof(Logic.ProtocolModels.TrainHeroChangeRequestProtocolModel));
	protoTypeTable.Add(640, typeof(Logic.ProtocolModels.GroupRankProtocolModel));
	protoTypeTable.Add(643, typeof(Logic.ProtocolModels.PartialGroupWarAttackProtocolModel));
	protoTypeTable.Add(642, typeof(Logic.ProtocolModels.MechMatchTeamProtocolModel));
	protoTypeTable.Add(668, typeof(Logic.ProtocolModels.RegionMapDataProtocolModel));
	protoTypeTable.Add(669, typeof(Logic.ProtocolModels.MailSendRequestProtocolModel));
	protoTypeTable.Add(670, typeof(Logic.ProtocolModels.ShopSellRequestProtocolModel));
	protoTypeTable.Add(671, typeof(Logic.ProtocolModels.WarInfoRequestProtocolModel));
	protoTypeTable.Add(664, typeof(Logic.ProtocolModels.GetLastInviteDataResponseProtocolModel));
	protoTypeTable.Add(665, typeof(Logic.ProtocolModels.CreateHeroPlayerResponseProtocolModel));
	protoTypeTable.Add(666, typeof(Logic.ProtocolModels.ItemGetUpgradeInfoResponseProtocolModel));
	protoTypeTable.Add(667, typeof(Logic.ProtocolModels.TaskQuestCancelResponseProtocolModel));
	protoTypeTable.Add(660, typeof(Logic.ProtocolModels.MechsInfoProtocolModel));
	protoTypeTable.Add(661, typeof(Logic.ProtocolModels.GroupClubListResponseProtocolModel));
	protoTypeTable.Add(662, typeof(Logic.ProtocolModels.ConcertUpdateRequestProtocolModel));
	protoTypeTable.Add(663, typeof(Logic.ProtocolModels.RouletteSpinRequestProtocolModel));
	protoTypeTable.Add(656, typeof(Logic.ProtocolModels.HeroMailEventDataGroupTitleChangeProtocolModel));
	protoTypeTable.Add(657, typeof(Logic.ProtocolModels.PartialRatingEventStatsProtocolModel));
	protoTypeTable.Add(658, typeof(Logic.ProtocolModels.PartialCarFactoryResourceProtocolModel));
	protoTypeTable.Add(659, typeof(Logic.ProtocolModels.ClubBuyStimulatorResponseProtocolModel));
	protoTypeTable.Add(747, typeof(Logic.ProtocolModels.SpecialOfferFlagsListResponseProtocolModel));
	protoTypeTable.Add(746, typeof(Logic.ProtocolModels.GroupEventOtherProtocolModel));
	protoTypeTable.Add(745, typeof(Logic.ProtocolModels.ConcertUpdateResponseProtocolModel));
	protoTypeTable.Add(744, typeof(Logic.ProtocolModels.TaskQuestCancelRequestProtocolModel));
	protoTypeTable.Add(751, typeof(Logic.ProtocolModels.BattleQuestViewRequestProtocolModel));
	protoTypeTable.Add(750, typeof(Logic.ProtocolModels.InventoryDropItemRequestProtocolModel));
	protoTypeTable.Add(749, typeof(Logic.ProtocolModels.ConcertGrandPriDataProtocolModel));
	protoTypeTable.Add(748, typeof(Logic.ProtocolModels.ConcertListRequestProtocolModel));
	protoTypeTable.Add(739, typeof(Logic.ProtocolModels.CharSpiritMakeResponseProtocolModel));
	protoTypeTable.Add(738, typeof(Logic.ProtocolModels.BattleConditionsBuyTotalResponseProtocolModel));
	protoTypeTable.Add(737, typeof(Logic.ProtocolModels.CheatPrintAveragePointsResponseProtocolModel));
	protoTypeTable.Add(736, typeof(Logic.ProtocolModels.PartialConcertDataProtocolModel));
	protoTypeTable.Add(743, typeof(Logic.ProtocolModels.ChatCommandMessageResponseProtocolModel));
	protoTypeTable.Add(742, typeof(Logic.ProtocolModels.BattleDataProtocolModel));
	protoTypeTable.Add(741, typeof(Logic.ProtocolModels.TaskQuestStartRequestProtocolModel));
	protoTypeTable.Add(740, typeof(Logic.ProtocolModels.HeroMailEventDataWarFinishProtocolModel));
	protoTypeTable.Add(762, typeof(Logic.ProtocolModels.PresentProtocolModel));
	protoTypeTable.Add(763, typeof(Logic.ProtocolModels.ConcertUpdateInfoProtocolModel));
	protoTypeTable.Add(760, typeof(Logic.ProtocolModels.WarCooldownPayResponseProtocolModel));
	protoTypeTable.Add(761, typeof(Logic.ProtocolModels.MailCountImportantResponseProtocolModel));
	protoTypeTable.Add(766, typeof(Logic.ProtocolModels.GetMastersResponseProtocolModel));
	protoTypeTable.Add(767, typeof(Logic.ProtocolModels.GroupMembershipApproveJoinFailResponseProtocolModel));
	protoTypeTable.Add(764, typeof(Logic.ProtocolModels.EventGroupCreatedProtocolModel));
	protoTypeTable.Add(765, typeof(Logic.ProtocolModels.BattleQuestViewDataProtocolModel));
	protoTypeTable.Add(754, typeof(Logic.ProtocolModels.WarInfoResponseProtocolModel));
	protoTypeTable.Add(755, typeof(Logic.ProtocolModels.AmuletProtocolModel));
	protoTypeTable.Add(752, typeof(Logic.ProtocolModels.CarProtocolModel));
	protoTypeTable.Add(753, typeof(Logic.ProtocolModels.QuestBaseProtocolModel));
	protoTypeTable.Add(758, typeof(Logic.ProtocolModels.CharSpiritAutoResponseProtocolModel));
	protoTypeTable.Add(759, typeof(Logic.ProtocolModels.HintItemsRequestProtocolModel));
	protoTypeTable.Add(756, typeof(Logic.ProtocolModels.HeroMailEventDataPromoRatingProtocolModel));
	protoTypeTable.Add(757, typeof(Logic.ProtocolModels.TaskQuestFinishResponseProtocolModel));
	protoTypeTable.Add(713, typeof(Logic.ProtocolModels.TaskQuestListResponseProtocolModel));
	protoTypeTable.Add(712, typeof(Logic.ProtocolModels.BattleQuestPrototypeProtocolModel));
	protoTypeTable.Add(715, typeof(Logic.ProtocolModels.TrainHeroLookRequestProtocolModel));
	protoTypeTable.Add(714, typeof(Logic.ProtocolModels.PromoEventDailyRewardResponseProtocolModel));
	protoTypeTable.Add(717, typeof(Logic.ProtocolModels.SpecialOfferCheckEntryProtocolModel));
	protoTypeTable.Add(716, typeof(Logic.ProtocolModels.HeroMailEventDataRegionLostProtocolModel));
	protoTypeTable.Add(719, typeof(Logic.ProtocolModels.BattleHeaderConcertEnemyProtocolModel));
	protoTypeTable.Add(718, typeof(Logic.ProtocolModels.HintMasterAbilityRequestProtocolModel));
	protoTypeTable.Add(705, typeof(Logic.ProtocolModels.HeroCollectionsGameTurnRequestProtocolModel));
	protoTypeTable.Add(704, typeof(Logic.ProtocolModels.StimulatorProtocolModel));
	protoTypeTable.Add(707, typeof(Logic.ProtocolModels.MechMatchInfoRequestProtocolModel));
	protoTypeTable.Add(706, typeof(Logic.ProtocolModels.ClubUseResponseProtocolModel));
	protoTypeTable.Add(709, typeof(Logic.ProtocolModels.UpdateHeroNewsRequestProtocolModel));
	protoTypeTable.Add(708, typeof(Logic.ProtocolModels.HeroMailQuestProtocolModel));
	protoTypeTable.Add(711, typeof(Logic.ProtocolModels.PartialAchievementProtocolModel));
	protoTypeTable.Add(710, typeof(Logic.ProtocolModels.RouletteChatMessageProtocolModel));
	protoTypeTable.Add(728, typeof(Logic.ProtocolModels.PartialHeroChangesProtocolModel));
	protoTypeTable.Add(729, typeof(Logic.ProtocolModels.CharPointPriceProtocolModel));
	protoTypeTable.Add(730, typeof(Logic.ProtocolModels.MechHeroProtocolModel));
	protoTypeTable.Add(731, typeof(Logic.ProtocolModels.ClubListResponseProtocolModel));
	protoTypeTable.Add(732, typeof(Logic.ProtocolModels.PromoEventBuyFightBonusResponseProtocolModel));
	protoTypeTable.Add(733, typeof(Logic.ProtocolModels.PandoraBoxProtocolModel));
	protoTypeTable.Add(734, typeof(Logic.ProtocolModels.HeroMailEventsProtocolModel));
	protoTypeTable.Add(735, typeof(Logic.ProtocolModels.InventoryMoveExItemResponseProtocolModel));
	protoTypeTable.Add(720, typeof(Logic.ProtocolModels.GroupCreateResponseProtocolModel));
	protoTypeTable.Add(721, typeof(Logic.ProtocolModels.GroupMemberProtocolModel));
	protoTypeTable.Add(722, typeof(Logic.ProtocolModels.LastTimeBestRewardResponseProtocolModel));
	protoTypeTable.Add(723, typeof(Logic.ProtocolModels.GroupWarStatusResponseProtocolModel));
	protoTypeTable.Add(724, typeof(Logic.ProtocolModels.GetHeroTryCountResponseProtocolModel));
	protoTypeTable.Add(725, typeof(Logic.ProtocolModels.GroupCheckResponseProtocolModel));
	protoTypeTable.Add(726, typeof(Logic.ProtocolModels.HeroMailNewsDataProtocolModel));
	protoTypeTable.Add(727, typeof(Logic.ProtocolModels.HeroMailEventDataRegionFighterProtocolModel));
	protoTypeTable.Add(821, typeof(Logic.ProtocolModels.GroupListEventsResponseProtocolModel));
	protoTypeTable.Add(820, typeof(Logic.ProtocolModels.GetInsuranceResponseProtocolModel));
	protoTypeTable.Add(823, typeof(Logic.ProtocolModels.GroupAttackRegionRequestProtocolModel));
	protoTypeTable.Add(822, typeof(Logic.ProtocolModels.BattleQuestBetResponseProtocolModel));
	protoTypeTable.Add(817, typeof(Logic.ProtocolModels.PartialGroupChangeProtocolModel));
	protoTypeTable.Add(816, typeof(Logic.ProtocolModels.ToteActiveResponseProtocolModel));
	protoTypeTable.Add(819, typeof(Logic.ProtocolModels.MechMatchEnqueueRequestProtocolModel));
	protoTypeTable.Add(818, typeof(Logic.ProtocolModels.HeroNoteFriendProtocolModel));
	protoTypeTable.Add(829, typeof(Logic.ProtocolModels.UpgradeCostProtocolModel));
	protoTypeTable.Add(828, typeof(Logic.ProtocolModels.SuperprizeChatMessageProtocolModel));
	protoTypeTable.Add(831, typeof(Logic.ProtocolModels.PartialGroupNewMessageProtocolModel));
	protoTypeTable.Add(830, typeof(Logic.ProtocolModels.HeroCollectionsUnlockRequestProtocolModel));
	protoTypeTable.Add(825, typeof(Logic.ProtocolModels.MechBattleTurnSnapshotProtocolModel));
	protoTypeTable.Add(824, typeof(Logic.ProtocolModels.GetShareRewardRequestProtocolModel));
	protoTypeTable.Add(827, typeof(Logic.ProtocolModels.BattlePriorityRowProtocolModel));
	protoTypeTable.Add(826, typeof(Logic.ProtocolModels.HeroPopOfflineNotificationRequestProtocolModel));
	protoTypeTable.Add(804, typeof(Logic.ProtocolModels.PromoEventRatingRequestProtocolModel));
	protoTypeTable.Add(805, typeof(Logic.ProtocolModels.GroupMemberDataProtocolModel));
	protoTypeTable.Add(806, typeof(Logic.ProtocolModels.InventoryMoveExItemRequestProtocolModel));
	protoTypeTable.Add(807, typeof(Logic.ProtocolModels.PetProtocolModel));
	protoTypeTable.Add(800, typeof(Logic.ProtocolModels.HeroCollectionsCollectResponseProtocolModel));
	protoTypeTable.Add(801, typeof(Logic.ProtocolModels.InventoryBuyBattleSlotResponseProtocolModel));
	protoTypeTable.Add(802, typeof(Logic.ProtocolModels.RatingListResponseProtocolModel));
	protoTypeTable.Add(803, typeof(Logic.ProtocolModels.HeroMailEventDataGiveJackpotProtocolModel));
	protoTypeTable.Add(812, typeof(Logic.ProtocolModels.GroupForumListRequestProtocolModel));
	protoTypeTable.Add(813, typeof(Logic.ProtocolModels.ClubBuyAccountResponseProtocolModel));
	protoTypeTable.Add(814, typeof(Logic.ProtocolModels.TextQuestStartResponseProtocolModel));
	protoTypeTable.Add(815, typeof(Logic.ProtocolModels.WarStartRequestProtocolModel));
	protoTypeTable.Add(808, typeof(Logic.ProtocolModels.GroupClubRewardResponseProtocolModel));
	protoTypeTable.Add(809, typeof(Logic.ProtocolModels.HeroMailEventDataItemWillLostProtocolModel));
	protoTypeTable.Add(810, typeof(Logic.ProtocolModels.CheckPlayerNameResponseProtocolModel));
	protoTypeTable.Add(811, typeof(Logic.ProtocolModels.HintAbilitiesResponseProtocolModel));
	protoTypeTable.Add(791, typeof(Logic.ProtocolModels.PlayerInstallInfoRequestProtocolModel));
	protoTypeTable.Add(790, typeof(Logic.ProtocolModels.DungeonListResponseProtocolModel));
	protoTypeTable.Add(789, typeof(Logic.ProtocolModels.WarImmunityRequestProtocolModel));
	protoTypeTable.Add(788, typeof(Logic.ProtocolModels.InventoryRepackItemResponseProtocolModel));
	protoTypeTable.Add(787, typeof(Logic.ProtocolModels.PromoEventBuffRequestProtocolModel));
	protoTypeTable.Add(786, typeof(Logic.ProtocolModels.CheatEvalRequestProtocolModel));
	protoTypeTable.Add(785, typeof(Logic.ProtocolModels.ConcertDequeueRequestProtocolModel));
	protoTypeTable.Add(784, typeof(Logic.ProtocolModels.HeroCollectionsGameStartResponseProtocolModel));
	protoTypeTable.Add(799, typeof(Logic.ProtocolModels.SpecialOfferCounterResponseProtocolModel));
	protoTypeTable.Add(798, typeof(Logic.ProtocolModels.GroupMembershipRevokeJoinRequestProtocolModel));
	protoTypeTable.Add(797, typeof(Logic.ProtocolModels.BattleQuestStartResponseProtocolModel));
	protoTypeTable.Add(796, typeof(Logic.ProtocolModels.ShopListResponseProtocolModel));
	protoTypeTable.Add(795, typeof(Logic.ProtocolModels.CheatDungeonResponseProtocolModel));
	protoTypeTable.Add(794, typeof(Logic.ProtocolModels.NoteRemoveBlackListRequestProtocolModel));
	protoTypeTable.Add(793, typeof(Logic.ProtocolModels.UpdateHeroMoneyResponseProtocolModel));
	protoTypeTable.Add(792, typeof(Logic.ProtocolModels.MechBattleInfoResponseProtocolModel));
	protoTypeTable.Add(774, typeof(Logic.ProtocolModels.ToteParticipantProtocolModel));
	protoTypeTable.Add(775, typeof(Logic.ProtocolModels.HeroNoteEnemyProtocolModel));
	protoTypeTable.Add(772, typeof(Logic.ProtocolModels.TrainHeroProgramsResponseProtocolModel));
	protoTypeTable.Add(773, typeof(Logic.ProtocolModels.PvpBuyRatingBonusResponseProtocolModel));
	protoTypeTable.Add(770, typeof(Logic.ProtocolModels.TrainHeroApplyResponseProtocolModel));
	protoTypeTable.Add(771, typeof(Logic.ProtocolModels.PromoEventBuffResponseProtocolModel));
	protoTypeTable.Add(768, typeof(Logic.ProtocolModels.TextQuestCancelResponseProtocolModel));
	protoTypeTable.Add(769, typeof(Logic.ProtocolModels.NextAvailableListResponseProtocolModel));
	protoTypeTable.Add(782, typeof(Logic.ProtocolModels.PartialDonateVipProtocolModel));
	protoTypeTable.Add(783, typeof(Logic.ProtocolModels.NoteListBlackListRequestProtocolModel));
	protoTypeTable.Add(780, typeof(Logic.ProtocolModels.MechActionStartDataProtocolModel));
	protoTypeTable.Add(781, typeof(Logic.ProtocolModels.MasterDataProtocolModel));
	protoTypeTable.Add(778, typeof(Logic.ProtocolModels.ChatGetSysUsersResponseProtocolModel));
	protoTypeTable.Add(779, typeof(Logic.ProtocolModels.ShopBuyResponseProtocolModel));
	protoTypeTable.Add(776, typeof(Logic.ProtocolModels.GroupMembershipRemoveMemberResponseProtocolModel));
	protoTypeTable.Add(777, typeof(Logic.ProtocolModels.ConcertGrandPriTeamMemberProtocolModel));
	// 848 is the largest id in the table, so the loop below grows _wasInitialized to 849 entries,
	// covering indices 0 through 848.
	protoTypeTable.Add(848, typeof(Logic.ProtocolModels.ShopSellPriceRequestProtocolModel));
	protoTypeTable.Add(834, typeof(Logic.ProtocolModels.HeroCollectionsGameStartRequestProtocolModel));
	protoTypeTable.Add(835, typeof(Logic.ProtocolModels.RestoreHintsProtocolModel));
	protoTypeTable.Add(832, typeof(Logic.ProtocolModels.SpecialOfferEventProtocolModel));
	protoTypeTable.Add(833, typeof(Logic.ProtocolModels.PartialGroupUpdateInviteRevengeTimeoutProtocolModel));
	protoTypeTable.Add(838, typeof(Logic.ProtocolModels.HeroMailEventDataLevelUpProtocolModel));
	protoTypeTable.Add(839, typeof(Logic.ProtocolModels.MailListRequestProtocolModel));
	protoTypeTable.Add(836, typeof(Logic.ProtocolModels.AmuletUpgradeProtocolModel));
	protoTypeTable.Add(837, typeof(Logic.ProtocolModels.PromoEventRatingRankRequestProtocolModel));
	protoTypeTable.Add(842, typeof(Logic.ProtocolModels.BattleQuestOpponentNPCProtocolModel));
	protoTypeTable.Add(843, typeof(Logic.ProtocolModels.TextQuestFinishResponseProtocolModel));
	protoTypeTable.Add(840, typeof(Logic.ProtocolModels.HeroMailEventDataDeleteMemberProtocolModel));
	protoTypeTable.Add(841, typeof(Logic.ProtocolModels.PromoLotteryDataProtocolModel));
	protoTypeTable.Add(846, typeof(Logic.ProtocolModels.PrizeProtocolModel));
	protoTypeTable.Add(847, typeof(Logic.ProtocolModels.RatingFindRequestProtocolModel));
	protoTypeTable.Add(844, typeof(Logic.ProtocolModels.CarBuyResponseProtocolModel));
	protoTypeTable.Add(845, typeof(Logic.ProtocolModels.GroupAttackRegionResponseProtocolModel));
            // From here on, ids can be resolved to types. The table is not modified after this
            // point.
            _typeTable = protoTypeTable;

            _indexTable = new Dictionary<System.Type, int>();

            // The argument is only a capacity hint: Count is still zero here, and the loop below
            // adds the actual entries.
            _wasInitialized = new List<bool>(_typeTable.Count + 1);

            _cryptoManager = new RijndaelManaged();

            // Builds the reverse index. _indexTable.Add throws if the same type was listed under
            // two ids, so each type may have exactly one id.
            foreach (var item in _typeTable)
            {
                _indexTable.Add(item.Value, item.Key);

                // Pads the flag list with false until the current key is a valid index. Example:
                // key 1 first adds indices 0 and 1, and key 848 later extends the list to 849
                // entries. Index 0 is never an id in the table and stays false.
                while (_wasInitialized.Count <= item.Key)
                {
                    _wasInitialized.Add(false);
                }
            }

            // CBC with PKCS7 padding: ciphertext must be a whole number of 16-byte blocks, and the
            // padding is removed from the decrypted output.
            _cryptoManager.Key = _encryptionKey;
            _cryptoManager.Mode = CipherMode.CBC;
            _cryptoManager.Padding = PaddingMode.PKCS7;
        }

        /// <summary>
        /// Adds the type for modelId to protobuf-net's default model once, with default behaviour
        /// applied so that its ProtoContract and ProtoMember attributes are used. Ids that are
        /// negative, beyond the flag list or already registered are ignored without error.
        /// </summary>
        private static void RegisterModel(int modelId)
        {
            if (modelId >= 0 && modelId < _wasInitialized.Count && !_wasInitialized[modelId])
            {
                // The flag is set before the Add call, so if Add throws, later calls will not
                // retry registration for this id.
                _wasInitialized[modelId] = true;

                RuntimeTypeModel.Default.Add(_typeTable[modelId], true);
            }
        }


        /// <summary>
        /// Converts a type to its table id, returning 0 for types not in the table. 0 is never a
        /// valid id, so it can serve as a "not found" value.
        /// </summary>
        private static int ResolveProtostuffIndexEvent(Type type)
        {
            var modelIndex = getIndexForModel(type);

            return (modelIndex.HasValue ? modelIndex.Value : 0);
        }


        /// <summary>
        /// Exact-type lookup. A subclass of a listed type is not found, and a null type returns
        /// null rather than throwing.
        /// </summary>
        protected static int? getIndexForModel(System.Type modelType)
        {
            int modelIndex;

            if (modelType != null && _indexTable.TryGetValue(modelType, out modelIndex))
            {
                return modelIndex;
            }

            return null;
        }

        /// <summary>
        /// Registers the model's type and then writes the protobuf bytes for instance to
        /// destination. SerializeModel uses it for every outgoing model.
        /// </summary>
        private static void Serialize(int modelId, Stream destination, object instance)
        {
            RegisterModel(modelId);

            Serializer.Serialize(destination, instance);
        }

        /// <summary>
        /// The stream parameter is read from, not written to. Registration happens first, so the
        /// type is in the runtime model before parsing starts.
        /// </summary>
        private static object Deserialize(int modelId, Stream destination, System.Type modelType)
        {
            RegisterModel(modelId);

            return Serializer.Deserialize(modelType, destination);
        }


        /// <summary>
        /// Builds an instance of the type registered under modelIndex. An unknown id returns null.
        /// Null or empty data returns a new instance created through the type's parameterless
        /// constructor. Otherwise the bytes are deserialized, and a null result is also replaced by
        /// a new instance, so a known id never yields null.
        /// </summary>
        public static object ConstructModel(int modelIndex, byte[] data)
        {
            object result = null;

            System.Type modelType = null;

            if (_typeTable.TryGetValue(modelIndex, out modelType))
            {
                // An empty protobuf payload means every field is at its default, so creating the
                // instance directly gives the same result without involving the serializer.
                if (data == null || data.Length == 0)
                {
                    result = System.Activator.CreateInstance(modelType);
                }
                else
                {
                    using (MemoryStream istream = new MemoryStream(data))
                    {
                        try
                        {
                            result = Deserialize(modelIndex, istream, modelType);

                            if (result == null) { result = System.Activator.CreateInstance(modelType); }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a received wrapper into a model, a raw JSON byte array, a list of results or null.
        /// Decryption and decompression overwrite source.data in place while the flags stay set.
        /// Each wrapper should therefore go through this method only once, because a second pass
        /// would try to decode the already-decoded bytes again.
        /// </summary>
        public static object ConstructModel(ModelFactory.MessageWrapper source)
        {

            if (source != null)
            {
                //Decode
                if (source.IsEncoded)
                {
                    // An encrypted wrapper that arrives before InitEncryptionSystem has been
                    // called fails here instead of being read as plaintext.
                    if (_decoder == null)
                    {
                        throw new InvalidOperationException("Encryption system is not initialized");
                    }
                    try
                    {
                        // The whole payload is decrypted in a single final block. With PKCS7, a
                        // length that is not a whole number of blocks, or bad padding, throws.
                        source.data = _decoder.TransformFinalBlock(source.data, 0, source.data.Length);
                        // If the transform cannot be reused after a final block, a fresh decryptor
                        // is created. That way every message starts from the same configured IV.
                        if (!_decoder.CanReuseTransform)
                        {
                            _decoder = _cryptoManager.CreateDecryptor();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Replaces the decryptor after a failed message so that a partly used
                        // transform cannot affect the next message, then rethrows to the caller.
                        _decoder = _cryptoManager.CreateDecryptor();
                        throw ex;
                    }
                }

                //Uncompress
                if (source.IsCompressed && source.data != null && source.data.Length > 0)
                {
                    // Output buffer starts at the compressed size and grows as needed, since
                    // inflated data is usually larger.
                    using (MemoryStream cinstream = new MemoryStream(source.data))
                    using (MemoryStream coutstream = new MemoryStream(source.data.Length))
                    {
                        // Ionic.Zlib GZipStream in Decompress mode expects a gzip header. Raw
                        // deflate or zlib-framed data makes Read throw.
                        using (GZipStream gzip = new GZipStream(cinstream, CompressionMode.Decompress))
                        {
                            // Reads in chunks as large as the compressed input until Read returns
                            // 0. Example: a 100-byte payload that inflates to 250 bytes takes
                            // three reads of at most 100 bytes, then a final read that returns 0.
                            byte[] buffer = new byte[source.data.Length];
                            int bytesRead;
                            while ((bytesRead = gzip.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                coutstream.Write(buffer, 0, bytesRead);
                            }
                            // The inflated bytes replace the payload, so the dispatch below sees
                            // plain protobuf or JSON bytes.
                            source.data = coutstream.ToArray();
                        }
                    }
                }


                // Dispatch order: a positive modelType wins over the JSON flag, and the JSON flag
                // wins over list unpacking. Wrappers made by SerializeModel carry a positive id,
                // while those made by SerializeMessageList carry 0 and no flags, so they reach the
                // list branch.
                if (source.modelType > 0)
                {
                    // An id not found in the table makes this return null, not throw.
                    return ConstructModel(source.modelType, source.data);
                }
                else if (source.IsContentTypeJSON)
                {
                    // JSON content is returned as the byte array itself; any conversion to text is
                    // left to the caller.
                    return source.data;
                }
                else
                {
                    // Each packed entry is a complete wrapper with its own flags, so the recursive
                    // call decrypts and decompresses each one independently. Entries can
                    // themselves be packed lists, which gives nested List<object> results.
                    List<MessageWrapper> list = DeserializeMessageList(source);
                    if (list != null && list.Count > 0)
                    {
                        List<object> resultList = new List<object>();
                        foreach (MessageWrapper item in list)
                        {
                            resultList.Add(ConstructModel(item));
                        }
                        // Entries whose conversion produced null stay in the list as null
                        // elements. GetModel<T> searches this list by type.
                        return resultList;
                    }

                }
            }

            // Reached for a null source, for a list wrapper with no data, and for a list that
            // decoded to zero entries.
            return null;
        }

        /// <summary>
        /// Wraps one model for sending. It looks up the model's id from its exact runtime type,
        /// serializes it, and stores the bytes and the id. Types not in the table and a null model
        /// return null. Flags stay null, so no compression or encryption is applied or flagged
        /// here.
        /// </summary>
        public static MessageWrapper SerializeModel(object model)
        {
            if (model != null)
            {
                var modelIndex = getIndexForModel(model.GetType());
                if (modelIndex.HasValue)
                {
                    MessageWrapper message = new MessageWrapper();
                    // Holds -1 during serialization and gets the real id only after the bytes are
                    // written. An exception from the serializer propagates, so a half-filled
                    // wrapper is never returned.
                    message.modelType = -1;

                    try
                    {
                        using (MemoryStream ostream = new MemoryStream())
                        {
                            Serialize(modelIndex.Value, ostream, model);

                            message.data = ostream.ToArray();
                            message.modelType = modelIndex.Value;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    return message;
                }
            }

            return null;
        }


        /// <summary>
        /// Packs several wrappers into one. For each non-null wrapper it writes the varint byte
        /// length of its protobuf form followed by the bytes. Example: wrappers of 5 and 200 bytes
        /// give 0x05, the 5 bytes, 0xC8 0x01, then the 200 bytes, 208 bytes in all. A null or empty
        /// list returns null, and a list holding only nulls returns a wrapper with empty data.
        /// </summary>
        public static MessageWrapper SerializeMessageList(List<MessageWrapper> messages)
        {
            if (messages != null && messages.Count > 0)
            {
                using (MemoryStream ostream = new MemoryStream())
                {
                    byte[] data;

                    foreach (MessageWrapper message in messages)
                    {
                        if (message != null)
                        {
                            data = message.toByteArray();

                            // The length prefix is what lets DeserializeMessageList find where
                            // each entry ends, since protobuf messages carry no end marker of
                            // their own.
                            WriteUInt32Variant((uint)data.Length, ostream);

                            ostream.Write(data, 0, data.Length);
                        }
                    }

                    // modelType is left at 0 and flags at null. ConstructModel needs exactly this
                    // to take its list-unpacking branch rather than building a single model.
                    return new MessageWrapper() { data = ostream.ToArray() };
                }
            }

            return null;
        }

        /// <summary>
        /// Reverses SerializeMessageList. It repeatedly reads a varint length, checks that many
        /// bytes remain, copies them and parses them as a MessageWrapper through id 1. A wrapper
        /// with null or empty data returns null rather than an empty list.
        /// </summary>
        public static List<MessageWrapper> DeserializeMessageList(MessageWrapper wrapper)
        {
            if (wrapper != null && wrapper.data != null && wrapper.data.Length > 0)
            {
                List<MessageWrapper> result = new List<MessageWrapper>();

                using (MemoryStream istream = new MemoryStream(wrapper.data))
                {
                    // Loops until the stream is used up. Each pass consumes exactly one length
                    // prefix and its entry, so the next pass starts at the next prefix.
                    while (istream.Position < istream.Length)
                    {
                        uint msglength = ReadUInt32Variant(istream);

                        // The remaining byte count is compared as an unsigned 64-bit value, so a
                        // huge decoded length is caught here before the buffer is allocated.
                        // Example: 10 bytes left and a length of 12 throws; a length of 10 is
                        // accepted.
                        if (msglength > (ulong)(istream.Length - istream.Position))
                        {
                            throw new Exception("DeserializeMessageList: incomplete data in stream");
                        }

                        // A zero length gives an empty buffer. ConstructModel then returns a new
                        // MessageWrapper with default fields for that entry.
                        byte[] msgdata = new byte[msglength];

                        istream.Read(msgdata, 0, (int)msglength);

                        // Id 1 is MessageWrapper in the table, so this cast holds. The entry's own
                        // flags stay unprocessed until ConstructModel handles it.
                        result.Add((MessageWrapper)ModelFactory.ConstructModel(1, msgdata));
                    }
                }

                return result;
            }

            return null;
        }


        /// <summary>
        /// Same as the two-argument overload, but leaves the list unchanged.
        /// </summary>
        public static T GetModel<T>(object rawObject)
        {
            return GetModel<T>(rawObject, false);
        }

        /// <summary>
        /// Extracts a T from a ConstructModel result. A value that is already a T is returned as
        /// is. For a List&lt;object&gt;, the first element that is a T is returned, and it is
        /// optionally removed so that a later call finds the next one. Example: for a list holding
        /// a HeroResponseProtocolModel and an ErrorResponseProtocolModel,
        /// GetModel&lt;ErrorResponseProtocolModel&gt; returns the second element. Anything else
        /// returns default(T).
        /// </summary>
        public static T GetModel<T>(object rawObject, bool removeFromList)
        {
            if (rawObject != null)
            {
                if (rawObject is T)
                {
                    return (T)rawObject;
                }
                else if (rawObject is List<object>)
                {
                    List<object> list = rawObject as List<object>;

                    // Only top-level elements are checked; results inside nested lists are not
                    // searched. If no element matches, FirstOrDefault gives null.
                    T result = (T)list.FirstOrDefault(itm=>itm is T);

                    if (result != null)
                    {
                        if (removeFromList)
                        {
                            // List.Remove deletes the first element equal to result. For types
                            // without custom equality that is the same reference just found.
                            list.Remove(result);
                        }
                    }

                    return result;
                }
            }

            return default(T);
        }


        /// <summary>
        /// Writes value as a base-128 varint, low 7 bits first. Every byte is first written with
        /// the continuation bit set, and then the stream steps back one byte and rewrites the last
        /// one without it. The stream must therefore support seeking and must be written at its
        /// current end. Example: 300 gives 0xAC, 0x82, then 0x82 is rewritten as 0x02, so AC 02. A
        /// value of 0 writes a single 0x00.
        /// </summary>
        private static void WriteUInt32Variant(uint value, Stream writer)
        {
            byte num;

            uint num2;

            do
            {
                // Low 7 bits of the remaining value with the high bit forced on. Example: 300 &
                // 0x7F = 0x2C, and OR 0x80 gives 0xAC.
                num = (byte)(value & 0x7f | 0x80);

                writer.WriteByte(num);
                
                // Moves on to the next 7-bit group; the loop ends once no higher bits remain.
                // Example: 300 >> 7 = 2, then 2 >> 7 = 0.
                num2 = value >> 7;

                value = num2;
            }
            while (num2 != 0);

            // Steps back over the last byte, which always has the continuation bit set, so it can
            // be replaced with the terminating form.
            writer.Seek(-1, SeekOrigin.Current);

            // num still holds the last byte written, so masking off 0x80 marks it as the final
            // byte without changing its 7 data bits.
            writer.WriteByte((byte)(num & 0x7f));
        }

        /// <summary>
        /// Reads a base-128 varint, low group first, and stops at the first byte without the high
        /// bit. Despite its name, the stream parameter is only read from. Example: AC 02 gives 0x2C
        /// | (0x02 &lt;&lt; 7) = 44 + 256 = 300. Running out of bytes mid-number throws, and so
        /// does a fifth byte that still has its continuation bit set.
        /// </summary>
        private static uint ReadUInt32Variant(Stream writer)
        {
            // A null stream and a zero-length stream both end in the ArgumentNullException at the
            // bottom.
            if (writer != null && writer.Length > 0)
            {
                var value = 0u;

                var bits = 0;

                int num2;

                do
                {
                    num2 = writer.ReadByte();

                    if (num2 < 0)
                    {
                        throw new Exception("ReadUInt32Variant: incomplete data in stream");
                    }

                    // Each group is shifted into place by 0, 7, 14, 21 or 28 bits. On the fifth
                    // byte only its low 4 bits fit inside 32 bits; the cast to uint keeps the low
                    // 32 bits.
                    value |= (uint)((num2 & 0x7f) << bits);

                    bits += 7;

                    if ((num2 & 0x80) == 0)
                    {
                        break;
                    }

                    // After five bytes, bits reaches 35. Five groups already cover all 32 bits, so
                    // a continuation bit on the fifth byte is rejected as malformed.
                    if (bits == 35)
                    {
                        throw new Exception("ReadUInt32Variant: wrong data in stream");
                    }
                }
                while (true);

                return value;
            }

            throw new ArgumentNullException("writer");
        }

        /// <summary>
        /// Returns how many bytes WriteUInt32Variant would use for num, counting 7-bit groups. For
        /// non-negative input: 0 to 127 take 1 byte, 128 to 16383 take 2, and 300 takes 2.
        /// </summary>
        public static int GetInt32VariantLength(int num)
        {
            var num2 = 0;
            int num3;
            do
            {
                // The do-while counts at least one byte, so 0 gives 1. This matches the single
                // 0x00 that WriteUInt32Variant writes for zero.
                num2++;
                num3 = num >> 7;
                num = num3;
            }
            while (num3 != 0);

            // Example: 300 shifts to 2, then to 0, so the loop runs twice and returns 2.
            return num2;
        }
        #endregion
    }

}
