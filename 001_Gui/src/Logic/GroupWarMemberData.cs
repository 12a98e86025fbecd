/*
 * Extends HeroLook with a member's war state: results, timestamps compared against
 * GameCore.LogicSession.serverTimeL, revenge history and bonuses. _parseElement takes over the
 * colors element to fill the inherited colors byte array. The coins, inReanimation and canAttack
 * properties read the server clock on each access, so their answers change over time without any
 * field changing. calcRevengePrice and canRevengeTo depend on rvcnt and rvhst having been parsed
 * first.
 */
using static GameCore;
using System;
using System.Collections;

namespace Logic
{
    public class GroupWarMemberData : HeroLook
    {
        /// <summary>
        /// coins starts from this value and subtracts lost.
        /// </summary>
        public const int MAX_COINS = 3;

        /// <summary>
        /// calcRevengePrice adds REVENGE_PRICE_INC to the base once per count in rvcnt; both
        /// constants are even, so the resulting unit is always even.
        /// </summary>
        public const int REVENGE_PRICE_BASE = 80;
        public const int REVENGE_PRICE_INC = 20;

        [PropertyBinder]
        public int elo;
        [PropertyBinder]
        public int loot;
        [PropertyBinder]
        public int lost;
        [PropertyBinder]
        public long atm;//ссылка на атаку
        [PropertyBinder]
        public long dtm;//ссылка на защиту
        [PropertyBinder]
        public long rmtm;//время до выхода в ресаг
        [PropertyBinder]
        public long abtm;//ссылка на атакующую шмотку
        [PropertyBinder]
        public long dbtm;//ссылка на защищающую шмотку
        [PropertyBinder]
        public int rvcnt;//сколько раз атаковали в месть
        [PropertyBinder]
        public long rvtm;//когда последний раз атаковали в месть
        [PropertyBinder]
        public int[] rvhst;//массив последних обидчиков
        [PropertyBinder]
        public int bonus;//сумма бонусов
        [PropertyBinder]
        public int gbonus;//бонус группы
        [PropertyBinder]
        public int hbonus;//бонус персонажа

        [PropertyBinder]
        public int money;
        [PropertyBinder]
        public bool online; //on-off герой группы

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "colors")
            {
                // A null value clears colors; a non-array value leaves the current array in place,
                // because array starts as colors and is written back unchanged.
                byte[] array = null;
                if (fieldValue != null)
                {
                    array = colors;
                    if (fieldValue.GetType().IsArray)
                    {
                        IList list = (IList)fieldValue;

                        // Reuses the existing array when its length matches the incoming list, so
                        // a repeat parse overwrites bytes in place instead of allocating, and
                        // anyone holding that array sees the new values.
                        if (array == null || array.Length != list.Count)
                        {
                            array = new byte[list.Count];
                        }

                        for (int i = 0; i < array.Length; ++i)
                        {
                            // Convert.ToByte throws OverflowException for values outside 0..255,
                            // and the exception leaves this method with colors not yet reassigned.
                            byte channel = Convert.ToByte(list[i]);
                            array[i] = channel;
                        }
                    }
                }
                colors = array;
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }
        //возвращает количество ходок, которые может совершить игрок
        public int coins
        {
            get
            {
                // Example: lost 1 gives 2. Once lost reaches 3 or more the value is forced to 1
                // after rmtm has passed and to 0 before, so the result is never negative and never
                // more than 1 in that case.
                int v = GroupWarMemberData.MAX_COINS - lost;
                if (v <= 0)
                {
                    if (GameCore.LogicSession.serverTimeL > rmtm)
                    {
                        v = 1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                return v;
            }
        }

        //вычисляет стоимость реванша в зависимости от количества участников
        public int calcRevengePrice(int membersCount)
        {
            if (membersCount > 0)
            {
                int unit = REVENGE_PRICE_BASE + rvcnt * REVENGE_PRICE_INC;
                // Example: rvcnt 1 and 3 members give unit 100 and 100 + 2*100/2 = 200; one member
                // pays just unit. Multiplication runs before the integer division and unit is
                // even, so nothing is lost to rounding. Zero or negative counts cost 0.
                return unit + (membersCount - 1) * unit / 2;
            }
            return 0;
        }

        //можно ли мстить герою
        public bool canRevengeTo(int heroId)
        {
            if (rvhst != null)
            {
                // Linear scan of the history; true on the first match, false for a null history or
                // no match.
                foreach (int id in rvhst)
                {
                    if (heroId == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool isReadyForRevenge(long tm)
        {
            // Both rmtm and rvtm must be strictly earlier than tm; a value equal to tm still
            // blocks.
            return rmtm < tm && rvtm < tm;
        }

        public bool inReanimation
        {
            get
            {
                // At rmtm equal to server time this is false, while coins still yields 0 for a
                // member out of coins, since both use strict comparisons in opposite directions.
                return rmtm > GameCore.LogicSession.serverTimeL;
            }
        }

        public bool canAttack
        {
            get
            {
                // Strict comparison: an atm equal to server time still reports false.
                return atm < GameCore.LogicSession.serverTimeL;
            }
        }
    }
}
