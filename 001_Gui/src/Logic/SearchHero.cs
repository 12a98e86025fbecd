/*
 * Holds one hero entry from a search result and serves its stat fields through the IHeroBase
 * getters. It parses the em, at, colors and rwd fields itself and passes every other field to the
 * base parser. buildReward renders the nested reward as currency icons only.
 */
using System;
using System.Collections;
using Logic;
using Logic.Group;
using static Logic.GameEnum;
using static Logic.GameRender;
using Logic.ProtocolModels;



namespace Logic
{
	public class SearchHero : UnitRenderData, IHeroBase
	{
		[PropertyBinder]
		public int id;
		[PropertyBinder]
		public int grId;
		[PropertyBinder]
		public string gn;
		[PropertyBinder]
		public bool acc;
		[PropertyBinder]
		public bool own;
		[PropertyBinder]
		public string desc;
		[PropertyBinder]
		public int wins;
		[PropertyBinder]
		public int loss;
		[PropertyBinder]
		public GroupEmblemData emblem;
		[PropertyBinder]
		public int etl;
		[PropertyBinder]
		public RewardData reward;
		[PropertyBinder]
		public int cvrd;
		[PropertyBinder]
		public bool rt;
		/// <summary>
		/// Created up front, so the at field parses into this same object instead of replacing it.
		/// </summary>
		public AttackTimeStatus atm = new AttackTimeStatus();
		[PropertyBinder]
		public int str;
		[PropertyBinder]
		public int dex;
		[PropertyBinder]
		public int vit;
		[PropertyBinder]
		public int talent;

		public SearchHero ()
		{
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "em") 
			{
				emblem = new GroupEmblemData ();
				emblem.parse (fieldValue, false);
			} 
			else if (fieldName == "at") 
			{
				atm.parse (fieldValue, false);
			}        
			else if (fieldName == "colors")
			{
				// A null value clears colors. An array is copied byte by byte, reusing the current
				// array when the lengths match; any other value leaves colors unchanged.
				// Convert.ToByte throws for numbers outside 0 to 255.
				byte[] colorsArray = null;
				if (fieldValue != null)
				{
					colorsArray = colors;
					var type = fieldValue.GetType();
					if (type.IsArray)
					{
						var protoArray = (IList) fieldValue;
						if (colorsArray == null || colorsArray.Length != protoArray.Count)
						{
							colorsArray = new byte[protoArray.Count];
						}
						for (int i = 0; i < colorsArray.Length; i++)
						{
							var value = Convert.ToByte(protoArray[i]);
							colorsArray[i] = value;
						}
					}
				}
				colors = colorsArray;
			}
			else if (fieldName == "rwd")
			{
				reward = new RewardData();
				reward.parse(fieldValue, false);
			}
			else
			{
				return base._parseElement(fieldName, fieldValue);
			}
			
			return true;
		}

		/// <summary>
		/// needItems is false here, so items never appear; a missing reward gives an empty string.
		/// </summary>
		public string buildReward(IconSize iconSize, string delimiter)
		{
			return (reward != null) ? reward.buildText(iconSize, false, false, delimiter, false) : string.Empty;
		}
		
		public string buildRewardHint()
		{
			return string.Empty;
		}

		public int getStrength ()
		{
			return str;
		}

		public int getDexterity ()
		{
			return dex;
		}

		public int getVitality ()
		{
			return vit;
		}

		public int getTalent ()
		{
			return talent;
		}
	}
}
