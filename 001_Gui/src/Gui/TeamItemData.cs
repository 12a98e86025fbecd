/*
 * Carries one team's data and its concert's data for a list item; both accessors return null until
 * Init sets them.
 */
using Logic;
using Animations;

namespace Gui
{
	public class TeamItemData : ScrollableItemData
	{
		ConcertTeamData _team_data;
		ConcertData _concert_data;

		public TeamItemData() {}
		public ConcertTeamData team_data(){return _team_data;}
		public ConcertData concert_data(){return _concert_data;}
	
		public void Init(ConcertTeamData team_data, ConcertData concert_data)
		{
			_team_data = team_data;
			_concert_data = concert_data;
		}
	}
}
