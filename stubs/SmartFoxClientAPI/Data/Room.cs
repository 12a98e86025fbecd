// Stands in for the SmartFox 1.x client's Room (only its name is used).
namespace SmartFoxClientAPI.Data
{
    public class Room
    {
        private readonly string _name;

        public Room(string name)
        {
            _name = name;
        }

        public string GetName()
        {
            return _name;
        }
    }
}
