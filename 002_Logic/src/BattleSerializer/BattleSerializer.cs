/*
 * Writes and reads a whole battle record in a fixed field order on an object stream. writeExternal
 * always uses the current layout. readExternal first reads the version and skips fields that the
 * stream's minor version predates, leaving them at their defaults. That version is handed to
 * nested readers such as the prize, units and commands, so they choose their layout the same way.
 * Teams and commands are written as a count followed by their elements.
 */
using System.Collections.Generic;
using BattleSerialiser;

namespace BattleSerializer
{
    /// <summary>
    /// A battle record: the version it was written with, the two teams, the outcome, what kind of
    /// battle it was (group, concert, quest, region), the reward and the commands to replay.
    /// Fields that came with a later minor version are read only from streams of that version.
    /// </summary>
    public class BattleSerializer
    {
        /// <summary>
        /// Constants for the two sides, matching the two slots of teamsName and teamsSubGroup.
        /// </summary>
        public const int TEAM_LEFT = 0;
        public const int TEAM_RIGHT = 1;

        /// <summary>
        /// Replaced in readExternal by the version read from the stream; writeExternal writes it
        /// first.
        /// </summary>
        public VersionKeeper ver = new VersionKeeper();
        public byte winner;
        public short turn;
        public byte isGroup;
        public int arenaId;
        public byte isConcert;
        public int concertId;
        public short concertLevel;
        public int concertPrototypeId;
        public byte isQuest;
        public int questId;
        public int questMoney;
        public int questStars;
        public int questItem;
        public byte questCompleted;
        public byte regionId;
        public byte warCoins;
        public string[] teamsName = new string[2];
        public byte[] teamsSubGroup = new byte[2];
        public PrizeSerializer reward;
        public List<List<UnitSerializer>> teams = new List<List<UnitSerializer>>();
        public List<CommandSerializer> commands = new List<CommandSerializer>();

        /// <summary>
        /// A record counts as valid only with exactly two teams and a command list, which may be
        /// empty.
        /// </summary>
        public bool isValid()
        {
            return teams != null && teams.Count == 2 && commands != null;
        }

        public void writeExternal(ObjectOutput outObj)
        {
            ver.writeExternal(outObj);
            outObj.writeByte(winner);
            outObj.writeShort(turn);
            outObj.writeByte(isGroup);
            outObj.writeInt(arenaId);
            outObj.writeByte(isConcert);
            outObj.writeInt(concertId);
            outObj.writeShort(concertLevel);
            outObj.writeInt(concertPrototypeId);
            outObj.writeByte(isQuest);
            outObj.writeInt(questId);
            outObj.writeInt(questMoney);
            outObj.writeInt(questStars);
            outObj.writeInt(questItem);
            outObj.writeByte(questCompleted);
            outObj.writeByte(regionId);
            outObj.writeByte(warCoins);
            // Exactly two name and subgroup pairs are written, side 0 first.
            for (int i = 0; i < 2; ++i)
            {
                SerializeUtil.writeUTF(teamsName[i], outObj);
                outObj.writeByte(teamsSubGroup[i]);
            }
            // A flag byte of 1 comes before the prize; 0 means there is none.
            outObj.writeByte(reward == null ? 0 : 1);
            if (reward != null)
            {
                reward.writeExternal(outObj);
            }
            // A null team list is written as a count of 0.
            int count = teams == null ? 0 : teams.Count;
            outObj.writeByte(count);
            for (int i = 0; i < count; ++i)
            {
                outObj.writeByte(teams[i].Count);
                foreach (UnitSerializer unit in teams[i])
                {
                    SerializeUtil.writeUnit(unit, outObj);
                }
            }
            writeCommands(commands, outObj);
        }

