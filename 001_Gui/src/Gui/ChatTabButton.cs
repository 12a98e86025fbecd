namespace Gui
{
	/// <summary>
	/// Tab of one chat room: shows whether the room is connected and how many lines came in
	/// while another room was open.
	/// </summary>
	[TypeName("chat_tab")]
	public class ChatTabButton : ButtonWidget
	{
		[BindWidget("label_count")]
		private TextWidget _countLabel;

		[BindWidget("image_count")]
		private ImageWidget _countImage;

		[BindWidget("image_offline")]
		private ImageWidget _offlineImage;

		private int _count;
		private bool _connected = true;

		public int Count
		{
			get { return _count; }
			set
			{
				_count = value;
				_Update();
			}
		}

		public bool Connected
		{
			get { return _connected; }
			set
			{
				_connected = value;
				_Update();
			}
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_Update();
		}

		private void _Update()
		{
			if (_countLabel != null)
			{
				_countLabel.Visible = _count > 0;
				_countLabel.Text = _count.ToString();
			}
			if (_countImage != null)
				_countImage.Visible = _count > 0;
			if (_offlineImage != null)
				_offlineImage.Visible = !_connected;
		}
	}
}
