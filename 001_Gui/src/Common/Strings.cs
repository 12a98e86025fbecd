/*
 * Turns text keys into formatted text through TextManager.Singleton and builds meta, underline and
 * bold markup strings for hero, group and tote links. ParseCaseContext strips an optional
 * grammatical-case digit after a '|' and, for names starting with an id marker, formats a
 * case-specific key. LinkOpen maps an OpenFormLink value to a form-opening action handed to
 * HaltForm.Visualize.
 */
using Gui;

namespace Common
{
	public static class Strings
	{
		public static string ID_MARKER = "id:";
		public static string ID_MARKER_UP = "ID:";
		public static string CASE_POSTFIX = "_CS";

		public static string GetErrorTag(Logic.eErrors err)
		{
			return "ERR_" + (int)err;
		}

		public static string GetErrorText(Logic.eErrors err, params object[] theArgs)
		{
			return TextManager.Singleton.ParseAndFormat(GetErrorTag(err), theArgs);
		}
		
		/// <summary>
		/// Sets result to true and value to the formatted text only for id names; for any other
		/// name value is left untouched. Example: 'id:HERO|2' selects case 2 (dative) and formats
		/// the key 'HERO_CS2', while 'id:HERO' uses case 0 and the bare key 'HERO'.
		/// </summary>
		public static void ParseCaseContext(string name, ref string value, ref bool result)
		{
			result = false;
			// удаляем падеж с конца, если он есть
			int idx = name.LastIndexOf('|');
			int delimIdx = name.IndexOf('|');
			Cases textCase = Cases.CASE_NOMINATIVE;
			// если текст содержит padeg, т.е. что-то типа "idx|4"
			if(idx >= 0)
			{
				// если не id, то анализируем последний индекс - если есть других разделителей, то нет indx
				if(isId(name) || idx != delimIdx)
				{
					// Only the one character after the last '|' is read; int.Parse throws if it is
					// not a digit or if '|' ends the string.
					int x = int.Parse(name.Substring(idx + 1, 1));
					if(x >= 0 && x <= 6)
						textCase = (Cases)int.Parse(name.Substring(idx + 1, 1));
					// The suffix is removed even when the digit is outside 0 to 6, and the
					// nominative case is then kept.
					name = name.Substring(0, idx);
				}
			}
			if (isId(name))
			{
				// Case 0 adds no suffix; any other case appends CASE_POSTFIX and the number.
				value = TextManager.Singleton.ParseAndFormat(getId(name) + ((int)textCase > 0 ? CASE_POSTFIX + ((int)textCase).ToString() : string.Empty));
				result = true;
			}
		}

		public static bool isId(string name)
		{
			return string.IsNullOrEmpty(name) == false && (name.StartsWith(ID_MARKER) || name.StartsWith(ID_MARKER_UP));
		}

		/// <summary>
		/// Removes three characters, which fits both ID_MARKER and ID_MARKER_UP because they have
		/// the same length; call it only after isId.
		/// </summary>
		public static string getId(string name)
		{
			return name.Substring(ID_MARKER.Length);
		}

		public static string BuildHeroLink(string heroName, int heroId, int classId = 0)
		{
			return "<meta=class_id data=" + classId + "><meta=hero_id data=" + heroId + "><u>" + FormattedText.getBold(heroName) + @"</u></meta></meta>";
		}

		public static string BuildGroupLink(string name, int groupId)
		{
			return "<meta=group_id data=" + groupId + "><u>" + FormattedText.getBold(name) + @"</u></meta>";
		}

		public static string BuildToteLink(string text, int toteId)
		{
			return "<meta=tote_id data=" + toteId + "><u>" + FormattedText.getBold(text) + @"</u></meta>";
		}

		/// <summary>
		/// Returns true for a handled link kind right after passing the action to
		/// HaltForm.Visualize; Unknown and any other value return false.
		/// </summary>
		public static bool LinkOpen(OpenFormLink link)
		{
			if(link == OpenFormLink.Gym || link == OpenFormLink.Bar)
			{
				HaltForm.Visualize(() => 
				{
					// Form.enableFx is off only while the form is spawned and is then restored to
					// its earlier value.
					bool fx = Form.enableFx;
	                Form.enableFx = false;
	                StudioForm form = StudioForm.Spawn();
					Form.enableFx = fx;
						if (link == OpenFormLink.Gym)
						{
							form.openGym();
						}
						else if (link == OpenFormLink.Bar)
						{
							form.openBar();
						}
				});
				return true;
			}
			else if(link == OpenFormLink.Lab)
			{
				HaltForm.Visualize(() => 
				{
					bool fx = Form.enableFx;
                    Form.enableFx = false;
					    LabForm form = LabForm.Spawn(); 
                    Form.enableFx = fx;
				});
				return true;
			}
            else if (link == OpenFormLink.Shop)
            {
                HaltForm.Visualize(() =>
                {
                    bool fx = Form.enableFx;
                    Form.enableFx = false;
                    Widget.Spawn<CityShopForm>();
                    Form.enableFx = fx;
                });
                return true;
            }
			return false;
		}
		
		/// <summary>
		/// The numeric value is the digit written after '|' in ParseCaseContext and the number
		/// after CASE_POSTFIX; CASE_COUNT is the count of cases, not a case.
		/// </summary>
		public enum Cases
		{
			CASE_NOMINATIVE, 	// Именительный - кто? что?
			CASE_GENITIVE, 		// Родительный - кого? чего?
			CASE_DATIVE, 		// Дательный - кому? чему?
			CASE_ACCUSATIVE, 	// Винительный - кого? что?
			CASE_INSTRUMENTATIVE,	// Творительный - кем? чем?
			CASE_PREPOSITION,	// Предложный - о ком? о чём?		
			CASE_COUNT,
		}

		public enum OpenFormLink
		{
			Unknown,
			Gym,
			Lab,
			Bar,
            Shop,
		}
    };
}
