/*
 * Holds the equipment catalog read from XML, grouped by sex and then by equipment class. It uses
 * the catalog to turn the packed type and color numbers in a UnitData into type names and color
 * lists. unpackUnitData must run first to build unitData.equip, since applyEquip only replaces
 * entries that already exist there. getEquipTypesData and getEquipTypeData map shop protocol
 * models onto the same catalog, skipping and logging anything it does not contain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BattleSerializer;

namespace Units
{
  public class UnitCustomizer
  {
    #region Constants
    private const string DEFAULT_INSTACE_NAME = "instance";

    private const int SEX_MALE = 0;

    private const int SEX_FEMALE = 1;
    #endregion

    #region Members
    /// <summary>
    /// Keyed by sex value, then by equipment class; built by _parseAll and deep-copied by clone.
    /// </summary>
    Dictionary<int, Dictionary<UnitData.EquipClass, Equipment>> _equipments;
    #endregion

    #region Properties
    public UnitData unitData { get; set; }
    #endregion

    #region c-tor & d-tor & xml
    public UnitCustomizer()
    {
      // Capacity two, one inner dictionary per sex value.
      _equipments = new Dictionary<int, Dictionary<UnitData.EquipClass, Equipment>>(2);
    }

    public UnitCustomizer(XmlNode xmlData)
      : this()
    {
      if (xmlData != null)
        _parseAll(xmlData);
    }
    #endregion

    #region Equipment
    public Dictionary<UnitData.EquipClass, Equipment> _getEquipment(int sex)
    {
      if (_equipments == null)
        return null;
      Dictionary<UnitData.EquipClass, Equipment> equipment = null;
      // Returns null after logging when the sex has no catalog; callers treat null as an unknown
      // sex.
      if (!_equipments.TryGetValue(sex, out equipment) || equipment == null)
        Log.e("Strange equipment - sex: " + sex + " equip: " + equipment);
      return equipment;
    }
    #endregion

    #region Private
    private void _clearAll()
    {
      _equipments.Clear();
      return;
    }

    private void _parseAll(XmlNode xmlData)
    {
      // Empty input logs and returns before clearing, so an earlier catalog stays in place.
      if (xmlData == null || !xmlData.HasChildNodes)
      {
        Log.e("Empty equip data");
        return;
      }
      _clearAll();

      // Each child is parsed as an Equipment; elements that fail to parse are dropped without a
      // log.
      foreach (XmlElement element in xmlData)
      {
        Equipment equipment = new Equipment();
        if (equipment.parse(element, false, true, false))
        {
          Dictionary<UnitData.EquipClass, Equipment> sexEquipment = null;
          // The sex group is created for every parsed element, even one whose class id is rejected
          // below.
          if (!_equipments.TryGetValue(equipment.sex, out sexEquipment) || sexEquipment == null)
          {
            sexEquipment = new Dictionary<UnitData.EquipClass, Equipment>();
            _equipments.Add(equipment.sex, sexEquipment);
          }
          // The element's id selects the class, so only ids naming an EquipClass member are
          // stored; a repeated class keeps its first entry.
          if (Enum.IsDefined(typeof(UnitData.EquipClass), equipment.id))
          {
            UnitData.EquipClass equipClass = (UnitData.EquipClass)equipment.id;
            Equipment equipmentType = null;
            if (!sexEquipment.TryGetValue(equipClass, out equipmentType) || equipmentType == null)
              sexEquipment.Add(equipClass, equipment);
            else
              Log.e("Duplicate Equipment {0}", equipment.id);
          }
          else 
            Log.e("Unknown Equipment Class {0}", equipment.id);
        }
      }
    }
    #endregion

    #region Public
    public UnitCustomizer clone()
    {
      // unitData is not carried over; the copy starts without one until it is set.
      UnitCustomizer uc = new UnitCustomizer();
      
      foreach (KeyValuePair<int, Dictionary<UnitData.EquipClass, Equipment>> sexPair in _equipments)
      {
        Dictionary<UnitData.EquipClass, Equipment> equipmentClone = new Dictionary<UnitData.EquipClass, Equipment>();
        uc._equipments.Add(sexPair.Key, equipmentClone);
        // Dictionaries are new and every Equipment is cloned, so no catalog entry is shared with
        // the copy.
        foreach (var item in sexPair.Value)
          equipmentClone.Add(item.Key, item.Value.clone());
      }
      
      return uc;
    }

    /// <summary>
    /// Writes the chosen type and color into the packed arrays, then resolves the catalog name and
    /// color list for that class.
    /// </summary>
    public bool applyEquip(Logic.EquipData equipData, UnitData.EquipClass equipClass)
    {
      if (unitData != null && equipData != null)
      {
        // The packed arrays are written before the lookups below, so they keep the new type and
        // color even when this method returns false.
        unitData.apply(equipData, equipClass);

        Dictionary<UnitData.EquipClass, Equipment> equipment = _getEquipment(unitData.sex);
        if (equipment == null)
        {
          Log.e("Unknown sex (0)", unitData.sex);
          return false;
        }
        Equipment equip = null;
        if (!equipment.TryGetValue(equipClass, out equip) || equip == null)
        {
          Log.e("Equip class (0) not found", equipClass);
          return false;
        }
        if (equip.equipmentTypes == null)
        {
          Log.e("Equip types for {0} is empty", equipClass);
          return false;
        }
        // FirstOrDefault yields a pair with a null value when no type matches typeNum, so the null
        // check after it catches a missing type.
        var q = equip.equipmentTypes.FirstOrDefault(pair => pair.Value.num == equipData.typeNum);
        EquipmentType eType = q.Value;
        if (eType == null)
        {
          Log.e("Equip type {0} {1} not found", equipClass, equipData.typeName);
          return false;
        }
        // Colors are keyed by the byte color number carried in equipData.
        Dictionary<byte, EquipmentColor> colors = eType.colors;
        if (colors == null)
        {
          Log.e("Colors for equip type {0} {1} is empty", equipClass, equipData.typeName);
          return false;
        }
        EquipmentColor color = null;
        if (!colors.TryGetValue(equipData.color, out color) || color == null)
        {
          Log.e("Color {2} for equip type {0} {1} not found", equipClass, equipData.typeName, equipData.color);
          return false;
        }

        // Succeeds only if equipClass already has an entry in unitData.equip.
        return unitData.setEquip(equipClass, eType.name, color.colors);
      }
      return false;
    }

    private EquipmentType getEquipType(int sex, UnitData.EquipClass equipClass, int equipType)
    {
      Dictionary<UnitData.EquipClass, Equipment> equipment = _getEquipment(sex);

      if (equipment == null)
        return null;

      Equipment equip = null;
      if (!equipment.TryGetValue(equipClass, out equip) || equip == null)
        return null;

      EquipmentType eType = null;
      // Types are looked up by their type number, the same value that is packed into UnitData.
      if (!equip.equipmentTypes.TryGetValue(equipType, out eType) || eType == null)
      {
        Log.e("Equipment type {0} ({1}) of equipClass {2} ({3}) not found. Sex = {4} ({5})", equipType, (eType != null ? eType.name : null), equip.id, equip.name, sex, (sex == SEX_MALE ? "male" : "female"));
        return null;
      }

      return eType;
    }

    private int getEquipId(int sex, UnitData.EquipClass equipClass, EquipmentType eqType, byte colorNumber)
    {
      EquipmentColor color = null;
      if (!eqType.colors.TryGetValue(colorNumber, out color) || color == null)
      {
        Log.e("Color id {0} for equipType {1} ({2}) of equipClass {3} ({4}) not found. Sex = {5} ({6})",
              colorNumber, eqType.num, eqType.name, (byte)equipClass, equipClass.ToString(), 
              sex, (sex == SEX_MALE ? "male" : "female"));
        // -1 marks a missing color; callers add an entry only for ids of zero or more.
        return -1;
      }

      return color.id;
    }

    public List<Logic.EquipTypeData> getEquipTypesData(
      Logic.ProtocolModels.GetEquipResponseProtocolModel protocol, int sex, UnitData.EquipClass equipClass
    )
    {
      // Built in two passes: priced types from protocol.types first, then purchased entries merged
      // into them.
      List<Logic.EquipTypeData> result = new List<Logic.EquipTypeData>();

      if (protocol.types != null)
        foreach (var type in protocol.types)
        {
          Logic.EquipTypeData equip = getEquipTypeData(type, sex, equipClass);
          if(equip != null)
            result.Add(equip);
        }
      if (protocol.purchased != null)
        foreach (var heroEquip in protocol.purchased)
        {
          // Example: types lists type 3 with colors 1 and 2. Purchased (3, 2) marks color 2
          // purchased, (3, 5) appends color 5 to type 3, and (7, 1) adds type 7 with only color 1.
          Logic.EquipTypeData equipData = 
            result.Find(t => t.typeNum == heroEquip.equipType);
          if (equipData != null)
          {
            Logic.EquipData e = equipData.equips.Find(e1 => e1.color == heroEquip.equipColor);

            if (e != null)
              e.purchased = true;
            else
            {
              // Missing type or color numbers default to 0 here.
              EquipmentType eType = getEquipType(sex, equipClass, heroEquip.equipType.GetValueOrDefault());

              if (eType == null)
                continue;

              int id = getEquipId(sex, equipClass, eType, (byte)heroEquip.equipColor.GetValueOrDefault());

              if (id >= 0)
                equipData.equips.Add(new Logic.EquipData(id, eType.name, eType.num, (byte)heroEquip.equipColor.GetValueOrDefault()));
            }
          }
          else
          {
            EquipmentType eType = getEquipType(sex, equipClass, heroEquip.equipType.GetValueOrDefault());

            if (eType == null)
              continue;

            int id = getEquipId(sex, equipClass, eType, (byte)heroEquip.equipColor.GetValueOrDefault());

            if (id >= 0)
            {
              List<Logic.EquipData> colors = new List<Logic.EquipData>();
              colors.Add(new Logic.EquipData(id, eType.name, eType.num, (byte)heroEquip.equipColor.GetValueOrDefault()));

              result.Add(new Logic.EquipTypeData(eType.num, eType.name, colors));
            }
          }
        }

      return result;
    }

    public Logic.EquipTypeData getEquipTypeData(Logic.ProtocolModels.EquipCostProtocolModel protocol, int sex, UnitData.EquipClass equipClass)
    {
      // Needs both a type number and a color list; otherwise, or when the catalog lacks the type,
      // returns null.
      if (protocol.equipTypeNum.HasValue && protocol.colors != null)
      {
        int equipType = protocol.equipTypeNum.GetValueOrDefault();

        EquipmentType eType = getEquipType(sex, equipClass, equipType);
        
        if (eType == null)
          return null;

        List<Logic.EquipData> colors = new List<Logic.EquipData>(protocol.colors.Count);

        foreach (Logic.ProtocolModels.EquipColorCostProtocolModel color in protocol.colors)
        {
          // Colors without a number or unknown to the catalog are skipped, so the returned type
          // may carry an empty list.
          if (color.color.HasValue)
          {
            byte colorNumber = (byte)color.color.GetValueOrDefault();

            int id = getEquipId(sex, equipClass, eType, colorNumber);

            if (id >= 0)
              colors.Add(new Logic.EquipData(id, eType.name, eType.num, color));
          }
        }

        return new Logic.EquipTypeData(equipType, eType.name, colors);
      }

      return null;
    }
    #endregion
    
    #region Reset And Create
    public void reset()
    {
      unitData = null;
    }

    public void newCustomize()
    {
      // A fresh UnitData starts with no equip entries and no packed arrays.
      unitData = new UnitData();
    }

    public bool unpackUnit(Logic.UnitRenderData look)
    {
      if (look == null || !look.isInited())
        return false;

      // Only the colors are copied; look.equip is handed over as is, so later writes to
      // packedEquip reach that array.
      byte[] colorsCopy = new byte[look.colors.Length];
      for (int i = 0; i < look.colors.Length; ++i)
        colorsCopy[i] = look.colors[i];

      return unpackUnitData(look.sex, look.equip, colorsCopy);
    }

    public bool unpackUnit(HeroSerializer hero)
    {
      if (hero == null)
        return false;

      // Both hero arrays are used directly as the unit's packed arrays.
      return unpackUnitData(hero.Sex, hero.Equip, hero.Colors);
    }

    public bool unpackUnitData(int sex, short[] equip, byte[] colors)
    {
      // reset followed by newCustomize always yields a new UnitData, discarding any previous one
      // even if the arrays below are null.
      reset();

      if (unitData == null)
        newCustomize();

      if (unitData == null || equip == null || colors == null)
        return false;

      unitData.sex = sex;

      unitData.packedEquip = equip;
      unitData.packedEquipColors = colors;

      return unpackUnitData(unitData);
    }

    public bool unpackUnitData(UnitData unitData)
    {
      // Empty packed data logs but still returns true, leaving equip untouched.
      if (unitData.packedEquip == null || unitData.packedEquip.Length == 0 || unitData.packedEquipColors == null || unitData.packedEquipColors.Length == 0)
      {
        Log.e("Strange equip or colors");
        return true;
      }
      Dictionary<UnitData.EquipClass, Equipment> equipment = _getEquipment(unitData.sex);
      if (equipment == null)
        return false;

      // Replaces the whole equip map, so earlier names and colors, including ones set by setEquip,
      // are lost.
      unitData.equip = new Dictionary<UnitData.EquipClass, KeyValuePair<string, List<int>>>();
      // Classes with no catalog entry for this sex are skipped, so equip holds only the classes
      // the catalog defines. For example, skin reads packed index 0 and boots reads index 6.
      foreach (UnitData.EquipClass equipClass in Enum.GetValues(typeof(UnitData.EquipClass)))
      {
        Equipment equip = null;
        if (!equipment.TryGetValue(equipClass, out equip) || equip == null)
          continue;
        int equipType = unitData.getEquipType(equipClass);

        EquipmentType eType = null;
        if (!equip.equipmentTypes.TryGetValue(equipType, out eType) || eType == null)
        {
          Log.e("Equipment type {0} ({1}) of equipClass {2} ({3}) not found. Sex = {4} ({5})", equipType, (eType != null ? eType.name : null), equip.id, equip.name, unitData.sex, (unitData.sex == SEX_MALE ? "male" : "female"));
          // An unknown type number falls back to the first type in the catalog; the packed arrays
          // keep the original value.
          equipType = equip.equipmentTypes.Keys.First();
          // If the fallback still finds nothing, it is logged and the class is left out of equip.
          if (!equip.equipmentTypes.TryGetValue(equipType, out eType) || eType == null)
          {
            Log.e("Apocalipce");
            continue;
          }
        }
        byte colorNum = 0;
        colorNum = unitData.getEquipColorNum(equipClass);
        EquipmentColor color = null;
        if (!eType.colors.TryGetValue(colorNum, out color) || color == null)

        {
          Log.e("Color id {0} for equipType {1} ({2}) of equipClass {3} ({4}) not found. Sex = {5} ({6})", colorNum, equipType, eType.name, equip.id, equip.name, unitData.sex, (unitData.sex == SEX_MALE ? "male" : "female"));
          // The same fallback applies to colors: the first color of the chosen type.
          colorNum = eType.colors.Keys.First();
          if (!eType.colors.TryGetValue(colorNum, out color) || color == null)
          {
            Log.e("Apocalipce");
            continue;
          }
        }

        List<int> colors = color.colors;

        unitData.equip.Add(equipClass, new KeyValuePair<string, List<int>>(eType.name, colors));
      }
      return true;
    }
    #endregion
  }
}
