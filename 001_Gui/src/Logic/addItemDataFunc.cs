/*
 * Callback delegate that takes an AbstractData item to add and returns nothing.
 */
namespace Logic
{
	public delegate void addItemDataFunc( AbstractData data);
}
