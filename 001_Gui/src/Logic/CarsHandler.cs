/*
 * Applies server responses for car and factory commands to the shared GameData state. The
 * constructor maps each sub-command string to a handler. List responses rebuild the hero's car or
 * factory collections from scratch. Accelerate, upgrade and resource-purchase responses update one
 * existing Car or CarFactory in place. Responses with no model, or that name an object not held
 * locally, are ignored.
 */
using Logic.ProtocolModels;
using Network;
using System;
namespace Logic
{
	public class CarsHandler : AbstractHandler
	{
		/// <summary>
		/// Sub-command keys matched against incoming responses; the constructor registers the same
		/// values as literal strings.
		/// </summary>
		public const string LIST = "list";
		public const string FACTORIES_LIST = "flist";
		public const string FACTORY_UPGRADE = "fup";
		public const string FACTORY_ACCELERATE = "facc";
		public const string CAR_BUY = "buy";
		public const string CAR_UPGRADE_INFO = "upinf";
		public const string CAR_UPGRADE = "up";
		public const string RESOURCE_BUY = "rbuy";
		public const string CAR_ACCELERATE = "acc";
		public CarsHandler(NetworkClient client) : base(client)
		{
			this._registerHandler("list", new AbstractHandler.handlerDelegate(this._onCarsList));
			this._registerHandler("flist", new AbstractHandler.handlerDelegate(this._onFactoriesList));
			// A factory-upgrade response goes to the factory-list handler, so its model is read as
			// a CarFactoryListResponseProtocolModel and, when it has a list, replaces the whole
			// factory collection.
			this._registerHandler("fup", new AbstractHandler.handlerDelegate(this._onFactoriesList));
			this._registerHandler("facc", new AbstractHandler.handlerDelegate(this._onFactoryAccelerate));
			this._registerHandler("buy", new AbstractHandler.handlerDelegate(this._onBuy));
			this._registerHandler("upinf", new AbstractHandler.handlerDelegate(this._onCarUpgradeInfo));
			this._registerHandler("up", new AbstractHandler.handlerDelegate(this._onCarUpgrade));
			this._registerHandler("rbuy", new AbstractHandler.handlerDelegate(this._onResouceBuy));
			this._registerHandler("acc", new AbstractHandler.handlerDelegate(this._onCarAccelerate));
		}
		protected void _onCarAccelerate(NetworkEventResponse evt)
		{
			CarProtocolModel model = evt.GetModel<CarProtocolModel>();
			if (model == null)
			{
				return;
			}
			// A zero or negative id skips the lookup, and only a car already in the hero's list is
			// updated, with true passed to parse as in the other in-place updates.
			if (model.carId > 0L)
			{
				Car car = GameData.hero.findCar(model.carId);
				if (car != null)
				{
					car.parse(model, true);
				}
			}
		}
		protected void _onBuy(NetworkEventResponse evt)
		{
			CarBuyResponseProtocolModel model = evt.GetModel<CarBuyResponseProtocolModel>();
			if (model == null)
			{
				return;
			}
		}
		protected void _onResouceBuy(NetworkEventResponse evt)
		{
			CarFactoryProtocolModel model = evt.GetModel<CarFactoryProtocolModel>();
			if (model == null)
			{
				return;
			}
			// Only an already known factory is updated; an unknown factoryId leaves GameData
			// unchanged.
			CarFactory carFactory = GameData.findFactory(model.factoryId);
			if (carFactory != null)
			{
				carFactory.parse(model, true);
			}
		}
		protected void _onCarUpgrade(NetworkEventResponse evt)
		{
			CarUpgradeResponseProtocolModel model = evt.GetModel<CarUpgradeResponseProtocolModel>();
			if (model == null)
			{
				return;
			}
			if (model.car == null)
			{
				return;
			}
			Car car = GameData.hero.findCar(model.car.carId);
			if (car != null)
			{
				// updateFactoryCars runs after the parse, and the factory is then found through
				// the car's fid as it stands after parsing.
				car.parse(model.car, true);
				GameData.updateFactoryCars();
				CarFactory carFactory = GameData.findFactory(car.fid);
				if (carFactory != null)
				{
					carFactory.notify();
				}
			}
		}
		protected void _onCarUpgradeInfo(NetworkEventResponse evt)
		{
			CarUpgradeInfoResponseProtocolModel model = evt.GetModel<CarUpgradeInfoResponseProtocolModel>();
			if (model == null)
			{
				return;
			}
			Car car = GameData.hero.findCar(model.carId);
			// Upgrade data is rebuilt from scratch and null entries are skipped, so an empty list
			// leaves the car with zero upgrades, while a null list leaves the existing upgrades
			// untouched.
			if (car != null && model.list != null)
			{
				System.Collections.Generic.List<CarUpgradeData> list = new System.Collections.Generic.List<CarUpgradeData>(model.list.Count);
				foreach (CarUpgradeProtocolModel current in model.list)
				{
					if (current != null)
					{
						CarUpgradeData carUpgradeData = new CarUpgradeData();
						carUpgradeData.parse(current, false);
						list.Add(carUpgradeData);
					}
				}
				car.upgrades = list;
				car.notify();
			}
		}
		protected void _onFactoryAccelerate(NetworkEventResponse evt)
		{
			CarFactoryProtocolModel model = evt.GetModel<CarFactoryProtocolModel>();
			if (model == null)
			{
				return;
			}
			CarFactory carFactory = GameData.findFactory(model.factoryId);
			if (carFactory != null)
			{
				carFactory.parse(model, true);
			}
		}
		protected void _onFactoriesList(NetworkEventResponse evt)
		{
			CarFactoryListResponseProtocolModel model = evt.GetModel<CarFactoryListResponseProtocolModel>();
			if (model == null)
			{
				return;
			}
			if (model.list != null)
			{
				// Replaces heroFactories with newly built CarFactory objects parsed with false,
				// then refreshes factory cars before listeners receive the FACTORIES event.
				System.Collections.Generic.List<CarFactory> list = new System.Collections.Generic.List<CarFactory>(model.list.Count);
				foreach (CarFactoryProtocolModel current in model.list)
				{
					CarFactory carFactory = new CarFactory();
					carFactory.parse(current, false);
					list.Add(carFactory);
				}
				GameData.heroFactories = list;
				GameData.updateFactoryCars();
				GameData.notify(DataEvent.SubType.FACTORIES, GameData.heroFactories);
			}
		}
		protected void _onCarsList(NetworkEventResponse evt)
		{
			CarListResponseProtocolModel model = evt.GetModel<CarListResponseProtocolModel>();
			if (model == null)
			{
				return;
			}
			if (model.list == null)
			{
				return;
			}
			// The hero's car list is replaced as a whole; for example, a response with three
			// entries yields exactly three new Car objects, and any car missing from it is
			// dropped.
			System.Collections.Generic.List<Car> list = new System.Collections.Generic.List<Car>(model.list.Count);
			foreach (CarProtocolModel current in model.list)
			{
				Car car = new Car();
				car.parse(current, false);
				list.Add(car);
			}
			GameData.hero.cars = list;
			GameData.updateFactoryCars();
			GameData.notify(DataEvent.SubType.CARS, list);
		}
		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			// When base.handleFail returns false, the error is shown here; this override returns
			// true in every case.
			if (!base.handleFail(cmd, subCmd, evt))
			{
				this.showError(evt, true);
			}
			return true;
		}
	}
}
