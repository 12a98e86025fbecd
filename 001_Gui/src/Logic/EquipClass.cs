/*
 * Binds an equipment class row, its id and label, and maps ids above zero to a six-digit padded
 * name tag key, empty otherwise.
 */
namespace Logic
{
	public class EquipClass : AbstractData
	{
		[PropertyBinder]
		public int id;
		
		[PropertyBinder]
		public string label;

		public override int getId ()
		{
			return this.id;
		}
		
		public static string getEquipClassTagName (int id)
		{
			return id > 0 ? string.Format ("TBL_EQUIP_CLASS_{0:D6}_NAME", id) : string.Empty;
		}
		
		public string name {
			get { return EquipClass.getEquipClassTagName (this.id); }
		}
	}
}
