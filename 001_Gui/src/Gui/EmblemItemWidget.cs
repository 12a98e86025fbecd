/*
 * A scrollable list item that shows an emblem snapshot and a slot frame marking selection. Init
 * attaches the GeometrySnapshot from EmblemItemData to the place widget and sets frame 1 when
 * selected or 0 otherwise. OnSelect refreshes that frame, and a tap plays a click sound and raises
 * the selection event. Clear and destroy detach the snapshot.
 */
using Geom2d;
using Logic.Group;

namespace Gui
{
	public class EmblemItemWidget : ScrollableItemWidget
	{
		[BindWidget("slot")]
		private ImageWidget _imageSlot;
		
		[BindWidget("place")]
		private Widget _widgetPlace;
		private GeometrySnapshot _emblemSnapshot;

		[BindWidget("area")]
		private TouchAreaWidget _touchArea;

		public static Size snaphotSize = new Size(142, 142);
		
		public EmblemItemWidget() : base() { }

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("Group/EmblemItemWidget");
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
		/// The snapshot is taken from the item data, so it is only detached here, not destroyed.
		/// The reference is dropped only when the snapshot still had a parent.
		/// </summary>
		private void _clearSnapshot()
		{
			if (_emblemSnapshot != null && _emblemSnapshot.Parent != null)
			{
				_emblemSnapshot.Detach();
				_emblemSnapshot = null;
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

			EmblemItemData slotData = _data as EmblemItemData;
			if (slotData != null)
			{
				if(slotData.snapshot != null)
                {
					_emblemSnapshot = slotData.snapshot;
					_emblemSnapshot.AttachTo(_widgetPlace);
                }

				// Frame 1 marks the selected slot and frame 0 an unselected one; OnSelect repeats
				// this after selection changes.
				_imageSlot.ImageFrame = (uint)(slotData.isSelected() ? 1 : 0);
			}
		}
		
		public override void OnSelect()
		{
			var slotData = _data as EmblemItemData;
			if (slotData != null)
			{
				_imageSlot.ImageFrame = (uint)(slotData.isSelected() ? 1 : 0);
			}
		}

		private void _touchArea_tapped(TouchAreaWidget area)
		{
			Audio.SoundManager.PlayRandomClickSound();
			raiseSelectedEvent();
		}
	}
	
	public class EmblemItemData : ScrollableItemData
	{
		public GeometrySnapshot snapshot;
		public int index;
		
		public EmblemItemData(GeometrySnapshot snapshot, int index)
		{
			this.snapshot = snapshot;
			this.index = index;
		}
	}
}
