/*
 * Page indicator with left and right arrows and a first-page button. A switch holds one layout
 * each for one, two and many pages, and each layout has its own buttons, so _OnConstructed wires
 * the buttons in every layout. SetPage clamps the page and sets CurrentPage, which picks the
 * layout and writes the 1-based number. It then refreshes the arrows of the now active layout and
 * raises changed. Resize sets the page count and turns Unlimited off.
 */
using System;
using static Gui.TrainingForm;

namespace Gui
{
    [TypeName("pages")]
    public class PagesWidget : Widget
    {
        [BindWidget("switch_pages")]
        private SwitchWidget _pagesSwitch;
        [BindWidget("label_msg_many")]
        private TextWidget _dotsLbl;
        /// <summary>
        /// When true, the setter switches layout only for page 0, so later pages keep whichever
        /// layout is active.
        /// </summary>
        [BindAttribute("single_page_mode")]
        private bool _isInSinglePageMode;

        public event Action<PagesWidget> changed;

        private int _curPage;
        public int CurrentPage
        {
            get { return _curPage; }
            // Private so changes go through SetPage or Resize; page 2, for example, selects
            // "many_pages" and shows "3".
            private set
            {
                _curPage = value;
                if (_curPage == 0)
                {
                    _pagesSwitch.Switch("one_page");
                }
                else if (_curPage == 1 && !_isInSinglePageMode)
                {
                    _pagesSwitch.Switch("two_pages");
                }
                else if (!_isInSinglePageMode)
                {
                    _pagesSwitch.Switch("many_pages");
                }

                var activeChild = WidgetFindHelper.findTagChild(_pagesSwitch.ActiveTag, _pagesSwitch);
                var widg = WidgetFindHelper.findTagChild("label_msg", activeChild);
                if (widg != null)
                    (widg as TextWidget).Text = (_curPage + 1).ToString();
            }
        }

        private int _pagesCount;

        private bool _isUnlimited;
        public bool Unlimited
        {
            get { return _isUnlimited; }
            set { _isUnlimited = value; _refreshArrows(); }
        }

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_dotsLbl.Text = "...";
		    foreach (var widget in _pagesSwitch.ChildList)
		    {
		        foreach (var child in widget.ChildList)
		        {
                    if (child.Tag == "first_page_btn")
		            {
                        var button = child as ButtonWidget;
                        if (button != null)
                        {
                            button.pressed += w => SetPage(0, true);
                            button.Text = "1";
                        }
		            }
                    if (child.Tag == "button_left" || child.Tag == "button_right")
		            {
                        var button = child as ButtonWidget;
                        if (button != null)
                            button.pressed += _OnBtnPressed;
                    }
		        }
		    }
            // The count starts at 0, so Resize(1) sets it without touching the page and the setter
            // never runs; that is why the label is written by hand below.
            Resize(1);
            var activeChild = WidgetFindHelper.findTagChild(_pagesSwitch.ActiveTag, _pagesSwitch);
            var widg = WidgetFindHelper.findTagChild("label_msg", activeChild);
            if (widg != null)
                (widg as TextWidget).Text = (_curPage + 1).ToString();
        }

		private void _OnBtnPressed( ButtonWidget w )
		{
		    if (w.Tag == "button_right")
		    {
		        NextPage();
		    }
		    else if (w.Tag == "button_left")
		    {
		        PrevPage();
		    }
		}

		private void PrevPage()
		{
			// At page 0 this asks for -1, which SetPage clamps to 0 and then drops without an
			// event.
			SetPage(CurrentPage-1, true);
        }

		private void NextPage()
		{
			SetPage(CurrentPage+1, true);
        }

		private void _refreshArrows()
		{
		    var activeChild = WidgetFindHelper.findTagChild(_pagesSwitch.ActiveTag, _pagesSwitch);
		    var widg = WidgetFindHelper.findTagChild("button_right", activeChild);
            if (widg != null)
                (widg as ButtonWidget).SetState(_hasNext() ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
		    widg = WidgetFindHelper.findTagChild("button_left", activeChild);
            if (widg != null)
                (widg as ButtonWidget).SetState(_hasPrev() ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
        }

        private bool _hasPrev()
        {
            return CurrentPage > 0;
        }

        private bool _hasNext()
        {
            // An unlimited pager always offers a next page; SetPage then grows the count.
            return _isUnlimited || CurrentPage < _pagesCount - 1;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("PagesWidget");
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            // Drops all handlers so none is called or kept after destruction.
            changed = null;
        }
        
        public void Resize( int count )
        {
            if (count <= 0) count = 1;
            // An unchanged count returns early and leaves Unlimited as it was.
            if (count == _pagesCount) return;
            // The page is pulled inside the new range first, e.g. page 4 with count 3 becomes page
            // 2.
            if (CurrentPage >= count)
                CurrentPage = count-1;
            _pagesCount = count;
            _isUnlimited = false;
            _refreshArrows();
        }
        
        public void SetPage( int page, bool notify )
        {
            if (page < 0)
                page = 0;
            // Past the end, an unlimited pager grows by one, e.g. count 3 asked for page 7 gives
            // page 3 and count 4; otherwise the page clamps to the last one.
            if (page >= _pagesCount)
            {
                if (Unlimited)
                    page = _pagesCount++;
                else
                    page = _pagesCount - 1;
            }
            if (page == CurrentPage)
                return;
            CurrentPage = page;
            _refreshArrows();
            // notify false moves the page without raising changed.
            if (notify && changed != null)
                changed(this);
        }
    }
}
