using System;

namespace SmartFoxClientAPI.Data
{
	public class Zone
	{
		String name=String.Empty;
		SmartFoxClientAPI.Util.SyncArrayList roomList;

		/// <summary>
		/// Creates a Zone with it's name
		/// </summary>
		/// <param name="name">zone's name</param>
		public Zone(String name) {
			this.name=name;
			roomList=new SmartFoxClientAPI.Util.SyncArrayList();
		}

		/// <summary>
		/// Gets zone's name
		/// </summary>
		/// <returns>zone's name</returns>
		public String GetName() {
			return name;
		}

		/// <summary>
		/// Gets specified room using its ID
		/// </summary>
		/// <param name="id">Room's ID</param>
		/// <returns>Room</returns>
		public Room GetRoom(int id) {
			// The stored object is cast to Room, so a non-Room entry throws InvalidCastException.
			return (Room)roomList.ObjectAt(id);
		}
		
		/// <summary>
		/// Gets specified room using its name
		/// </summary>
		/// <param name="name">Room's name</param>
		/// <returns>Room</returns>
		public Room GetRoomByName(String name) {
			// String == compares by value and is case-sensitive. The first matching room wins, and
			// null is returned when none matches.
			Room theRoom=null;
			bool roomFound=false;
			foreach (Room rm in roomList) {
				if (rm.GetName()==name) {
					theRoom=rm;
					roomFound=true;
					break;
				}
			}
			if (roomFound) {
				return theRoom;
			}
			else return null;
		}
	}
}
