/*
 * Holds one unit's appearance in two forms. Packed arrays hold type and color numbers indexed by
 * class2id, and the resolved equip map holds the type names and color lists that updateUnitData
 * pushes onto a Human. UnitCustomizer fills equip from the packed arrays, and overloadedEquips can
 * replace the type name shown for a class without touching equip.
 */
using System.Collections.Generic;
using Animations;

namespace Units
{
	public class UnitData
	{
		/// <summary>
		/// Real classes run from 1 to 7; NONE is 0 and has no packed slot.
		/// </summary>
		public enum EquipClass: byte
		{
			NONE = 0,
			skin = 1,
			hair,
			face,
			misc,
			top,
			pants,
			boots
		}

    public Dictionary<EquipClass, KeyValuePair<string, List<int>>> equip;
		public int sex;

		/// <summary>
		/// Values of sex.
		/// </summary>
		public static class Sex
		{
			public const int Male = 0;
		}
    public short[] packedEquip;
    public byte[] packedEquipColors;

    public Dictionary<EquipClass, string> overloadedEquips;

		public void updateUnitData(Human human)
		{
      if (equip == null || human == null)
				return;
			human.IsMale = (sex == 0);

			// Automatic coloring is turned off while parts are assigned, then Colorize applies the
			// colors once at the end.
			human.AutomaticColorize = false;

			// Every class from skin to boots must have an entry in equip, since the indexer throws
			// for a missing key; misc drives Cap and top drives Body.
			human.Pants = getEquipTypeName(EquipClass.pants);
			human.SetPantsColor(getEquipColor(EquipClass.pants));
			human.Body = getEquipTypeName(EquipClass.top);
			human.SetTopColor(getEquipColor(EquipClass.top));
			human.Boots = getEquipTypeName(EquipClass.boots);
			human.SetBootsColor(getEquipColor(EquipClass.boots));
			human.Hair = getEquipTypeName(EquipClass.hair);
			human.SetHairColor(getEquipColor(EquipClass.hair));
			human.Face = getEquipTypeName(EquipClass.face);
			human.SetFaceColor(getEquipColor(EquipClass.face));
			human.Skin = getEquipTypeName(EquipClass.skin);
			human.SetSkinColor(getEquipColor(EquipClass.skin));
			human.Cap = getEquipTypeName(EquipClass.misc);
			human.SetCapColor(getEquipColor(EquipClass.misc));
			human.Colorize();
		}

		/// <summary>
		/// Deep copy: color lists and packed arrays are new. Fields that are null in data keep
		/// their current values, and overloadedEquips is not copied.
		/// </summary>
		public void copy(UnitData data)
		{
      if (data == null)
        return;

      sex = data.sex;

      if (data.equip != null)
      {
        equip = new Dictionary<EquipClass, KeyValuePair<string, List<int>>>();
        foreach (KeyValuePair<EquipClass, KeyValuePair<string, List<int>>> pair in data.equip)
        {
          List<int> colors = new List<int>(pair.Value.Value.Count);
          foreach (int color in pair.Value.Value)
            colors.Add(color);
          equip.Add(pair.Key, new KeyValuePair<string, List<int>>(pair.Value.Key, colors));
        }
      }

      if (data.packedEquip != null)
      {
        packedEquip = new short[data.packedEquip.Length];
        for (int i = 0; i < packedEquip.Length; ++i)
          packedEquip[i] = data.packedEquip[i];
      }

      if (data.packedEquipColors != null)
      {
        packedEquipColors = new byte[data.packedEquipColors.Length];
        for (int i = 0; i < packedEquipColors.Length; ++i)
          packedEquipColors[i] = data.packedEquipColors[i];
      }
    }

    public void apply(Logic.EquipData equip, EquipClass equipClass)
    {
      // NONE is excluded; the arrays must already exist and be long enough for the class index.
      if (equipClass > 0 && equip != null)
      {
        packedEquip[class2id(equipClass)] = equip.typeNum;
        packedEquipColors[class2id(equipClass)] = equip.color;
      }
    }

    public void applyEquip(EquipClass equipClass, int typeNum, int color)
    {
      if (equipClass >= 0)
      {
        // The casts keep only the low bits, so a color of 300 is stored as 44.
        packedEquip[class2id(equipClass)] = (short)typeNum;
        packedEquipColors[class2id(equipClass)] = (byte)color;
      }
    }

    public static int class2id(EquipClass equipClass)
    {
      // Maps skin (1) to 0 and boots (7) to 6.
      return (byte)equipClass - 1;
    }

    internal bool setEquip(EquipClass equipClass, string equipType, List<int> colors)
    {
      // Only replaces an existing class entry; it never adds one.
      if (equip == null || !equip.ContainsKey(equipClass))
        return false;

      equip[equipClass] = 
        new KeyValuePair<string, List<int>>(equipType, colors);

      return true;
    }

    private string getEquipTypeName(EquipClass equipClass)
    {
      string overloadTypeName = string.Empty;

      // An overloaded name wins over equip, while the color list always comes from equip.
      if (overloadedEquips != null && overloadedEquips.TryGetValue(equipClass, out overloadTypeName))
        return overloadTypeName;

      return equip[equipClass].Key;
    }

    private List<int> getEquipColor(EquipClass equipClass)
    {
      return equip[equipClass].Value;
    }

    public short getEquipType(EquipClass equipClass)
    {
      return packedEquip[class2id(equipClass)];
    }

    public byte getEquipColorNum(EquipClass equipClass)
    {
      return packedEquipColors[class2id(equipClass)];
    }

    internal void setOverloadedEquips(EquipClass equipClass, string equipTypeName)
    {
      if (overloadedEquips == null)
        overloadedEquips = new Dictionary<EquipClass, string>();

      // Adds or replaces the name for the class; clearOverloadedEquips drops all of them, so names
      // come from equip again.
      if (overloadedEquips.ContainsKey(equipClass))
        overloadedEquips[equipClass] = equipTypeName;
      else
        overloadedEquips.Add(equipClass, equipTypeName);
    }

    internal void clearOverloadedEquips()
    {
      overloadedEquips = null;
    }
  }
}
