/*
 * Promo event kinds; TYPE_NONE is zero, the default value.
 */
namespace Logic
{
	public enum PromoEventType
	{
		TYPE_NONE,
		TYPE_DUNGEON,
		TYPE_PVP,
		TYPE_TOURNAMENT,
		TYPE_LOOT,
		TYPE_MATCH3
	}
}
