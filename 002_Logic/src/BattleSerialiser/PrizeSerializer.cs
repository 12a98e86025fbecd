/*
 * Encodes a reward bundle (int counters, an event-currency type, item id/count pairs, an element
 * id, and lists of resources and cars) into an ObjectOutput and reads it back from an ObjectInput.
 * writeExternal first calls fillFlags, which sets one bit in dataMask for each non-zero counter or
 * non-empty collection, then writes the mask followed by only those values. readExternal reads the
 * mask and uses checkFlag to decide which values follow. The write and read sequences must name
 * fields in the same order, and that order is not the order of the bit numbers. ver must be set
 * before reading.
 */
using System;
using BattleSerialiser;
using System.Collections.Generic;


namespace BattleSerialiser
{
    public class PrizeSerializer
    {
#region FLAGS_EVENT_CURRENCY
        /// <summary>
        /// Values stored in eventCurrencyType; readExternal falls back to DUNGEON when the stream
        /// version has no type field.
        /// </summary>
        public const int EVENT_CURRENCY_DUNGEON = 1;
        public const int EVENT_CURRENCY_PVP     = 2;
#endregion

#region FLAGS_PRIZE
        /// <summary>
        /// The prize constants are bit positions in dataMask, not masks: MONEY = 3 is stored as 1
        /// &lt;&lt; 3 = 8. fillFlags never sets NONE (bit 0), and the highest position, CARS = 23,
        /// keeps the mask inside a 32-bit int.
        /// </summary>
        public const int NONE                   = 0;
        public const int EXP                    = 1;
        public const int FAME                   = 2;
        public const int MONEY                  = 3;
        public const int STARS                  = 4;
        public const int SPIRIT                 = 5;
        public const int STEM_CELLS             = 6;

        public const int AD_SCORES1             = 7;
        public const int AD_SCORES2             = 8;
        public const int AD_SCORES3             = 9;
        public const int INFLUENCE              = 10;
        public const int WAR_COINS              = 11;
        public const int ATOMIC_COINS           = 12;
        public const int PROMO_RATING           = 13;
        public const int EVENT_CURRENCY         = 14;
        /// <summary>
        /// REALS is bit 15 but is written fifth, straight after stars; stream order follows
        /// writeExternal and readExternal, not these numbers.
        /// </summary>
        public const int REALS                  = 15;
        public const int MECH_COINS             = 16;
        public const int MECH_REWARD_COINS      = 17;

        public const int ITEMS                  = 20;
        public const int ELEMENT                = 21;
        public const int RESOURCES              = 22;
        public const int CARS                   = 23;
#endregion //FLAGS_PRIZE

#region INDEXES

        /// <summary>
        /// Positions inside each two-element entry of items; the id is written before the count.
        /// </summary>
        public const int INDEX_ID               = 0;
        public const int INDEX_COUNT            = 1;

        #endregion

        /// <summary>
        /// Stream version used while reading: it decides whether an event-currency type int is
        /// present, and it is copied into every car and resource that readExternal creates. Writing
        /// does not consult it.
        /// </summary>
        public BattleSerializer.VersionKeeper ver;

        /// <summary>
        /// Set from the fields on each write, and from the stream on each read.
        /// </summary>
        int dataMask = 0;

        /// <summary>
        /// A counter of 0 means absent: it sets no bit and writes nothing, so a zero value and a
        /// missing value read back the same.
        /// </summary>
        public int exp          = 0;
        public int fame         = 0;
        public int money        = 0;
        public int stars        = 0;
        public int reals        = 0;
        public int adScores1    = 0;
        public int adScores2    = 0;
        public int adScores3    = 0;
        public int spirit       = 0;
        public int stemCells    = 0;
        public int influence    = 0;
        public int warCoins     = 0;
        public int atomicCoins  = 0;
        public int promoRating  = 0;
        public int mechCoins    = 0;
        public int mechRewardCoins = 0;
        public int eventCurrency = 0;
        /// <summary>
        /// Travels only together with eventCurrency; when eventCurrency is 0 the type is neither
        /// written nor read.
        /// </summary>
        public int eventCurrencyType = 0;

        /// <summary>
        /// Each entry is a pair indexed by INDEX_ID and INDEX_COUNT. An empty array sets no bit, so
        /// on a fresh instance it reads back as null.
        /// </summary>
        public int[][] items;

        public int   elementId  = 0;

        /// <summary>
        /// Null and empty lists both count as absent; the count is written as one byte and each car
        /// then writes its own body.
        /// </summary>
        public List<CarSerializer> cars;

        public List<ResourceSerializer> resources;

