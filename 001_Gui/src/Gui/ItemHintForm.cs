/*
 * Builds tooltip text for an item or an item prototype and keeps it current. Show picks a subclass
 * by prototype type, sets hint parameters and calls Init. Init records the item, prototype and
 * hero, subscribes to item changes and, for expiring items, to server time, then writes a title
 * and a body. Either event clears the content and rebuilds both. The body is either a fixed
 * layout, or the prototype's hint text whose img, type, req, desc and param tags are filled by the
 * overridable _make* methods through _OnContextParam.
 */
using System;
using System.Collections.Generic;
using Logic;
using GameUtils;
using Common;
using UnityEngine;

namespace Gui
{
  public class ItemHintForm : CommonHintForm
  {
    protected const string TEXT_TAG_IMG    = "img";
    protected const string TEXT_TAG_TYPE   = "type";
    protected const string TEXT_TAG_REQ    = "req";
    protected const string TEXT_TAG_DESC   = "desc";
    protected const string TEXT_TAG_PARAMS = "param";
    protected const int    _fontSize       = 12;

    private const int WIDTH_LIMIT = 800;

    public ItemHintForm()
      : base()
    {
      _widthLimit = WIDTH_LIMIT;
    }

    /// <summary>
    /// Removes both subscriptions made in Init; removing a server time handler that was never added
    /// has no effect.
    /// </summary>
    protected override void _OnDestroy()
    {
      if (_item != null)
      {
        _item.removeEventListener(GameEvent.ITEM_CHANGED, _OnItemChanged);
      }
      LogicSession.serverTimeEvent -= _OnServerTime;
      base._OnDestroy();
    }

    public void Init(int data)
    {
      ItemProto proto = GameData.getItemProto(data);
      this.Init(proto);
    }

    /// <summary>
    /// All three fields are reset first, so null or unrelated data leaves the form without text.
    /// The hero defaults to GameData.hero and becomes the item's own hero when heroId &gt; 0. Text
    /// is built only when a prototype was found.
    /// </summary>
    public void Init(AbstractData data)
    {
      _proto = null;
      _item = null;
      _hero = null;

      if (data != null)
      {
        if (data is Item)
        {
          _item = data as Item;
          _item.addEventListener(GameEvent.ITEM_CHANGED, _OnItemChanged);
          if (_item.canExpire())
          {
            LogicSession.serverTimeEvent += _OnServerTime;
          }
          _proto = GameData.getItemProto(_item.protoId);
        }
        else if (data is ItemProto)
        {
          _proto = data as ItemProto;
        }

        if (_proto != null)
        {
          _hero = GameData.hero;
          if (_item != null && _item.heroId > 0)
          {
            _hero = _item.hero;
          }

          _updateText();
        }
      }
    }

    private bool _OnItemChanged(Logic.Event e)
    {
      _recreateTooltip();
      return true;
    }

    /// <summary>
    /// Without a prototype there is nothing to draw. Otherwise it clears the lines, rebuilds the
    /// title and body, and invalidates the view so the form is resized and repositioned.
    /// </summary>
    private void _recreateTooltip()
    {
      if (_proto != null)
      {
        _ClearContent();
        _updateText();
        InvalidateView();
      }
    }

    private void _OnServerTime(DateTime stm)
    {
      _recreateTooltip();
    }

    protected virtual void _updateTitle()
    {
      string namePostfix;

      // Levels above 1 append " +N" with N = lvl - 1; level 3 shows "Name +2".
      if (_item != null && _item.lvl > 1)
      {
        namePostfix = TextManager.Singleton.ParseAndFormat(_proto.name) + " +" + (_item.lvl - 1);
      }
      else
      {
        namePostfix = TextManager.Singleton.ParseAndFormat(_proto.name);
      }

      addText(namePostfix, Graphics.HorzAlign.hAlignLeft, Color.black, _fontSize, true);
      addSpace(10);
    }

