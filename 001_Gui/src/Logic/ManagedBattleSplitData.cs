/*
 * One split of a managed battle, bound from short keys: choice id, ability id, and the choice id
 * of a split whose commands it shares. Its own commands are decoded from the Base64 "c" field.
 * When that field is absent, ManagedBattleData links commands from the referenced split after
 * parsing.
 */
using System.Collections.Generic;
using UnityEngine;

using BattleSerializer;
using Common;
using static Config;
using Logic.ProtocolModels;

namespace Logic
{
    public class ManagedBattleSplitData : AbstractData
    {
        [PropertyBinder("cid")]     public int                          choiceId;
        [PropertyBinder("apid")]    public int                          abilityProtoId;
        [PropertyBinder("crcid")]   public int                          commandsRefChoiceId;

                public List<CommandSerializer>                          commands;

        public ManagedBattleSplitData()
        {
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "c" && fieldValue is string)
            {
                // commands is reset before decoding, so an empty or undecodable payload leaves it
                // null, and that null is what makes ManagedBattleData link it to another split.
                commands = null;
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
                bool useCompression = (GameCore.Instance != null) ? GameCore.Instance.ServerConfig.useCompression : false;

                // Compression follows the server config as in ManagedBattleData. If init fails,
                // commands stays null and the field still counts as handled.
                if (input.init(inputData, useCompression, (int)((useCompression) ? LZF.LZFCompressionType.Minimal : LZF.LZFCompressionType.None)))
                {
                    // readCommands fills commands through the ref parameter.
                    BattleSerializer.BattleSerializer.readCommands(ref commands, null, input);
                }
                return true;
            }
            else
                return base._parseElement(fieldName, fieldValue);
        }

    }
}