        public PrizeSerializer()
        {

        }

        /// <summary>
        /// Builds dataMask from the current fields. Example: exp = 5, money = 10, everything else
        /// zero or empty gives (1 &lt;&lt; 1) | (1 &lt;&lt; 3) = 2 + 8 = 10.
        /// </summary>
        private void fillFlags()
        {
            // The mask is reset first so that bits from an earlier write or read do not survive
            // for fields that are now zero.
            dataMask = 0;
            if(exp != 0){
                dataMask |= 1 << EXP;
            }

            if(fame != 0){
                dataMask |= 1 << FAME;
            }

            if(money != 0){
                dataMask |= 1 << MONEY;
            }

            if(stars != 0){
                dataMask |= 1 << STARS;
            }

            if(reals != 0){
                dataMask |= 1 << REALS;
            }

            if(adScores1 != 0){
                dataMask |= 1 << AD_SCORES1;
            }

            if(adScores2 != 0){
                dataMask |= 1 << AD_SCORES2;
            }

            if(adScores3 != 0){
                dataMask |= 1 << AD_SCORES3;
            }

            if(spirit != 0){
                dataMask |= 1 << SPIRIT;
            }

            if(stemCells != 0){
                dataMask |= 1 << STEM_CELLS;
            }

            if(influence != 0){
                dataMask |= 1 << INFLUENCE;
            }

            if(warCoins != 0){
                dataMask |= 1 << WAR_COINS;
            }

            if (mechCoins != 0)
            {
                dataMask |= 1 << MECH_COINS;
            }

            if (mechRewardCoins != 0)
            {
                dataMask |= 1 << MECH_REWARD_COINS;
            }

            if(atomicCoins != 0){
                dataMask |= 1 << ATOMIC_COINS;
            }

            if (promoRating != 0) {
                dataMask |= 1 << PROMO_RATING;
            }

            if (eventCurrency != 0) {
                dataMask |= 1 << EVENT_CURRENCY;
            }

            // A collection counts as present only when it is non-null and non-empty, matching the
            // guards in writeExternal.
            if(items != null && items.Length > 0){
                dataMask |= 1 << ITEMS;
            }

            if(elementId != 0){
                dataMask |= 1 << ELEMENT;
            }

            if (cars != null && cars.Count > 0) {
                dataMask |= 1 << CARS;
            }

            if (resources != null && resources.Count > 0) {
                dataMask |= 1 << RESOURCES;
            }
        }

        /// <summary>
        /// Stream layout: mask, then the scalars in this fixed order (mech coins after promo
        /// rating), then items, element, resources and cars, as readExternal reads them.
        /// </summary>
        public virtual void writeExternal(BattleSerializer.ObjectOutput outObj)
        {
            // Must run before the mask is written so the mask describes exactly the values that
            // follow; for the example in fillFlags the stream holds the ints 10, 5, 10: the mask,
            // then exp, then money.
            fillFlags();

            outObj.writeInt(dataMask);

            // Each guard repeats the test in fillFlags; a value written without its bit, or a bit
            // set without its value, would shift every later read.
            if (exp != 0) {
                outObj.writeInt(exp);
            }

            if (fame != 0) {
                outObj.writeInt(fame);
            }

            if (money != 0) {
                outObj.writeInt(money);
            }

            if (stars != 0) {
                outObj.writeInt(stars);
            }

            if (reals != 0) {
                outObj.writeInt(reals);
            }

            if (adScores1 != 0) {
                outObj.writeInt(adScores1);
            }

            if (adScores2 != 0) {
                outObj.writeInt(adScores2);
            }

            if (adScores3 != 0) {
                outObj.writeInt(adScores3);
            }

            if (spirit != 0) {
                outObj.writeInt(spirit);
            }

            if (stemCells != 0) {
                outObj.writeInt(stemCells);
            }

            if (influence != 0) {
                outObj.writeInt(influence);
            }

            if (warCoins != 0) {
                outObj.writeInt(warCoins);
            }

            if (atomicCoins != 0) {
                outObj.writeInt(atomicCoins);
            }

            if (promoRating != 0) {
                outObj.writeInt(promoRating);
            }

            if (mechCoins != 0) {
                outObj.writeInt(mechCoins);
            }

            if (mechRewardCoins != 0) {
                outObj.writeInt(mechRewardCoins);
            }

            // The type int always follows the amount here, so a reader consumes it only when its
            // ver is at or above MinorVersion_030_EventCurrency.
            if (eventCurrency != 0) {
                outObj.writeInt(eventCurrency);
                outObj.writeInt(eventCurrencyType);
            }


            if(items != null && items.Length > 0){
                // The entry count goes out as a single byte, then the id and the count of each
                // entry as two ints.
                outObj.writeByte(items.Length);
                for(int i=0; i<items.Length; ++i){
                    outObj.writeInt(items[i][INDEX_ID]);
                    outObj.writeInt(items[i][INDEX_COUNT]);
                }
            }

            if(elementId != 0){
                outObj.writeInt(elementId);
            }

            if (resources != null && resources.Count > 0) {
                outObj.writeByte(resources.Count);
                foreach (ResourceSerializer res in resources) {
                    // Each resource adds three ints after the one-byte count; see
                    // ResourceSerializer.
                    res.writeExternal(outObj);
                }
            }

            if (cars != null && cars.Count > 0) {
                outObj.writeByte(cars.Count);
                foreach (CarSerializer car in cars) {
                    car.writeExternal(outObj);
                }
            }
        }

