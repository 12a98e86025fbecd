/*
 * Parses the state of a managed battle: start and finish flags, a Base64 battle payload decoded
 * into a BattleSerializer, a list of splits, and a list of checkpoints. After the base parse has
 * filled these through _parseElement, splits without their own commands are linked to the commands
 * of another split. getSplitDataByActionId finds a split by its choice id for that linking and for
 * callers.
 */
using System.Collections.Generic;
using UnityEngine;

using BattleSerializer;
using Common;
using static Config;
using Logic.ProtocolModels;

namespace Logic
{
    public class ManagedBattleData : AbstractData
    {
        [PropertyBinder("is")] public   bool                                isBattleStart;
        [PropertyBinder("if")] public   bool                                isBattleFinished;
        [PropertyBinder("scn")] public  int                                 splitCommandNum;

                 public bool                                                isBattleManaged;
                 public BattleSerializer.BattleSerializer                   battleData;
                 public List<ManagedBattleSplitData>                        splitData;
                 public List<ManagedBattleCheckpointData>                   checkpoints;

        public ManagedBattleData()
        {
        }

        /// <summary>
        /// The base parse must run first, because splitData is only filled while it dispatches
        /// fields to _parseElement. Linking before that would find nothing to link.
        /// </summary>
        protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
        {
            bool parseResult = base._parseData(obj, ignoreTargetInlines, warningUnknown);

            _applySplitCommandReferenses();

            return parseResult;
        }

        /// <summary>
        /// Example: split A has no commands and commandsRefChoiceId 5. It gets the commands list of
        /// the split whose choiceId is 5, as the same list object, and that split's
        /// commandsRefChoiceId is then set to A's choiceId. If no split has choiceId 5, A's
        /// commands stay null.
        /// </summary>
        private void _applySplitCommandReferenses()
        {
            if (splitData == null)
                return;

            foreach (ManagedBattleSplitData spd in splitData)
            {
                if (spd.commands == null)
                {
                    ManagedBattleSplitData ownerData = getSplitDataByActionId(spd.commandsRefChoiceId);
                    if (ownerData != null)
                    {
                        spd.commands = ownerData.commands;
                        ownerData.commandsRefChoiceId = spd.choiceId;
                    }
                }
            }
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            // battleData is cleared first, so an empty, undecodable or invalid payload leaves it
            // null instead of keeping an older battle. Every path returns true, so the field
            // counts as handled even when decoding fails.
            if (fieldName == "d" && fieldValue is string)
            {
                battleData = null;
                string data = (string)fieldValue;
                if (string.IsNullOrEmpty(data))
                {
                    return true;
                }

                byte[] inputData = Base64.Unpack<byte>((string) fieldValue);

                if (inputData == null || inputData.Length == 0)
                {
                    return true;
                }

                ObjectInput input = new ObjectInput();
                // Without a GameCore instance the payload is read as uncompressed; otherwise the
                // server config decides between Minimal LZF and no compression.
                bool useCompression = (GameCore.Instance != null) ? GameCore.Instance.ServerConfig.useCompression : false;

                if (input.init(inputData, useCompression, (int)((useCompression) ? LZF.LZFCompressionType.Minimal : LZF.LZFCompressionType.None)))
                {
                    battleData = new BattleSerializer.BattleSerializer();
                    battleData.readExternal(input);
                    // A payload that reads but fails isValid is discarded.
                    if (!battleData.isValid())
	                {
	                    battleData = null;
	                }
                }
                return true;
            }
            else if (fieldName == "sd" && fieldValue is List<ManagedBattleSplitDataProtocolModel>)
            {
                // A null or empty list leaves splitData unchanged, while a non-empty list replaces
                // it completely.
                List<ManagedBattleSplitDataProtocolModel> splitList = fieldValue as List<ManagedBattleSplitDataProtocolModel>;
                if (splitList != null && splitList.Count > 0)
                {
                    splitData = new List<ManagedBattleSplitData>();
                    foreach (ManagedBattleSplitDataProtocolModel curSplit in splitList)
                    {
                        ManagedBattleSplitData localData = new ManagedBattleSplitData();
                        localData.parse(curSplit);
                        splitData.Add(localData);
                    }
                }
                return true;
            }
            else if (fieldName == "cp" && fieldValue is List<ManagedBattleCheckpointDataProtocolModel>)
            {
                // Works the same way as the split list: an empty list keeps the previous
                // checkpoints, and a non-empty one replaces them.
                List<ManagedBattleCheckpointDataProtocolModel> checkpointsList = fieldValue as List<ManagedBattleCheckpointDataProtocolModel>;
                if (checkpointsList != null && checkpointsList.Count > 0)
                {
                    checkpoints = new List<ManagedBattleCheckpointData>();
                    foreach (ManagedBattleCheckpointDataProtocolModel curCheckpoint in checkpointsList)
                    {
                        ManagedBattleCheckpointData localData = new ManagedBattleCheckpointData();
                        localData.parse(curCheckpoint);
                        checkpoints.Add(localData);
                    }
                }
                return true;
            }
            else
                return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Linear search that returns the first split with a matching choiceId, or null when there
        /// is no match or no split list.
        /// </summary>
        public ManagedBattleSplitData getSplitDataByActionId(int actionId)
        {
            if (splitData == null)
                return null;

            foreach (ManagedBattleSplitData item in splitData)
            {
                if (item.choiceId == actionId)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
