/*
 * A text widget whose tapped hint area turns the touched hint link into an action: an item
 * tooltip, a hero studio, a group form or a tote result. A custom handler is tried first. If it
 * declines, the built-in handlers are tried in a fixed order, and the first that finds a positive
 * id under the touch point wins. The winning handler's HintedAction is reported to the raise
 * handler. Item models supplied through setItems let an item tooltip show a concrete item level.
 */
using System;
using System.Collections.Generic;

using Logic;
using Logic.ProtocolModels;
using Geom2d;

namespace Gui
{
    [TypeName("hinted_text")]
    public class HintedTextWidget : TextWidget
    {
        public enum HintedAction
        {
            None,
            ItemHintShown,
            OpenStudio,
            OpenGroup,
            OpenLab,
            OpenShop,
            OpenToteResult,
        }

        private event Action<HintedAction> _raiseHandler;

        /// <summary>
        /// Keys passed to GetHint at the touch point; each handler treats an id above zero as a
        /// hit.
        /// </summary>
        public const string GROUP_ID = "group_id";
        public const string HERO_ID = "hero_id";
        public const string CLASS_ID = "class_id";
        public const string ITEM_PROTO_ID = "hint";
        public const string ITEM_LEVEL = "item_level";
        public const string LINK = "link";
        public const string TOTE_ID = "tote_id";

        [BindWidget("_hint_area")]
        protected TouchAreaWidget _rewardHintArea;
        
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The hint area is optional in the prototype; without it, taps never reach
            // _OnTouchArea.
            if(_rewardHintArea != null)
                _rewardHintArea.tapped += _OnTouchArea;
        }

        protected override void _OnDestroy()
        {
            // Both handlers are dropped on destroy, so this widget no longer references their
            // owners.
            _raiseHandler = null;
            _customRaiseHandler = null;
            base._OnDestroy();
        }

        public void SetRaizeHandler(Action<HintedAction> handler)
        {
            _raiseHandler = handler;
        }

        public delegate bool CustomRaiseHandler(Vector pos, out HintedAction hintedAction);
        private CustomRaiseHandler _customRaiseHandler;
        public void SetCustomRaizeHandler(CustomRaiseHandler handler)
        {
            _customRaiseHandler = handler;
        }

        private void _OnTouchArea(TouchAreaWidget w)
        {
            bool hinted = false;
            HintedAction action = HintedAction.None;
           
            if (_customRaiseHandler != null)
                hinted = _customRaiseHandler(w.LastTouchPos, out action);

            // Short-circuit evaluation stops at the first success; for example, a point carrying
            // both an item id and a hero id shows only the item hint.
            if (!hinted)
                hinted = tryShowItemHint(w.LastTouchPos, out action) ||
                         tryShowStudio(w.LastTouchPos, out action) ||
                         tryShowGroup(w.LastTouchPos, out action) ||
                         tryShowToteResult(w.LastTouchPos, out action);
                        
            // Nothing is raised when no handler matched.
            if (hinted && _raiseHandler != null)
                _raiseHandler(action);

        }

        public bool tryShowToteResult(Vector pos, out HintedAction hintAction)
        {
            hintAction = HintedAction.None;

            int hId = GetHint(pos, TOTE_ID);
            if (hId > 0)
            {
                // Tote and studio forms open through HaltForm.Visualize, while the group form is
                // spawned directly.
                HaltForm.Visualize(() => { ToteHandler.showTote(hId); } );
                hintAction = HintedAction.OpenToteResult;
                return true;
            }

            return false;
        }

        public bool tryShowStudio(Vector pos, out HintedAction hintAction)
        {
            hintAction = HintedAction.None;

            int hId = GetHint(pos, HERO_ID);
            if (hId > 0)
            {
                HaltForm.Visualize(() => 
                { 
                    StudioForm.Spawn(hId);
                } 
                );
                hintAction = HintedAction.OpenStudio;
                return true;
            }

            return false;
        }

        public bool tryShowItemHint(Vector pos, out HintedAction hintAction)
        {
            hintAction = HintedAction.None;

            int hId = GetHint(pos, ITEM_PROTO_ID);

            if (hId > 0)
            {
                Item item = null;
                ItemProto proto = GameData.getItemProto(hId);
                if (proto != null)
                {
                    ItemProtocolModel model = _tryGetItem(hId);
                    // A supplied model with a level above zero produces a concrete item; otherwise
                    // the tooltip shows the prototype alone.
                    if (model != null && model.level > 0)
                        item = GameData.createItem(model);
                }

                HintParams parms = new HintParams();
                // The tooltip is shown without a price.
                parms.SetParam("noPrice", true);
                ItemHintForm.Show(proto, item, parms).SetHintedPos(pos);

                hintAction = HintedAction.ItemHintShown;
                return true;
            }
            return false;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("HintedTextWidget");
        }

        public bool tryShowGroup(Vector pos, out HintedAction hintAction)
        {
            hintAction = HintedAction.None;

            int hId = GetHint(pos, GROUP_ID);
            if (hId > 0)
            {
                GroupForm.Spawn(hId);
                hintAction = HintedAction.OpenGroup;
                return true;
            }

            return false;
        }

        List<ItemProtocolModel> _items;
        public void setItems(List<ItemProtocolModel> list)
        {
            _items = list;
        }

        private ItemProtocolModel _tryGetItem(int protoId)
        {
            // Returns the first model whose prototype id matches, or null when no list was set or
            // the id is not positive.
            if (_items == null || protoId <= 0)
                return null;
            foreach (var item in _items)
            {
                if (item.protoId == protoId)
                    return item;
            }

            return null;
        }
    }
}
