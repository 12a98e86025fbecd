/*
 * Turns raw touches over an anchor widget into touched, released, tapped, move and long-hold
 * events. HandleTouch tracks one touch from Begin to End and treats any screen movement as a drag
 * that suppresses release and tap. OnFixedUpdate times the hold and fires the long hold at most
 * once per touch. Each Raise method calls an overridable hook before notifying subscribers.
 */
using Geom2d;
namespace Gui {

    [TypeName( "touch_area" )]
    public class TouchAreaWidget : AnchorWidget {

        public TouchAreaWidget() {
            _wantTouches = true;
        }

        public event System.Action<TouchAreaWidget> touched;
        public event System.Action<TouchAreaWidget> released;
        public event System.Action<TouchAreaWidget> tapped;
        public event System.Action<TouchAreaWidget> longHold;
        public event System.Action<TouchAreaWidget> move;

        private float _longHoldCount = 0;
        private bool _longHoldFired = false;
        private bool _moveHappened;
        private bool _isTouched;
        private float _longHoldThreshold = 0.4f;

        private Touch _lastTouch = Touch.None;
        public Vector LastTouchPos {
            get {
                return LocalToScreen( _lastTouch.position );
            }
        }

        private Vector _lastScreenTouch = Vector.Empty;
        private Vector _lastMoveDelta = Vector.Empty;
        public Vector LastMoveDelta {
            get {
                return _lastMoveDelta;
            }
        }

        public void SetLongTapThreshold( float time ) {
            _longHoldThreshold = time;
        }

        public override void HandleTouch( Touch touch ) {
            Vector currPos = LocalToScreen( touch.position );
            // The delta is the previous position minus the current one, so it points opposite to
            // the finger's motion.
            var screenDelta = _lastScreenTouch - currPos;
            _lastScreenTouch = currPos;
            _lastTouch = touch;

            // The position is recorded before this check, so touches with a non-zero extent still
            // update LastTouchPos and the next delta but raise nothing.
            if ( touch.extent > 0 ) return;

            if ( touch.type == TouchType.Begin ) {
                _moveHappened = false;
                _longHoldCount = 0;
                _longHoldFired = false;
                _isTouched = true;
                _lastMoveDelta = Vector.Empty;
                RaiseTouchedEvent();
            } else if ( touch.type == TouchType.End ) {
                // A touch that moved ends silently; otherwise released is raised, followed by
                // tapped unless a long hold already fired.
                if ( _isTouched && !_moveHappened ) {
                    _lastMoveDelta = Vector.Empty;
                    RaiseReleasedEvent();
                    if ( !_longHoldFired )
                        RaiseTappedEvent();
                }
                _isTouched = false;
                _moveHappened = false;
            } else if ( touch.type == TouchType.Move ) {
                // Moves count only between Begin and End, and only when the position actually
                // changed.
                if ( _isTouched && screenDelta != Vector.Empty ) {
                    _moveHappened = true;
                    _lastMoveDelta = screenDelta;
                    RaiseMoveEvent();
                }
            }
        }
        public override void OnFixedUpdate( float delta ) {
            base.OnFixedUpdate( delta );
            // Movement does not stop the hold timer, so a drag held long enough still reaches the
            // threshold.
            if ( _isTouched && !_longHoldFired ) {
                _longHoldCount += delta;
                // With the default 0.4 second threshold and 0.02 second fixed steps, this takes
                // about 20 steps.
                if ( _longHoldCount >= _longHoldThreshold ) {
                    if ( ScreenRect.Contains( LastTouchPos ) ) {
                        RaiseLongHoldEvent();
                    }
                    // This is set even when the touch has left the widget, so the check happens
                    // once per touch and the tap on release is skipped either way.
                    _longHoldFired = true;
                }
            }
        }

        protected override void _OnDestroy() {
            base._OnDestroy();

            // Subscribers are dropped after the base teardown so that no handler stays attached to
            // the destroyed widget.
            ClearTouchedEvent();
            ClearTappedEvent();
            ClearReleasedEvent();
            ClearLongHoldEvent();
            ClearMoveEvent();
        }

        public void ClearTouchedEvent() {
            touched = null;
        }
        public void ClearTappedEvent() {
            tapped = null;
        }
        public void ClearReleasedEvent() {
            released = null;
        }
        public void ClearLongHoldEvent() {
            longHold = null;
        }
        public void ClearMoveEvent() {
            move = null;
        }

        private void RaiseLongHoldEvent() {
            // Hooks run before the event handlers, so a subclass sees each event first.
            _HandleLongHold();
            if ( null != longHold ) {
                longHold( this );
            }
        }

        public void RaiseTappedEvent() {
            _HandleTap();
            if ( null != tapped )
                tapped( this );
        }

        public void RaiseReleasedEvent() {
            _HandleRelease();
            if ( null != released )
                released( this );
        }

        public void RaiseTouchedEvent() {
            _HandleTouch();
            if ( null != touched )
                touched( this );
        }

        public void RaiseMoveEvent() {
            _HandleMove();
            if ( null != move ) {
                move( this );
            }
        }

        protected virtual void _HandleLongHold() { }
        protected virtual void _HandleTap() { }
        protected virtual void _HandleTouch() { }
        protected virtual void _HandleRelease() { }
        protected virtual void _HandleMove() { }
    }
}
