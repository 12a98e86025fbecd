/*
 * Builds the game's hint popups: buff descriptions, immunity and character-parameter breakdowns,
 * currency and resource panels, map-class and war hints, plus simple text hints. It also turns
 * dotted hint names such as "a.b.c" into nested dictionaries and resolves hint placeholders
 * through ParseHintContext, which the buff and custom-data texts use as their ParseAndFormat
 * callback. Most popups start from createHintForm, which positions the CommonHintForm and cancels
 * the pressed button's gesture through _setTouchState. Popups with countdowns create an empty
 * TextWidget, subscribe a refresh method to form.timer, and call that method once right away so
 * the line is filled before the first tick. Item hints are fetched asynchronously: the request
 * stores the target Item on the ClientMsg, and the listener fills the Item and calls notify when
 * the response arrives.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static GameCore;
using Common;
using Graphics;
using Gui;

using UnityEngine;

using GameUtils;
using Logic.ProtocolModels;

namespace Logic
{
    public static class HintHelper
    {
        /// <summary>
        /// Currency suffixes that showCurrencyHint inserts into text ids; for example, WAR_COINS
        /// yields "HINT_WCOINS_HEADER", "HINT_WCOINS_TEXT" and "HINT_WCOINS_DESC".
        /// </summary>
        public const string WAR_COINS = "WCOINS";
        public const string ATOMIC_COINS = "ACOINS";
        public const string ADS1 = "ADS1";
        public const string ADS2 = "ADS2";
        public const string ADS3 = "ADS3";

        static Dictionary<string, int> s_mapToOriginalIndex;
        static Dictionary<string, int> s_mapResortIndexLvl1;
        static Dictionary<string, int> s_mapResortIndexLvl2;

        static Dictionary<string, int> s_indexToUnorderedName;
        static Dictionary<string, int> s_mapResortToNormalnameLvl1;
        static Dictionary<string, int> s_mapResortToNormalnameLvl2;

        /// <summary>
        /// Color values passed to FormattedText.getColored or converted with ToColor; MINUS_COLOR
        /// marks countdowns and negative parameter deltas, and GRAY_COLOR is used for description
        /// lines.
        /// </summary>
        public static uint PLUS_COLOR   = 0x008000;
        public static uint MINUS_COLOR  = 0x800000;
        public static uint HEADER_COLOR = 0x008ED3;
        public static uint REQ_COLOR    = 0x800000;
        public static uint LABEL_NAME_COLOR = 0x505050;
        public static uint GRAY_COLOR = 0x505050;
        public static uint LIGHTGREEN_COLOR = 0x095B00;
        public static uint LIGHTBLUE_COLOR = 0x0089FF;


        /// <summary>
        /// Reads every child element named "hint", taking its "name" and "value" attributes, and
        /// stores the value under the dotted path of the name. Returns null for a null or childless
        /// node, and also when no child is a "hint" element, because the dictionary is created only
        /// on the first match.
        /// </summary>
        public static Dictionary<string, object> parseHints(XmlNode node)
        {
            if (node == null || node.ChildNodes == null || node.ChildNodes.Count == 0)
                return null;

            Dictionary<string, object> hints = null;

            foreach (XmlNode hintNode in node.ChildNodes)
            {
                if (hintNode.Name == "hint")
                {
                    string name = XmlHelper.getAsString(hintNode, "name");
                    string data = XmlHelper.getAsString(hintNode, "value");

                    // Each dot-separated segment becomes one level of nesting in the result.
                    string[] parts = name.Split('.');
                    if (parts.Length > 0)
                    {
                        if (hints == null)
                            hints = new Dictionary<string, object>();

                        _addHintData(hints, parts, data);
                    }
                }
            }

            return hints;
        }

        /// <summary>
        /// Same nesting as the XML overload, but takes the keys and values of an existing flat
        /// dictionary; the values are stored as they are, not converted to strings. Returns null
        /// for null input and also for an empty dictionary.
        /// </summary>
        public static Dictionary<string, object> parseHints(Dictionary<string, object> hintsData)
        {
            if (hintsData == null)
                return null;

            Dictionary<string, object> hints = null;

            foreach (KeyValuePair<string, object> kvp in hintsData)
            {
                string name = kvp.Key;

                string[] parts = name.Split('.');
                if (parts.Length > 0)
                {
                    if (hints == null)
                        hints = new Dictionary<string, object>();

                    _addHintData(hints, parts, kvp.Value);
                }
            }

            return hints;
        }

        /// <summary>
        /// Walks the path segments, descending one dictionary level per segment and creating
        /// missing intermediate dictionaries. The last segment stores the data. For example,
        /// ["a","b","c"] with value 5 yields hints["a"]["b"]["c"] = 5, and a later "a.b.d" reuses
        /// the same "a" and "b" dictionaries. A repeated full path makes Dictionary.Add throw. A
        /// path that passes through a key already holding a non-dictionary value fails the cast.
        /// </summary>
        private static void _addHintData(Dictionary<string, object> hints, string[] nameList, object data)
        {
            for (int i = 0; i < nameList.Length; i++)
            {
                string key = nameList[i];

                if (i == nameList.Length - 1)
                {
                    hints.Add(key, data);
                }
                else
                {
                    object v = null;
                    if (!hints.TryGetValue(key, out v) || v == null)
                    {
                        v = new Dictionary<string, object>();
                        hints.Add(key, v);
                    }

                    // Rebinding the local parameter moves the next iteration one level deeper; the
                    // caller's root dictionary is unaffected.
                    hints = (Dictionary<string, object>)v;
                }
            }
        }

        /// <summary>
        /// Convenience overload that always colors a plain-key result with the given color.
        /// </summary>
        public static bool ParseHintContext(string theName, IHintData hintData, IHintData defaultData, uint color, ref string theValue)
        {
            return ParseHintContext(theName, hintData, defaultData, true, color, ref theValue);
        }

        /// <summary>
        /// Resolves one placeholder key. A key of the form "name?one,few,many" picks a
        /// count-dependent word form: the hint named before "?" is looked up in hintData, then in
        /// defaultData, and if it parses as an int it goes to TextHelper.MakeCountText together
        /// with the three forms. For example, "n?apple,apples,apples" with hint n = "3" calls
        /// MakeCountText(3, "apple", "apples", "apples"). Any other key is looked up directly and
        /// optionally colored. Returns false, leaving theValue untouched, when the key has no
        /// usable value.
        /// </summary>
        public static bool ParseHintContext(string theName, IHintData hintData, IHintData defaultData, bool colored, uint color, ref string theValue)
        {
            bool result = false;
            int divider = theName.IndexOf("?");
            // A "?" at position 0 leaves no name before it, so such a key falls through to the
            // plain lookup with the "?" still in it.
            if (divider > 0)
            {
                string name = theName.Substring(0, divider);
                theName = theName.Substring(divider + 1);

                string[] names = theName.Split(',');
                // Fewer than three word forms, or an empty name, makes the method return false.
                if (!string.IsNullOrEmpty(name) && names.Length >= 3)
                {
                    string s = names[0];
                    string index = hintData != null ? hintData.getHint<string>(name) : null;

                    if (index == null && defaultData != null)
                    {
                        index = defaultData.getHint<string>(name);
                    }
                    
                    int numIndex;
                    // A missing or non-numeric count still succeeds and shows the first word form
                    // unchanged.
                    if(int.TryParse(index, out numIndex))
                    {
                        s = TextHelper.MakeCountText(numIndex, names[0], names[1], names[2]);
                    }

                    theValue = s;
                    result = true;
                }
            }
            else
            {
                string param = hintData != null ? hintData.getHint<string>(theName) : null;

                if (param == null && defaultData != null)
                {
                    param = defaultData.getHint<string>(theName);
                }

                // An empty hint value counts as missing, so defaultData is consulted only when
                // hintData returns null, not when it returns an empty string.
                if (!string.IsNullOrEmpty(param))
                {
                    if (colored)
                    {
                        param = Gui.FormattedText.getColored(param, color);
                    }

                    theValue = param;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Sends a "hint.item" query built by the item itself. The item is attached as reqDataObj
        /// so _onItemHint can update that same object when the reply arrives. Nothing is sent for a
        /// null item or when the item builds no request.
        /// </summary>
        public static void getItemHint(Item item, int heroClassId, int heroLevel)
        {
            HintItemRequestProtocolModel requestData = item != null ? item.buildHintRequestData(heroClassId, heroLevel) : null;
            if (requestData != null)
            {
                ClientMsg msg = global::GameCore.NetworkClient.SendQuery("hint.item", requestData);
                if (msg != null)
                {
                    msg.reqDataObj = item;
                    msg.addEventListener(_onItemHint);
                }
            }
        }

        /// <summary>
        /// On a successful reply that carries data, parses the response into the waiting item, then
        /// its hint dictionary, then calls notify so listeners can redraw. Returns true on every
        /// path.
        /// </summary>
        private static bool _onItemHint(Event evt)
        {
            NetworkQueryEvent queryEvent = evt as NetworkQueryEvent;
            ClientMsg msg = queryEvent.owner as ClientMsg;
            if (queryEvent.isSuccess && msg != null)
            {
                Item item = msg.reqDataObj
                    as Item;

                if (item != null && msg.hasNetworkData)
                {
                    var responseData = msg.GetModel<HintItemResponseProtocolModel>();

                    item.parse(responseData, false);

                    if (responseData != null && responseData.hintData != null && responseData.hintData.hints != null)
                    {
                        // When the reply has no hint data, an empty dictionary is passed instead
                        // of null, so parseHints always receives a dictionary.
                        item.parseHints(responseData.hintData.hints);
                    }
                    else
                        item.parseHints(new Dictionary<string, object>());

                    item.notify();
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts either an active Buff or a bare StimProto. Both get a title and a description;
        /// only an active buff also gets a live countdown. Returns null when the data is neither
        /// type, or when the buff has no proto.
        /// </summary>
        public static CommonHintForm showBuffHint(AbstractData buffData, Widget owner, ButtonWidget actionButton)
        {
            Buff buff = buffData as Buff;
            StimProto buffProto = null;

            if (buff != null)
            {
                buffProto = buff.proto;
            }
            else
            {
                buffProto = buffData as StimProto;
            }

            if (buffProto == null)
                return null;

            CommonHintForm form = Widget.Spawn<CommonHintForm>();
            _setTouchState(owner, actionButton, form);

            form.SetWidthLimit(680);
            form.addText(TextManager.Singleton.GetText(buffProto.name), HorzAlign.Center, Color.black, 12, true);
            form.addSpace(10);

            string hint = _getBuffProtoHint(buff, buffProto);

            hint = TextHelper.trim(hint);

            form.addText(hint, HorzAlign.Left, Color.black, 12, false);

            if (buff != null)
            {
                // The blank line separates the description from the countdown; the timer widget
                // starts empty and is filled by _updateBuffTimer.
                form.addText(string.Empty, HorzAlign.Left);
                TextWidget timerText = form.addText(string.Empty, HorzAlign.Center, Color.black, 12, false);
                // The lambda captures this buff, form and widget, so each tick recomputes the
                // remaining time for this hint only.
                form.timer += time => _updateBuffTimer(buff, form, timerText);
                _updateBuffTimer(buff, form, timerText);
            }

            return form;
        }

        /// <summary>
        /// Uses the proto's short hint when TextManager recognizes it as a text id, otherwise falls
        /// back to the full hint. Placeholders are filled uncolored from the proto's own hint data.
        /// Any placeholder without data is reported as resolved with an empty value instead of
        /// failing. Custom lines from an active buff are appended at the end; a null buff adds
        /// nothing.
        /// </summary>
        private static string _getBuffProtoHint(Buff buff, StimProto buffProto)
        {
            string hintSource = buffProto.shortHint;

            if (!TextManager.Singleton.IsText(hintSource))
                hintSource = buffProto.hint;

            string hint = TextManager.Singleton.ParseAndFormat(hintSource, delegate(string key, ref string value, ref bool result)
            {
                result = ParseHintContext(key, null, buffProto.hints, false, 0, ref value);
                if (!result)
                {
                    value = string.Empty;
                    result = true;
                }
            });

            hint += _checkForCustomHintData(buff);

            return hint;
        }

        /// <summary>
        /// Adds one line per entry of the buff's custom hint data, using text id "HINT_CUSTOM_"
        /// plus the upper-cased key. For example, key "attack" reads text "HINT_CUSTOM_ATTACK",
        /// with placeholders filled from the same hint data. Each non-empty result is prefixed with
        /// "&lt;br&gt;"; entries whose text comes out empty are skipped.
        /// </summary>
        private static string _checkForCustomHintData(Buff buff)
        {
            string hintStr = string.Empty;
            if (buff == null)
                return hintStr;

            var hintData = buff.getHintData();
            if (hintData != null)
            {
                var dataDict = hintData.getData();

                foreach (var keyVal in dataDict)
                {
                    // Non-string values are treated as ints. A positive value gets a "+" in front
                    // of every placeholder resolved in that entry's text, so 5 is shown as "+5".
                    bool needPlus = !(keyVal.Value is string) && (int)keyVal.Value > 0;
                    var value = TextManager.Singleton.ParseAndFormat("HINT_CUSTOM_" + keyVal.Key.ToUpper(),
	                    delegate(string key, ref string value1, ref bool result)
	                                                                        {
	                                                                            result = ParseHintContext(key, hintData, null, false, 0, ref value1);
	                                                                            if (!result)
	                                                                            {
	                                                                                value1 = string.Empty;
	                                                                                result = true;
	                                                                            }
	                                                                            else if (needPlus)
	                                                                            {
                                                                                    value1 = "+" + value1;
	                                                                            }
	                                                                        });

                    if (!string.IsNullOrEmpty(value))
                    {
                        hintStr += "<br>" + value;
                    }
                }
            }

            return hintStr;
        }

        /// <summary>
        /// Converts the buff end time (buff.tm) from seconds to milliseconds and subtracts the
        /// millisecond server time. It then picks one of three formats. Up to 5 minutes left (this
        /// includes times already past), the value goes through truncateTime and MakeTimeDiff is
        /// called with its third flag set. Under an hour, the value is cut with truncateMin at
        /// 5-minute steps. Anything longer uses truncateTime without the third flag. For example,
        /// 17 minutes left takes the middle branch.
        /// </summary>
        private static void _updateBuffTimer(Buff buff, CommonHintForm form, TextWidget timerText)
        {
            if (buff == null)
                return;

            long remainedTime = buff.tm * 1000L - global::GameCore.LogicSession.serverTimeL;

            string str = string.Empty;
            if (remainedTime <= 5 * 60 * 1000)
                str = TextHelper.MakeTimeDiff(remainedTime.truncateTime(), true, true);
            else if (remainedTime < 60 * 60 * 1000)
                str = TextHelper.MakeTimeDiff(remainedTime.truncateMin(5 * 60 * 1000L), true, false);
            else
                str = TextHelper.MakeTimeDiff(remainedTime.truncateTime(), true, false);

            // The literal color here has the same value as MINUS_COLOR.
            form.setText(timerText, TextManager.Singleton.ParseAndFormat("HINT_BUFF_TIME", FormattedText.getColored(str.ToString(), (uint)0x800000)), HorzAlign.Left, Color.black, 12, false, 0);

        }

        /// <summary>
        /// Shows the intoxication explanation, then lists every character hint of type 3 or 4 from
        /// the first four entries of data. Each line names the source, the signed amount and a
        /// target label with text id "STUDIO_BUFF_TO_" plus the index. A non-null list must
        /// therefore hold at least four elements; null elements are skipped.
        /// </summary>
        public static CommonHintForm showImmunityHint(Widget owner, ButtonWidget actionButton, List<CharacterData> data)
        {
            CommonHintForm form = createHintForm(owner, actionButton);

            form.SetWidthLimit(800);
            form.addText(TextManager.Singleton.GetText("STUDIO_TOXICATION"), HorzAlign.Center,
                Color.black, 14, true);
            form.addSpace(10);

            form.addText(TextManager.Singleton.GetText("STUDIO_TOXICATION_TEXT"), HorzAlign.Left, GRAY_COLOR.ToColor(), 12);

            if (data != null)
            {
                // A single blank line is inserted before the first listed hint only, so no gap
                // appears when nothing matches.
                bool needIndent = true;
                for (int i = 0; i <= 3; ++i)
                {
                    CharacterData param = data[i];
                    if (param != null)
                    {
                        foreach (CharsHintData hint in param.hints)
                        {
                            if (hint.type == 3 || hint.type == 4)
                            {
                                if (needIndent)
                                {
                                    needIndent = false;
                                    form.addText(string.Empty, HorzAlign.Left, GRAY_COLOR.ToColor(), 12);
                                }

                                string hintStr = hint.name()
                                    + ": " + _char2str(hint.count)
                                    + " " + TextManager.Singleton.GetText("STUDIO_BUFF_TO_" + i)
                                    + " " + hint.typeName();
                                form.addText(hintStr, HorzAlign.Left, Color.black, 12);
                            }
                        }
                    }
                }
            }

            return form;
        }

        /// <summary>
        /// Spawns the form directly at pos instead of going through createHintForm, so no button
        /// gesture is cancelled. The parameter record comes from GameData.heroParamsHints, indexed
        /// by the numeric value of charParam. Everyone sees the name and description; only the
        /// player's own hero also gets the base value (when positive), one line per contributing
        /// source, and a total line when at least one source exists.
        /// </summary>
        public static CommonHintForm showCharacterParamHint(CharsParam charParam, Geom2d.Vector pos, bool isOwnHero)
        {
            CommonHintForm form = Widget.Spawn<CommonHintForm>();

            form.SetWidthLimit(700);
            form.SetHintedPos(pos);

            CharacterData param = GameData.heroParamsHints[(int)charParam];

            form.addText(param.name, HorzAlign.Center,
                Color.black, 12, true);
            form.addSpace(10);

            string hintStr = param.desc;
            if (isOwnHero)
            {
                if (param.baseVal > 0)
                {
                    hintStr = hintStr + "<br><br>" + TextManager.Singleton.GetText("LABEL_HINT_CHAR_BASE") + ": " + param.baseVal;
                }

                if (param.hints != null)
                {
                    foreach (CharsHintData hint in param.hints)
                    {
                        // _char2str turns the signed contribution into "+N" or a colored "-N", and
                        // into an empty string for zero.
                        hintStr = hintStr + "<br>" + hint.name() + ": " + _char2str(hint.count) + " " + hint.typeName();
                    }

                    if(param.hints.Count > 0)
                        hintStr = hintStr + "<br>" + TextManager.Singleton.ParseAndFormat("LABEL_HINT_CHAR_TOTAL", param.totalVal);
                }
            }

            form.addText(hintStr, HorzAlign.Left, Color.black, 12);

            return form;
        }

        #region Hard currency

        /// <summary>
        /// Hard-currency panel: shows the hero's reals formatted by FormatAsMoney with a ruby icon,
        /// between the header, text and description ids. It has no timer line.
        /// </summary>
        public static void _rubinHintForm(Widget owner, ButtonWidget actionButton = null)
        {
            CommonHintForm hintForm = HintHelper.createHintForm(owner, actionButton);
            int amount = GameData.hero.reals;
            string amountStr = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", GameRender.FormatAsMoney(amount, 12)) + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM);

            _fillHeaderButtonHint(hintForm, "HDR_HINT_REALS_HEADER", amountStr, "HDR_HINT_REALS_TEXT", "HDR_HINT_REALS_DESC", false);
        }

        /// <summary>
        /// Same layout as the rubies panel, using the hero's star count and star texts.
        /// </summary>
        public static void _starsHintForm(Widget owner, ButtonWidget actionButton = null)
        {
            CommonHintForm hintForm = HintHelper.createHintForm(owner, actionButton);
            int amount = GameData.hero.stars;
            string amountStr = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", GameRender.FormatAsMoney(amount, 12)) + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.MEDIUM);

            _fillHeaderButtonHint(hintForm, "HDR_HINT_STARS_HEADER", amountStr, "HDR_HINT_STARS_TEXT", "HDR_HINT_STARS_DESC", false);
        }

        /// <summary>
        /// Single-line panel at a narrower 500 width; ffl is passed as the only format argument of
        /// "STUDIO_FREE_FIGHT_HINT".
        /// </summary>
        public static void _freeFightsHintForm(Widget owner, ButtonWidget actionButton, int ffl)
        {
            CommonHintForm hintForm = HintHelper.createHintForm(owner, actionButton);

            hintForm.SetWidthLimit(500);
            hintForm.addText(TextManager.Singleton.ParseAndFormat("STUDIO_FREE_FIGHT_HINT", ffl), HorzAlign.Left,
                Color.black, 12);
        }

        #endregion

        #region Soft currency

        /// <summary>
        /// The texts switch between the "available" and "disable" variants depending on whether the
        /// hero has fights left. The timer line is created and subscribed only while a relax
        /// countdown runs or fights can be restored.
        /// </summary>
        public static void _fightsHintForm(Widget owner, ButtonWidget actionButton)
        {
            CommonHintForm form = HintHelper.createHintForm(owner, actionButton);

            bool isAvailable = !GameData.hero.isFightsEmpty();
            string textId = isAvailable ? "HDR_HINT_BATTLES_AVAILABLE_TEXT" : "HDR_HINT_BATTLES_DISABLE_TEXT";
            string descId = isAvailable ? "HDR_HINT_BATTLES_AVAILABLE_DESC" : "HDR_HINT_BATTLES_DISABLE_DESC";

            int relaxTime = GameData.hero.getRelaxTimeSec(global::GameCore.LogicSession.serverTime);
            bool needTimer = relaxTime > 0 || GameData.hero.canRestoreFights();

            int amount = GameData.hero.fights;
            string amountStr = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", amount) + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.FIGHTS, GameRender.IconSize.MEDIUM);

            TextWidget timerText = _fillHeaderButtonHint(form, "HDR_HINT_BATTLES_HEADER", amountStr, textId, descId, needTimer);

            if (needTimer)
                form.timer += time => _fightsHintTimer(time, form, timerText);

            // This call runs even when no timer line was created; in that case timerText is null.
            _fightsHintTimer(global::GameCore.LogicSession.serverTime, form, timerText);
        }

        /// <summary>
        /// Builds up to two lines. The first is the relax countdown in whole seconds. The second is
        /// the time until the next fight is restored: (restoreFightsTime + restoreFightsPeriod)
        /// seconds, times 1000 for the millisecond Unix-time conversion, minus server time. The
        /// restore line is shown only while restoring is possible and that moment has not yet
        /// passed.
        /// </summary>
        private static void _fightsHintTimer(DateTime serverTime, CommonHintForm form, TextWidget timerText)
        {
            int relaxTime = GameData.hero.getRelaxTimeSec(serverTime);
            string relaxStr = string.Empty;

            if (relaxTime > 0)
            {
                relaxStr = TextManager.Singleton.ParseAndFormat("HDR_HINT_BATTLES_RELAX", Gui.FormattedText.getColored(relaxTime.ToString(), MINUS_COLOR));
            }

            NotificationData nData = GameData.notificationData;
            DateTime restoreFightsTime = LogicSession.UnixTimeToDateTime((nData.restoreFightsTime + nData.restoreFightsPeriod) * 1000.0);
            TimeSpan dtRestoreFights = restoreFightsTime - serverTime;

            if (GameData.hero.canRestoreFights() && dtRestoreFights.TotalSeconds >= 0)
            {
                string fightsTimerStr = Common.TextHelper.MakeTimeDiff(dtRestoreFights);

                // When a relax line exists, the extra "<br>" plus the one added next leave a blank
                // line between the two lines; otherwise the text starts with a single "<br>".
                relaxStr += (!string.IsNullOrEmpty(relaxStr) ? "<br>" : string.Empty);
                relaxStr += "<br>" + TextManager.Singleton.ParseAndFormat("HDR_HINT_FIGHT_RESTORE",
                    "+1" + GameRender.GetCurrencyIcon(GameRender.CurrencyType.FIGHTS, GameRender.IconSize.MEDIUM),
                          Gui.FormattedText.getColored(fightsTimerStr.ToString(), MINUS_COLOR));
            }

            form.setText(timerText, relaxStr, HorzAlign.Left, Color.black, 12, false, 0);
        }

        /// <summary>
        /// The timer line appears only while energy is below max_enrg, and _energyHintTimer checks
        /// the same condition on every tick, so the line empties once energy is full.
        /// </summary>
        public static void _energyHintForm(Widget owner, ButtonWidget actionButton)
        {
            CommonHintForm form = HintHelper.createHintForm(owner, actionButton);

            bool needTimer = GameData.hero.energy < GameData.hero.max_enrg;

            int amount = GameData.hero.energy;
            string amountStr = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", amount) + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.MEDIUM);

            TextWidget timerText = _fillHeaderButtonHint(form, "HDR_HINT_ENERGY_HEADER", amountStr, "HDR_HINT_ENERGY_TEXT", "HDR_HINT_ENERGY_DESC", needTimer);

            if (needTimer)
                form.timer += time => _energyHintTimer(time, form, timerText);

            _energyHintTimer(global::GameCore.LogicSession.serverTime, form, timerText);
        }

        /// <summary>
        /// Next-point restore time is (restoreEnergyTime + restoreEnergyPeriod) seconds, converted
        /// to milliseconds for UnixTimeToDateTime. The difference from server time is not clamped,
        /// so it is formatted even if that moment has already passed.
        /// </summary>
        private static void _energyHintTimer(DateTime serverTime, CommonHintForm form, TextWidget timerText)
        {
            string text = string.Empty;

            if (GameData.hero.energy < GameData.hero.max_enrg)
            {
                NotificationData nData = GameData.notificationData;
                DateTime restoreEnergyTime = LogicSession.UnixTimeToDateTime((nData.restoreEnergyTime + nData.restoreEnergyPeriod) * 1000.0);
                TimeSpan dtRestoreEnergy = restoreEnergyTime - serverTime;
                string energyTimerStr = Common.TextHelper.MakeTimeDiff(dtRestoreEnergy);

                text += "<br>" + TextManager.Singleton.ParseAndFormat("HDR_HINT_ENERGY_RESTORE",
                    "+1" + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.MEDIUM),
                          Gui.FormattedText.getColored(energyTimerStr.ToString(), MINUS_COLOR));
            }

            form.setText(timerText, text, HorzAlign.Left, Color.black, 12, false, 0);
        }

        /// <summary>
        /// Builds the money panel in a fixed order: header, amount, text, an optional restore
        /// countdown, an optional safe block, an optional saved-money line, a spacer, and a grey
        /// description. The header, text and description are set through TextId rather than passed
        /// as text.
        /// </summary>
        public static void _moneyHintForm(Widget owner, ButtonWidget actionButton = null)
        {
            CommonHintForm form = HintHelper.createHintForm(owner, actionButton);

            form.addText(string.Empty, HorzAlign.Center, Color.black, 12, true).TextId = "HDR_HINT_MONEY_HEADER";
            form.addSpace(10);

            int amount = GameData.hero.money;
            string amountStr = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", GameRender.FormatAsMoney(amount, 12)) + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM);
            form.addText(amountStr, HorzAlign.Left, Color.black, 12);

            form.addText(string.Empty, HorzAlign.Left, Color.black, 12).TextId = "HDR_HINT_MONEY_TEXT";

            // The countdown is created only when a positive restore amount is configured; after
            // that, _moneyHintTimer refreshes it on every form tick.
            if (GameData.notificationData.restoreMoneyValue > 0)
            {
                TextWidget timerText = form.addText(string.Empty, HorzAlign.Left, Color.black, 12, false);
                form.timer += time => _moneyHintTimer(time, form, timerText);
                _moneyHintTimer(global::GameCore.LogicSession.serverTime, form, timerText);
            }

            // When the hero owns a safe with a StudioItemProto, the block fills the "money"
            // placeholder with the safe's stored money and the "safe" placeholder with the item
            // icon. Any other placeholder returns false.
            StudioItem safe = HeroInventory.findSafe();
            if (safe != null)
            {
                StudioItemProto proto = GameData.getItemProto(safe.protoId) as StudioItemProto;
                if (proto != null)
                {
                    addLineSpacer(form);

                    string str = TextManager.Singleton.ParseAndFormat("HDR_HINT_MONEY_SAFE", delegate(string key, ref string value, ref bool result)
                    {
                        result = false;
                        switch (key)
                        {
                            case "money":
                                value = safe.money + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM);
                                result = true;
                                break;

                            case "safe":
                                value = GameRender.GetItemIcon(proto, GameRender.IconSize.MEDIUM, proto.name, false);
                                result = true;
                                break;
                        }
                    });

                    form.addSpace(10);

                    form.addText(str, HorzAlign.Left,
                        Color.black, 12, false, 0);

                    form.addSpace(10);
                }
            }

            // Saved money (hero.svm) is shown only when positive.
            if (GameData.hero.svm > 0)
            {
                string svmMoney = TextManager.Singleton.ParseAndFormat("HDR_HINT_MONEY_SAVED", GameData.hero.svm + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM));
                form.addText(svmMoney, HorzAlign.Left,
                    Color.black, 12);
            }

            addLineSpacer(form);

            form.addText(string.Empty, HorzAlign.Left, GRAY_COLOR.ToColor(), 12).TextId = "HDR_HINT_MONEY_DESC";
        }

        /// <summary>
        /// Restore time is (restoreMoneyTime + restoreMoneyPeriod) seconds, converted to
        /// milliseconds. The formatted difference is computed once per tick, outside the callback,
        /// and fills the "time" placeholder in MINUS_COLOR; "money" receives the restore amount
        /// with an icon.
        /// </summary>
        private static void _moneyHintTimer(DateTime serverTime, CommonHintForm form, TextWidget timerText)
        {
            NotificationData nData = GameData.notificationData;
            DateTime restoreMoneyTime = LogicSession.UnixTimeToDateTime((nData.restoreMoneyTime + nData.restoreMoneyPeriod) * 1000.0);
            string time = Common.TextHelper.MakeTimeDiff(restoreMoneyTime - serverTime);

            string text = "<br>" + TextManager.Singleton.ParseAndFormat("HDR_HINT_MONEY_RESTORE", delegate(string key, ref string value, ref bool result)
            {
                result = false;
                switch (key)
                {
                    case "money":
                        value = nData.restoreMoneyValue + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM);
                        result = true;
                        break;

                    case "time":
                        value = FormattedText.getColored(time.ToString(), MINUS_COLOR);
                        result = true;
                        break;
                }
            });

            form.setText(timerText, text, HorzAlign.Left, Color.black, 12, false, 0);
        }
        #endregion Soft currency

        #region Common functions and helpers

        /// <summary>
        /// Common entry point for button hints: spawns the form, anchors it and hooks gesture
        /// cancelling, then applies the default 800 width. Callers that need another width call
        /// SetWidthLimit again afterwards, as showCurrencyHint does with 600.
        /// </summary>
        public static CommonHintForm createHintForm(Widget owner, ButtonWidget actionButton = null)
        {
            CommonHintForm form = Widget.Spawn<CommonHintForm>();
            _setTouchState(owner, actionButton, form);
            
            form.SetWidthLimit(800);

            return form;
        }

        /// <summary>
        /// Cancels the gesture of the pressed button now, and again each time the form starts
        /// receiving touches, so the button does not act on a touch meant for the hint. The owner
        /// is used if it is a ButtonWidget; otherwise actionButton is used. The hint is anchored at
        /// the last touch point for touch areas and at the owner's screen position for any other
        /// widget, so owner must not be null.
        /// </summary>
        private static void _setTouchState(Widget owner, ButtonWidget actionButton, HintForm form)
        {
            if (owner is ButtonWidget)
            {
                (owner as ButtonWidget).CancelGesture();
                form.beganRecieveTouches += f => (owner as ButtonWidget).CancelGesture();
            }
            else if (actionButton != null)
            {
                if (actionButton is ButtonWidget)
                {
                    actionButton.CancelGesture();
                    form.beganRecieveTouches += f => actionButton.CancelGesture();
                }
            }

            if (owner is TouchAreaWidget)
            {
                form.SetHintedPos((owner as TouchAreaWidget).LastTouchPos);
            }
            else
            {
                form.SetHintedPos(owner.ScreenPos);
            }
        }

        /// <summary>
        /// Shared layout for resource panels: a centered bold header id, 10 units of space, the
        /// amount line (skipped when empty), the text id, an optional empty timer line, a spacer,
        /// and a grey description id. Returns the timer widget, or null when needTimer is false.
        /// </summary>
        private static TextWidget _fillHeaderButtonHint(CommonHintForm form, string headerId, string amountStr, string textId, string descId, bool needTimer)
        {
            TextWidget timerText = null;
            form.addText(string.Empty, HorzAlign.Center, Color.black, 12, true).TextId = headerId;
            form.addSpace(10);

            if (!string.IsNullOrEmpty(amountStr))
            {
                form.addText(amountStr, HorzAlign.Left, Color.black, 12);
            }

            form.addText(string.Empty, HorzAlign.Left, Color.black, 12).TextId = textId;
            
            if (needTimer)
                timerText = form.addText(string.Empty, HorzAlign.Left, Color.black, 12);

            addLineSpacer(form);

            form.addText(string.Empty, HorzAlign.Left, GRAY_COLOR.ToColor(), 12).TextId = descId;

            return timerText;
        }

        #endregion

        /// <summary>
        /// Lists the names of the regions this class owns, or a "none" text. It then appends a
        /// bonus line that uses the region count as its format argument, or a separate text when
        /// the count is zero. A null class shows nothing.
        /// </summary>
        public static void showMapClassHint(Widget owner, HeroClassData heroClass)
        {
            if (heroClass == null)
                return;

            CommonHintForm form = createHintForm(owner, null);

            string text = TextManager.Singleton.ParseAndFormat("MAP_HINT_CLASS_TITLE", TextManager.Singleton.GetText(heroClass.name));

            form.addText(text, HorzAlign.Center,
                Color.black, 12, true);
            form.addSpace(10);

            string addText = TextManager.Singleton.GetText("MAP_HINT_CLASS_OWNERS") + "<br>";

            int countRegion;
            string namesRegions = _getClassWarRegionNames(heroClass.id, out countRegion);
            addText += string.IsNullOrEmpty(namesRegions) ? TextManager.Singleton.GetText("MAP_HINT_NONE_TEXT") : namesRegions;

            if (countRegion == 0)
                addText += TextManager.Singleton.ParseAndFormat("MAP_HINT_CAPTURED_REGIONS_CLASS_BONUS_NONE");
            else
                addText += TextManager.Singleton.ParseAndFormat("MAP_HINT_CAPTURED_REGIONS_CLASS_BONUS_PERCENT", countRegion);

            form.addText(addText, HorzAlign.Left,
                Color.black, 12);
        }

        #region War form hints
        /// <summary>
        /// Maps the currency type to a suffix and builds the header, text and description ids from
        /// it. Types not listed in the switch fall back to WAR_COINS texts, although the icon still
        /// follows currType.
        /// </summary>
        public static void showCurrencyHint(GameRender.CurrencyType currType, int amount, Widget owner)
        {
            CommonHintForm hintForm = createHintForm(owner, null);
            hintForm.SetWidthLimit(600);

            string amountStr = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", GameRender.FormatAsMoney(amount, 12))
                + GameRender.GetCurrencyIcon(currType, GameRender.IconSize.MEDIUM);

            string name = WAR_COINS;
            switch (currType)
            {
                case GameRender.CurrencyType.WARPOINT:
                    name = WAR_COINS;
                    break;
                case GameRender.CurrencyType.ATOMIC:
                    name = ATOMIC_COINS;
                    break;
                case GameRender.CurrencyType.ADS1:
                    name = ADS1;
                    break;
                case GameRender.CurrencyType.ADS2:
                    name = ADS2;
                    break;
                case GameRender.CurrencyType.ADS3:
                    name = ADS3;
                    break;
            }

            string lblHdr = "HINT_" + name + "_HEADER";
            string lblText = "HINT_" + name + "_TEXT";
            string lblDesc = "HINT_" + name + "_DESC";
            _fillHeaderButtonHint(hintForm, lblHdr, amountStr, lblText, lblDesc, false);
        }

        /// <summary>
        /// One centered line whose text comes from the "WAR_BUY_SUPPORT_BTN_HINT" id.
        /// </summary>
        public static void showWarSupportHint(Widget owner, ButtonWidget actionButton)
        {
            CommonHintForm hintForm = createHintForm(owner, actionButton);
            hintForm.addText(string.Empty, HorzAlign.Center, Color.black, 12, false).TextId = "WAR_BUY_SUPPORT_BTN_HINT";
        }

        /// <summary>
        /// An active buff shows the buff hint, which already sets up touch handling. Otherwise the
        /// item proto is shown in shop mode through ItemHintForm, and the same anchoring and
        /// gesture cancelling is applied to that form.
        /// </summary>
        public static void showWarBusterHint(ItemProto proto, Buff buff, Widget owner, ButtonWidget actionButton)
        {
            if (proto == null)
                return;
            
            if (buff != null)
            {
                showBuffHint(buff, owner, actionButton);
            }
            else
            {
                HintParams hintParams = new HintParams();
                hintParams.SetParam("shop", true);
                ItemHintForm hintForm = ItemHintForm.Show(proto, null, hintParams);
                _setTouchState(owner, actionButton, hintForm);
            }
        }
        #endregion

        /// <summary>
        /// Joins the localized names of regions owned by classId, in dictionary enumeration order,
        /// and returns their number through count. Names are comma-separated, with a "&lt;br&gt;"
        /// after every third name. For example, five regions A to E give "A, B, C, &lt;br&gt;D, E"
        /// with count 5. Null region entries are skipped.
        /// </summary>
        private static string _getClassWarRegionNames(int classId, out int count)
        {
            Dictionary<int, RegionData> regions = GameData.getRegions();

            string str = string.Empty;
            count = 0;
            foreach (KeyValuePair<int, RegionData> pair in regions)
            {
                if (pair.Value != null && pair.Value.owner == classId)
                {
                    if (str.Length > 0)
                        str += ", ";
                    
                    if (count > 0 && count % 3 == 0)
                        str += "<br>";

                    str += TextManager.Singleton.GetText(pair.Value.name);
                    count++;
                }
            }

            return str;
        }

        /// <summary>
        /// Draws a 2-unit-high separator image with 6 units of space above and below. Its width is
        /// read from the form's current width limit, so the limit must be set before this call.
        /// </summary>
        public static void addLineSpacer(CommonHintForm form)
        {
            form.addSpace(6);
            ImageWidget image = Widget.Spawn<ImageWidget>();
            image.ImageId = "textures/common/image_point";
            image.Width = form.GetWidthLimit();
            image.Height = 2;
            form.addWidget(image);
            form.addSpace(6);
        }
        
        /// <summary>
        /// Formats a signed parameter delta: 0 becomes an empty string, 5 becomes "+5", and -3
        /// becomes "-3" wrapped in MINUS_COLOR.
        /// </summary>
        private static string _char2str(int val)
        {
            string str = string.Empty;
            if (val != 0)
            {
                str = (val > 0 ? "+" : string.Empty) + val;
                if (val < 0)
                    str = FormattedText.getColored(str, MINUS_COLOR);
            }
            return str;
        }

        /// <summary>
        /// Minimal centered text hint at a screen position. It sets no width limit and hooks no
        /// gesture cancelling.
        /// </summary>
        public static void ShowSimpleHint(Geom2d.Vector screenPos, string text)
        {
            CommonHintForm form = Widget.Spawn<CommonHintForm>();
            form.SetHintedPos(screenPos);    

            form.addText(text, HorzAlign.Center);
        }

        /// <summary>
        /// Looks up textId, formats it with args, and shows the result through ShowSimpleHint.
        /// </summary>
        public static void ShowSimpleHintId(Geom2d.Vector screenPos, string textId, params object[] args)
        {
            ShowSimpleHint(screenPos, TextManager.Singleton.ParseAndFormat(textId, args));
        }

        #region Item upgrade

        /// <summary>
        /// Requests the upgrade preview for a saved, upgradable item (positive id with the up flag
        /// set). Returns a new empty Item of the same type and proto right away; the reply later
        /// fills that object and calls notify, leaving the original item unchanged. With wait set,
        /// the query is sent with true and a 15.0 argument; otherwise it is sent with false.
        /// Returns null when the item does not qualify or no message is created.
        /// </summary>
        public static Item getItemUpgradeHint(Item item, bool wait)
        {
            if (item != null && item.id > 0 && item.up)
            {
                HintItemUpRequestProtocolModel reqMessage = new HintItemUpRequestProtocolModel();
                reqMessage.id = item.id;

                ClientMsg msg = wait ?
                global::GameCore.NetworkClient.SendQuery("hint.itemUp", reqMessage, true, 15.0) :
                global::GameCore.NetworkClient.SendQuery("hint.itemUp", reqMessage, false);

                if (msg != null)
                {
                    ItemProtocolModel itemPM = new ItemProtocolModel()
                    {
                        itemType = (sbyte)item.type,
                        protoId = item.protoId,
                    };
                    Item itemNew = GameData.createItem(itemPM);
                    msg.reqDataObj = itemNew;
                    msg.addEventListener(_OnItemUpHint);

                    return itemNew;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the placeholder item created by getItemUpgradeHint. Unlike _onItemHint it passes
        /// true to parse and does not parse hint dictionaries. Always returns true.
        /// </summary>
        private static bool _OnItemUpHint(Event evt)
        {
            NetworkQueryEvent queryEvent = evt as NetworkQueryEvent;
            ClientMsg msg = queryEvent.owner as ClientMsg;
            if (queryEvent.isSuccess && msg != null)
            {
                Item item = msg.reqDataObj
                    as Item;

                if (item != null && msg.hasNetworkData)
                {
                    var responseData = msg.GetModel<HintItemUpResponseProtocolModel>();

                    item.parse(responseData, true);
                    item.notify();
                }
            }

            return true;
        }

        #endregion
    }
}
