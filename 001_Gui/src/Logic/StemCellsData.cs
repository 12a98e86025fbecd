/*
 * Binds four integer fields from data and keeps a list of jar prototypes that starts empty.
 */
using System.Collections.Generic;

namespace Logic
{
	public class StemCellsData : AbstractData
	{
		[PropertyBinder]
		public int sc;
		
		[PropertyBinder]
		public int ft;
		
		[PropertyBinder]
		public int sp;
		
		[PropertyBinder]
		public int ap;

		public List<StemCellJarProto> jarsProtoList = new List<StemCellJarProto>();
	}
}
