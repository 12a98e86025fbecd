/*
 * Mirrors the hero's server-side ratings to the platform leaderboard service. RequestData runs
 * only on Google Play or Game Center with a logged-in user, and sends one "rate.list" query per
 * rating kind. Each reply goes through a LeaderboardHandler, which finds the hero's own row by
 * name and hands it to SendRating. SendRating turns the kind into leaderboard short names and
 * resolves their platform ids through the game data. It then submits the score once to the overall
 * board and once to the board of the hero's style.
 */
using System;
using System.Collections.Generic;
using static GameCore;
using Logic;
using Logic.ProtocolModels;

public class Leaderboard
{
    static Dictionary<string, int> tagToPage = new Dictionary<string, int>() { { "fame", 0 }, { "club", 1 } };

    static void SendRequest(string type, Logic.EventDispatcher.dispatchHandlerDelegate action)
    {
        // Every query asks for the first page of all-time ratings across all classes; only the
        // type differs.
        var query = new RatingListRequestProtocolModel();
        query.time = "all";
        query.page = 0;
        query.classId = 0;
        query.type = type;
        GameCore.NetworkClient.SendQuery("rate.list", query).
            addEventListener(action);
    }

    static string getRatingType(string type)
    {
        switch (type)
        {
            case "hl":
                return "loot";
            case "hw":
                return "wins";
            case "hg":
                return "minigame";
            default:
                return string.Empty;
        }
    }

    static string getStyleSuffix(HeroStyle style)
    {
        switch (style)
        {
            case HeroStyle.Rock:
                return "rock";
            case HeroStyle.Club:
                return "club";
            case HeroStyle.Urban:
                return "urban";
            case HeroStyle.Karaoke:
                return "karaoke";
            default:
                return "all";
        }
    }

    static string getLeaderbordId(string shortName)
    {
        var proto = GameData.getLeaderboards();
        // Looks entries up by keys 1 through Count and returns the externalId of the first one
        // whose shortName matches exactly, or null when none matches.
        for (int i = 1; i <= proto.Count; ++i)
        {
            if (proto[i].shortName.Equals(shortName))
                return proto[i].externalId;
        }
        return null;
    }

    static void SendRating(string type, long score)
    {
        var ratingType = getRatingType(type);
        var classId = (HeroStyle)GameData.hero.classID;
        var format = "{0}_{1}";

        // Worked example: type "hw" with a Rock hero gives "wins_all" here and "wins_rock" below.
        // A short name without an entry, or one whose externalId is empty, is skipped.
        var leaderboardId = getLeaderbordId(string.Format(format, ratingType, getStyleSuffix(HeroStyle.None)));
        if (!string.IsNullOrEmpty(leaderboardId))
            GameCore.MainSocialApi.SendScore(leaderboardId, score);

        // A style with no case in getStyleSuffix also maps to "all", so this second lookup then
        // hits the same overall board.
        leaderboardId = getLeaderbordId(string.Format(format, ratingType, getStyleSuffix(classId)));
        if (!string.IsNullOrEmpty(leaderboardId))
            GameCore.MainSocialApi.SendScore(leaderboardId, score);
    }

    static public void RequestData()
    {
        if (GameCore.MainSocialApi is GooglePlaySocialApi || GameCore.MainSocialApi is GameCenterSocialApi)
        {
            if (GameCore.MainSocialApi.isLogin)
            {
                // All three kinds submit the row's fame value as the score; the row itself is
                // picked in LeaderboardHandler.handle.
                SendRequest("hl", new LeaderboardHandler((RatingDataProtocolModel ratingData) =>
                {
                    if (ratingData != null && ratingData.fame != null && ratingData.fame != null)
                    {
                        SendRating("hl", ratingData.fame.Value);
                    }
                }).handle);

                SendRequest("hw", new LeaderboardHandler((RatingDataProtocolModel ratingData) =>
                {
                    if (ratingData != null && ratingData.fame != null && ratingData.fame != null)
                    {
                        SendRating("hw", ratingData.fame.Value);
                    }
                }).handle);

                SendRequest("hg", new LeaderboardHandler((RatingDataProtocolModel ratingData) =>
                {
                    if (ratingData != null && ratingData.fame != null && ratingData.fame != null)
                    {
                        SendRating("hg", ratingData.fame.Value);
                    }
                }).handle);
            }
        }
    }

    private class LeaderboardHandler
    {
        Action<RatingDataProtocolModel> _action;

        public LeaderboardHandler(Action<RatingDataProtocolModel> action)
        {
            _action = action;
        }

        /// <summary>
        /// Handles the reply to one query. On success it reads the response model and, if the page
        /// has rows, calls the stored action with the row whose name equals the hero's name.
        /// Nothing is called on failure, on an empty page, or when the hero is not on the first
        /// page. Returns true on every path.
        /// </summary>
        public bool handle(Event evt)
        {
            NetworkQueryEvent e = evt as NetworkQueryEvent;
            ClientMsg msg = evt.owner as ClientMsg;

            if (e.isSuccess)
            {
                RatingListResponseProtocolModel ratingData = msg.GetModel<RatingListResponseProtocolModel>();
                if (ratingData != null && ratingData.ratingPage != null && ratingData.ratingPage.Count > 0)
                {
                    RatingDataProtocolModel selfRatingData = ratingData.ratingPage.Find(data => data.name == GameData.hero.name);
                    if (_action != null && selfRatingData != null)
                    {
                        _action(selfRatingData);
                    }
                }
            }

            return true;
        }
    }
}
