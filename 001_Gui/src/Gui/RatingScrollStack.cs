/*
 * Scrollable stack of rating rows whose item size the container sets.
 */
using UnityEngine;

namespace Gui
{
	[TypeName("rating_scroll_stack")]
		public class RatingScrollStack : ScrollableStackWidget<RatingItemWidget, RatingItemData>
	{
		public void SetItemSize( Geom2d.Size itemSize )
		{
			_itemSize = itemSize;
		}
	}
}
