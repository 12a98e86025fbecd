/*
 * Shows a region's bonus icons as a tappable stack and opens a hint listing them when pressed. The
 * region is chosen by the bound RegionId attribute; after construction a data-change listener on
 * that region's data calls UpdateBonusData, which rebuilds the icons to match the region's current
 * bonus list. Pressing the stack reads the region again and spawns the hint. The listener is
 * cleared on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

namespace Gui.Map
{
	[Gui.TypeName("RegionBonusSocket")]
	public sealed class RegionBonusSocket : Widget
	{
		[BindAttribute("RegionId")]
		private int regionId = 0;

		/// <summary>
		/// Reuses the existing stack when it is the only child, otherwise clears all children and
		/// builds a new one. Then it fills the stack with one image per bonus. With no region or no
		/// bonuses, all children are removed.
		/// </summary>
		private void UpdateBonusData()
		{
			RegionData rData = Logic.GameData.getRegion(this.regionId);
			if (rData != null && rData.bonuses != null && rData.bonuses.Count > 0)
			{
				List<RegionBonusData> bonuses = rData.bonuses;

				StackTouchWidget bonsWidget = null;
				// Any other child layout, such as zero or two children, or a single child of
				// another type, falls through to a full rebuild.
				if (this.ChildCount == 1)
				{
					bonsWidget = this.FirstChild.Value as StackTouchWidget;
				}
				if (bonsWidget == null)
				{
					this.DestroyChilds();
					bonsWidget = this.SpawnChild<StackTouchWidget>();
					// The stack is three icons wide, so up to three bonuses fit side by side.
					bonsWidget.Width = GameRender.GROUP_BONUS_IMAGE_SIZE.width * 3;
					bonsWidget.Height = GameRender.GROUP_BONUS_IMAGE_SIZE.height;
					bonsWidget.pressed += HandleStackPress;
				}
				// Old icons are removed every time, so repeated updates never leave duplicates.
				bonsWidget.DestroyChilds();

				// Four or more bonuses exceed the three-icon width, so the stack is told to spread
				// them.
				bonsWidget.Disperse = (bonuses.Count > 3);

				for (int i = 0; i < bonuses.Count; i++)
				{
					ImageWidget bonus = Widget.Spawn<ImageWidget>();
					bonus.ImageId = GameRender.GROUP_BONUS_IMAGE;
					bonus.Size = GameRender.GROUP_BONUS_IMAGE_SIZE;
					bonus.ImageRows = 3;
					// Places start at 1, and the frame index starts at 0, so place 1 shows frame 0
					// and place 3 shows frame 2.
					bonus.ImageFrame = (uint) (bonuses[i].place - 1);
					bonus.AttachTo(bonsWidget);
				}
			}
			else
			{
				this.DestroyChilds();
			}
		}

		private void HandleStackPress(StackTouchWidget w)
		{
			RegionData rData = Logic.GameData.getRegion(this.regionId);

			// The region is read again because its bonuses may have changed since the stack was
			// built.
			if (rData != null && rData.bonuses != null && rData.bonuses.Count > 0)
			{
				GroupMapBonusHint ssh = Widget.Spawn<GroupMapBonusHint>();
				// The stack's local position is converted to screen space so the hint appears
				// where the stack is drawn.
				ssh.SetHintedPos(this.LocalToScreen(w.Position));
				ssh.Init(rData.bonuses);
			}
		}
		
		private bool HandleRegionDataChange(Logic.Event evt)
		{
			UpdateBonusData();
			return false;
		}
		
		private readonly AbstractDataChangeNotifier gameDataListener = new AbstractDataChangeNotifier();
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// Registration happens after construction, so regionId already holds the bound
			// attribute value.
			this.gameDataListener.addDataToListen(Logic.GameData.getRegion(this.regionId), this.HandleRegionDataChange, true);
		}

		protected override void _OnDestroy()
		{
			this.gameDataListener.clearAllData();

			base._OnDestroy();
		}
	}
}
