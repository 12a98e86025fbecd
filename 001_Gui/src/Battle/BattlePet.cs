/*
 * Pet item for battle, typed ITEM_PET, that adds pet data from an ItemPetSerializer to the base
 * conversion: stat levels, optional custom stats and optional effects. isSummoned starts false,
 * and HeroView's slot filter accepts a pet only while it stays false.
 */
using System.Collections.Generic;
using Logic;

namespace Battle
{
    public class BattlePet : BattleItem
    {
        public bool isSummoned;
        public BattleUnit pet;
        
        public BattlePet(BattleSerializer.ItemSerializer item) : base(item)
        {
            isSummoned = false;
            type = GameEnum.eItems.ITEM_PET;
        }

        public BattleSerializer.ItemPetSerializer petData
        {
            get { return this.itemData as BattleSerializer.ItemPetSerializer; }
        }

        public override Logic.Item makeItem()
        {
            BattleSerializer.ItemPetSerializer serializer = petData;
            // Returns null when itemData is not a pet serializer, before any prototype lookup runs
            // in the base class.
            if (serializer == null)
            {
                return null;
            }

            Pet logicItem = base.makeItem() as Pet;
            if (logicItem == null)
                return null;

            // additional pet parameters
            logicItem.strLvl = petData.strLevel;
            // The three stat levels and three ability levels are always copied, whether or not
            // custom stats exist.
            logicItem.dexLvl = petData.dexLevel;
            logicItem.vitLvl = petData.vitLevel;
            logicItem.abl1 = petData.ability1Level;
            logicItem.abl2 = petData.ability2Level;
            logicItem.abl3 = petData.ability3Level;
            // With custom characteristics, the stored str, dex and vit are copied and the item's
            // parameters are replaced by a set holding only ignoreBody = true.
            if (petData.hasCustomChars())
            {
                logicItem.str = petData.str;
                logicItem.dex = petData.dex;
                logicItem.vit = petData.vit;
                logicItem.parameters = IDataParams.Create
                    .Add("ignoreBody", true);
            }
            if (petData.hasEffects())
            {
                // set up aditional effects information
                logicItem.effects = new List<PetEffect>(petData.effectIds.Length);
                // The three effect arrays are read in parallel up to effectIds.Length, so
                // effectTypes and effectLevels must be at least that long; for example, two ids
                // produce two PetEffect entries with the matching type and level at index 0 and 1.
                for (int ndx = 0; ndx < petData.effectIds.Length; ++ndx)
                {
                    PetEffect effect = new PetEffect();
                    effect.id = petData.effectIds[ndx];
                    effect.type = petData.effectTypes[ndx];
                    effect.lvl = petData.effectLevels[ndx];

                    logicItem.effects.Add(effect);
                }
            }

            return logicItem;
        }
    }
}
