/*
 * Parses "position:name" records separated by ';' into a name-to-position map and answers lookups
 * both ways. For "1:start;10:loop", Find("loop") gives 10. A missing name falls back to position
 * 1, and an unmatched position gives null.
 */
using System.Collections.Generic;
using Common;

namespace Animations
{
	public class LabelsList
	{
		// Labels text
		private string							mText = string.Empty;
		// LabelName => Position
		private Dictionary<string, int>			mList = new Dictionary<string, int>();
	
		public LabelsList(string labels)
		{
			if (labels != string.Empty)
			{
				string[] labelsList = labels.Split(';');
				
				foreach (string record in labelsList)
				{
					string[] nameAndPos = record.Split(':');
					if (nameAndPos.Length == 2)
					{
						string name = nameAndPos[1];

						int pos;
						// Records without exactly one ':', with a non-numeric position or with an
						// empty name are skipped, and for a repeated name the first record wins. A
						// null string throws at Split.
						if (int.TryParse(nameAndPos[0], out pos) && name != string.Empty && !mList.ContainsKey(name))
						{
							mList[name] = pos;
						}
					}
				}
				
				mText = labels;
			}
		}
		
		//public objects
		public int Count
		{
			get { return mList.Count; }
		}
		
		public List<Pair<int, string>> ListAll
		{
			get
			{
				List<Pair<int, string>> list = new List<Pair<int, string>>();
				foreach(KeyValuePair<string, int> kvalue in mList)
					list.Add(new Pair<int, string>(kvalue.Value, kvalue.Key));
				
				return list;
			}
		}
		
		public bool TryToFind(string name, out int position)
		{
			if( !mList.TryGetValue(name, out position) )
			{
				position = 1;
				return false;
			}
			
			return true;
		}

		public int Find(string name)
		{
			int position;
			if( TryToFind(name, out position) )
				return position;
			
			return 1;
		}
		
		public string FindLabel(int position)
		{
			foreach(KeyValuePair<string, int> kvalue in mList)
			{
				if(kvalue.Value == position)
					return kvalue.Key;
			}
			return null;
		}
		// Finds the nearest label whose position is not after the given position
		public string FindNearestLabel(int position)
		{
			// Only labels at or before position count. With labels at 1 and 10, position 7 gives
			// the label at 1 and position 0 gives null; a distance of 0 ends the scan early.
			int minDist = int.MaxValue;
			string nearestLabel = null;
			foreach(KeyValuePair<string, int> kvalue in mList)
			{
				if (kvalue.Value > position)
					continue;

				int dist = position - kvalue.Value;
				if (dist < minDist)
				{
					minDist = dist;
					nearestLabel = kvalue.Key;
				}

				if (minDist == 0)
					break;
			}
			return nearestLabel;
		}
		
		public override string ToString()
		{
			return mText;
		}
	}
}
