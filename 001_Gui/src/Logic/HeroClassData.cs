/*
 * Describes one hero class: its label, its male and female resource ids, its starting stats, and
 * its item and ability ids. The style property maps the label to and from HeroStyle through the
 * two static tables, and the is… flags test the same label strings. name and desc build
 * localization tags from id.
 */
using System.Collections.Generic;
using UnityEngine;
using GameUtils;

namespace Logic
{
    public class HeroClassData : AbstractData
    {
		[PropertyBinder]
        public int		id;
		[PropertyBinder]
		public string	label;
		[PropertyBinder]
		public string	maleResId;
		[PropertyBinder]
		public string	femaleResId;
		[PropertyBinder]
		public int		strength = 0;
		[PropertyBinder]
		public int		dexterity = 0;
		[PropertyBinder]
		public int		vitality = 0;
		[PropertyBinder]
		public int		talent = 0;
		[PropertyBinder]
		public int		itemId;
		[PropertyBinder]
		public int		abilityId;
        [PropertyBinder]
        public int      t;
        [PropertyBinder]
        public int      o;



        private static Dictionary<string, int> ben;




        public HeroClassData()
        {
        }

        /// <summary>
        /// Setting HeroStyle.None, or any unmapped style, stores an empty label.
        /// </summary>
        public HeroStyle style
        {
            get { return getHeroStyleFromLabel(label); }
            set { label = getLabelFromHeroStyle(value); }
        }

        public bool isUrban
        {
            get { return label == "rap"; }
        }
        public bool isClub
        {
            get { return label == "glamour"; }
        }
        public bool isKaraoke
        {
            get { return label == "karaoke"; }
        }
        public bool isRock
        {
            get { return label == "rock"; }
        }

        /// <summary>
        /// Sex 0 selects the male resource; any other value selects the female one.
        /// </summary>
        public string getResID(int sex)
        {
            return sex == 0 ? maleResId : femaleResId;
        }

        public override int getId()
        {
            return id;
        }

        /// <summary>
        /// The id is zero-padded to six digits, so id 7 gives "TBL_HERO_CLASS_000007_NAME". An id
        /// of 0 or less gives an empty string.
        /// </summary>
        public static string getHeroClassTagName(int id)
        {
            return id > 0 ? string.Format("TBL_HERO_CLASS_{0:D6}_NAME", id) : string.Empty;
        }


        /// <summary>
        /// This uses the same padding as the name tag, with a _DESCRIPTION suffix.
        /// </summary>
        public static string getHeroClassTagDesc(int id)
        {
            return id > 0 ? string.Format("TBL_HERO_CLASS_{0:D6}_DESCRIPTION", id) : string.Empty;
        }

        public string name { get { return getHeroClassTagName(id); } }

        public string desc { get { return getHeroClassTagDesc(id); } }

        /// <summary>
        /// Urban is stored as "rap" and Club as "glamour"; the other two styles are stored under
        /// their own names.
        /// </summary>
        public static string getLabelFromHeroStyle(HeroStyle style)
        {
            switch (style)
            {
                case HeroStyle.Karaoke: return "karaoke";
                case HeroStyle.Rock: return "rock";
                case HeroStyle.Urban: return "rap";
                case HeroStyle.Club: return "glamour";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Reverses getLabelFromHeroStyle; an unknown or null label gives HeroStyle.None.
        /// </summary>
        public static HeroStyle getHeroStyleFromLabel(string label)
        {
            switch (label)
            {
                case "karaoke" : return HeroStyle.Karaoke;
                case "rock": return HeroStyle.Rock;
                case "rap": return HeroStyle.Urban;
                case "glamour": return HeroStyle.Club;
            }
            return HeroStyle.None;
        }
    }
}