    protected virtual void _makeHintText()
    {
      var battle = _checkHintParam<bool>("battle");
      var market = _checkHintParam<bool>("market");

      string hint = _proto.hint;

      // When the prototype hint is not a text id, a fixed icon, type, requirements and description
      // layout is used, and the expiry and wait-action lines are not added.
      if (!TextManager.Singleton.IsText(hint))
      {
        hint = string.Empty;
        hint += _makeImgText(_proto, _item) + "<br>";
        hint += _makeTypeText(_proto, _item) + "<br>";
        hint += _makeReqText(_proto, _item) + "<br>";
        hint += _makeDescText(_proto, _item);

        addText(hint, Graphics.HorzAlign.hAlignCenter, Color.black, _fontSize, false);
        return;
      }
      
      // Item hints are computed when missing or not initialized. In battle or market views, the
      // hero class and level come from hint parameters (0 when absent) instead of the hero.
      if (_item != null)
        if (_item.hints == null || !_item.hints.hintsInited())
        {
          int heroClassId = _hero != null ? _hero.classID : 0;
          int heroLevel = _hero != null ? _hero.lvl : 0;
          if (battle || market)
          {
            heroClassId = _checkHintParam<int>("heroClassId");
            heroLevel = _checkHintParam<int>("heroLevel");
          }

          HintHelper.getItemHint(_item, heroClassId, heroLevel);
        }
      
      hint = TextManager.Singleton.ParseAndFormat(hint, _OnContextParam);
      hint = hint.Replace("%", "<nbsp0>%");

      hint = FormattedText.removeTrailingBr(hint);

      if (_item != null && _item.canExpire() && !battle && !market)
      {
        // Remaining time in milliseconds: for a stored item (id > 0), expiry minus server time.
        // Otherwise it is the item's ltm, or the prototype lifeTime when ltm is 0, times 1000. For
        // example, ltm 0 and lifeTime 3600 give 3,600,000.
        long t = _item.id > 0 ? _item.ex - global::GameCore.LogicSession.serverTimeL : (_item.ltm > 0 ? _item.ltm : _proto.lifeTime) * 1000;
        string str = _createExpiredText(t, false);
        if (!string.IsNullOrEmpty(str))
          hint += "<br>" + str;
        else
          LogicSession.serverTimeEvent -= _OnServerTime;
      }

      var showWaitAction = _checkHintParam<bool>("showWaitAction");

      // Adds the pending action text: unpack for a usable present, use for other usable items, and
      // move otherwise. It is added only if the text id exists and is non-empty.
      if (_item != null && showWaitAction)
      {
        string txtId = "HINT_ITEM_WAIT_ACTION_MOVE";
        if (_item.canUse())
        {
          if (_item.isPresent())
            txtId = "HINT_ITEM_WAIT_ACTION_UNPACK";
          else
            txtId = "HINT_ITEM_WAIT_ACTION_USE";
        }

        if (TextManager.Singleton.IsText(txtId))
        {
          string txt = TextManager.Singleton.GetText(txtId);
          if (!string.IsNullOrEmpty(txt))
          {
            hint += "<br=20>" + txt;
          }
        }
      }

      addText(hint, Graphics.HorzAlign.hAlignCenter, Color.black, _fontSize, false);
    }

    protected virtual string _makeImgText(ItemProto proto, Item item)
    {
      return GameRender.GetItemIcon(proto, GameRender.IconSize.BIG) + "<br>";
    }
    protected virtual string _makeTypeText(ItemProto proto, Item item)
    {
      return proto.typeName;
    }
    /// <summary>
    /// Returns nothing in battle views. Bit 1 of checkRequirements colors the level line and bit 2
    /// the class line with REQ_COLOR. Each section is preceded by &lt;br&gt; only when something is
    /// already in the result.
    /// </summary>
    protected virtual string _makeReqText(ItemProto proto, Item item)
    {
      string result = string.Empty;

      int reqFlag = proto.checkRequirements(_hero, item);

      var battle = _checkHintParam<bool>("battle");
      var shop = _checkHintParam<bool>("shop");
      var market = _checkHintParam<bool>("market");
      var noPrice = _checkHintParam<bool>("noPrice");

      if (battle)
        return result;

      if (item != null && item.br)
        result += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("HINT_ITEM_BROKEN_LABEL"), HintHelper.MINUS_COLOR);

