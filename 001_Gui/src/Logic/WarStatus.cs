namespace Logic
{
	/// <summary>
	/// State of a group in the group war, numbered as the server's war states
	/// (WarInfoData.STATE_*), and the war result codes.
	/// </summary>
	public enum WarStatus
	{
		Obstructing = WarInfoData.STATE_IMMUNITY,
		Peace = WarInfoData.STATE_AVAILABLE,
		FreeForWar = WarInfoData.STATE_AVAILABLE,
		Prepare = WarInfoData.STATE_PREPARE,
		War = WarInfoData.STATE_WAR,
		Battle = WarInfoData.STATE_WAR,
		Attacking = WarInfoData.STATE_WAR,
		Defending = WarInfoData.STATE_WAR,
		End = WarInfoData.STATE_COOLDOWN,
		QuestPhase = WarInfoData.STATE_EXPLORATION,
		AutoFix = WarInfoData.STATE_FINISHED,
		FINISHED = WarInfoData.STATE_FINISHED,
		Expired = WarInfoData.STATE_FROZEN,
		Holded = WarInfoData.STATE_FROZEN,

		// war result (WarInfoData.rs)
		AttackerWin = 1,
		DefenderWin = -1
	}

	/// <summary>
	/// War state as the war member widgets read it.
	/// </summary>
	public enum eWarStatus
	{
		RUN = WarInfoData.STATE_WAR,
		LOST = WarInfoData.STATE_FINISHED
	}

	/// <summary>
	/// War states the tutorial checks.
	/// </summary>
	public static class WarInfo
	{
		public static class Status
		{
			public const int War = WarInfoData.STATE_WAR;
		}
	}
}
