namespace Logic
{
	/// <summary>
	/// Hero level from which the quests of the map regions are given.
	/// </summary>
	public enum LevelQuest
	{
		TEXT_QUEST_REGION = 5,
		BATTLE_QUEST_REGION = 5
	}

	/// <summary>
	/// Stored hero values whose changes the HUD bars show (StoredHeroData.CHNG_* flags).
	/// </summary>
	public enum StoredHeroDataId
	{
		HARD_M = StoredHeroData.CHNG_MONEY,
		FIGHTS = StoredHeroData.CHNG_FIGHTS,
		ENERGY = StoredHeroData.CHNG_ENERGY
	}

	/// <summary>
	/// Kind of payment for character points (PointsData.PointsType).
	/// </summary>
	public enum eCharPointsPackType
	{
		STEM_CELLS = PointsData.PointsType.TYPE_GENOME
	}

	/// <summary>
	/// Update flags of the stored hero data.
	/// </summary>
	public static class eHeroUpdateFlags
	{
		public const int NONE = 0;
	}

	/// <summary>
	/// Energy costs of fights.
	/// </summary>
	public enum eCasts
	{
		WarRevenge = BattleHandler.FIGHT_ENERGY_COST
	}

	/// <summary>
	/// Style class an ability requires (AbilityProto.reqClass); Default is any class.
	/// </summary>
	public static class GameClass
	{
		public const int Default = 0;
	}

	/// <summary>
	/// Sex an ability requires (AbilityProto.reqSex); NotSet is either sex.
	/// </summary>
	public static class GameSex
	{
		public const int NotSet = 0;
	}

	/// <summary>
	/// State of a group war as the login data checks it (WarInfoData.STATE_*).
	/// </summary>
	public static class WarParams
	{
		public enum WarState
		{
			WAR_STATE_FIGHT = WarInfoData.STATE_WAR
		}
	}
}

namespace Logic
{
	/// <summary>
	/// Concert states (ConcertData.st) under the names the concert hint uses.
	/// </summary>
	public static class ConcertStatus
	{
		public const int NEW = ConcertData.NEW;
		public const int REGISTERING = ConcertData.REGISTRATION_OPEN;
		public const int INPROGRESS = ConcertData.SHOW;
		public const int COMPLETED = ConcertData.FINISHED;
		public const int CANCELED = ConcertData.CANCELED;
		public const int ERROR = ConcertData.ERROR;
	}
}
