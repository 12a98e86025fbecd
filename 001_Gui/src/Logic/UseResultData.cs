/*
 * Extends a reward with the outcome of using an item. After the normal parse it resolves the
 * source and key items from the player's hero by the ids held in id and ky. It also turns a reroll
 * field into a CustomPrice, which hasReroll checks.
 */
using BattleSerializer;
using Logic.ProtocolModels;



namespace Logic
{
	public class UseResultData : RewardData
	{
		[PropertyBinder]
		public int id;
		[PropertyBinder]
		public int protoId;
		[PropertyBinder]
		public int ky;
		[PropertyBinder]
		public int crash;
		[PropertyBinder]
		public int bpId;
		[PropertyBinder]
		public bool toxic;
		[PropertyBinder]
		public Item src;
		[PropertyBinder]
		public Item key;
		[PropertyBinder]
		public int[] grammy;
		[PropertyBinder]
		public HeroBodyProtocolModel body;

		[PropertyBinder("uitm")]
		public ItemProtocolModel usedItem;

		public CustomPrice rerollPrice;

		public UseResultData ()
		{
		}

		/// <summary>
		/// The base result is ignored and true is always returned. src and key are looked up after
		/// the base parse, so the ids just read are used and replace whatever src and key held.
		/// </summary>
		public override bool parse (object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
		{
			base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
			src = GameData.hero.findItem (id);
			key = GameData.hero.findItem (ky);
			return true;
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "reroll" && fieldValue != null && fieldValue is CustomPriceProtocolModel)
			{
				CustomPriceProtocolModel model = fieldValue as CustomPriceProtocolModel;
				rerollPrice = new CustomPrice();
				rerollPrice.parse(model, false);
				return true;
			}

			return base._parseElement(fieldName, fieldValue);
		}

		/// <summary>
		/// False when there is no reroll price or the price reports itself empty.
		/// </summary>
		public bool hasReroll ()
		{
			return rerollPrice != null && !rerollPrice.isEmpty();
		}
	}
}
