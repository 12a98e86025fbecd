/*
 * Holds one car's id, upgrade type and level and moves them through an object stream as three ints
 * in that order; readExternal must consume them in the same order that writeExternal produced
 * them.
 */
namespace BattleSerialiser
{
	/// <summary>
	/// Car serializer.
	/// </summary>
	public class CarSerializer
	{
		public BattleSerializer.VersionKeeper ver;
		
		public int carId;
		
		public int upgradeType;
		public int level;
		
		public CarSerializer()
		{}
		
		public CarSerializer(int carId, int upgradeType, int level)
		{
			this.carId = carId;
			this.upgradeType = upgradeType;
			this.level = level;
		}
		
		public virtual void writeExternal(BattleSerializer.ObjectOutput outObj) 
		{
			outObj.writeInt(this.carId);
			outObj.writeInt(this.upgradeType);
			outObj.writeInt(this.level);
		}

		public virtual void readExternal(BattleSerializer.ObjectInput inObj) 
		{
			this.carId = inObj.readInt();
			this.upgradeType = inObj.readInt();
			this.level = inObj.readInt();
		}
	
	}
}
