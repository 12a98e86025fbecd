/*
 * Runs the group war revenge screen. The local hero and the enemy to avenge fill two primary
 * slots, and the hero's other group members appear as selectable slots. Clicking a member toggles
 * it in `_revenge`, up to `_maxFellasCount`. Each toggle refreshes the fella slots, locks the
 * remaining slots when the list is full and recomputes the revenge price. Timer ticks and member
 * data changes drop picks that are no longer ready. Pressing revenge sends the picked ids through
 * `war_revenge`. If that call returns true, the war form stops listening and waits for the battle.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Gui;
using System.Collections.Generic;

using UnityEngine;
namespace Gui
{
    public class WarRevengeForm: RevengeBaseForm
    {
        private List<Logic.GroupWarMemberData> _revenge = new List<Logic.GroupWarMemberData>();
        private Logic.GroupWarMemberData _revengeMember = null;
        
        private Logic.GroupWarMemberData _heroMember = null;

        private Logic.WarInfoData _warInfo;

        public WarRevengeForm(){}
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/War/WarRevengeForm");
        }
        public static WarRevengeForm Get()
        {
            // Returns the open revenge form, or null when none is shown.
            return Form.Query((Form form) => { return form is WarRevengeForm; }) as WarRevengeForm;
        }
        /// <summary>
        /// Reuses an open form instead of spawning a second one, then reinitialises it for the new
        /// enemy.
        /// </summary>
        static internal WarRevengeForm show(Logic.GroupWarMemberData revengeMember, Logic.WarInfoData warInfo)
        {
            WarRevengeForm form = Get();
            if(form == null)
                form = Spawn<WarRevengeForm>();
            form._initShow(revengeMember, warInfo);
            return form;
        }
        private void _initShow(Logic.GroupWarMemberData revengeMember, Logic.WarInfoData warInfo)
        {
            UpdateView(true);
            _warInfo = warInfo;
            // The local hero's member entry feeds the hero slot and the revenge price.
            _heroMember = _warInfo.getMemeber(Logic.GameData.hero.id);
            _revengeMember = revengeMember;
            
            _initSlotData(_hero as WarRevengeHeroSlotWidget, _heroMember, false, true);
            _initSlotData(_enemy as WarRevengeHeroSlotWidget, _revengeMember, false, true);
            // Member slots, the members panel and the scroll are built only when the group has
            // members; the hero is excluded from them.
            if(_warInfo.yourMembers != null && _warInfo.yourMembers.Count > 0)
            {
                foreach(Logic.GroupWarMemberData member in _warInfo.yourMembers)
                {
                    if(member != null && member.id != Logic.GameData.hero.id)
                    {
                        WarRevengeHeroSlotWidget slot = SpawnSlot<WarRevengeHeroSlotWidget>();
                        // Non-primary member slots are drawn grey and watched for data changes.
                        _initSlotData(slot, member, true, false);
                        _addDataListener(member);
                    }
                }
                _createMembersPanel();
                _fillMembersSlots();
                _initScroll();
            }

            _updateRevengePrice();
        }
        
        private void _initSlotData(WarRevengeHeroSlotWidget slot, Logic.GroupWarMemberData member, bool needGray, bool isPrimary)
        {
            slot.initData(member, _warInfo, isPrimary);
            _setSlotHeroPortrait(slot, needGray);
        }
        protected override void _setSlotHeroPortrait(HeroSlotWidget slot, bool needGray)
        {
            if(slot == null) 
                return;

            WarRevengeHeroSlotWidget mSlot = slot as WarRevengeHeroSlotWidget;
            if(mSlot == null || mSlot.memberData == null) 
                return;
                
            Logic.GroupWarMemberData member = mSlot.memberData;
            // Portraits come from the war form's cache, keyed by member id; a miss is logged and
            // the slot keeps no portrait.
            Dictionary<int, GeometrySnapshot> portraits = WarForm.GetPortraits();
            if(!_setSlotHeroPortrait(slot, portraits, member.id, needGray))
                UnityEngine.Debug.LogError("Hero portrait not inited: " + member.name);
        }
        protected override IEnumerable<HeroSlotWidget> _getSlotsQuery()
        {
            // LINQ ordering is stable, so the second `OrderByDescending` becomes the main key.
            // Slots are grouped by readiness for revenge, ready first, and sorted by level
            // descending within each group.
            IEnumerable<HeroSlotWidget> query = _slots.OrderByDescending(slot => (slot as WarRevengeHeroSlotWidget).memberData.lvl)
                                 .OrderByDescending(slot => (slot as WarRevengeHeroSlotWidget).memberData.isReadyForRevenge(GameCore.LogicSession.serverTimeL));
            return query;
        }
        /// <summary>
        /// Clicking a filled fella slot removes that member from the picks.
        /// </summary>
        protected override void _onFellaClick(HeroSlotWidget slot)
        {
            if(slot != null)
            {
                WarRevengeHeroSlotWidget mSlot = slot as WarRevengeHeroSlotWidget;
                Logic.GroupWarMemberData member = mSlot.memberData;
                _removeFromRevenge(member);
            }
        }
        protected override void _updateTime(DateTime serverTime)
        {
            // All slot timers are refreshed before the picks are pruned.
            foreach(var slot in _slots)
                (slot as WarRevengeHeroSlotWidget).updateTime();

            int i = 0;
            // `i` advances only when a member stays, because a removal shifts the next member into
            // index `i`.
            while(i < _revenge.Count)
            {
                Logic.GroupWarMemberData member = _revenge[i];
                if (!member.isReadyForRevenge(GameCore.LogicSession.serverTimeL))
                    _removeFromRevenge(member);
                else
                    i++;                 
            }        
        }
        protected virtual void _addToRevenge(Logic.GroupWarMemberData member)
        {
            // Null members are ignored, and so is any add once the list holds `_maxFellasCount`
            // picks.
            if(member != null && _revenge.Count < _maxFellasCount)
            {
                _revenge.Add(member);
                _setSlotActive(member, true);
                _updateFellasSlots();
            }
        }
        private void _removeFromRevenge(Logic.GroupWarMemberData member)
        {
            if(member == null)
                return;

            // Removal is by reference, so the object removed must be the one that was added.
            _revenge.Remove(member);
            _setSlotActive(member, false);
            _updateFellasSlots();
        }
        private void _setSlotActive(Logic.GroupWarMemberData member, bool value)
        {
            if(member == null)
                return;

            Gui.HeroSlotWidget slot = _slots.Find((item)=> {return (item as WarRevengeHeroSlotWidget).memberData == member; });
            if(slot != null)
            {
                slot.Selected = value;
            }
        }
        /// <summary>
        /// Fella slots show the picks in order, and the rest are emptied. For example, with 3 fella
        /// slots and 1 pick, slots 2 and 3 are empty. Only unpicked member slots are locked, and
        /// only when the list is full.
        /// </summary>
        protected override void _updateFellasSlots()
        {
            for(var i = 0; i < _fellas.Count; i++)
            {
                Logic.GroupWarMemberData member = null;
                if(_revenge.Count > i)
                    member = _revenge[i];

                if(member != null)
                    _initSlotData(_fellas[i] as WarRevengeHeroSlotWidget, member, false, false);
                else
                    _fellas[i].setEmpty();
            }
            
            bool isFellasFull = _revenge.Count == _maxFellasCount;
            for(var i = 0; i < _slots.Count; i++)
            {
                WarRevengeHeroSlotWidget slot = _slots[i] as WarRevengeHeroSlotWidget; 
                if(slot != null && slot.memberData != null)
                {
                    bool inFellas = _revenge.FindIndex(item => item.id == slot.memberData.id) >= 0;
                    if(!inFellas)
                        slot.setLocked(isFellasFull);
                }
            }
            _updateRevengePrice();
        }
        private void _updateRevengePrice()
        {
            // The price depends on how many members are picked. The label shows that star price
            // plus 2 energy, and the button is disabled while nothing is picked.
            var text = _heroMember.calcRevengePrice(_revenge.Count) + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.STARS, Logic.GameRender.IconSize.BIG) + "+" + 2 + 
            Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.ENERGY, Logic.GameRender.IconSize.BIG);
            _revengeBtn.Format(text);
            _revengeBtn.SetState(_revenge.Count > 0  ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
        }
        private void _addDataListener(Logic.GroupWarMemberData memberData)
        {
            if(memberData == null)
                return;
            _dataNotifier.addDataToListen(memberData, _onMemberChange, false);
        }

        protected override void _onMemberClick(HeroSlotWidget slot)
        {
            if(slot == null)
                return;

            WarRevengeHeroSlotWidget mSlot = slot as WarRevengeHeroSlotWidget;
            Logic.GroupWarMemberData member = mSlot.memberData;

            if(_inRevengeVector(member))
                _removeFromRevenge(member);
            else
                _addToRevenge(member);
        }
        bool _inRevengeVector(Logic.GroupWarMemberData member)
        {
            return _revenge.FindIndex(item => item.id == member.id) >= 0;
        }
        private bool _onMemberChange(Logic.Event evt)
        {
            // Only events whose owner is a war member refresh the slots and timers.
            Logic.GroupWarMemberData member = evt.owner as Logic.GroupWarMemberData;
            if(member != null)
            {
                _fillMembersSlots();
                _updateTime(GameCore.LogicSession.serverTime);
            }
            return false;
        }
        protected override void _onRevenge(ButtonWidget btn)
        {
            List<int> revengeMembersList = new List<int>(_revenge.Count);
            for(int i = 0; i < _revenge.Count; i ++)
                revengeMembersList.Add(_revenge[i].id);        

            // If `war_revenge` returns false, the form stays open and nothing else happens.
            if(!Logic.BattleHandler.war_revenge(_revengeMember.id, revengeMembersList, (int)Logic.eCasts.WarRevenge, _heroMember.calcRevengePrice(_revenge.Count)))
                return;

            WarForm warForm = WarForm.Get();
            if(warForm != null)
            {
                // The war form stops listening for data before waiting to start the battle.
                warForm.RemoveDataListeners();
                warForm.waitToStartBattle();
            }
                
            base._onRevenge(btn);
        }
    }
}
