/*
 * Holds the match-3 configuration received from the server as static state that the rest of the
 * GUI reads through getters. ParseConfig copies scalar settings from the main section, rebuilds
 * the match, color and combo lists, attaches combo text keys, and fills a bonus list indexed by
 * bonus type. It then sets IsConfigInited. Clear drops the lists and resets the flag, but it
 * leaves the scalar values as they are.
 */
using System.Collections.Generic;
using static GameCore;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
    public static class MusBoxConfig
    {
        /// <summary>
        /// The scalar settings keep their values until the next ParseConfig that has a main
        /// section.
        /// </summary>
        static int _furyAmount = 0;
        static bool _furyNeedFull;
        static int _superprizeAmount = 0;
        static int _smallCupChance = 0;
        static int _bigCupChance = 0;
        static int _turnsToBlock;
        static double _hintTimer;
        static int _bonusCupCount;
        static int _bonusCupBigCupChance;

        /// <summary>
        /// The lists are null before the first ParseConfig and after Clear, and each ParseConfig
        /// replaces them with new instances.
        /// </summary>
        static List<MusBoxInfo> _matchInfoVector;
        static List<MusBoxInfo> _comboInfoVector;
        static List<MusBoxInfo> _colorInfoVector;
        static List<MusBoxBonusInfo> _bonusInfoVector;

        /// <summary>
        /// Set to true only at the end of ParseConfig and back to false by Clear.
        /// </summary>
        public static bool IsConfigInited = false;

        /// <summary>
        /// These are 1-based combo levels that get text keys, numbered by their position here. For
        /// example, i=3 gives idx=5, so _comboInfoVector[4] gets "MUSBOX_COMBO_4".
        /// </summary>
        static readonly int[] _combosInfo = { 1, 2, 3, 5, 7, 9 };

        public static int furyAmount
        {
            get { return _furyAmount; }
        }

        public static bool furyNeedFull
        {
            get { return _furyNeedFull; }
        }

        public static int superprizeAmount
        {
            get { return _superprizeAmount; }
        }

        public static int smallCupChance
        {
            get { return _smallCupChance; }
        }

        public static int bigCupChance
        {
            get { return _bigCupChance; }
        }

        public static int turnsToBlock
        {
            get { return _turnsToBlock; }
        }

        public static double hintTimer
        {
            get { return _hintTimer; }
        }

        public static int bonusCupCount
        {
            get { return _bonusCupCount; }
        }

        public static int bonusCupBigCupChance
        {
            get { return _bonusCupBigCupChance; }
        }

        public static List<MusBoxInfo> matchInfoVector
        {
            get { return _matchInfoVector; }
        }

        public static List<MusBoxInfo> comboInfoVector
        {
            get { return _comboInfoVector; }
        }

        public static List<MusBoxInfo> colorInfoVector
        {
            get { return _colorInfoVector; }
        }

        public static List<MusBoxBonusInfo> bonusInfoVector
        {
            get { return _bonusInfoVector; }
        }

        public static void ParseConfig(Match3ConfigProtocolModel response)
        {
            Match3MainProtocolModel main = response.main;
            // When main is missing, the scalar settings keep their previous values, but the lists
            // below are still rebuilt.
            if (main != null)
            {
                _furyAmount = main.furyAmount;
                _furyNeedFull = main.furyNeedFull;

                _superprizeAmount = main.superPrizeAmount;
                _smallCupChance = main.smallCupChance;
                _bigCupChance = main.bigCupChance;
                _turnsToBlock = main.turnsToBlock;
                _hintTimer = main.hintTimer;

                _bonusCupCount = main.bonusCupCount;
                _bonusCupBigCupChance = main.bonusBigCupChance;
            }

            _matchInfoVector = new List<MusBoxInfo>();
            if (response.match != null)
            {
                for (int i = 0; i < response.match.Count; ++i)
                {
                    MusBoxInfo info = new MusBoxInfo();
                    info.parse(response.match[i]);
                    _matchInfoVector.Add(info);
                }
            }

            _colorInfoVector = new List<MusBoxInfo>();
            if (response.color != null)
            {
                for (int i = 0; i < response.color.Count; ++i)
                {
                    MusBoxInfo info = new MusBoxInfo();
                    info.parse(response.color[i]);
                    _colorInfoVector.Add(info);
                }
            }

            _comboInfoVector = new List<MusBoxInfo>();
            if (response.combo != null)
            {
                for (int i = 0; i < response.combo.Count; ++i)
                {
                    MusBoxInfo info = new MusBoxInfo();
                    info.parse(response.combo[i]);
                    _comboInfoVector.Add(info);
                }
            }

            //Load combo text for Levels of Combo 
            for (int i = 0; i < _combosInfo.Length; i++)
            {
                int idx = _combosInfo[i];
                // Levels beyond the list are skipped. With 4 combo entries, only levels 1, 2 and 3
                // get text.
                if (idx - 1 < _comboInfoVector.Count && _comboInfoVector[idx - 1] != null)
                {
                    _comboInfoVector[idx - 1].comboText = "MUSBOX_COMBO_" + (i + 1);
                }
            }

            _bonusInfoVector = new List<MusBoxBonusInfo>();
            // BONUS_COUNT empty entries are created first, so every bonus type has an entry even
            // if the server sends none for it.
            for (int i = 0; i < MusBoxBonusInfo.BONUS_COUNT; ++i)
            {
                _bonusInfoVector.Add(new MusBoxBonusInfo());
            }

            if (response.bonus != null)
            {
                for (int i = 0; i < response.bonus.Count; i++)
                {
                    // Bonus types are 1-based, so type 1 fills index 0. A type outside
                    // 1..BONUS_COUNT indexes outside the list and throws
                    // ArgumentOutOfRangeException.
                    _bonusInfoVector[response.bonus[i].type - 1].parse(response.bonus[i]);
                }
            }

            IsConfigInited = true;
        }

        /// <summary>
        /// Empties and nulls the lists so the getters return null until the next ParseConfig.
        /// </summary>
        public static void Clear()
        {
            IsConfigInited = false;

            if (_matchInfoVector != null)
            {
                _matchInfoVector.Clear();
                _matchInfoVector = null;
            }

            if (_comboInfoVector != null)
            {
                _comboInfoVector.Clear();
                _comboInfoVector = null;
            }

            if (_colorInfoVector != null)
            {
                _colorInfoVector.Clear();
                _colorInfoVector = null;
            }

            if (_bonusInfoVector != null)
            {
                _bonusInfoVector.Clear();
                _bonusInfoVector = null;
            }
        }
    }
}
