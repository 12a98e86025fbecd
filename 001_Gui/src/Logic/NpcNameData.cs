/*
 * Name table entry; isMale treats sex 0 as male, and checkLocale is true when the ru flag equals
 * the flag passed in.
 */
namespace Logic
{
	public class NpcNameData : AbstractData
	{
		[PropertyBinder]		public int id;
		[PropertyBinder]		public string name;
		[PropertyBinder]		public int sex;
		[PropertyBinder]		public bool ru;

		public NpcNameData() : base()
		{
		}

		public override int getId()
		{
			return id;
		}
		
		public bool isMale()
		{
			return sex == 0;
		}
		
		public bool checkLocale(bool curRus)
		{
			return ru == curRus;
		}
	}
}
