/*
 * Special offer lot kinds: Item 0, Exchanger 1, Inapp 2.
 */
namespace Logic
{
	public enum SpecialOfferLotType {
		Item,
		Exchanger,
		Inapp
	}
}
