/*
 * Main map screen: a full-screen canvas holds the map widget, and a NavigationWidget drives the
 * canvas transform for panning and zoom. When the form opens it asks the server for the map (and,
 * at most once a minute, ratings and bonuses) and for quests when the list is empty or their timer
 * has run out. When the map reply arrives, the earliest region change time is taken; it can
 * trigger a hint request and sets a one-shot timer that OnUpdate uses to request the map again.
 * Once the main tutorial is finished and the hero is level 5 or higher, the zoom level fades the
 * region-bonus and quest layers.
 */
using System;
using System.Collections.Generic;
using Gui;
using Gui.Group;
using Common;
using Logic;
using static GameCore;
using Logic.ProtocolModels;
using Logic.Group;
using Graphics;
using Gui.Animation;
using MapSurface;

namespace Gui.Map
{
    public sealed class MapForm : HeroForm
    {
        private CanvasWidget MapCanvas;
        private Widget MapWidget;
        private NavigationWidget MapNavigator;
        private CanvasWidget RegionBonusLayer;
        private CanvasWidget QuestLayer;

        /// <summary>
        /// Ratings ("get.cc") are requested at most once per minute, and quests are treated as
        /// stale after five minutes.
        /// </summary>
        private static readonly TimeSpan RatingsRequestInterval = TimeSpan.FromMinutes(1.0);
        private static readonly TimeSpan QuestRequestInterval = TimeSpan.FromMinutes(5.0);
        private static DateTime RequestRatingsTime = DateTime.MinValue;
        private static DateTime RequestQuestsTime = DateTime.MinValue;
        /// <summary>
        /// MaxValue means no automatic map request is pending. It is set from the map reply and
        /// cleared again when the request fires.
        /// </summary>
        private static DateTime AutoRequestMapTime = DateTime.MaxValue;
        private static DateTime AutoRequestHintTime = DateTime.MinValue;

        /// <summary>
        /// Reuses an open map form instead of spawning a second one.
        /// </summary>
        public static MapForm Show()
        {
            return Get() ?? Spawn<MapForm>();
        }

        public static MapForm Get()
        {
            return Query(form => form is MapForm) as MapForm;
        }

        public static void Close()
        {
            MapForm mapForm = Get();
            if (mapForm != null)
            {
                mapForm.Destroy();
            }
        }

        public Geom2d.Rect GetCurrentMapRect()
        {
            return this.MapNavigator.GetCurrentMapRect();
        }

        public void EaseLookAt(Geom2d.Vector position, float viewHeight, float duration, Action callback = null)
        {
            this.MapNavigator.EaseLookAt(position, viewHeight, duration, callback);
        }

        public static void RequestQuestsFromServer(bool battle, bool text, bool forceGet)
        {
            if (text)
            {
                // Both list requests carry the force flag. Text quests are requested before battle
                // quests.
                NetworkClient.SendQuery("tquest.list", new TextQuestListRequestProtocolModel() { force = forceGet }, true);
            }
            if (battle)
            {
                NetworkClient.SendQuery("bquest.list", new BattleQuestListRequestProtocolModel() { force = forceGet }, true);
            }

            // The next due time is set from DateTime.Now even when both flags are false.
            RequestQuestsTime = DateTime.Now + QuestRequestInterval;
        }

        public static void RequestMapFromServer()
        {
            // The flag is true only when the ratings interval has elapsed, and then the same map
            // query also asks for top and bonuses.
            bool flag = false;
            if (RequestRatingsTime <= global::GameCore.LogicSession.serverTime)
            {
                RequestRatingsTime = global::GameCore.LogicSession.serverTime + RatingsRequestInterval;
                flag = true;
                NetworkClient.SendQuery("get.cc");
            }

            GetMapRequestProtocolModel model = new GetMapRequestProtocolModel() { top = flag, bonuses = flag };
            ClientMsg clientMsg = NetworkClient.SendQuery("map.map", model);
            if (clientMsg != null)
            {
                // The reply handler schedules the next automatic request. If SendQuery returns
                // null, nothing is scheduled.
                clientMsg.addEventListener(HandleMapQueryResult);
            }
        }

        protected override void _Construct()
        {
            base._Construct();
            WantTouches = true;
            // The map sits on the bottom layer, so other forms draw above it.
            Layer = Layer.Bottom;
        }

