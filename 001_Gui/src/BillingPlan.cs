/// <summary>
/// Holds one purchasable plan: rubins, bonus, reals, item id, and whether it is marked as the
/// player's choice.
/// </summary>
public sealed class BillingPlan
{
	public int rubins;
	public int bonus;
	public int reals;
	public string itemId;
	public bool isPlayerChoice;
	
	public BillingPlan(int rubins, int bonus, int reals, string itemId, bool isPlayerChoice)
	{
		this.isPlayerChoice = isPlayerChoice;
		this.rubins = rubins;
		this.reals = reals;
		this.bonus = bonus;
		this.itemId = itemId;
	}
}
