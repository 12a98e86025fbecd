namespace Gui
{
	/// <summary>
	/// Row of page dots; each dot stands for one item and the selected one is lit.
	/// </summary>
	[TypeName("dot_stack")]
	public class DotScrollableStackWidget : ScrollableStackWidget<DotItemWidget, DotItemData>
	{
		public int count()
		{
			return _items != null ? _items.Count : 0;
		}

		/// <summary>
		/// The dot at index, or null past either end.
		/// </summary>
		public DotItemData getItem(int index)
		{
			if (_items == null || index < 0 || index >= _items.Count)
				return null;
			return _items[index];
		}

		public int getIndex(DotItemData item)
		{
			return _items != null ? _items.IndexOf(item) : -1;
		}
	}
}
