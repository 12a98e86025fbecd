namespace Gui
{
	/// <summary>
	/// Shows only the children whose tag is the active one; switching to a tag no child has hides
	/// them all.
	/// </summary>
	[TypeName("switch")]
	public class SwitchWidget : AnchorWidget
	{
		[BindAttribute("active")]
		protected string _activeTag;

		public string ActiveTag
		{
			get { return _activeTag; }
		}

		/// <summary>
		/// The first child shown by the active tag, or null.
		/// </summary>
		public Widget FirstActiveChild
		{
			get
			{
				for (var child = FirstChild; child != null; child = child.Next)
				{
					if (child.Value.Tag == _activeTag)
						return child.Value;
				}
				return null;
			}
		}

		public void Switch(string tag)
		{
			_activeTag = tag;
			for (var child = FirstChild; child != null; child = child.Next)
			{
				child.Value.Visible = child.Value.Tag == tag;
			}
			InvalidateView();
		}

		public bool Constains(string tag)
		{
			for (var child = FirstChild; child != null; child = child.Next)
			{
				if (child.Value.Tag == tag)
					return true;
			}
			return false;
		}

		public override void OnChildAdded(Widget child)
		{
			base.OnChildAdded(child);
			child.Visible = child.Tag == _activeTag;
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			Switch(_activeTag);
		}
	}
}
