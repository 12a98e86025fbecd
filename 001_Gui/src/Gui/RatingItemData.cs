/*
 * Flattens one protocol rating row into fields for a list row, replacing missing optional values
 * with 0; a null model leaves all defaults, including Id -1, which never matches a remembered
 * selection.
 */
using UnityEngine;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	public class RatingItemData : ScrollableItemData
	{
		public string Username = null;
		public string Groupname = null;
		public int Level = 0;
		public int ClassId = 0;
		public int GroupId = 0;
		public long Fame = 0;
		public int Sex = 0;
		public int Rate = 0;
		public int Id = -1;
		public int Size = 0;
		public int WarStatus = 0;
		public int WarStatusTime = 0;
		
		public short[] equipment = null;
		public byte[] equipColors = null;
		/// <summary>
		/// Set by parseRaiting to 0 or 1 in alternation for row striping.
		/// </summary>
		public uint ImageFrameId = 0;

		public RatingItemData( RatingDataProtocolModel data )
		{
			if( data != null)
			{
				Username = data.name;
				Groupname = data.groupName;
				GroupId = data.groupId;
				Level = data.level.GetValueOrDefault();
				Size = data.size.GetValueOrDefault();
				ClassId = data.classId.GetValueOrDefault();
				Fame = data.fame.GetValueOrDefault();
				Sex = data.sex.GetValueOrDefault();
				Rate = data.rate;
				Id = data.id;
				WarStatus = data.status.HasValue ? data.status.Value : 0;
				WarStatusTime = data.statusTime.HasValue ? data.statusTime.Value : 0;

				if( data.equipment != null )
				{
					equipment = data.equipment.ToArray();
				}
				
				// Each color value is cast to byte when it is copied.
				if( data.equipColors != null )
				{
					equipColors = new byte[data.equipColors.Length];
					
					for(int i = 0; i < data.equipColors.Length; ++i)
						equipColors[i] = (byte)data.equipColors[i];
				}
			}
		}
	}
}
