#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;
using System;

namespace Logic
{
	public class FactoryProto : AbstractData
	{
		public const int MAX_LEVEL = 30;

		public const int TYPE_STRENGTH = 1;
		public const int TYPE_DEXTERITY = 2;
		public const int TYPE_VITALITY = 3;
		public const int TYPE_TALENT = 4;
		public const int TYPE_ALL = 5;

		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string shortName;

		[PropertyBinder]
		public int type;

		[PropertyBinder]
		public int res1;

		[PropertyBinder]
		public int res2;

		[PropertyBinder]
		public int res3;
		public FactoryProto()
		{
		}

		public override int getId()
		{
			return id;
		}

		public static string getFactoryTag(int id, string prefix)
		{
			return id > 0 ? string.Format("TBL_CAR_FACTORY_{0:D6}_{1}", id, prefix) : string.Empty ;
		}

		public string name
		{
			get
			{
				return getFactoryTag(id, "NAME");
			}
		}

		public string description
		{
			get
			{
				return getFactoryTag(id, "DESCRIPTION");
			}
		}

		public string componentName
		{
			get
			{
				string componentTag = "CARS_COMPONENT_" + shortName.ToUpper();
				string text = TextManager.Singleton.GetText(componentTag);
				return !string.IsNullOrEmpty(text) ? text : name;
			}
		}

		public bool hasResource(int resourceId)
		{
			return this.res1 == resourceId || this.res2 == resourceId || this.res3 == resourceId;
		}

	}

}
