// Stands in for the SmartFox 1.x client's User (used only as a type in onPublicMessage).
namespace SmartFoxClientAPI.Data
{
    public class User
    {
    }
}
