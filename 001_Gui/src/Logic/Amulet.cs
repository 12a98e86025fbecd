/*
 * Amulet and ring items that carry stat percentages and an optional ability level. canDress adds
 * an amulet slot limit on top of the base Item checks. getUpdateText builds upgrade comparison
 * text against a previous copy of the item, reading its labels through TextManager.
 */
using System;
using Common;

namespace Logic
{
	public class Amulet : Item
	{
		public const int MAX_AMULETS_COUNTS = 2;

		[PropertyBinder] public int str;
		[PropertyBinder] public int dex;
		[PropertyBinder] public int vit;
		[PropertyBinder] public int talent;
		[PropertyBinder] public int abil;

		public Amulet() : base(GameEnum.eItems.ITEM_AMULET)
		{ }

		public bool isRing()
		{
			return (proto as AmuletProto).ring;
		}

		public bool hasAbility()
		{
			return abil > 0;
		}

		public override bool canDress(HeroData hero, Item exclude)
		{
			if (!base.canDress(hero, exclude))
				return false;

			var ap = proto as AmuletProto;
			// Artifacts are refused here even when the base requirement and duplicate checks pass.
			if (ap.artifact)
				return false;

			int amuletsCount = hero.calcAmuletsCount();
			// Rings are never limited. A non-ring fits while fewer than MAX_AMULETS_COUNTS are
			// counted. With 2 already counted it fits only when exclude, the item being replaced,
			// is itself a non-ring amulet.
			return isRing() || amuletsCount < MAX_AMULETS_COUNTS || (exclude is Amulet && !(exclude as Amulet).isRing());
		}

		public override string getUpdateText(int updateType, ItemProto proto, Item prevItem, uint color, bool extended)
		{
			if (proto == null)
				proto = GameData.getItemProto(protoId);

			Amulet old = prevItem as Amulet;
			var ap = proto as AmuletProto;
			// Text is produced only for update type 1 with a previous Amulet; every other case
			// returns an empty string.
			if (proto != null && updateType == 1 && old != null)
			{
				string res = string.Empty;

				if (str != 0)
				{
					// Each nonzero stat adds a line: the previous value, then the new value in
					// parentheses in the given color. Lines after the first are joined with <br>.
					string delta = char2str(old.str) + "%" + Gui.FormattedText.getColored("(" + char2str(str) + "%)", color);
					res += TextManager.Singleton.GetText("LABEL_STR") + ": " + delta;
				}

				if (dex != 0)
				{
					string delta = char2str(old.dex) + "%" + Gui.FormattedText.getColored("(" + char2str(dex) + "%)", color);
					if (!string.IsNullOrEmpty(res))
						res += "<br>";
					res += TextManager.Singleton.GetText("LABEL_DEX") + ": " + delta;
				}

				if (talent != 0)
				{
					string delta = char2str(old.talent) + "%" + Gui.FormattedText.getColored("(" + char2str(talent) + "%)", color);
					if (!string.IsNullOrEmpty(res))
						res += "<br>";
					res += TextManager.Singleton.GetText("LABEL_TAL") + ": " + delta;
				}

				if (vit != 0)
				{
					string delta = char2str(old.vit) + "%" + Gui.FormattedText.getColored("(" + char2str(vit) + "%)", color);
					if (!string.IsNullOrEmpty(res))
						res += "<br>";
					res += TextManager.Singleton.GetText("LABEL_VIT") + ": " + delta;
				}


				if (ap != null && ap.abilityId != 0)
				{
					var abilityProto = GameData.abilityProto(ap.abilityId);

					// The ability line appears only when the prototype names an ability, that
					// ability resolves and the level rose. A prior level shows the old level and
					// then the new one in braces; a first level colors the ability name instead.
					if (abil > 0)
						if (abilityProto != null)
							if (abil > old.abil)
							{
								if (!string.IsNullOrEmpty(res))
									res += "<br>";
								if (old.abil > 0)
									res += TextManager.Singleton.GetText(abilityProto.name)
									       + " +" + old.abil
									       + TextManager.Singleton.GetText("LVL")
									       + Gui.FormattedText.getColored(TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", new object[] { "+" + abil }), color);
								else
									res += Gui.FormattedText.getColored(TextManager.Singleton.GetText(abilityProto.name), color) + " " + TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", new object[] { "+" + abil });
							}
				}

				if (extended)
				{
					// Hint keys that HintHelper cannot resolve are set to empty and marked
					// resolved, so unknown placeholders drop out of the text.
					string text = TextManager.Singleton.ParseAndFormat(proto.hint, new ContextKeyResolver(delegate(string name, ref string val, ref bool resolved) {
						if (HintHelper.ParseHintContext(name, hints, proto.Hints, 0, ref val))
							resolved = true;
						else
						{
							val = string.Empty;
							resolved = true;
						}
					}));
					text = TextHelper.trim(text);

					if (!string.IsNullOrEmpty(text))
					{
						// Inserts <nbsp0> before each % and after each + in the hint text, and
						// appends it only when the trimmed text is not empty.
						text = text.Replace("%", "<nbsp0>%");
						text = text.Replace("+", "+<nbsp0>");
						res += "<br>" + text;
					}
				}

				return res;
			}

			return string.Empty;

		}


	}
}