        public virtual void readExternal(BattleSerializer.ObjectInput inObj)
        {
            // Only fields whose bit is set are assigned. The others keep whatever they held
            // before, so reading into a reused instance leaves its earlier values in place.
            dataMask = inObj.readInt();

            if (checkFlag(EXP)) {
                exp = inObj.readInt();
            }

            if (checkFlag(FAME)) {
                fame = inObj.readInt();
            }

            if (checkFlag(MONEY)) {
                money = inObj.readInt();
            }

            if (checkFlag(STARS)) {
                stars = inObj.readInt();
            }

            if (checkFlag(REALS)) {
                reals = inObj.readInt();
            }

            if (checkFlag(AD_SCORES1)) {
                adScores1 = inObj.readInt();
            }

            if (checkFlag(AD_SCORES2)) {
                adScores2 = inObj.readInt();
            }

            if (checkFlag(AD_SCORES3)) {
                adScores3 = inObj.readInt();
            }

            if (checkFlag(SPIRIT)) {
                spirit = inObj.readInt();
            }

            if (checkFlag(STEM_CELLS)) {
                stemCells = inObj.readInt();
            }

            if (checkFlag(INFLUENCE)) {
                influence = inObj.readInt();
            }

            if (checkFlag(WAR_COINS)) {
                warCoins = inObj.readInt();
            }

            if (checkFlag(ATOMIC_COINS)) {
                atomicCoins = inObj.readInt();
            }

            if (checkFlag(PROMO_RATING)) {
                promoRating = inObj.readInt();
            }
            if (checkFlag(MECH_COINS)) {
                mechCoins = inObj.readInt();
            }
            if (checkFlag(MECH_REWARD_COINS)) {
                mechRewardCoins = inObj.readInt();
            }

            if (checkFlag(EVENT_CURRENCY)) {
                eventCurrency = inObj.readInt();
                // With ver null or below MinorVersion_030_EventCurrency, no type int is read and
                // the type is set to EVENT_CURRENCY_DUNGEON.
                if (ver != null && ver.minorVersion >= BattleSerializer.SerializeHelper.MinorVersion_030_EventCurrency)
                {
                    eventCurrencyType = inObj.readInt();
                } else {
                    eventCurrencyType = EVENT_CURRENCY_DUNGEON;
                }
            }

            if (checkFlag(ITEMS)) {
                // A new array replaces any earlier items. Each entry is read as id then count into
                // slots 0 and 1, the same positions as INDEX_ID and INDEX_COUNT.
                int itemsCnt = inObj.readByte();
                items = new int[itemsCnt][];
                for(int i=0; i<items.Length; ++i) {
                    items[i] = new int[2];
                    items[i][0] = inObj.readInt();
                    items[i][1] = inObj.readInt();
                }
            }

            if (checkFlag(ELEMENT)) {
                elementId = inObj.readInt();
            }

            if (checkFlag(RESOURCES)) {
                int resCnt = inObj.readByte();
                resources = new List<ResourceSerializer>(resCnt);
                for (int i = 0; i < resCnt; ++i) {
                    ResourceSerializer res = new ResourceSerializer();
                    // Each nested resource and car receives this object's ver before its own
                    // readExternal runs.
                    res.ver = ver;
                    res.readExternal(inObj);
                    resources.Add(res);
                }
            }

            if (checkFlag(CARS)) {
                int carsArrayLen = inObj.readByte();
                cars = new List<CarSerializer>(carsArrayLen);

                for (int i = 0; i < carsArrayLen; ++i) {
                    CarSerializer car = new CarSerializer();
                    car.ver = ver;
                    car.readExternal(inObj);
                    cars.Add(car);
                }
            }
        }

