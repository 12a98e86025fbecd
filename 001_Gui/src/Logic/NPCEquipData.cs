/*
 * Parses NPC equipment from an "equip" field holding a JSON array. The field is wrapped as an
 * object and read through NPSEquipContainer, whose getEquip turns each slot's map of model-id
 * strings to color lists into short and byte dictionaries. NPCEquipData.initEquipSet then records
 * the first model and color of each slot as a fixed set and flags whether any slot offers a
 * choice. generate builds NpcRenderData from that, drawing from a seeded generator when choices
 * exist and otherwise using the fixed arrays.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace Logic
{
	[DataModel]
	public class NPSEquipContainer : AbstractData
	{
		[DataModelProperty(1, "equip")]
		public List<Dictionary<string, object[]>> data;
		
		/// <summary>
		/// Gives null when data is null, a slot is null, or a key does not parse as a short. A
		/// model whose color array is null is left out of its slot, so {"12":[1,3]} becomes {12:
		/// [1, 3]}.
		/// </summary>
		public List<Dictionary<short, List<byte>>> getEquip()
		{
			if(data == null)
				return null;

			List<Dictionary<short, List<byte>>> res = new List<Dictionary<short, List<byte>>>(data.Count);
			foreach(Dictionary<string, object[]> dataItem in data)
			{
				if(dataItem == null)
				{
					UnityEngine.Debug.LogError("Fail to parse npc equipment");
					return null;
				}
				
				Dictionary<short, List<byte>> resItem = new Dictionary<short, List<byte>>();
				
				foreach(KeyValuePair<string, object[]> pair in dataItem)
				{
					string key = pair.Key;
					object[] colors = pair.Value;

					short modelId = 0;

					if(!short.TryParse(key, out modelId))
					{
						UnityEngine.Debug.LogError("Fail to parse npc equipment");
						return null;
					}
					
					if(colors != null)
					{
						List<byte> colorList = new List<byte>(colors.Length);
						foreach(object o in colors)
						{
							// Each color must be a boxed int; any other boxed type throws when
							// unboxed.
							byte color = (byte)(int)o;
							colorList.Add(color);
						}
						
						resItem.Add(modelId, colorList);
					}
				}
				
				res.Add(resItem);
			}
			
			return res;
		}
		
	}

	public class NPCEquipData: AbstractData
	{
		public const int SEX_MALE = 0;
		public const int SEX_FEMALE = 1;

		[PropertyBinder]		public int id;		
		[PropertyBinder]		public bool female;
		[PropertyBinder]		public string name;

		private bool hasRandom;
		public List<Dictionary<short, List<byte>>> equip;
		public short[] fixedEquip = new short[8];
		public byte[] fixedColors = new byte[8];
		
		public NPCEquipData() : base()
		{
		}
		
		public override int getId()
		{
			return id;
		}
		
		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if(fieldName == "equip")
			{
				string s = (string)fieldValue;
				if (!string.IsNullOrEmpty(s))
				{
					// The wrapper makes the bare array readable as the container's equip property.
					string data = "{\"equip\":" + fieldValue + "}";
					JsonData dataJson = global::JsonExtention.getJsonData(data);
					 
					NPSEquipContainer content = PropertyBinder.readDataModel_Json<NPSEquipContainer>(dataJson);
					if(content != null)
					{
						List<Dictionary<short, List<byte>>> parsedEquip = content.getEquip();
						equip = parsedEquip;
						if(parsedEquip != null)
						{
							initEquipSet();
							return true;
						}
					}
					
					UnityEngine.Debug.LogError("Fail to parse npc equipment");
				}

				// The field counts as handled even after a failed parse; in that case equip may be
				// null and generate leaves every slot empty.
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		public int getSex()
		{
			return female ? SEX_FEMALE : SEX_MALE;
		}

		/// <summary>
		/// Calls r.Next twice per non-empty slot, first for the model and then for the color, so
		/// the same seed gives the same outfit; reordering these calls would change the results for
		/// every seed. Null or empty slots stay 0. The fixed branch hands over this object's own
		/// arrays rather than copies.
		/// </summary>
		internal UnitRenderData generate(int seed)
		{
			NpcRenderData res = new NpcRenderData(this);

			if(equip != null)
			{
				if(hasRandom)
				{
					System.Random r = new System.Random(seed);

					for(int i = 0; i < equip.Count; ++i)
					{
						Dictionary<short, List<byte>> set = equip[i];

						if(set != null && set.Count > 0)
						{
							int itemIndex = r.Next(set.Count);
							// The model comes from the Dictionary's enumeration order at the drawn
							// index.
							short modelId = new List<short>(set.Keys)[itemIndex];
							List<byte> colors = set[modelId];

							int colorIndex = r.Next(colors.Count);
							// A model with no colors still consumes a draw, since r.Next(0)
							// returns 0, and then falls back to color 0.
							byte color = colors.Count > 0 ? colors[colorIndex] : (byte)0;

							res.equip[i] = modelId;
							res.colors[i] = color;
						}
					}
				}
				else
				{
					res.equip = fixedEquip;
					res.colors = fixedColors;
				}
			}

			return res;
		}

		private void initEquipSet()
		{
			if(equip == null)
				return;

			for(int i = 0; i < equip.Count; ++i)
			{
				Dictionary<short, List<byte>> set = equip[i];

				if(set != null)
				{
					// hasRandom is set once any slot has several models or any model has
					// several colors.
					hasRandom |= set.Count > 1;

					short justId = 0;
					byte justColor = 0;
					bool firstIter = true;
					foreach (KeyValuePair<short, List<byte>> pair in set)
					{
						hasRandom |= pair.Value.Count > 1;
						if(firstIter)
						{
							firstIter = false;
							justId = pair.Key;
							if(pair.Value.Count > 0)
								justColor = pair.Value[0];
						}
					}

					// Only the first eight slots fit the fixed arrays; any later slot only affects
					// hasRandom.
					if(i < fixedEquip.Length)
					{
						fixedEquip[i] = justId;
						fixedColors[i] = justColor;
					}
				}
			}
		}
	}
}