        protected override void _ConstructHierarchy()
        {
            Resize(WidgetAutoSize.Fill);
            base._ConstructHierarchy();

            MapCanvas = SpawnChild<CanvasWidget>();
            MapCanvas.Resize(WidgetAutoSize.Fill);
            MapWidget = MapCanvas.SpawnChild("Map/MapWidget");

            MapNavigator = SpawnChild<NavigationWidget>();
            // The navigator's pan and zoom become the canvas transform, so everything spawned
            // under MapCanvas moves with it.
            MapCanvas.SetTransformSource(MapNavigator);
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _heroData.setConversionFlag(5, true);

            RequestMapFromServer();
            // Quests are requested when the list is empty or the next due time has passed. The
            // forced flag stays false here.
            if (GameData.questList.value.Count == 0 || RequestQuestsTime <= global::GameCore.LogicSession.serverTime)
            {
                RequestQuestsFromServer(true, true, false);
            }

            if (TutorialForm.isMainTutorialFinished)
            {
                SetupLayers(null);
            }
            else
            {
                // Layers are deferred until the tutorial ends, and this subscription is removed in
                // _OnDestroy.
                TutorialForm.tutorialFinished += SetupLayers;
            }

            Geom2d.Rect rect = MapWidget.Rect;
            MapNavigator.Initialize(rect);
            // The first view is centred on the map with a view height of 75% of the map's height.
            MapNavigator.LookAt(rect.Center, rect.Height * 0.75f);
        }

        protected override void _OnDestroy()
        {
            TutorialForm.tutorialFinished -= SetupLayers;
            base._OnDestroy();
        }

        private void SetupLayers(TutorialForm form)
        {
            // Below level 5 the layer fading is never set up, so the layers keep their default
            // visibility.
            if (GameData.hero.lvl < 5)
            {
                return;
            }

            RegionBonusLayer = MapWidget.FindDescendantByName("region_bonus_sockets") as CanvasWidget;
            QuestLayer = MapWidget.FindDescendantByName("quest_sockets") as CanvasWidget;

            float APPEAR_HIDE_DURATION_PERCENT = 0.05f;
            float BONUS_APPEAR_ZOOM_PERCENT = 0.88f;
            float QUEST_HIDE_ZOOM_PERCENT = 0.92f;

            // Each layer fades across a band of 0.05 zoom. Example: at zoom 0.90 the bonus alpha
            // is (0.90−0.88)/0.05 = 0.4 and visible, and the quest alpha is (0.92−0.90)/0.05 = 0.4
            // and visible. At 0.95 bonuses are fully opaque and quests are hidden.
            MapNavigator.ZoomChanged += (zoom) =>
            {
                UnityEngine.Color color = UnityEngine.Color.white;

                color.a = UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Clamp01(zoom - BONUS_APPEAR_ZOOM_PERCENT) / APPEAR_HIDE_DURATION_PERCENT);
                RegionBonusLayer.CanvasColor(color);
                RegionBonusLayer.Visible = zoom > BONUS_APPEAR_ZOOM_PERCENT;

                color.a = UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Clamp01(QUEST_HIDE_ZOOM_PERCENT - zoom) / APPEAR_HIDE_DURATION_PERCENT);
                QuestLayer.CanvasColor(color);
                QuestLayer.Visible = zoom <= QUEST_HIDE_ZOOM_PERCENT;
            };

            // Applies the fade once for the current zoom, so the layers are correct before the
            // first zoom change.
            MapNavigator.RaiseZoomChangedEvent();
        }

        public override void ResetOwnData()
        {
            base.ResetOwnData();
            RequestRatingsTime = DateTime.MinValue;
            RequestQuestsTime = DateTime.MinValue;
            // Clearing the static timers makes the next open request ratings, quests and the map
            // afresh.
            AutoRequestMapTime = DateTime.MaxValue;
        }

        public override void OnUpdate(float DeltaTime)
        {
            base.OnUpdate(DeltaTime);
            if (AutoRequestMapTime <= global::GameCore.LogicSession.serverTime)
            {
                // The timer is cleared before requesting, so a single due time fires only once.
                // The reply then sets the next one.
                AutoRequestMapTime = DateTime.MaxValue;
                RequestMapFromServer();
            }
        }


        private static bool HandleMapQueryResult(Event E)
        {
            DateTime nextRegionChangeTime = GetNextRegionChangeTime();
            // Hints are requested only when the earliest region change time moves later than the
            // one already seen, not on every map reply.
            if (AutoRequestHintTime < nextRegionChangeTime)
            {
                NetworkClient.SendQuery("get.hints");
            }
            AutoRequestHintTime = nextRegionChangeTime;

            AutoRequestMapTime = nextRegionChangeTime;
            return true;
        }

        /// <summary>
        /// Returns the earliest change time across all regions. It returns MaxValue when there are
        /// no regions, which leaves the automatic map request unscheduled.
        /// </summary>
        private static DateTime GetNextRegionChangeTime()
        {
            DateTime result = DateTime.MaxValue;
            Dictionary<int, RegionData> regions = GameData.getRegions();
            foreach (var regionData in regions.Values)
            {
                // changeTime is multiplied by 1000 before conversion, so it is read as seconds and
                // passed on as milliseconds.
                DateTime dateTime = Logic.LogicSession.UnixTimeToDateTime(regionData.changeTime * 1000d);
                if (result > dateTime)
                {
                    result = dateTime;
                }
            }
            return result;
        }
    }
}
