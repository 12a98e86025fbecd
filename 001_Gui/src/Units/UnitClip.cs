/*
 * Wraps an animated figure for a battle unit. Heroes and NPCs get a Human figure; pets and other
 * units get a Pet figure. UnitClip adds zoom, combined flip, animation selection with fallbacks,
 * and weapon checks. The file also holds equipment data classes built from XML: an Equipment holds
 * EquipmentTypes from "t" nodes. Each EquipmentType holds EquipmentColors from "c" nodes. Each
 * EquipmentColor reads a comma-separated hex "data" field. All three classes can be deep-copied
 * with clone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Geom2d;
using Animations;
using Battle;
using Common;
using Logic;

namespace Units
{
	public class UnitClip 
	{
        public const int DEFAULT_BATTLE_SIZE = 45;

		/// <summary>
		/// For heroes and NPCs, sex marks a male Human only when it is exactly "HERO". For pets it
		/// is a code mapped to the Pet Type name, and a code not listed leaves Type empty. Any
		/// other unit type gets a Pet whose Type is not assigned here.
		/// </summary>
		public UnitClip(int x, int y, BattleUnit.eUnits unitType, string sex)
		{
			if (unitType == BattleUnit.eUnits.UNIT_TYPE_HERO || unitType == BattleUnit.eUnits.UNIT_TYPE_NPC)
			{
				Animations.Human unitObject = new Animations.Human();
				unitObject.IsMale = sex == "HERO";
				_unitObject = unitObject;
			}
			else if (unitType == BattleUnit.eUnits.UNIT_TYPE_PET)
			{
				Animations.Pet unitObject = new Animations.Pet();
				string animalType = string.Empty;

				switch (sex)
				{
					case "p01":
						animalType = "Robot";
						break;
					case "p02":
						animalType = "Robo_Cat";
						break;
					case "p03":
						animalType = "Robo_Girl";
						break;
					case "p04":
						animalType = "Wolf";
						break;
					case "p05":
						animalType = "Ape";
						break;
					case "p06":
						animalType = "Spider";
						break;
					case "p07":
						animalType = "Bull_Terrier";
						break;
					case "p08":
						animalType = "Death_Jr";
						break;
					case "p09":
						animalType = "Poring";
						break;
					case "p09_oil":
						animalType = "Poring_oil";
						break;
					case "p10":
						animalType = "Zombie";
						break;
					case "p11":
						animalType = "Alien";
						break;
					case "p12":
						animalType = "Oven";
						break;
					case "p13":
						animalType = "Dracula";
						break;
					case "p13_vip":
						animalType = "Count_Dracula";
						break;
					default:
						break;
				}

				unitObject.Type = animalType;
				_unitObject = unitObject;
			}
            else // for objects
            {
                _unitObject = new Animations.Pet();
            }

            // The figure is constructed and added to the presenter before its position is set;
            // zoom and flip start neutral.
            _unitObject.Construct(false);
			_unitObject.AddToAnimationPresenter();
			_unitObject.X = x;
			_unitObject.Y = y;
			_flip = false;
			_flipTemp = false;
			_zoom = 1;
			_startZoom = 1;
			unitData = new UnitData();
		}
		
        static Dictionary<string, int> heroTypes;

        public UnitData unitData { get; set; }

        public void Clear() 
        {
            HeroObject.clearHandlers();
            HeroObject.Deconstruct();
        }

        public Animations.Hero HeroObject
		{ 
            get { return _unitObject; }
		}

		public bool IsInited()
		{
            return _unitObject.IsConstructed;
		}

		/// <summary>
		/// The figure's zoom is this value times _startZoom; for example, Zoom = 2 with _startZoom
		/// 1 gives the figure a zoom of 2.
		/// </summary>
		public float Zoom
		{
			get
			{
				return _zoom;
			}
			set
			{
				_zoom = value;
				_unitObject.Zoom = _zoom * _startZoom;
			}
		}

		/// <summary>
		/// The figure's flip is Flip XOR TempFlip, so a temporary flip inverts the stored one: Flip
		/// true with TempFlip true shows the figure unflipped.
		/// </summary>
		public bool Flip
		{
			get
			{
				return _flip;
			}
			set
			{
				_flip = value;
				_unitObject.Flip = _flip ^ _flipTemp;
			}
		}

		/// <summary>
		/// Write-only; setting it back to false restores the plain Flip state on the figure.
		/// </summary>
		public bool TempFlip
		{
			set
			{
				_flipTemp = value;
				_unitObject.Flip = _flip ^ _flipTemp;
			}
		}

        public enum HeroType{
            HERO = 0,
           	GIRL = 1, 
            UNKNOWN = 2,
        };

		public void setUnitSize(int sizeInPixels)
		{
			if (HeroObject != null)
			{
				HeroObject.SetSize(sizeInPixels);
			}
		}

		public float getUnitWidth()
		{
			if (HeroObject != null)
			{
				return HeroObject.Width;
			}
			return 0;
		}

		public void Unload()
		{
		}

		public string WeaponFrame
		{
			get
			{
				return _weaponFrame;
			}
			set
			{
				// Only Human figures take a weapon; on a Pet the value is ignored and the getter
				// keeps returning the previous frame.
				if (_unitObject is Animations.Human)
				{
					_weaponFrame = value;
					(_unitObject as Animations.Human).Weapon = value;
				}
			}
		}

		public void setOverloadEquip(UnitData.EquipClass className, string typeName)
		{
			if (unitData != null)
			{
				unitData.setOverloadedEquips(className, typeName);
			}
		}

		public void resetOverloadEquip()
		{
			if (unitData != null)
			{
				unitData.clearOverloadedEquips();
			}
		}

		public void UpdateUnitData(bool needUpdateEquip) 
		{ 
        }  

        public void SetUnitData(UnitData unitData){
            this.unitData = unitData;
        }

        public bool IsBoy
        {
            get 
            {
			    // Sex 0 counts as a boy; with no unitData the answer is false.
			    return unitData != null ? unitData.sex == 0 : false;
            }
        }
	
        public bool IsWeaponBig() 
        {
            const string BOUND_BONE = "hero.Larm4.arm.wpn_bound";
            const string WEAPON_BONE = "hero.Larm4.arm.weapon";

            // The weapon counts as big when its box is larger than 20 by 20 in both directions and
            // is not fully inside the bound box. For example, a 25x30 weapon box that sticks out
            // of the bound box gives true; the same box lying inside it gives false.
            Geom2d.Rect boundRect = _unitObject.TryToGetChildBBox(BOUND_BONE);
            Geom2d.Rect weaponRect = _unitObject.TryToGetChildBBox(WEAPON_BONE);

            bool size = weaponRect.Width > 20 && weaponRect.Height > 20;
            return size && !boundRect.Contains(weaponRect);
        }
        
		/// <summary>
		/// When set, the next animation change starts without playing, and the flag is then
		/// cleared.
		/// </summary>
		public bool needContinueAnimation = false;
		
		internal void updateUnitData()
		{
			if (unitData != null)
			{
				// For a Pet figure the cast gives null, and that null is passed on to
				// updateUnitData.
				Animations.Human unitObject = _unitObject as Animations.Human;
				unitData.updateUnitData(unitObject);
			}
		}
		
		public bool SetCurAnim(GameEnum.eAnims anim, bool bForceChange)
		{
			return SetCurAnim(anim, bForceChange, false);
		}

		public bool SetCurAnim(GameEnum.eAnims anim, bool bForceChange, bool bPlay)
		{
			return SetCurAnim(anim, bForceChange, bPlay, GameEnum.eAnims.IDLE);	
		}
		
		/// <summary>
		/// Falls back from the requested animation to defaultAnim, then to IDLE, which is used
		/// without being checked. The action is applied only if it differs from the current one or
		/// bForceChange is set. The return value tells whether it was applied.
		/// </summary>
		public bool SetCurAnim(GameEnum.eAnims anim, bool bForceChange, bool bPlay, GameEnum.eAnims defaultAnim)
		{
			string action = GameEnum.eAnims_Name(anim);
            if (!_unitObject.IsValidAction(action))
            {
                action = GameEnum.eAnims_Name(defaultAnim);
                if (!_unitObject.IsValidAction(action))
                {
                    action = GameEnum.eAnims_Name(GameEnum.eAnims.IDLE); 
                }
            }
				
			if (action != _unitObject.Action || bForceChange)
			{
                _unitObject.Action = action;
                // needContinueAnimation suppresses playback for this one change, even when bPlay
                // is true.
                _unitObject.IsPlaying = bPlay && !needContinueAnimation;
				needContinueAnimation = false;
				return true;
			}
			return false;
        }

		public bool IsAnimExist(GameEnum.eAnims anim)
		{
			string action = GameEnum.eAnims_Name(anim);
			if (_unitObject == null)
				return false;
            return _unitObject.IsValidAction(action);
		}

		public void trashWeapon()
		{
            Animations.Human human = HeroObject as Animations.Human;

            if (human != null)
            {
                human.TrashWeapon();
            }
		}
		
		public Animations.ISymbol edgeClip()
		{
            return null;
		}

		Animations.Hero _unitObject = null;
		bool _flip = false;
		bool _flipTemp = false;
		float _zoom = 1;
		float _startZoom = 1;
		string _weaponFrame = null;
	}
		
    /// <summary>
    /// Equipment record bound from XML; each child "t" node becomes an EquipmentType keyed by its
    /// num.
    /// </summary>
    public class Equipment : AbstractData
    {
        [PropertyBinder]
        public byte id;
		[PropertyBinder]
        public string name;
		[PropertyBinder]
        public int sex;

		public Dictionary<int, EquipmentType> equipmentTypes = new Dictionary<int, EquipmentType>();
        public Equipment() { }

		public override int getId()
		{
            // The byte id is widened to int before subtracting, so id 1 gives 0 and id 0 gives -1.
            return id - 1; ;
		}

		protected override bool _parseNode(System.Xml.XmlNode childNode)
		{
			if (childNode.Name == "t")
			{
                EquipmentType type = new EquipmentType();
                if (type.parse(childNode))
                {
                    EquipmentType exist = null;
                    if (!equipmentTypes.TryGetValue(type.num, out exist))
                    {
                        // The first type with a given num is kept; later duplicates are only
                        // logged.
                        equipmentTypes.Add(type.num, type);
                    }
                    else
                    {
                        Log.e("Duplicate EquipmentType {0}", type.num);
                    }
                }
				// Every "t" node counts as handled even if it fails to parse; other node names
				// return false.
				return true;
			}
			return false;
		}

        public Equipment clone()
        {
            // Makes a deep copy: every type and its colors are cloned, so the copy shares no
            // dictionaries with the original.
            Equipment clone = new Equipment();
            clone.id = this.id;
            clone.name = this.name;
            clone.sex = this.sex;

            foreach (var equipmentType in this.equipmentTypes)
            {
                clone.equipmentTypes.Add(equipmentType.Key, equipmentType.Value.clone());
            }

            return clone;
        }
    }

    public class EquipmentType : AbstractData
    {
        [PropertyBinder]
        public short num;
		[PropertyBinder]
        public string name;
        /// <summary>
        /// Colors are keyed by their byte num; a duplicate num keeps the first color and logs the
        /// error.
        /// </summary>
        public Dictionary<byte, EquipmentColor> colors = new Dictionary<byte, EquipmentColor>();
        public EquipmentType() { }

        public override int getId()
        {
            return num;
        }

        protected override bool _parseNode(System.Xml.XmlNode childNode)
        {
            if (childNode.Name == "c")
            {
                EquipmentColor color = new EquipmentColor();
                if (color.parse(childNode))
                {
					EquipmentColor exist = null;
					if (!colors.TryGetValue(color.num, out exist))
					{
						colors.Add(color.num, color);
					}
					else
					{
						Log.e("Duplicate EquipmentColor num = {0}, id = {1}", color.num, color.id);
					}
                }
                return true;
            }
            return false;
        }

        internal EquipmentType clone()
        {
            EquipmentType clone = new EquipmentType();
            clone.num = this.num;
            clone.name = this.name;

            foreach (var color in this.colors)
            {
                clone.colors.Add(color.Key, color.Value.clone());
            }

            return clone;
        }

        
    }

    public class EquipmentColor : AbstractData
    {
		[PropertyBinder]
        public int id;
        [PropertyBinder]
        public byte num;
		[PropertyBinder]
        public int clMask;
		[PropertyBinder]
        public int m;
		[PropertyBinder]
        public int s;
		[PropertyBinder]
        public int r;
		[PropertyBinder]
        public bool def;
        public List<int> colors = new List<int>();

        public EquipmentColor() { }

        public override int getId()
        {
            return (int)num;
        }

        /// <summary>
        /// The "data" string is trimmed, split on commas and each piece is parsed as hexadecimal,
        /// so "FF0000,00FF00" adds 16711680 and 65280. HexNumber allows surrounding spaces but no
        /// "0x" prefix. Parsing stops at the first bad piece and keeps the colors read before it. A
        /// "data" string always returns true; any other field goes to the base parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "data" && fieldValue is string)
            {
                string data = ((string)fieldValue).Trim();

                string[] strSplitResult = data.Split(',');
                if (null != strSplitResult)
                {
                    foreach (string it in strSplitResult)
                    {
                        int color = 0;
                        if (!int.TryParse(it, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out color))
                        {
                            Log.e("Error parsing equipment colors");
                            break;
                        }
                        colors.Add(color);
                    }
                }

                return true;
            }

            return base._parseElement(fieldName, fieldValue);
        }

        internal EquipmentColor clone()
        {
            // The colors list is copied item by item, so later changes to either list do not
            // affect the other.
            EquipmentColor clone = new EquipmentColor();
            clone.id = this.id;
            clone.num = this.num;
            clone.clMask = this.clMask;
            clone.m = this.m;
            clone.s = this.s;
            clone.r = this.r;
            clone.def = this.def;
            foreach (var item in this.colors)
            {
                clone.colors.Add(item);
            }
            return clone;
        }
    }
}
