namespace Gui
{
	[TypeName("black_hole")]
	class BlackHoleWidget : AnchorWidget
	{
		private Map.MapSurface.HoleInfo _holeInfo;

		// Prevent hole creation, when widget has not appeared yet.
		// Hole can be activated, while standard (form) animation in progress.
		private bool _canCreateHole = true;

		public BlackHoleWidget() {
		}

		public override void OnAddedToHierarchy()
		{
			base.OnAddedToHierarchy();
			Form form = FindAncestorByType<Form>();

			// Prevent hole creation for standard forms.
			// Because they'll appear only by anchor_scale animation, which has not implemented yet.
			if (form == null || !(form is IFancyForm))
				return;

			// On fancy forms the hole is held back until the form has finished appearing. It is
			// removed when the form starts concealing.
			_canCreateHole = false;
			form.endAppearAction += _startCreateHole;
			form.startConcealAction += _stopCreateHole;
		}

		private void _startCreateHole() {
			_canCreateHole = true;
		}

		// Concealing also blocks the hole from being recreated. On fancy forms only
		// endAppearAction enables it again.
		private void _stopCreateHole() {
			_canCreateHole = false;
			_clearHole();
		}

		protected override void _OnDestroyed()
		{
			base._OnDestroyed();
			_clearHole();
		}

		private void _clearHole()
		{
			if (_holeInfo != null)
			{
				Map.MapSurface.RemoveGlobalHole(_holeInfo);
				_holeInfo = null;
			}
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			if (!_canCreateHole || !_visible)
			{
				_clearHole();
			}
		}

		public override void OnUpdate(float delta)
		{
			base.OnUpdate (delta);

			if (!_canCreateHole || !_visible)
			{
				_clearHole();
				return;
			}
			Geom2d.Rect hole = ScreenTransform().ApplyTo(LocalRect);
			if (_holeInfo != null)
			{
				// A hole that has moved or resized is replaced with a new global hole, not updated
				// in place.
				if (_holeInfo.IsChanged(hole))
				{
					_clearHole ();
					_holeInfo = Map.MapSurface.AddGlobalHole (hole);
				}
			}
			else // hole was not created in previous frame.
			{
				if (_canCreateHole)
				{
					_holeInfo = Map.MapSurface.AddGlobalHole (hole);
				}

			}
		}
	}
}