      if (proto.reqLvl > 1)
      {
        if (!string.IsNullOrEmpty(result))
          result += "<br>";

        string lvlStr = TextManager.Singleton.ParseAndFormat("LABEL_REQ_LEVEL_SHORT") + ": " + proto.reqLvl;

        if ((reqFlag & 1) != 0)
          lvlStr = FormattedText.getColored(lvlStr, HintHelper.REQ_COLOR);

        result += lvlStr;
      }
      if (proto.reqCls > 0)
      {
        if (!string.IsNullOrEmpty(result))
          result += "<br>";

        string labelStyleStr = proto.isClassUseRestriction() ? "LABEL_STYLE" : "LABEL_STYLE_BONUS";

        string clsStr = TextManager.Singleton.ParseAndFormat(labelStyleStr) + ": " + proto.reqClassNames();

        if ((reqFlag & 2) != 0)
          clsStr = FormattedText.getColored(clsStr, HintHelper.REQ_COLOR);

        result += clsStr;
      }
      if (proto.stackUpgradable)
      {
        if (!string.IsNullOrEmpty(result))
          result += "<br>";

        result += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("LABEL_HINT_STACK_UPGRADABLE"), HintHelper.LIGHTGREEN_COLOR);
      }
      // Prototype-only hints show the shop lifetime and price unless noPrice is set; a price of
      // "-" is left out.
      if (item == null)
      {
        if (!noPrice)
        {
          if (proto.lifeTime > 0)
          {
            if (!string.IsNullOrEmpty(result))
              result += "<br>";

            result += _createExpiredText(proto.lifeTime * 1000L, true);
          }

          if (!String.IsNullOrEmpty(result))
            result += "<br>";

          string price = GameRender.BuildItemPrice(proto, _hero, GameRender.IconSize.MEDIUM, HintHelper.REQ_COLOR);
          if (price != "-")
            result += TextManager.Singleton.ParseAndFormat("LABEL_PRICE") + ": " + price;
        }
      }
      else
      {
        // Shop views show the sell price when it is not custom and not 0. Market views, or items
        // resold at least once, show resales out of 10, colored once the count reaches 10.
        if (shop)
        {
          if (!string.IsNullOrEmpty(result))
            result += "<br>";

          if (!proto.customPrice && item.sell != 0)
          {
            string price = TextHelper.number(item.sell, 0) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM);
            result += TextManager.Singleton.ParseAndFormat("LABEL_SELL_PRICE") + ": " + price;
          }
        }
        else if (market || (!battle && item.rsld > 0))
        {
          if (!string.IsNullOrEmpty(result))
            result += "<br>";

          string resalesStr = TextManager.Singleton.ParseAndFormat("MARKET_RESALES_COUNT_LABEL", item.rsld + "/" + 10);
          if (item.rsld >= 10)
            resalesStr = FormattedText.getColored(resalesStr, HintHelper.REQ_COLOR);

          result += resalesStr;
        }
      }

      if (!string.IsNullOrEmpty(result))
        result = "<br=20>" + result;

      return result;
    }

    /// <summary>
    /// Returns an empty string for zero or negative time. After truncation, under 24 hours sets
    /// hoursOnly and under 1 hour also sets minutesOnly; for example, 5,400,000 ms sets only
    /// hoursOnly. Shop text uses its own id and is colored as a whole.
    /// </summary>
    private string _createExpiredText(long lifeTime, bool inShop)
    {
      string timeLeft = String.Empty;
      if (lifeTime > 0)
      {
        lifeTime = GameUtils.Utils.truncateTime(lifeTime, true);

        bool hoursOnly = lifeTime < 24 * 60 * 60 * 1000L; // 24 часа
        bool minutesOnly = lifeTime < 60 * 60 * 1000L; // 1 час

        timeLeft = TextHelper.MakeTimeDiff(TimeSpan.FromMilliseconds((double)lifeTime), hoursOnly, minutesOnly);

        string str;
        if (inShop)
        {
          str = "HINT_ITEM_SHOP_EXPIRED_TIME";
        }
        else
        {
          str = "HINT_ITEM_EXPIRED_TIME";
        }

        timeLeft = TextManager.Singleton.ParseAndFormat(str, FormattedText.getColored(timeLeft, HintHelper.MINUS_COLOR));

        if (inShop)
          timeLeft = FormattedText.getColored(timeLeft, HintHelper.MINUS_COLOR);
      }
      
      return timeLeft;
    }


    /// <summary>
    /// Empty when desc is not a text id.
    /// </summary>
    protected virtual string _makeDescText(ItemProto proto, Item item)
    {
      if (TextManager.Singleton.IsText(proto.desc))
        return FormattedText.getColored(TextManager.Singleton.ParseAndFormat(proto.desc), HintHelper.LABEL_NAME_COLOR);
      else
        return string.Empty;
    }

    /// <summary>
    /// Base items have no parameter block; subclasses override this to fill the param tag.
    /// </summary>
    protected virtual string _makeParamsText(ItemProto proto, Item item)
    {
      return string.Empty;
    }

    /// <summary>
    /// The five tags map to the _make* methods. Any other name goes to HintHelper.ParseHintContext,
    /// and theResult stays unchanged if that fails.
    /// </summary>
    protected virtual void _OnContextParam(string theName, ref string theValue, ref bool theResult, IHintData data, IHintData defaultData)
    {
      switch (theName)
      {
        case TEXT_TAG_IMG:
          theValue = _makeImgText(_proto, _item);
          theResult = true;
          break;
        case TEXT_TAG_TYPE:
          theValue = _makeTypeText(_proto, _item);
          theResult = true;
          break;
        case TEXT_TAG_DESC:
          theValue = _makeDescText(_proto, _item);
          theResult = true;
          break;
        case TEXT_TAG_REQ:
          theValue = _makeReqText(_proto, _item);
          theResult = true;
          break;
        case TEXT_TAG_PARAMS:
          theValue = _makeParamsText(_proto, _item);
          theResult = true;
          break;
        default:
          if (HintHelper.ParseHintContext(theName, data, defaultData, false, 0, ref theValue))
            theResult = true;
          break;
      }
    }

    private void _updateText()
    {
      _updateTitle();
      _makeHintText();
    }

    /// <summary>
    /// Falls back to the item's prototype when none is given and picks the hint subclass by
    /// prototype type. Parameters are set before Init because text building reads them, and an item
    /// is preferred so its live state and events are used.
    /// </summary>
    public static ItemHintForm Show(ItemProto proto, Item item, HintParams hintParams = null)
    {
      ItemHintForm form = null;

      if (proto == null && item != null)
        proto = GameData.getItemProto(item.protoId);

      if (proto != null)
      {
        switch (proto.type)
        {
          case GameEnum.eItems.ITEM_WEAPON: form = Spawn<WeaponHintForm>(); break;
          case GameEnum.eItems.ITEM_AMULET: form = Spawn<AmuletHintForm>(); break;
          case GameEnum.eItems.ITEM_STIMULATOR: form = Spawn<StimulatorHintForm>(); break;
          case GameEnum.eItems.ITEM_STUDIO: form = Spawn<StudioItemHint>(); break;
          case GameEnum.eItems.ITEM_PET: form = Spawn<PetHintForm>(); break;
          case GameEnum.eItems.ITEM_PANDORA_BOX: form = Spawn<PandoraHintForm>(); break;
          default: form = Spawn<ItemHintForm>(); break;
        }
      }
      else if (item != null)
      {
        form = Spawn<ItemHintForm>();
      }

      form.SetHintParams(hintParams);

      if (item != null)
      {
        form.Init(item);
      }
      else if (proto != null)
      {
        form.Init(proto);
      }

      return form;
    }

    protected Item _item;
    protected ItemProto _proto;
    protected HeroData _hero;

    static Dictionary<string, int> art;

    /// <summary>
    /// Hint data comes from the item when there is one, else from the prototype; the prototype data
    /// is always the default.
    /// </summary>
    void _OnContextParam(string name, ref string val, ref bool res)
    {
      _OnContextParam(name, ref val, ref res, _item != null ? _item.hints : _proto.hints, _proto.hints);
    }
  }
}
