// Stands in for the SmartFox 1.x client's SyncArrayList (a locked object list, used by Data/Zone.cs).
using System.Collections;

namespace SmartFoxClientAPI.Util
{
    public class SyncArrayList : IEnumerable
    {
        private readonly ArrayList _list = new ArrayList();

        public object ObjectAt(int index)
        {
            lock (_list) return _list[index];
        }

        public IEnumerator GetEnumerator()
        {
            lock (_list) return ((ArrayList)_list.Clone()).GetEnumerator();
        }
    }
}