        /// <summary>
        /// Tests the bit for one prize position. With mask 10, checkFlag(MONEY) computes 10 &amp; 8
        /// = 8, which is non-zero, so it returns true.
        /// </summary>
        bool checkFlag(int flag) {
            bool check = (dataMask & (1 << flag)) != 0;
            return check;
        }

        #region EQUALS_HASHCODE
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares every field, including the mask and the version. Null items, cars or resources
        /// equal only null on the other side.
        /// </summary>
        public override bool Equals(object obj) {
            if(this == obj) {
                return true;
            }
            if(obj == null || !(obj is PrizeSerializer)) {
                return false;
            }
            PrizeSerializer cs = (PrizeSerializer)obj;
            if(adScores1 != cs.adScores1) {
                return false;
            }
            if (adScores2 != cs.adScores2) {
                return false;
            }
            if (adScores3 != cs.adScores3) {
                return false;
            }
            if (atomicCoins != cs.atomicCoins) {
                return false;
            }
            if (eventCurrency != cs.eventCurrency) {
                return false;
            }
            // dataMask is set only by fillFlags or readExternal. An instance whose fields were
            // filled by hand and never written keeps mask 0, so it differs from a read copy
            // holding the same values.
            if (dataMask != cs.dataMask) {
                return false;
            }
            if (elementId != cs.elementId) {
                return false;
            }
            if (eventCurrency != cs.eventCurrency) {
                return false;
            }
            if (eventCurrencyType != cs.eventCurrencyType) {
                return false;
            }
            if (exp != cs.exp) {
                return false;
            }
            if (fame != cs.fame) {
                return false;
            }
            if (influence != cs.influence) {
                return false;
            }
            if (money != cs.money) {
                return false;
            }
            if (promoRating != cs.promoRating) {
                return false;
            }
            if (reals != cs.reals) {
                return false;
            }
            if (spirit != cs.spirit) {
                return false;
            }
            if (stars != cs.stars) {
                return false;
            }
            if (stemCells != cs.stemCells) {
                return false;
            }
            if (warCoins != cs.warCoins) {
                return false;
            }
            if (mechCoins != cs.mechCoins) {
                return false;
            }
            if (mechRewardCoins != cs.mechRewardCoins) {
                return false;
            }
            // When both arrays exist, their lengths must match, and inner arrays that are non-null
            // on both sides are compared by length and element by element. Otherwise both must be
            // null, so null never equals an empty array.
            if (items != null && cs.items != null)
            {
                int ilen = items.Length;
                if(ilen != cs.items.Length)
                {
                    return false;
                }
                for(int i = 0; i < ilen; ++i)
                {
                    if(items[i] != null && cs.items[i] != null)
                    {
                        if(items[i].Length != cs.items[i].Length)
                        {
                            return false;
                        }
                        for(int k = 0; k < items[i].Length; ++k)
                        {
                            if(items[i][k] != cs.items[i][k])
                            {
                                return false;
                            }
                        }
                    }
                }
            } else if (items != cs.items) {
                return false;
            }
            // Cars are compared position by position with CarSerializer.Equals, so the same cars
            // in a different order are not equal; a null entry on either side makes the result
            // false.
            if (cars != null && cs.cars != null) {
                int carsLen = cars.Count;
                if (carsLen != cs.cars.Count) {
                    return false;
                }
                for (int i = 0; i < carsLen; i++) {
                    CarSerializer thisCar = cars[i];
                    CarSerializer otherCar = cs.cars[i];
                    if (thisCar != null && otherCar != null) {
                        if (!thisCar.Equals(otherCar)) {
                            return false;
                        }
                    } else {
                        return false;
                    }
                }
            } else if (cars != cs.cars) {
                return false;
            }
            // Resources use the same ordered comparison as cars, including the rejection of null
            // entries.
            if (resources != null && cs.resources != null) {
                int resLen = resources.Count;
                if (resLen != cs.resources.Count) {
                    return false;
                }
                for (int i = 0; i < resLen; i++) {
                    ResourceSerializer thisCar = resources[i];
                    ResourceSerializer otherCar = cs.resources[i];
                    if (thisCar != null && otherCar != null) {
                        if (!thisCar.Equals(otherCar)) {
                            return false;
                        }
                    } else {
                        return false;
                    }
                }
            } else if (resources != cs.resources) {
                return false;
            }
            // A null ver matches only a null ver; otherwise VersionKeeper.Equals decides.
            if (ver == null ? cs.ver != null : !ver.Equals(cs.ver)) {
                return false;
            }
            return true;
        }
        #endregion
    }
}
