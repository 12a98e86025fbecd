namespace Logic
{
	/// <summary>
	/// Model for parsing network responses of new type
	/// </summary>
	[DataModel]
	public class RoulettePocketData : AbstractData
	{
		#region Properties
		/// <summary>
		/// Pocket id
		/// </summary>
		[PropertyBinder]
		public int id;

		/// <summary>
		/// Pocket index
		/// </summary>
		[PropertyBinder]
		public int pos;

		/// <summary>
		/// Reward
		/// </summary>
		[PropertyBinder]
		public RewardData reward;
		#endregion

		#region Protected Methods
		/// <summary>
		/// Processing netwrok response element
		/// </summary>
		/// <param name="Name">Field name from response</param>
		/// <param name="Value">Field value from response</param>
		protected override bool _parseElement(string Name, object Value)
		{
			// A reward that fails to parse makes this return false, leaving reward unset.
			var CanParse = false;

			if (Name == "reward")
			{
				var MayBeInventoryItem = new RewardData();
				if (MayBeInventoryItem.parse(Value, false))
				{
					reward = MayBeInventoryItem;
					CanParse = true;
				}
			}
			else
			{
				// Other fields go to the default binding of the base class.
				CanParse = base._parseElement(Name, Value);
			}

			return CanParse;
		}
		#endregion
	}
}
