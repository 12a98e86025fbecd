/*
 * NPC prototype bound from data. Its element hook splits comma-separated equip and equipColors
 * strings into short and byte arrays. sex is derived from the icon name, and hasEquip needs a
 * known sex plus both arrays.
 */
using Common;

namespace Logic
{
	public class NPCProto : AbstractData
	{
		[PropertyBinder]		public int id;
		[PropertyBinder]		public string shortName;
		[PropertyBinder]		public string icon;
		[PropertyBinder]		public int level;
		[PropertyBinder]		public int wpn;
		[PropertyBinder]		public int abil1;
		[PropertyBinder]		public int abil2;
		[PropertyBinder]		public int abil3;
		[PropertyBinder]		public int abil4;
		[PropertyBinder]		public bool citizen;
		[PropertyBinder]		public int size;
		[PropertyBinder]		public int speed;
				public short[] equip;
				public byte[] equipColors;

		public NPCProto() : base()
		{
		}

		public override int getId()
		{
			return id;
		}

		/// <summary>
		/// Id 42 gives "TBL_NPC_000042_NAME"; ids of zero or less give an empty string.
		/// </summary>
		public static string getNPCTagName(int id)
		{
			return id > 0 ? string.Format("TBL_NPC_{0:D6}_NAME", id) : string.Empty;
		}

		public static string getNPCTagDesc(int id)
		{
			return id > 0 ? string.Format("TBL_NPC_{0:D6}_DESCRIPTION", id) : string.Empty;
		}

		public static string getNPCTagShortDesc(int id)
		{
			return id > 0 ? string.Format("TBL_NPC_{0:D6}_SHORT_DESCRIPTION", id) : string.Empty;
		}

		/// <summary>
		/// Only name resolves text; description and shortDesc return the raw table keys.
		/// </summary>
		public string name { get { return TextManager.Singleton.GetText(getNPCTagName(id)); }}
		public string description { get { return getNPCTagDesc(id); }}
		public string shortDesc { get { return getNPCTagShortDesc(id); }}
		
		protected override bool _parseElement(string fieldName, object fieldValue)
		{		
			if(fieldName == "equip" || fieldName == "equipColors")
			{
				string s = (string)fieldValue;
				string[] items = null;
				if (!string.IsNullOrEmpty(s))
				{
					// Each array is sized by the first string that fills it, and any token that
					// fails to parse leaves 0, so "5,x,7" becomes {5, 0, 7}.
					items = s.Split(',');
					if(items != null)
					{
						for (var i = 0; i < items.Length; i++)
						{
							var item = items[i];
							if(fieldName == "equip")
							{
								if (equip == null)
									equip = new short[items.Length];
									short itemId = 0;
									short.TryParse(item, out itemId);
									equip[i] = itemId;
							}
							if(fieldName == "equipColors")
							{
								if (equipColors == null)
									equipColors = new byte[items.Length];
									byte itemColor = 0;
									byte.TryParse(item, out itemColor);
									equipColors[i] = itemColor;
							}
						}
					}
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		public int sex
		{
			get
			{
				// HERO gives 0 and HERO_GIRL gives 1; any other icon gives -1, which makes
				// hasEquip false.
				if (icon == "HERO")
				{
					return 0;
				}
				
				if (icon == "HERO_GIRL")
				{
					return 1;
				}
				
				return -1;
			}
		}
		
		public bool hasEquip()
		{
			return sex >= 0 && equip != null && equipColors != null;
		}
	}
}
