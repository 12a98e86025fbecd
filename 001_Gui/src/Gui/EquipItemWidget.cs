/*
 * Provides the list entry widget and its data for equipment lists. EquipItemData pairs an item
 * with a base look, and initSnapshots renders a portrait for every entry in one batch and stores
 * each one on its entry. EquipItemWidget attaches that portrait, shows the selection frame and the
 * discount sticker, and raises selection on tap. Snapshots belong to the list that made them: the
 * widget only detaches them, and the list widgets destroy them.
 */
using System;
using System.Collections.Generic;

using Geom2d;

using Animations;

using Units;
using Logic;

namespace Gui
{
    public class EquipItemWidget : ScrollableItemWidget
    {
        /// <summary>
        /// Size of every portrait rendered by initSnapshots.
        /// </summary>
        static public Size snaphotSize = new Size(158, 158);

        [BindWidget("back")] protected ImageWidget _imageBack = null;
        [BindWidget("area")] protected TouchAreaWidget _touchArea = null;
        [BindWidget("place")] protected Widget _widgetPlace = null;
        [BindWidget("discount_sticker")] protected ImageWidget _discount = null;

        protected GeometrySnapshot _snapshot = null;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("EquipItemWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _touchArea.tapped += _touchArea_tapped;
        }

        protected override void _OnDestroy()
        {
            _clearSnapshot();

            base._OnDestroy();
        }

        /// <summary>
        /// Detaches without destroying, because the owning list destroys the snapshot.
        /// </summary>
        protected void _clearSnapshot()
        {
            if (_snapshot != null)
            {
                _snapshot.Detach();
                _snapshot = null;
            }
        }

        public override void Clear()
        {
            _clearSnapshot();

            base.Clear();
        }

        public override void Init(ScrollableItemData data, bool fullShow)
        {
            base.Init(data, fullShow);

            // Background frame 1 marks a selected entry and frame 0 an unselected one.
            _imageBack.ImageFrame = (uint)(_data.isSelected() ? 1 : 0);

            EquipItemData equipItemData = data as EquipItemData;
            if (equipItemData == null)
                return;

            if (equipItemData.snapshot != null)
            {
                _snapshot = equipItemData.snapshot;
                _snapshot.AttachTo(_widgetPlace);
            }

            _discount.Visible = equipItemData.discount;
        }

        /// <summary>
        /// Refreshes only the background frame when the selection changes.
        /// </summary>
        public override void OnSelect()
        {
            if (_data != null)
                _imageBack.ImageFrame = (uint)(_data.isSelected() ? 1 : 0);
        }

        private void _touchArea_tapped(TouchAreaWidget area)
        {
            Audio.SoundManager.PlayRandomClickSound();

            raiseSelectedEvent();
        }
    }

    public class EquipItemData : ScrollableItemData
    {
        public UnitData.EquipClass equipClass;
        public EquipData equip;
        public UnitData unitData;
        public GeometrySnapshot snapshot;
        public bool current;
        public bool discount;
        public bool purchased;

        public EquipItemData(UnitData.EquipClass equipClass, EquipData equip, UnitData unitData, bool current, bool discount, bool purchased)
        {
            this.equipClass = equipClass;
            this.equip = equip;
            this.unitData = unitData;
            snapshot = null;
            this.current = current;
            this.discount = discount;
            this.purchased = purchased;
        }

        /// <summary>
        /// Dresses a copy of each entry's base look with its item through the shared customizer and
        /// renders all portraits in one batch named after the first entry's class. It returns null
        /// for a null or empty list; otherwise the result is in entry order.
        /// </summary>
        static public List<GeometrySnapshot> initSnapshots(List<EquipItemData> equips)
        {
            if (equips == null || equips.Count == 0)
                return null;

            List<UnitData> unitDatas = new List<UnitData>(equips.Count);
            List<bool> standbyStates = new List<bool>(equips.Count);
            UnitCustomizer uc = Logic.GameRender.customizer;
            foreach (EquipItemData equipItemData in equips)
            {
                UnitData equippedUnitData = new UnitData();
                equippedUnitData.copy(equipItemData.unitData);
                // The customizer is reset before each entry so that it dresses only that entry's
                // copy.
                uc.reset();
                uc.unitData = equippedUnitData;
                if (equipItemData.equipClass == UnitData.EquipClass.hair)
                {
                    // For hair entries, the misc class is first set to type 0 and color 0 and
                    // unpacked before the hair is applied.
                    equippedUnitData.applyEquip(UnitData.EquipClass.misc, 0, 0);
                    Logic.GameRender.customizer.unpackUnitData(equippedUnitData);
                }
                uc.applyEquip(equipItemData.equip, equipItemData.equipClass);
                unitDatas.Add(equippedUnitData);
                standbyStates.Add(false);
            }

            var result = HumanPhotographer.Instance.DrawPortraits(
                "equip_" + equips[0].equipClass,
                delegate(Human human) { return human.GetChildBBox("anims.bound"); },
                EquipItemWidget.snaphotSize,
                unitDatas,
                standbyStates);

            // Each portrait is stored on the entry at the same index.
            for (int i = 0; i < equips.Count; ++i)
                equips[i].snapshot = result[i];

            return result;
        }
    }
}
