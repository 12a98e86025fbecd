/*
 * Receives server responses for many get-data subcommands and writes them into GameData,
 * GameSettings and any open form. The constructor stores itself in the static instance and
 * registers one handler per subcommand, though some of the declared constants get no registration
 * here. Each handler reads its protocol model from the response and usually returns early when the
 * model is null. It then updates the shared game state or the matching form. Failures show a
 * warning or an error depending on the subcommand, then defer to the base handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common;

using Gui;

using LitJson;

using Logic.ProtocolModels;

using Network;

namespace Logic
{
  public class GetDataHandler : AbstractHandler
  {
    public const string GET_HERO = "hero";
    public const string GET_HEADER = "header";
    public const string GET_BODY = "body";
    public const string GET_HERO_DESC = "hero_desc";
    public const string GET_CLASSES = "classes";
    public const string GET_ABILITIES = "abils";
    public const string GET_MASTERS = "masters";
    public const string GET_TRY_COUNT = "tryCnt";
    public const string GET_HINTS = "hints";
    public const string GET_CLASSES_COUNTS = "cc";
    public const string GET_RATING = "rate";
    public const string GET_ONLINE_STATUSES = "gonst";
    public const string GET_ATTACK_TIME = "atm";
    public const string GET_RESTORE_HINTS = "grh";
    public const string GET_SERVER_TIME = "stm";
    public const string GROUP_EMBLEM = "grem";
    public const string GET_BUFFS = "buffs";
    public const string GET_EQUIP = "equip";
    public const string GET_CURS_RATE = "curs";
    public const string GET_FREE_FIGHTS = "ff";
    public const string GET_FREE_TICKET = "ticket";
    public const string GET_INSURANCE = "insurance";
    public const string GET_CONVERSION = "conv";
    public const string GET_SOCIAL_FRIENDS = "sfriends";
    public const string GET_SHARE_VALUE = "share_value";
    public const string GET_SHARE_REWARD = "share_reward";
    public const string GET_FORWARD_TOKEN = "wfwd_token";
    public const string GET_PRODUCE_TOKEN = "produce_token";
    public const string GET_LAST_TIME_BEST_REWARD = "last_tbr";
    public const string GET_INVITES_CONFIG = "sn_gc";
    public const string GET_INVITES_LAST_TIME = "sn_glid";
    public const string GET_INVITES_INVITED_FRIENDS = "sn_gif";
    public const string GET_INVITES_GET_REWARD = "sn_grfi";
    public const string GET_INVITES_TRY_INVITE = "sn_tif";
    public const string GET_REVENGE_SHIELD_INFO = "shi";

    /// <summary>
    /// Set by the constructor; a later construction replaces the earlier reference.
    /// </summary>
    public static GetDataHandler instance = null;

    public GetDataHandler(NetworkClient client)
      : base(client)
    {
      instance = this;
      _registerHandler(GET_HERO, _handleGetHero);
      _registerHandler(GET_HEADER, _handleGetHeader);
      _registerHandler(GET_BODY, _handleGetBody);
      _registerHandler(GET_ABILITIES, _handleGetAbilities);
      _registerHandler(GET_BUFFS, _handleGetBuffs);
      _registerHandler(GET_SERVER_TIME, _handleGetServerTime);
      _registerHandler(GET_TRY_COUNT, _handleGetTryCount);
      _registerHandler(GET_CURS_RATE, _handleGetExchangeRate);
      _registerHandler(GET_RATING, _handleGetRating);
      _registerHandler(GET_HERO_DESC, _handleGetDesc);
      _registerHandler(GET_HINTS, _handleGetHints);
      _registerHandler(GET_RESTORE_HINTS, _handleGetRestoreHints);
      _registerHandler(GET_FREE_FIGHTS, _handleGetFreeFights);
      _registerHandler(GROUP_EMBLEM, _handleGroupEmblem);
      _registerHandler(GET_ONLINE_STATUSES, _handleGetOnlineStatuses);
      _registerHandler(GET_CLASSES, _handleGetClasses);
      _registerHandler(GET_MASTERS, _handleGetMasters);
      _registerHandler(GET_CLASSES_COUNTS, _handleGetClassesCount);
      _registerHandler(GET_EQUIP, _handleGetEquip);
      _registerHandler(GET_FREE_TICKET, _handleGetFreeTicket);
      _registerHandler(GET_ATTACK_TIME, _handleGetAttackTimeStatuses);
      _registerHandler(GET_INVITES_CONFIG, _handleInvitesConfig);
      _registerHandler(GET_INVITES_INVITED_FRIENDS, _handleInvitesInvitedFriends);
      _registerHandler(GET_INVITES_LAST_TIME, _handleInvitesLastTime);
      _registerHandler(GET_INVITES_GET_REWARD, _handleInvitesGetReward);
      _registerHandler(GET_INVITES_TRY_INVITE, _handleInvitesTryInvite);
      _registerHandler(GET_REVENGE_SHIELD_INFO, _handleRevengeShieldInfo);
    }

    /// <summary>
    /// produce_token failures show a specific warning, share_reward failures show nothing, and
    /// every other subcommand shows the error from the response. The base result is returned in
    /// every case, so the message appears whether or not the base handler also treats the failure.
    /// </summary>
    public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
    {
      if (subCmd == GET_PRODUCE_TOKEN)
      {
        MessageForm.Warning("ERR_CONCERT_OLD");
      }
      else if (subCmd != GET_SHARE_REWARD)
      {
        showError(evt);
      }
      return base.handleFail(cmd, subCmd, evt);
    }

    private void _handleInvitesTryInvite(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<InviteFriendResponseProtocolModel>();
      if (null == protocol)
        return;

      // snIds arrives as one string joined by comma plus space. For example, "a, b, , c" yields
      // three ids, because the empty entry is dropped.
      string[] snIds = protocol.snIds.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
      // Invites on the same day add to the daily count, and on a new day the count restarts from
      // this batch. For example, 2 earlier invites plus 3 now gives 5 on the same day, or 3 on a
      // new day.
      if (GameData.invitesData.lastTimeData.IsSameDate(GameCore.LogicSession.serverTimeL))
      {
        GameData.invitesData.lastTimeData.InvitesCountOnSameDay += snIds.Length;
      }
      else
      {
        GameData.invitesData.lastTimeData.InvitesCountOnSameDay = snIds.Length;
      }
      // serverTimeL is divided by 1000, so it is treated as milliseconds and stored as whole
      // seconds. For example, 5,500 becomes 5.
      GameData.invitesData.lastTimeData.LastInviteTime = (int)(GameCore.LogicSession.serverTimeL / 1000L);

      // waitConfirm may still be null, so it is created on first use. The new ids are appended
      // after any earlier pending ones and are also added to the stored invited-friend settings.
      if (null == GameData.invitesData.userInvites.waitConfirm)
      {
        GameData.invitesData.userInvites.waitConfirm = new List<string>();
      }
      GameData.invitesData.userInvites.waitConfirm.AddRange(snIds);
      GameSettings.AddInvitedFriends(snIds.ToList());

      // The invite form is refreshed only if it is currently available.
      var form = InviteFriendsForm.Get();
      if (null != form)
        form.SetUpForm();
    }

    private void _handleRevengeShieldInfo(NetworkEventResponse evt)
    {
    }

    private void _handleInvitesGetReward(NetworkEventResponse evt)
    {
    }

    private void _handleInvitesInvitedFriends(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetInvitedFriendsResponseProtocolModel>();
      if (null == protocol)
        return;

      // A fresh object replaces the stored userInvites outright. Confirmed ids replace the invited
      // list in settings and pending ids are added to it. The reward list is rebuilt and stays
      // empty, not null, when the protocol has none.
      var userInvites = new FriendInvitesDataUserInvites();
      userInvites.parse(protocol, false);
      GameSettings.SetInvitedFriends(userInvites.confirmed);
      GameSettings.AddInvitedFriends(userInvites.waitConfirm);
      userInvites.rewardsPrototype = new List<RewardForInviteData>();
      if (null != protocol.rewardsPrototype)
      {
        foreach (var rewardProtocol in protocol.rewardsPrototype)
        {
          var reward = new RewardForInviteData();
          reward.parse(rewardProtocol, false);
          userInvites.rewardsPrototype.Add(reward);
        }
      }
      GameData.invitesData.userInvites = userInvites;
    }

    private void _handleInvitesLastTime(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetLastInviteDataResponseProtocolModel>();
      if (null == protocol)
        return;

      // Like the config handler, this builds a new object and replaces the stored one instead of
      // updating fields in place.
      var lastTimeData = new FriendInvitesDataLastTimeInvite();
      lastTimeData.parse(protocol, false);
      GameData.invitesData.lastTimeData = lastTimeData;
    }

    private void _handleInvitesConfig(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<InviteSnFriendsConfigProtocolModel>();
      if (null == protocol)
        return;

      var configData = new FriendInvitesDataConfig();
      configData.parse(protocol, false);
      GameData.invitesData.configData = configData;
    }

    private void _handleGetTryCount(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetHeroTryCountResponseProtocolModel>();
      if (null == protocol)
        return;

      // Try-count data only reaches the training form. If that form is not available, the response
      // is dropped.
      var form = TrainingForm.Get();
      if (null != form)
        form.SetTryCount(protocol.rollbackUpdateCost, protocol.canRollback);
    }

    private void _handleGetFreeTicket(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetFreeTicketResponseProtocolModel>();
      bool hadTicket = GameData.hasFreeTicket;
      // Nothing changes when the ticket flag already matches the cached one, so repeated identical
      // responses cause no inventory update or notification. A missing model is ignored the same
      // way.
      if (null == protocol || hadTicket == protocol.ticket)
        return;

      GameData.hasFreeTicket = protocol.ticket;
      HeroInventory.updateSelfInventory();
      GameData.hero.notify(2);
      // Only a newly gained ticket sets the conversion flag and the new-ticket marker and
      // refreshes the tutorial. Losing a ticket just updates the inventory and notifies the hero.
      if (protocol.ticket)
      {
        GameData.hero.setConversionFlag(26, true);
        StudioForm.setNewTicket(true);
        TutorialForm.Update();
      }
    }

    private void _handleGetAttackTimeStatuses(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetTimeForAttackResponseProtocolModel>();
      if (null == protocol)
        return;

      // protocol.request tells which feature asked: the notepad's enemy list or the enemy search.
      // Any other value is ignored.
      switch (protocol.request)
      {
        case "enm":
          var notepad = NotepadForm.Get();
          if (null != notepad)
            notepad.parseStatuses(protocol.request, protocol.infos);
          break;
        case "search":
          FindEnemyForm.parseAttackTime(protocol.infos);
          break;
      }
    }

    private void _handleGetServerTime(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetServerTimeResponseProtocolModel>();
      if (null != protocol)
        GameCore.LogicSession.setServerTime(protocol.serverTime);
    }

    private void _handleGroupEmblem(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetGroupEmblemResponseProtocolModel>();
      if (null == protocol || null == protocol.emblems)
        return;

      foreach (var emblemData in protocol.emblems)
      {
        // Entries with a zero id or no emblem are skipped one by one, and the rest of the loop
        // still runs.
        if (emblemData.id != 0 && null != emblemData.emblem)
          GameData.parseEmblem(emblemData.id, emblemData.emblem);
      }
    }

    /// <summary>
    /// The model is stored as it is, even when null, replacing the previous rate.
    /// </summary>
    private void _handleGetExchangeRate(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetCursResponseProtocolModel>();
      GameData.exchangeCurs = protocol;
    }

    private void _handleGetRating(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetRatingTopResponseProtocolModel>();
      GameData.parseTopRating(protocol);
    }

    private void _handleGetDesc(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetHeroDescriptionResponseProtocolModel>();
      // Responses with heroId 0 or an empty description are ignored, so a description already
      // stored on the hero is left as it was.
      if (protocol.heroId == 0 || string.IsNullOrEmpty(protocol.description))
        return;

      HeroData hero = GameData.findHero(protocol.heroId);
      if (null == hero)
        return;

      if (!string.IsNullOrEmpty(protocol.description))
        hero.desc = protocol.description;
      else
        hero.desc = string.Empty;
      hero.notify();
    }

    private void _handleGetHero(NetworkEventResponse evt)
    {
      AbstractData data = null;
      HeroLoginDataResponseProtocolModel loginData = null;
      HeroOtherDataResponseProtocolModel otherData = null;
      AbstractData heroData = null;
      bool isLogin = false;

      // When the raw data is JSON, its login flag picks the model. True selects the login model,
      // and false or a missing flag selects the other-data model.
      var json = evt.rawDataObj as JsonData;
      if (null != json)
      {
        JsonData loginFlag = JsonExtention.TryGetValue(json, "login");
        if (null != loginFlag && (bool)loginFlag)
        {
          isLogin = true;
          loginData = evt.GetModel<HeroLoginDataResponseProtocolModel>();
        }
        else
        {
          otherData = evt.GetModel<HeroOtherDataResponseProtocolModel>();
        }
      }
      else
      {
        // Without JSON, both wrapper models are tried with false passed to GetModel. A plain
        // HeroProtocolModel is read only when neither is present, and a present login model
        // supplies isLogin from its own field.
        loginData = evt.GetModel<HeroLoginDataResponseProtocolModel>(false);
        otherData = evt.GetModel<HeroOtherDataResponseProtocolModel>(false);
        if (null == loginData)
        {
          if (null == otherData)
            heroData = evt.GetModel<HeroProtocolModel>();
        }
        else
        {
          isLogin = loginData.login;
        }
      }

      PropertyBinder binder = null;
      // For wrapper models, the inner hero object is looked up by property name: "hero" first,
      // then "other". data is null when both wrapper models are missing.
      if (null == heroData)
      {
        data = null != loginData ? (AbstractData)loginData : otherData;
        binder = new PropertyBinder(data);
        heroData = binder.getPropertyValue("hero", true) as AbstractData;
        if (null == heroData)
          heroData = binder.getPropertyValue("other", true) as AbstractData;
      }

      // This binder wraps the inner hero object itself and is used for the id, evst and buffs
      // lookups below.
      binder = new PropertyBinder(heroData);
      if (null == heroData)
        return;

      object id = binder.getPropertyValue("id", false);
      if (null == id)
      {
        Log.e("Katastrofa!!!!!");
        return;
      }

      // id is cast directly, so the bound property must hold a boxed int.
      int heroId = (int)id;
      // The own hero goes through initHeroData, whose last argument is false only on login. Login
      // responses also run first-login setup with loginData.
      if (GameData.isSelf(heroId))
      {
        GameData.initHeroData(binder, heroData, heroId, true, !isLogin);
        if (isLogin)
          GameData.initFirstLogin(loginData);
      }
      else
      {
        // For other heroes, event stats are parsed only when present. Buffs are passed on even
        // when the lookup gives null, and listeners are notified once at the end.
        HeroData hero = GameData.parseHero(binder, heroData, heroId, false);
        if (null != hero)
        {
          var eventStats = binder.getPropertyValue("evst", false) as List<RatingEventStatsProtocolModel>;
          if (null != eventStats)
            hero.parseEventStats(eventStats);
          var buffs = binder.getPropertyValue("buffs", false) as List<BuffProtocolModel>;
          GameData.initHeroBuffs(hero, buffs, true);
          hero.notify();
        }
      }
    }

    private void _handleGetHints(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<CharacterHintContainerProtocolModel>();
      GameData.initHeroParamsHints(protocol);
    }

    private void _handleGetRestoreHints(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<RestoreHintsProtocolModel>();
      GameData.notificationData.parse(protocol, true);
    }

    private void _handleGetHeader(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<HeroHeaderProtocolModel>();
      if (null == protocol)
        return;

      // As in the body handler, the own hero goes through initHeroData with false and true, and
      // other heroes go through parseHero with true.
      var binder = new PropertyBinder(protocol);
      if (GameData.isSelf(protocol.id))
        GameData.initHeroData(binder, protocol, protocol.id, false, true);
      else
        GameData.parseHero(binder, protocol, protocol.id, true);
    }

    private void _handleGetBody(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<HeroBodyProtocolModel>();
      if (null == protocol)
        return;

      var binder = new PropertyBinder(protocol);
      if (GameData.isSelf(protocol.id))
      {
        GameData.initHeroData(binder, protocol, protocol.id, false, true);
      }
      else
      {
        // After another hero's body is parsed, hints are reset on each pet item, and null slots
        // are skipped.
        HeroData hero = GameData.parseHero(binder, protocol, protocol.id, true);
        if (null != hero && null != hero.items)
        {
          foreach (Item item in hero.items)
          {
            if (null != item && item.type == GameEnum.eItems.ITEM_PET)
              item.resetHints();
          }
        }
      }
    }

    private void _handleGetAbilities(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetAbilityResponseProtocolModel>();
      if (null == protocol)
        return;

      // A null ability list is replaced by an empty one before initHeroAbilities is called. A
      // missing heroId becomes 0 through GetValueOrDefault.
      if (null == protocol.abilities)
        protocol.abilities = new List<HeroAbilityProtocolModel>();
      GameData.initHeroAbilities(protocol.heroId.GetValueOrDefault(), protocol.abilities, null, true);
    }

    private void _handleGetBuffs(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetBuffResponseProtocolModel>();
      if (null == protocol)
        return;

      // Buffs are applied to the own hero. Character hints and restore hints in the same response
      // are applied only when present.
      GameData.initHeroBuffs(GameData.hero, protocol.buffs, true);
      if (null != protocol.characterHints)
        GameData.initHeroParamsHints(protocol.characterHints);
      if (null != protocol.restoreHints)
        GameData.notificationData.parse(protocol.restoreHints, true);
    }

    private void _handleGetFreeFights(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetFreeFightResponseProtocolModel>();
      // The model is passed straight to the own hero's parse, with no early return.
      GameData.hero.parse(protocol, true);
    }

    private void _handleGetOnlineStatuses(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetOnlineStatusResponseProtocolModel>();
      if (null == protocol)
        return;

      // gmr statuses go to the group form and frnd statuses go to the notepad, each only if that
      // form exists. Other request values are ignored.
      switch (protocol.request)
      {
        case "gmr":
          var groupForm = GroupForm.Get();
          if (null == groupForm)
            return;
          groupForm.parseMemberStatuses(protocol.statuses);
          break;
        case "frnd":
          var notepad = NotepadForm.Get();
          if (null != notepad)
            notepad.parseStatuses(protocol.request, protocol.statuses);
          break;
      }
    }

    private void _handleGetEquip(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetEquipResponseProtocolModel>();
      GameData.initEquip(protocol);
    }

    private void _handleGetClasses(NetworkEventResponse evt)
    {
    }

    private void _handleGetMasters(NetworkEventResponse evt)
    {
    }

    private void _handleGetClassesCount(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetHeroClassesCountsResponseProtocolModel>();
      if (null == protocol || null == protocol.counts)
        return;

      // Null entries and unknown class ids are skipped, and each matching class parses its own
      // count entry.
      foreach (var classOnline in protocol.counts)
      {
        if (null == classOnline)
          continue;
        HeroClassData classData = GameData.getClass(classOnline.id);
        if (null != classData)
          classData.parse(classOnline, true);
      }
    }
  }
}
