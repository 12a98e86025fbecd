/*
 * Item price split into money, stars, reals and three ads amounts.
 */
namespace Logic
{
	public interface IItemPrice
	{
		int Money();

		int Stars();

		int Reals();

		int Ads1();

		int Ads2();

		int Ads3();
	}
}
