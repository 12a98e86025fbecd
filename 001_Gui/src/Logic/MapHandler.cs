/*
 * Loads the region map from the server and picks a fighting region when none is chosen yet.
 * _handleGetMap parses the regions first. When the current region id is 0, it takes the server's
 * current region, or the best region for the hero's class if that is also 0. It then stores and
 * notifies that region and clears the fight list.
 */
using static GameCore;

using Logic.ProtocolModels;

namespace Logic
{
	public class MapHandler : AbstractHandler
	{
		public static MapHandler instance = null;

		public MapHandler(Network.NetworkClient networkClient) : base(networkClient)
		{
			_registerHandler(SUB_GET_MAP, _handleGetMap);
		}

		//********************************************************************
		// Команды
		//********************************************************************
		public const string SUB_GET_MAP = "map";

		//********************************************************************
		// Обработать ответ на запрос данных о карте
		//********************************************************************
		private void _handleGetMap(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<GetMapResponseProtocolModel>();
			if (command != null)
			{
				GameData.parseMapRegions(command.regions);
				// A region that is already set is kept, and the fight list is left untouched.
				if (GameData.curFightRegion.RegionId == 0)
				{
					int regid = command.currentRegionId;
					if (regid == 0)
						regid = GameData.findBestRegion(GameData.hero.classID);
					GameData.curFightRegion.RegionId = regid;
					GameData.curFightRegion.Store();
					GameData.curFightRegion.notify();
					GameData.ClearFightList();
				}
			}
		}
	}
}
