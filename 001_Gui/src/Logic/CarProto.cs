#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;
using System.Collections.Generic;
using System.Xml;

namespace Logic
{
	public class CarProto : AbstractData
	{
		public const int STATUS_NORMAL = 1;
		public const int STATUS_COMPLETE = 2;
		public const int STATUS_BUSY = 3;
		public const int STATUS_LEVEL_REQ = 4;

		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string shortName;

		[PropertyBinder]
		public bool unique;

		[PropertyBinder]
		public int reqLevel;

		[PropertyBinder]
		public int reqFactoryLevel;

		[PropertyBinder]
		public int reqCarId;

		[PropertyBinder]
		public int maxLevel;

		[PropertyBinder]
		public int money;

		[PropertyBinder]
		public int stars;

		public Car defBonus;

		public Car maxBonus;

		public CarProto()
		{
		}

		public override int getId()
		{
			return id;
		}
		
		public static string getCarTag(int id, string prefix)
		{
			return id > 0 ? string.Format("TBL_CAR_{0:D6}_{1}", id, prefix) : string.Empty ;
		}

		public string name
		{
			get
			{
				return getCarTag(id, "NAME");
			}
		}

		public string description
		{
			get
			{
				return getCarTag(id, "DESCRIPTION");
			}
		}

		public string hint
		{
			get
			{
				return getCarTag(id, "HINT");
			}
		}

		protected override bool _parseNode(System.Xml.XmlNode childNode)
		{
			if (childNode.Name == "bonus")
			{
				defBonus = new Car();
				defBonus.parse(childNode, false);
			}
			else if (childNode.Name == "maxBonus")
			{
				maxBonus = new Car();
				maxBonus.parse(childNode, false);
			}
			return base._parseNode(childNode);
		}

		public string buildReqText(HeroData hero, List<CarFactory> factories, bool reqOnly, uint colReq, uint colNorm)
		{
			string req = string.Empty;
			bool ok;

			if (reqLevel > 0)
			{
				ok = (hero.lvl >= reqLevel);
				string text = TextManager.Singleton.ParseAndFormat("CARS_CAR_REQ_HERO_LEVEL", reqLevel);
				text = Gui.FormattedText.getColored(text, ok ? colNorm : colReq);
				if (!reqOnly || !ok)
				{
					req += text;
				}
			}

			if (reqFactoryLevel > 0)
			{
				string text = TextManager.Singleton.ParseAndFormat("CARS_CAR_REQ_FACTORY_LEVEL", reqFactoryLevel);
				ok = true;
				foreach (CarFactory fact in factories)
				{
					if (fact.lvl < reqFactoryLevel)
					{
						ok = false;
						break;
					}
				}
				text = Gui.FormattedText.getColored(text, ok ? colNorm : colReq);
				if (!reqOnly || !ok)
				{
					if (!string.IsNullOrEmpty(req))
					{
						req += "<br>";
					}
					req += text;
				}
			}

			if (reqCarId > 0)
			{
				CarProto prevCar = GameData.getCar(reqCarId);
				string text = TextManager.Singleton.ParseAndFormat("CARS_CAR_REQ_PREV_CAR", prevCar.name);
				ok = GameData.hero.findCar(prevCar.id) != null;
				text = Gui.FormattedText.getColored(text, ok ? colNorm : colReq);
				if (!reqOnly || !ok)
				{
					if (!string.IsNullOrEmpty(req))
					{
						req += "<br>";
					}
					req += text;
				}
			}
			return req;
		}

	}

}
