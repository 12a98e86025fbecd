/*
 * Binds one stem cell jar prototype and exposes stemCellsCount as cellCount. It derives an
 * animation state name, "b" plus the id such as b3, and six-digit padded name and description tag
 * keys, which are empty for ids of zero or below.
 */
namespace Logic
{
	public class StemCellJarProto : AbstractData
	{
		[PropertyBinder]
		public int id;
		
		[PropertyBinder]
		public int stemCellsCount;

		public int cellCount { get { return stemCellsCount; } }
		
		[PropertyBinder]
		public int fillTime;
		
		[PropertyBinder]
		public string shortName;

		[PropertyBinder]
		public int priority;

		public override int getId ()
		{
			return this.id;
		}

		public string GetAnimationState()
		{
			return "b" + id;
		}

		public string getJarTagName ()
		{
			return id > 0 ? string.Format ("TBL_STEM_CELL_JAR_{0:D6}_NAME", id) : string.Empty;
		}

		public string getJarTagDesc ()
		{
			return id > 0 ? string.Format ("TBL_STEM_CELL_JAR_{0:D6}_DESCRIPTION", id) : string.Empty;
		}
	}
}
