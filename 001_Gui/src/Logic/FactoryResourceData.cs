/*
 * Holds a resource id and count, filled by binding or copied from a
 * BattleSerialiser.ResourceSerializer through fromSerizlizer.
 */
namespace Logic
{
	using static GameCore;
	using Common;
	using GameUtils;


	using UnityEngine;

    public class FactoryResourceData : AbstractData
    {
		[PropertyBinder]
		public int rid;

		[PropertyBinder]
		public int c;

		public FactoryResourceData()
		{
		}

		public void fromSerizlizer(BattleSerialiser.ResourceSerializer data)
		{
			this.rid = data.resourceId;
			this.c = data.count;
		}

	}
}
