/*
 * Abstract base for forms that follow one HeroData and redraw when it changes. SetHeroData moves
 * the subscription on a shared notifier, records whether the hero is not the player's own, and
 * invalidates. Change events run _updateHero and then InvalidateData. Other data sources go
 * through the same notifier, which is cleared on reset.
 */
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
    public abstract class HeroForm : Form
    {
        protected HeroData _heroData;
        private bool _isOther = false;

        protected AbstractDataChangeNotifier _dataNotifier = new AbstractDataChangeNotifier();

        public HeroForm()
        {
            // _OnConstructed sets the player's hero again, so a different hero set between
            // construction and _OnConstructed is replaced.
            SetHeroData(GameData.hero);
        }

        public bool IsOther
        {
            get { return _isOther; }
            set { _isOther = value; }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            SetHeroData(GameData.hero);

            // The first draw runs only for a hero that reports itself initialised.
            if (_heroData != null && _heroData.isInited())
                _updateHero(_heroData);
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            ResetData();
        }

        public override void ResetOwnData()
        {
            base.ResetOwnData();
            _dataNotifier.clearAllData();
            SetHeroData(null);
        }

        public virtual void SetHeroData(HeroData data)
        {
            // Setting the same instance changes nothing and skips the invalidation.
            if (_heroData == data)
                return;

            if (_heroData != null)
            {
                _dataNotifier.removeDataToListen(_heroData);
            }

            _heroData = data;

            if (_heroData != null)
            {
                _dataNotifier.addDataToListen(_heroData, _updateHeroInternal, false);
            }

            // Also true when data is null while GameData.hero is not.
            _isOther = _heroData != GameData.hero;

            InvalidateData();
        }

        /// <summary>
        /// This overload passes notify as true.
        /// </summary>
        public virtual void AddDataToListen(AbstractData data, EventDispatcher.dispatchHandlerDelegate handler)
        {
            AddDataToListen(data, handler, true);
        }

        public virtual void AddDataToListen(AbstractData data, EventDispatcher.dispatchHandlerDelegate handler, bool notify)
        {
            _dataNotifier.addDataToListen(data, handler, notify);
        }

        public virtual void RemoveDataToListen(AbstractData data)
        {
            _dataNotifier.removeDataToListen(data);
        }

        public virtual void RemoveDataListeners()
        {
            _dataNotifier.RemoveDataListeners();
        }

        public HeroData GetHeroData()
        {
            return _heroData;
        }

        public int GetHeroId()
        {
            if (_heroData != null)
                return _heroData.id;
            // 0 is returned when no hero is set.
            return 0;
        }

        bool _updateHeroInternal(Logic.Event evt)
        {
            // Draws from the event's owner rather than the cached _heroData.
            HeroData heroData = evt.owner as HeroData;
            _updateHero(heroData);
            InvalidateData();
            return false;
        }

        protected virtual void _updateHero(HeroData hero)
        {
        }
    }
}
