/*
 * Master record whose id and cost are bound from data; its node hook collects the ids of Ability
 * child nodes, dropping ids of zero or less. initProgram parses a separate data object into a new
 * TrainProgramData, and name yields a table key rather than resolved text.
 */
using System.Collections.Generic;
using System.Xml;

using Common;

namespace Logic
{
	public class MasterData : AbstractData
	{
		[PropertyBinder]		public int id;
		[PropertyBinder]		public int cost;

		public TrainProgramData program;

		public List<int> abilities = new List<int>();

		public override int getId()
		{
			return id;
		}

		public static string getMasterTagName(int id)
		{
			return id > 0 ? string.Format("TBL_MASTER_{0:D6}_NAME", id) : string.Empty;
		}

		public string name { get { return getMasterTagName(id); }}

		protected override bool _parseNode(XmlNode node)
		{
			if(node.Name ==  "Ability")
			{
				int abilityId = XmlHelper.getAsInt32(node, "id");
				if(abilityId > 0)
				{
					abilities.Add(abilityId);
				}
				
				// Returning true marks an Ability node as handled even when its id was dropped;
				// any other node returns false.
				return true;
			}
			
			return false;
		}

		public void initProgram(object data)
		{
			program = new TrainProgramData();
			program.parse(data, false);
		}
	}
}
