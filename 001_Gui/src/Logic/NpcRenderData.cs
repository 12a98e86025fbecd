/*
 * Sets sex and eight empty equip and color slots; null data skips this.
 */
namespace Logic
{
	using GameUtils;

	public class NpcRenderData : UnitRenderData
	{
		public NpcRenderData(NPCEquipData data)
		{
			if (data != null)
			{
				sex = data.getSex();
				equip = new short[8];
				colors = new byte[8];
			}
		}
	}
}
