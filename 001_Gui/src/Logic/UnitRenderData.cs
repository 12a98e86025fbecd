namespace Logic
{
	/// <summary>
	/// What a unit is drawn with: sex, style class, equipment and its colours, with name and level.
	/// </summary>
	public class UnitRenderData : AbstractData
	{
		[PropertyBinder]
		public int sex;

		[PropertyBinder]
		public string name;

		[PropertyBinder]
		public int classID;

		[PropertyBinder]
		public int lvl;

		[PropertyBinder]
		public short[] equip;

		public byte[] colors;

		public int id
		{
			get { return getId(); }
		}

		public virtual bool isInited()
		{
			return equip != null && colors != null;
		}

		public virtual void initHeroLook(HeroLook look)
		{
			if (look == null) return;
			name = look.name;
			lvl = look.lvl;
			setLook(look);
		}

		public bool isSameLook(UnitRenderData look)
		{
			return look != null && isSameLook(look.sex, look.classID, look.equip, look.colors);
		}

		public bool isSameLook(int sex, int classID, short[] equip, byte[] colors)
		{
			return this.sex == sex && this.classID == classID && _isSame(this.equip, equip) && _isSame(this.colors, colors);
		}

		/// <summary>
		/// Forgets the look, so the next comparison finds it changed.
		/// </summary>
		public void clearLook()
		{
			sex = 0;
			classID = 0;
			equip = null;
			colors = null;
		}

		public void setLook(UnitRenderData look)
		{
			if (look == null) return;
			setLook(look.sex, look.classID, look.equip, look.colors);
		}

		/// <summary>
		/// The arrays are copied, so later changes of the source do not change this look.
		/// </summary>
		public void setLook(int sex, int classID, short[] equip, byte[] colors)
		{
			this.sex = sex;
			this.classID = classID;
			this.equip = equip != null ? (short[])equip.Clone() : null;
			this.colors = colors != null ? (byte[])colors.Clone() : null;
		}

		private static bool _isSame<T>(T[] a, T[] b)
		{
			if (a == b) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; ++i)
			{
				if (!a[i].Equals(b[i])) return false;
			}
			return true;
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "colors")
			{
				byte[] colorsArray = null;
				if (fieldValue != null && fieldValue.GetType().IsArray)
				{
					var list = (System.Collections.IList)fieldValue;
					colorsArray = (colors != null && colors.Length == list.Count) ? colors : new byte[list.Count];
					for (int i = 0; i < colorsArray.Length; ++i)
						colorsArray[i] = unchecked((byte)System.Convert.ToInt32(list[i]));
				}
				colors = colorsArray;
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}
	}
}
