namespace Gui
{
	/// <summary>
	/// Column header that sorts its list when pressed; its mark shows the direction the column
	/// sorts in, or is hidden when another column sorts.
	/// </summary>
	[TypeName("sort_check_label")]
	public class SortCheckLabelWidget : ButtonWidget
	{
		public enum CheckStatus
		{
			Hide,
			Asc,
			Desc
		}

		public enum Align
		{
			Left,
			Center,
			Right
		}

		/// <summary>
		/// Frame 0 of the mark points up (ascending), frame 1 down (descending).
		/// </summary>
		[BindWidget("image_check")]
		protected ImageWidget _imageCheck;

		private CheckStatus _status = CheckStatus.Hide;

		public CheckStatus status
		{
			get { return _status; }
			set
			{
				_status = value;
				_UpdateCheck();
			}
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_UpdateCheck();
		}

		/// <summary>
		/// Puts the header's left edge, centre or right edge at x.
		/// </summary>
		public void alignToPosition(float x, Align align)
		{
			switch (align)
			{
				case Align.Left:
					X = x;
					break;
				case Align.Center:
					X = x - Width / 2;
					break;
				case Align.Right:
					X = x - Width;
					break;
			}
		}

		private void _UpdateCheck()
		{
			if (_imageCheck == null)
				return;
			_imageCheck.Visible = _status != CheckStatus.Hide;
			_imageCheck.ImageFrame = (uint)(_status == CheckStatus.Desc ? 1 : 0);
		}
	}
}
