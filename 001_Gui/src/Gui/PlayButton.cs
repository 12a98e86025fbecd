/*
 * A button whose look and press behaviour depend on a play state that its owner sets. Pressing
 * raises `played` while the state is `Play` and `stopped` otherwise, but the press does not change
 * the state. `CreateGeometry` picks the image frame by adding the play state's value to the widget
 * state.
 */
using System;
using Animations;
using Geom2d;

namespace Gui
{
    [TypeName("play_button")]
    public sealed class PlayButton : ButtonWidget
    {
        public enum PlayState
        {
            Play,
            Stop = 3,
        }

        public event Action<PlayButton> played;

        public event Action<PlayButton> stopped;

        public void SetPlayState(PlayState state)
        {
            // Only a real change calls `InvalidateState`, so repeated calls with the same state do
            // nothing.
            if (_playState == state)
            {
                return;
            }
            _playState = state;
            InvalidateState();
        }

        public PlayState GetPlayState()
        {
            return _playState;
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            played = null;
            stopped = null;
        }

        public override void OnPress()
        {
            base.OnPress();
            // The press does not flip `_playState`; a handler of `played` or `stopped` has to call
            // `SetPlayState` for the button to switch.
            if (GetPlayState() == PlayState.Play)
            {
                if (played != null)
                {
                    played(this);
                }
            }
            else if (stopped != null)
            {
                stopped(this);
            }
        }

        protected override void CreateGeometry(IStaticGeometryBuffer geometry, Matrix2D transform)
        {
            if (_image != null && _image.IsValid) {
                // The frame index is the button state plus the play state's value: `Play` adds 0
                // and `Stop` adds 3. For example, button state 1 gives frame 1 while playing and
                // frame 4 while stopped.
                Rect frameRect = _image.GetFrameRect((uint)GetState() + (uint)_playState);
                Rect uv = frameRect;
                geometry.AddImageFrame(transform.ApplyTo(LocalRect), _image, uv, _scaleGrid);
            }
        }

        private PlayState _playState;
    }
}
