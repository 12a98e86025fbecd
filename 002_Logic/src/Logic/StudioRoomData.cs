/*
 * Studio room row whose fields are bound through PropertyBinder; its id also yields a name tag.
 */
namespace Logic
{
	[DataModel]
	public class StudioRoomData : AbstractData
	{
		[PropertyBinder]
		public int id;
		
		[PropertyBinder]
		public int reqCls;
		
		[PropertyBinder]
		public int reqSex;
		
		[PropertyBinder]
		public string resId;
		
		[PropertyBinder]
		public int money;
		
		[PropertyBinder]
		public int stars;

        [DataModelProperty(1)]
        public string dataEx;

		public override int getId()
		{
			return id;
		}

        public static string getStudioRoomTagName(int id)
        {
            // For id 42 this gives TBL_STUDIO_ROOM_000042_NAME; D6 pads to at least six digits,
            // and an id of 0 or less gives an empty string.
            return id <= 0 ? string.Empty : string.Format("TBL_STUDIO_ROOM_{0:D6}_NAME", id);
        }

        public string name
        {
            get
            {
                return getStudioRoomTagName(id);
            }
        }
	}
}
