namespace Gui
{
using GameObject = UnityEngine.GameObject;

// модель данных отображения одного друга 
public class SocialFriendData
{
	/// <summary>
	/// The two ids are kept separate, and snName tells which social network they belong to.
	/// </summary>
	public SocialFriendData(string pName, string pId, string pId2, sbyte snName)
	{
		PlayerName = pName;
		PlayerSnID = pId;
		PlayerSnID2 = pId2;
		SnName = snName;
	}

	// имя игрока фейсбук 
	public string PlayerName{get; set;}

	// идентификатор игрока в соц. сети (ID_FB, ID_VK, ID_OK и т.д.)
	public string PlayerSnID{get; set;}

	// второй идентификатор игрока в соц. сети, (USER_ID_FB, USER_ID_VK, USER_ID_OK и т.д.)
	public string PlayerSnID2{get; set;}
	
	// тип соц. сети
	public sbyte SnName{get; set;}
}
}
