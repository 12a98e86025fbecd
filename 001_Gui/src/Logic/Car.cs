/*
 * Holds a car's state parsed from server data, either XML or protocol models, and turns it into
 * upgrade checks and display text. _parseElement handles the hint field and the "ups" list and
 * passes every other field to the base class. _parseData then recomputes isUpgrading from the
 * session's server time. Timing fields uptm and stm are in seconds, while time arguments are in
 * milliseconds and are divided by 1000 before comparing. CarElement is a small record filled from
 * a serializer that yields a reward icon name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;
using Gui;
using GameUtils;
using Logic.ProtocolModels;
using BattleSerialiser;
using static GameCore;

namespace Logic
{
	public class Car : AbstractData
	{
		[PropertyBinderAttribute] public int id;
		[PropertyBinderAttribute] public int fid;

		[PropertyBinderAttribute] public int uptm;
		[PropertyBinderAttribute] public int stm;

		[PropertyBinderAttribute] public int strLvl;
		[PropertyBinderAttribute] public int dexLvl;
		[PropertyBinderAttribute] public int vitLvl;
		[PropertyBinderAttribute] public int talLvl;

		[PropertyBinderAttribute] public int str;
		[PropertyBinderAttribute] public int dex;
		[PropertyBinderAttribute] public int vit;
		[PropertyBinderAttribute] public int tal;
		[PropertyBinderAttribute] public int inf;

		protected HintData _hintData;

		public List<CarUpgradeData> upgrades;
		public bool isUpgrading;

		public Car()
		{
		}

		/// <summary>
		/// For an XmlNode, hints are rebuilt from the whole node after base parsing, replacing any
		/// hint data set during it. The method returns true whatever the base call returned.
		/// </summary>
		public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown) {
			base.parse(obj,notifyChanges,ignoreTargetInlines,warningUnknown);

			if (obj is XmlNode) {
				_hintData = new HintData();
				_hintData.setData(HintHelper.parseHints(obj as XmlNode));
			}
			return true;
		}

		protected override bool _parseElement(string fieldName, object fieldValue) {
			if ("hint" == fieldName && null != fieldValue) {
				_parseHints (fieldValue);
				return true;
			}

			// Only a List<CarUpgradeProtocolModel> value is handled here, and any other value type
			// for "ups" falls through to the base. The list is rebuilt on every parse, so earlier
			// upgrades are dropped.
			if ("ups" == fieldName && fieldValue is List<CarUpgradeProtocolModel>) {
				List<CarUpgradeProtocolModel> list = fieldValue as List<CarUpgradeProtocolModel>;
				upgrades = new List<CarUpgradeData> (list.Count);
				foreach (var model in list) {
					CarUpgradeData data = new CarUpgradeData ();
					data.parse (model, false);
					upgrades.Add (data);
				}
				return true;
			}

			return base._parseElement(fieldName, fieldValue);
		}

		protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
		{
			var res = base._parseData(obj,ignoreTargetInlines,warningUnknown);
			// This runs after base parsing so that it sees the freshly parsed uptm. For example,
			// with uptm 1000 and a server time of 999500 ms, the time becomes 999 s, the car is
			// not ready, and isUpgrading is true.
			isUpgrading = !isReady (GameCore.LogicSession.serverTimeL);
			return res;
		}

		protected virtual void _parseHints(object obj)
		{
			// hints
			var hints = GetHints(obj);
			if (null != hints) {
				_hintData = new HintData ();
				_hintData.setData(HintHelper.parseHints(hints));
			}
		}

		public CarProto proto()
		{
			return GameData.getCar(id);
		}

		public int minLevel()
		{
			return Math.Min(strLvl, Math.Min(dexLvl, Math.Min(vitLvl, talLvl)));
		}

		public bool isReady(long stm)
		{
			// The parameter stm shadows the field of the same name. The comparison truncates
			// milliseconds to whole seconds.
			return uptm <= (int)(stm / 1000);
		}

		public long upgradeProgress(long tm)
		{
			int tms = (int)(tm / 1000);
			// This uses whole-number division. With stm 100, uptm 200 and tm 150000, it computes
			// 50/100 = 0. It returns 0 when either field is not positive.
			int progress = (uptm > 0 && stm > 0) ? (1 * (tms - stm) / (uptm - stm)) : 0;
			return progress;
		}

		public string buildParams(CarUpgradeData up, bool resize)
		{
			return null != up
				? _buildParams(up.str, up.dex, up.tal, up.vit, up.inf, resize)
				: string.Empty;
		}

		public string buildParams(Car car, bool resize)
		{
			return null != car
				? _buildParams(car.str, car.dex, car.tal, car.vit, car.inf, resize)
				: string.Empty;
		}

		/// <summary>
		/// Lines are joined with "&lt;br&gt;" in the order str, dex, tal, vit, and only positive
		/// stats are shown. Influence is added whenever it is non-zero. For example, str 3 and inf
		/// 5 without resize give "&lt;str label&gt;: +3&lt;br&gt;&lt;influence label&gt;: +5%".
		/// </summary>
		string _buildParams(int str, int dex, int tal, int vit, int inf, bool resize)
		{
			string text = string.Empty;
			_addUpgradeParamText(str, "str", ref text, resize);
			_addUpgradeParamText(dex, "dex", ref text, resize);
			_addUpgradeParamText(tal, "tal", ref text, resize);
			_addUpgradeParamText(vit, "vit", ref text, resize);

			if (inf != 0) {
				if (!string.IsNullOrEmpty(text)) {
					text += "<br>";
				}
				var textInfluence = "+" + inf + "%";
				if (resize) {
					textInfluence = FormattedText.changeFontSize(FormattedText.getBold(textInfluence), 2);
				}
				text += TextManager.Singleton.GetText("LABEL_INFLUENCE") + ": " + textInfluence;
			}

			return text;
		}

		void _addUpgradeParamText(int val, string tag, ref string text, bool resize)
		{
			if (val <= 0) {
				return;
			}

			if (!string.IsNullOrEmpty(text)) {
				text += "<br>";
			}

			var textVal = "+" + val;
			if (resize) {
				textVal = FormattedText.changeFontSize(FormattedText.getBold(textVal), 2);
			}
			// The label key is built from the upper-cased tag, for example "LABEL_DEX".
			text += TextManager.Singleton.GetText("LABEL_" + tag.ToUpper()) + ": " + textVal;
		}

		public string buildCarParams()
		{
			return buildParams(this, false);
		}

		public string buildUpgradeParams(int factoryId)
		{
			var up = findUp(factoryId);
			return buildParams(up, true);
		}

		public string buildNextUpgradeTime(int factoryId)
		{
			var up = findUp(factoryId);
			return null != up
				? TextHelper.MakeTimeDiff(((long)up.tm) * 1000, up.tm < 3600, up.tm < 300)
				: "-";
		}

		public string buildUpgradeTime(long stm)
		{
			// The long literal keeps uptm*1000 from overflowing int. The difference is the
			// remaining time in milliseconds.
			var tt = Utils.truncateTime((uptm * 1000L) - stm, true);
			return TextHelper.MakeTimeDiff(tt);
		}

		public int getUpgradeLevel(int type)
		{
			// Type codes 1 to 4 map to str, dex, vit and tal, and any other code gives 0. The
			// callers pass FactoryProto.type here.
			switch (type)
			{
			case 1: return strLvl;
			case 2: return dexLvl;
			case 3: return vitLvl;
			case 4: return talLvl;
			default:
				{
					return 0;
				}
			}
		}

		public int minutesToAccelerate(long stm)
		{
			var m = uptm - (int)(stm / 1000);
			// Remaining seconds are rounded down to minutes, but the result is at least 1 while
			// any time is left. For example, 30 s gives 1 and 150 s gives 2.
			return m > 0 ? Math.Max(1, m / 60) : 0;
		}

		public bool isFullUpgrade(int factoryId)
		{
			FactoryProto fp = GameData.getFactory(factoryId);
			CarProto cp = this.proto ();
			return fp != null && cp != null && getUpgradeLevel (fp.type) >= cp.maxLevel;
		}

		public bool isFullUpgraded()
		{
			CarProto cp = this.proto ();
			if (null == cp)
				return false;

			int ml = cp.maxLevel;
			return strLvl >= ml && dexLvl >= ml && talLvl >= ml && vitLvl >= ml;
		}

		public bool canUpgrade(int factoryId)
		{
			CarProto cp = this.proto();
			// Unique cars are never upgradable.
			if(cp == null || cp.unique)
				return false;

			FactoryProto fp = GameData.getFactory(factoryId);
			CarFactory cf = GameData.findFactory (factoryId);
			if (null == fp || null == cf)
				return false;

			int fcatTypeLevel = getUpgradeLevel(fp.type);
			// The level for the factory's type must be below both the car's maximum level and the
			// factory's own level.
			return fcatTypeLevel < cp.maxLevel && fcatTypeLevel < cf.lvl;
		}

		public bool canBuyUpgrade(HeroData hero, int factoryId)
		{
			CarProto cp = this.proto();
			if(cp == null || cp.unique)
				return false;

			CarUpgradeData up = findUp(factoryId);
			// The hero must have at least the upgrade's atom cost and its money cost.
			return up != null && hero.atoms >= up.atom && hero.money >= up.money;
		}

		public CarUpgradeData findUp(int factoryId)
		{
			// The first upgrade with a matching fid wins. The result is null when upgrades was
			// never parsed.
			if (null != upgrades) {
				foreach (var up in upgrades) {
					if (up.fid == factoryId) {
						return up;
					}
				}
			}
			return null;
		}

		public HintData getHintData()
		{
			return _hintData;
		}

		public void resetHints()
		{
			// After a reset, getHint returns null and hintsInited is false until hints are parsed
			// again.
			_hintData = null;
		}

		public object getHint(string name)
		{
			return _hintData == null ? null : _hintData.getHint(name);
		}

		public bool hintsInited()
		{
			return null != _hintData;
		}

	}

	public class CarElement : AbstractData
	{
		[PropertyBinderAttribute]
		public int cid;
		[PropertyBinderAttribute]
		public int t;
		[PropertyBinderAttribute]
		public int lvl;

		public CarElement()
		{
		}

		public void fromSerizlizer(CarSerializer data)
		{
			cid = data.carId;
			t = data.upgradeType;
			lvl = data.level;
		}

		public string rewardIcon()
		{
			var cp = GameData.getCar(cid);
			// The icon name is "car_" plus the prototype's shortName, or empty when the car id is
			// unknown.
			return null != cp ? string.Concat("car_", cp.shortName) : string.Empty;
		}
	}
}
