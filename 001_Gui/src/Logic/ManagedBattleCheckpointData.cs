/*
 * One checkpoint of a managed battle, bound from the short keys cn, apid and rapid.
 * ManagedBattleData creates these from the "cp" protocol list.
 */
using UnityEngine;

using BattleSerializer;
using Common;
using static Config;
using Logic.ProtocolModels;

namespace Logic
{
    public class ManagedBattleCheckpointData : AbstractData
    {
        [PropertyBinder("cn")]          public int                          commandNum;
        [PropertyBinder("apid")]        public int                          abilityProtoId;
        [PropertyBinder("rapid")]       public int                          realAbilityProtoId;

        public ManagedBattleCheckpointData()
        {
        }

    }
}
