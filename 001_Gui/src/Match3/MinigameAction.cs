namespace Match3
{
	/// <summary>
	/// Actions recorded in the match game history, numbered as MatchGameHistoryEventType.
	/// </summary>
	public enum MinigameAction
	{
		PLAYER_SWAP = MatchGameHistoryEventType.HISTORY_MOVE,
		BONUS = MatchGameHistoryEventType.HISTORY_MULTI,
		LESS_STONE = MatchGameHistoryEventType.HISTORY_COLOR,
		END_GAME = MatchGameHistoryEventType.HISTORY_FINISH
	}
}
