/*
 * A horizontal shelf of flask widgets with a fixed number of slots, counting all flasks and the
 * normal ones separately. Slots fill from the right: with capacity 6 and size 182, the first flask
 * goes to x = 910 and the sixth to x = 0. New flasks start at start_position and slide in; each
 * movement runs as a per-frame function kept per widget in _funcDict, so a new move cancels the
 * previous one. Removing or collecting flasks lays the remaining ones out again from the right.
 */
using System;
using System.Collections.Generic;

using Logic;

namespace Gui
{
    [TypeName("genetics_shelf")]
    public class GeneticsShelfWidget : AnchorWidget
    {
        #region binded
        [BindAttribute("start_position")]
        private Geom2d.Vector _startPos = new Geom2d.Vector(-182f, 0f);

        [BindAttribute("capacity")]
        private int _shelfCapacity = 6;

        [BindAttribute("size")]
        private Geom2d.Vector _size = new Geom2d.Vector(182f, 182f);

        [BindAttribute("collect_dest")]
        private Geom2d.Vector _dest = new Geom2d.Vector(380, -180);
        #endregion
        private Dictionary<Widget, Func<bool>> _funcDict = new Dictionary<Widget, Func<bool>>();
        /// <summary>
        /// _normalFlasksCount counts NormalFlaskWidgets only; _flasksOnShelf counts every flask,
        /// locked ones included.
        /// </summary>
        private int _normalFlasksCount;
        private int _flasksOnShelf;

        #region properties
        public int ReadyFlaskCount
        {
            get
            {
                return _normalFlasksCount;
            }
        }

        public int LockedFlasksCount
        {
            get
            {
                return _flasksOnShelf - _normalFlasksCount;
            }
        }
        #endregion

        /// <summary>
        /// Returns false and attaches nothing when full; the target slot comes from the count
        /// before this flask is added.
        /// </summary>
        public bool AddToShelf(Widget widget, float duration, bool smooth)
        {
            if (_flasksOnShelf < _shelfCapacity)
            {
                widget.AttachTo(this);
                widget.Position = _startPos;
                var pos = new Geom2d.Vector(_size.x * (_shelfCapacity - _flasksOnShelf - 1), 0f);
                _moveFlask(widget, duration, pos, smooth);
                _flasksOnShelf += 1;
                if (widget is NormalFlaskWidget)
                {
                    _normalFlasksCount += 1;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without smooth the widget jumps there. Otherwise the easing p²/(p²+(1-p)²) is applied:
        /// at a quarter of the duration it has moved 0.0625/0.625 = 10%, at half 50%.
        /// </summary>
        private void _moveFlask(Widget widget, float duration, Geom2d.Vector newPosition, bool smooth)
        {
            if (smooth == false)
            {
                widget.Position = newPosition;
                return;
            }

            float time = 0f;
            var origin = widget.Position;
            Func<bool> func = () =>
            {
                time += UnityEngine.Time.smoothDeltaTime;
                float a = 2f;
                float value = UnityEngine.Mathf.Clamp01(time / duration);
                float fieq = (UnityEngine.Mathf.Pow(value, a) / (UnityEngine.Mathf.Pow(value, a) + UnityEngine.Mathf.Pow(1 - value, a)));
                widget.Position = origin + (newPosition - origin) * fieq;
                return time < duration;
            };
            _subscribeForAnimation(widget, func);
        }

        /// <summary>
        /// An earlier animation for the same widget is dequeued and dropped before the new one is
        /// stored.
        /// </summary>
        private void _subscribeForAnimation(Widget widget, Func<bool> func)
        {
            Func<bool> value = null;
            if (_funcDict.TryGetValue(widget, out value))
            {
                if (value != null)
                {
                    ContinuousInvoke.Dequeue(value);
                    _funcDict.Remove(widget);
                }
            }
            _funcDict.Add(widget, ContinuousInvoke.Enqueue(func));
        }

        public bool SpaceAvailable()
        {
            return _flasksOnShelf < _shelfCapacity;
        }

        /// <summary>
        /// Counts drop before the remaining children are laid out again from the right in ChildList
        /// order.
        /// </summary>
        public void RemoveFlask(Widget w)
        {
            if (w is NormalFlaskWidget)
            {
                _normalFlasksCount -= 1;
            }
            w.Destroy();
            _flasksOnShelf -= 1;
            int count = 0;

            foreach (var child in ChildList)
            {
                _moveFlask(child, 0.6f, new Geom2d.Vector(_size.x * (_shelfCapacity - count - 1), 0f), true);
                count += 1;
            }
        }

        /// <summary>
        /// Non-normal children shift the index into list: for [locked, A, B] against [A, B], A is
        /// compared with list[0] and B with list[1]. A normal flask whose animation state differs,
        /// or that has no matching entry, gives false.
        /// </summary>
        public bool CheckFlasksAgainst(List<StemCellJarProto> list)
        {
            var children = ChildList;
            var delta = 0;
            for (int i = 0; i < children.Count; i++)
            {
                if (i < children.Count && (children[i] as NormalFlaskWidget) != null)
                {
                    var flask = (children[i] as NormalFlaskWidget);
                    if (i - delta >= 0 && i - delta < list.Count && flask.BottleProto.GetAnimationState() == list[i - delta].GetAnimationState())
                    {
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    ++delta;
                }
            }
            return true;
        }

        /// <summary>
        /// Sums cellCount over normal flasks only.
        /// </summary>
        public int GetCellsAmount()
        {
            int cellsAmount = 0;
            foreach (var child in ChildList)
            {
                if (child is NormalFlaskWidget)
                {
                    cellsAmount += (((NormalFlaskWidget)child).BottleProto.cellCount);
                }
            }
            return cellsAmount;
        }

        /// <summary>
        /// Counts drop at once, so SpaceAvailable reports the freed room while the flasks are still
        /// flying. Remaining flasks close up from the right, and each normal flask flies to _dest
        /// measured from the shelf center and is destroyed on landing; onCollect runs after the
        /// last one lands and is not called when there were none.
        /// </summary>
        public void CollectFlasks(System.Action onCollect = null)
        {
            var scheduledToDestroy = ChildList.FindAll(w => w is NormalFlaskWidget);
            scheduledToDestroy.ForEach((w) =>
            {
                _normalFlasksCount -= 1;
                _flasksOnShelf -= 1;
            });
            int workers = scheduledToDestroy.Count;
            int count = 0;
            foreach (var child in ChildList)
            {
                if (!(child is NormalFlaskWidget))
                {
                    _moveFlask(child, 0.6f, new Geom2d.Vector(_size.x * (_shelfCapacity - count - 1), 0f), true);
                    count += 1;
                }
            }

            scheduledToDestroy.ForEach((wi) =>
            {
                NormalFlaskWidget w = (NormalFlaskWidget)wi;
                var diffDest = ScreenPos + new Geom2d.Vector(Width / 2f, Height / 2f) - (w.ScreenPos + new Geom2d.Vector(w.Width / 2f, w.Height / 2f));
                diffDest += _dest;
                w.Fly(diffDest, () =>
                {
                    workers -= 1;
                    w.Destroy();
                    if (workers == 0)
                    {
                        scheduledToDestroy.Clear();
                        if (onCollect != null)
                        {
                            onCollect();
                        }
                    }
                });
            });
        }
    }
}
