/*
 * NPC search entry that also serves as render data. After base parsing, _parseData sets the name
 * from the NPC name table or the prototype. When the data brought no equipment, it takes it from
 * GameData.generateNpcEquip and otherwise falls back to the prototype's arrays. _parseElement
 * reads prz as a nested reward and colors as a numeric array.
 */
using GameUtils;
using System;

using LitJson;

namespace Logic
{
	public class NPCSearchData : UnitRenderData, IHeroBase
	{
		public const int NPC_CITIZEN = 1;
		public const int NPC_PROMO_EVENT = 2;
		public const int NPC_QUEST = 3;

		[PropertyBinder]		public int id;
		[PropertyBinder]		public int num;
		[PropertyBinder]		public int type;
		
		[PropertyBinder]		public RewardData reward;
		[PropertyBinder]		public int str;
		[PropertyBinder]		public int dex;
		[PropertyBinder]		public int talent;
		[PropertyBinder]		public int vit;
		[PropertyBinder]		public int equipId;
		[PropertyBinder]		public int eqsd;
		[PropertyBinder]		public int nid;
				public bool battleRes = false;
				public bool isBattleResultKnown = false;
		[PropertyBinder]		public float hppr = -1.0f;
		
		protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool res = base._parseData(obj, ignoreTargetInlines, warningUnknown);

			NPCProto proto = this.proto();
			
			// The name table wins when nid is set; the prototype name is used only if the name is
			// still empty.
			if(nid != 0)
				name = GameData.getNpcName( nid );
			
			if(proto != null)
			{
				if (string.IsNullOrEmpty(name))
				{
					name = proto.name;
				}

				// Equipment is filled only when both equip and colors are null, so data carrying
				// either one keeps what it brought.
				if(equip == null && colors == null)
				{
					UnitRenderData nd = GameData.generateNpcEquip(equipId, eqsd);
					if(nd != null)
					{
						sex = nd.sex;
						equip = nd.equip;
						colors = nd.colors;
					}
					else if(proto.hasEquip())
					{
						sex = proto.sex;
						equip = proto.equip;
						colors = proto.equipColors;
					}
				}
			}

			return res;
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			
			if(fieldName == "prz")
			{
				reward = new RewardData();
				reward.parse(fieldValue, false);
				return true;
			}
			if(fieldName == "colors")
			{
				byte[] tmpData = null;
				if(fieldValue != null)
				{
					// An existing colors array of matching length is reused, and any other length
					// gets a new one. A non-array value leaves colors as it was, a null value
					// clears it, and Convert.ToByte throws for numbers outside 0..255.
					tmpData = colors;
					var tmpType = fieldValue.GetType();
					if(tmpType.IsArray)
					{
						var array = (System.Collections.IList)fieldValue;
						if(tmpData == null || tmpData.Length != array.Count )
							tmpData = new byte[array.Count];
						
						for (int i= 0; i < tmpData.Length; ++i)
						{
							byte tmpValue = Convert.ToByte(array[i]);
							tmpData[i] = tmpValue;
						}
					}
				}
				
				colors = tmpData;
				
				return true;
			}
			
			return base._parseElement(fieldName, fieldValue);
		}
		
		public bool hasEquip()
		{
			return equip != null && colors != null;
		}

		public NPCProto proto()
		{
			return GameData.getNpc(id);
		}

		public bool isCitizen()
		{
			return type == NPC_CITIZEN;
		}
		
		public bool isPromoNpc
		{
			get
			{
				return type == NPC_PROMO_EVENT;
			}
		}

		public int getStrength()
		{
			return str;
		}

		public int getDexterity()
		{
			return dex;
		}

		public int getVitality()
		{
			return vit;
		}

		public int getTalent()
		{
			return talent;
		}
	}
}
