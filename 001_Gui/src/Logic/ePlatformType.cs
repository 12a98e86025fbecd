/*
 * Lists platform kinds; NONE is zero, so an unassigned value defaults to it.
 */
namespace Logic
{
    public enum ePlatformType
    {
        NONE = 0,
        WEB,
        VKONTAKTE,
        ODNOKLASSNIKI,
        MYWORLD,        
        FACEBOOK,
        MOBOGENIE,
        IOS,
        DESTINY_ID,
        STEAM,
        WINDOWS,
        OSX,
        GOOGLEPLAY
    }

}