        public void readExternal(ObjectInput inObj)
        {
            // A fresh version replaces the old one so nothing from an earlier read carries into
            // this one.
            ver = new VersionKeeper();
            ver.readExternal(inObj);
            winner = inObj.readByte();
            turn = inObj.readShort();
            isGroup = inObj.readByte();
            // arenaId sits between isGroup and isConcert, so this check must stay at this point in
            // the order.
            if (ver.minorVersion >= SerializeHelper.MinorVersion_013_ArenaId)
            {
                arenaId = inObj.readInt();
            }
            isConcert = inObj.readByte();
            concertId = inObj.readInt();
            concertLevel = inObj.readShort();
            concertPrototypeId = inObj.readInt();
            isQuest = inObj.readByte();
            questId = inObj.readInt();
            questMoney = inObj.readInt();
            questStars = inObj.readInt();
            questItem = inObj.readInt();
            questCompleted = inObj.readByte();
            if (ver.minorVersion >= SerializeHelper.MinorVersion_016_RegionId)
            {
                regionId = inObj.readByte();
            }
            if (ver.minorVersion >= SerializeHelper.MinorVersion_019_WarCoins)
            {
                warCoins = inObj.readByte();
            }
            if (ver.minorVersion >= SerializeHelper.MinorVersion_020_Localization)
            {
                for (int i = 0; i < 2; ++i)
                {
                    teamsName[i] = SerializeUtil.readUTF(inObj);
                    teamsSubGroup[i] = inObj.readByte();
                }
            }
            // The flag byte is read only for versions that have it, since && stops before readByte
            // otherwise. The prize reads with this battle's version.
            if (ver.minorVersion >= SerializeHelper.MinorVersion_022_BattleReward && inObj.readByte() != 0)
            {
                reward = new PrizeSerializer();
                reward.ver = ver;
                reward.readExternal(inObj);
            }
            // Team and unit counts are single bytes, mirroring writeExternal.
            int count = inObj.readByte();
            teams = new List<List<UnitSerializer>>(count);
            for (int i = 0; i < count; ++i)
            {
                int units = inObj.readByte();
                List<UnitSerializer> team = new List<UnitSerializer>(units);
                for (int j = 0; j < units; ++j)
                {
                    UnitSerializer unit = SerializeUtil.readUnit(inObj, ver);
                    // Units the reader returns as null are left out, so a team can hold fewer
                    // units than its count.
                    if (unit != null)
                    {
                        team.Add(unit);
                    }
                }
                teams.Add(team);
            }
            // commands is replaced with a new list rather than appended to.
            readCommands(ref commands, ver, inObj);
        }

        public static void writeCommands(List<CommandSerializer> commands, ObjectOutput outObj)
        {
            // A null list is written as a count of 0.
            int count = commands == null ? 0 : commands.Count;
            outObj.writeShort((short)count);
            for (int i = 0; i < count; ++i)
            {
                SerializeUtil.writeCmd(commands[i], outObj);
            }
        }

        /// <summary>
        /// Reads a command list; without a version (a split part of a managed battle) the current
        /// layout is read. An unknown command code stops the read, as the stream can't be followed
        /// past it.
        /// </summary>
        public static void readCommands(ref List<CommandSerializer> commands, VersionKeeper ver, ObjectInput inObj)
        {
            if (ver == null)
            {
                ver = new VersionKeeper();
            }
            int count = inObj.readShort();
            // The count sizes the list, but a null command ends the loop. With a count of 5 and a
            // null third command, only the first two are kept and the rest of the stream is left
            // unread.
            commands = new List<CommandSerializer>(count);
            for (int i = 0; i < count; ++i)
            {
                CommandSerializer cmd = SerializeUtil.readCmd(inObj, ver);
                if (cmd == null)
                {
                    break;
                }
                commands.Add(cmd);
            }
        }

        public override string ToString()
        {
            // Summary for logs: version, winner, turn and the sizes of teams and commands, with 0
            // for a null list.
            return "BattleSerializer{" + ver + ", winner: " + winner + ", turn: " + turn + ", teams: " + (teams == null ? 0 : teams.Count) +
                ", commands: " + (commands == null ? 0 : commands.Count) + "}";
        }
    }
}
