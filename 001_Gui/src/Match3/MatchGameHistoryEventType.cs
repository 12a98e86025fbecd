/*
 * Kinds of game history event, numbered zero to four in declared order.
 */
namespace Match3 {
public enum MatchGameHistoryEventType {
	HISTORY_MOVE,
	HISTORY_MULTI,
	HISTORY_COLOR,
	HISTORY_KICK,
	HISTORY_FINISH
}
}
