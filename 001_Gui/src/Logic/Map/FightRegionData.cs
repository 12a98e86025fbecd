/*
 * Holds the current fight region id and copies it to and from the CUR_FIGHT_REGION game setting:
 * Store writes it and Restore reads it back.
 */
namespace Logic.Map
{
	public sealed class FightRegionData : AbstractData
	{
		public FightRegionData() : base()
		{
		}
		public int RegionId{ get; set; }
		
		public void Store()
		{
			GameSettings.SetIntOption( GameSettings.Options.CUR_FIGHT_REGION, RegionId );
		}
		
		public void Restore()
		{
			this.RegionId = GameSettings.GetIntOption( GameSettings.Options.CUR_FIGHT_REGION );
		}
	}
}
