/*
 * Event subclasses that tag a base Event with a GameEvent code and carry that code's data, such as
 * a combo count, a blocker level, affected cells, a match position or a finished game's history.
 */
using System;
using System.Collections.Generic;
using Logic;

namespace Match3
{
	public class MatchGameEvent: Event {
		public MatchGameEvent(GameEvent evt) : base(evt) {}
	}

	public class MatchGameComboEvent: Event {
		public MatchGameComboEvent(Int32 count) : base(GameEvent.COMBO) {
			Count = count;
		}
		public Int32 Count{ get; set;}
	}

	public class MatchGameBlockerShowEvent: Event {
		public MatchGameBlockerShowEvent(Int32 level) : base(GameEvent.BLOCKER_SHOW) {
			Level = level;
		}
		public Int32 Level{ get; set;}
	}

	public class MatchGameLessStoneActiveEvent: Event {
		public MatchGameLessStoneActiveEvent(Int32 cnt, String tp, List<Match3Cell> cells) : base(GameEvent.LESS_STONE_ACTIVE) {
			Count = cnt;
			Type = tp;
			Cells = cells;
		}
		public Int32 Count{ get; set;}
		public String Type{get; set;}
		public List<Match3Cell> Cells{get; set;}
	}

	/// <summary>
	/// The one-argument constructor leaves MatchInfo null and X and Y at zero; no constructor sets
	/// ComboInfo, so it is set only through its property.
	/// </summary>
	public class MatchGameOnMatchEvent: Event {
		public MatchGameOnMatchEvent(GameEvent evt) : base(evt) {}
		
		public MatchGameOnMatchEvent(GameEvent evt, MusBoxInfo minfo, Int32 x, Int32 y) : base(evt) {
			MatchInfo = minfo;
			X = x;
			Y = y;
		}
		public MusBoxInfo MatchInfo{get; set;}
		public MusBoxInfo ComboInfo{get; set;}
		public Int32 X{get; set;}
		public Int32 Y{get; set;}
	}

	public class MatchGameGameFinishedEvent: Event {
		/// <summary>
		/// The list is stored by reference, so later changes by the caller show through History.
		/// </summary>
		public MatchGameGameFinishedEvent(List<Int32[]> hist) : base(GameEvent.GAME_FINISHED) {
			History = hist;
		}
		public List<Int32[]> History{get; set;}
	}
}
