/*
 * Holds one bound group message; isRoot is true when pid is 0.
 */
namespace Logic.Group {
	public class GroupMessageData : AbstractData {
		[PropertyBinder]
		public int hid;
		[PropertyBinder]
		public string n;
		[PropertyBinder]
		public int l;
		[PropertyBinder]
		public int c;
		[PropertyBinder]
		public int mid;
		[PropertyBinder]
		public int pid;
		[PropertyBinder]
		public string msg;
		[PropertyBinder]
		public long tm;
		[PropertyBinder]
		public int cm;

		public bool isRoot() {
			return pid == 0;
		}
	}
}
