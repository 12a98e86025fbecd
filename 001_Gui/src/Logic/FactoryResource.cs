#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;

namespace Logic
{
	public class FactoryResource : AbstractData
	{

		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string icon;
		public FactoryResource()
		{
		}

		public override int getId()
		{
			return id;
		}

		public static string getFactoryResourceTag(int id, string prefix)
		{
			return id > 0 ? string.Format("TBL_CAR_FACTORY_RES_{0:D6}_{1}", id, prefix) : string.Empty ;
		}

		public string name
		{
			get
			{
				return getFactoryResourceTag(id, "NAME");
			}
		}

		public string description
		{
			get
			{
				return getFactoryResourceTag(id, "DESCRIPTION");
			}
		}

	}

}
