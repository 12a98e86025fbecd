/*
 * A drop-down selector: a button shows the chosen item, and pressing it toggles the list part that
 * holds a scrollable stack of ComboBoxItemData items. When the stack reports a selection,
 * _OnSelectedElement stores it, puts its text on the button, closes the list and raises changed.
 * Touching outside the open list clears the form's focus, and LostFocus closes the list. The bound
 * children are used in _OnConstructed, after ApplyProto has run in _ConstructHierarchy.
 */
using UnityEngine;

namespace Gui
{
	using System;
	using System.Collections.Generic;

	[TypeName("combo_box")]
	public class ComboBoxWidget : Widget
	{
		public event Action<ComboBoxWidget> changed;

		[BindWidget("main_part")]
		AnchorWidget _comboBoxMainPart;
		[BindWidget("button_open")]
		ButtonWidget _buttonOpenList;
		[BindWidget("cbstack")]
		ComboScrollStack _stackWidget;
		[BindWidget("cbarea")]
		ScrollAreaWidget _scrollArea;
		[BindWidget("cbscrollbar")]
		ScrollBarWidget _scrollBar;

		private ComboBoxItemData _currentData;

		private bool _isListOpened = false;

		private List<ComboBoxItemData> _itemData = new List<ComboBoxItemData> ();

		[BindAttribute("max_list_length")]
		private int _maxListLength = 1;

		[BindAttribute("min_list_length")]
		private int _minListLength = 1;

		[BindAttribute("item_size")]
		protected Geom2d.Size ItemRect = Geom2d.Size.Empty;

		/// <summary>
		/// Out-of-range indices are ignored; selection goes through the stack rather than setting
		/// _currentData directly.
		/// </summary>
		public int SelectIdx {
			set {
				if (value >= 0 && value < _itemData.Count)
					_stackWidget.SelectItem(_itemData[value]);
			}
		}

		/// <summary>
		/// -1 when nothing is selected.
		/// </summary>
		public int Value {
			get {
				if (_currentData != null)
					return _currentData.NumValue;
				return -1;
			}
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			_wantTouches = true;
			_consumeTouches = true;

			ApplyProto ("ComboBoxWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_stackWidget.SetItemSize(ItemRect);
			_stackWidget.SetArea(_scrollArea);
			_stackWidget.SetScroll(_scrollBar);

			_buttonOpenList.pressed += _OnListBtnPressed;

			_comboBoxMainPart.Visible = _isListOpened;

			_stackWidget.selected +=_OnSelectedElement;
			_updateDropBoxSize ();
		}

		protected override void _OnDestroy () {
			base._OnDestroy ();
			changed = null;
		}

		public override void LostFocus () {
			base.LostFocus ();
			_isListOpened = false;
			_comboBoxMainPart.Visible = _isListOpened;
		}

		/// <summary>
		/// On Begin, a touch on the widget takes focus; a touch outside both the widget and the
		/// open list drops focus, which closes the list through LostFocus.
		/// </summary>
		public override void HandleTouch(Touch touch) {
			base.HandleTouch (touch);
			Form parentForm = FindAncestorByType<Gui.Form>();
			if (touch.type == TouchType.Begin) {
				var v = LocalToScreen (touch.position);
				if(HitTest(v)) {
					if (parentForm.FocusedWidget != this)
						parentForm.SetFocus (this);
				} else {
					if (_comboBoxMainPart.Visible && !_comboBoxMainPart.HitTest (v))
						if (parentForm.FocusedWidget == this)
							parentForm.SetFocus (null);
				}
			}
		}

		/// <summary>
		/// Disabled items are ignored and the list stays open. IgnoreFormat prefixes the text with
		/// the format-stop tag, and the result is truncated to the button width.
		/// </summary>
		public void _OnSelectedElement(ComboBoxItemData w)
		{
			if (!w.Enabled)
				return;

			_currentData = w;
			var text = _currentData.ToString ();
			if (w.IgnoreFormat)
				text = "<stop_format>" + text;
			_buttonOpenList.Text = Common.TextHelper.truncateTextToWidth(text, (int)_buttonOpenList.Width, _buttonOpenList);

			_isListOpened = false;
			_comboBoxMainPart.Visible = _isListOpened;

			if (changed != null)
				changed (this);
		}

		/// <summary>
		/// Resets the selection and button text, copies the item references into the owned list,
		/// resizes the drop box and selects the first item when there is any.
		/// </summary>
		public void SetItems(List<ComboBoxItemData> itemsData)
		{
			_itemData.Clear ();
			_currentData = null;
			_buttonOpenList.Text = string.Empty;

			if (itemsData != null)
				_itemData.AddRange(itemsData);
			_updateDropBoxSize();

			_stackWidget.SetItems(_itemData);
			if (itemsData != null && itemsData.Count > 0)
				_stackWidget.SelectItem(_itemData[0]);
		}

		void _updateDropBoxSize()
		{
			float borderH = _stackWidget.AnchorMargin.Bottom + _stackWidget.AnchorMargin.Top;

			// Height is item count clamped between min and max lengths, plus margins. Example: max
			// 5, min 2, item height 30, 3 items gives min(150,90)=90 and max(90,60)=90; with 0
			// items it gives 60.
			_comboBoxMainPart.Height = Math.Max(Math.Min( _maxListLength * ItemRect.Height, _itemData.Count * ItemRect.Height), _minListLength * ItemRect.Height ) + borderH;

			UpdateView (true);
		}

		void _OnListBtnPressed(ButtonWidget b)
		{
			if(_isListOpened)
				_isListOpened = false;
			else
				_isListOpened = true;	

			_comboBoxMainPart.Visible = _isListOpened;
		}

		/// <summary>
		/// Selection is requested for each item whose NumValue matches, in list order.
		/// </summary>
		public void SelectByData(int _curLevel) {
			foreach(var info in _itemData) {
				if(info.NumValue == _curLevel)
					_stackWidget.SelectItem(info);
			}
		}

		/// <summary>
		/// Returns the changed item, or null when idx is out of range; no widget is redrawn here.
		/// </summary>
		public ComboBoxItemData EnableItem(int idx, bool enable)
		{
			if(idx >=0 && idx < _itemData.Count) {
				var data = _itemData[idx];
				data.Enabled = enable;
				return data;
			}
			return null;
		}

		public ComboBoxItemData EnableItem(int idx, bool enable, string addText)
		{
			ComboBoxItemData data = EnableItem(idx, enable);
			if(data != null)
				data.AdditionalText = addText;
			return data;
		}

		public bool isEnabled() {
			if(_currentData == null)
				return false;
			return _currentData.Enabled;
		}


	}

	[TypeName("combo_box_stack")]
	public class ComboScrollStack : ScrollableStackWidget<ComboBoxItemWidget, ComboBoxItemData> {

		/// <summary>
		/// Lets ComboBoxWidget push its bound item_size into the stack.
		/// </summary>
		public void SetItemSize(Geom2d.Size itemSize)
		{
			_itemSize = itemSize;
		}
	}

	public class ComboBoxItemWidget : ScrollableItemWidget
	{
		[BindWidget("image_slot_back")]
		ImageWidget _back;
		[BindWidget("text_slot")]
		TextWidget _textWidget;
		[BindWidget("tarea")]
		TouchAreaWidget _touchArea;

		[BindAttribute("font_normal")]
		protected string  FontIdNormal = string.Empty;
		[BindAttribute("font_disabled")]
		protected string FontIdDisabled = string.Empty;
		[BindAttribute("font_color_normal")]
		protected Color FontColorNormal;
		[BindAttribute("font_color_disabled")]
		protected Color FontColorDisabled;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto ("ComboBoxItemWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed ();
			_touchArea.tapped += _touchArea_tapped;
		}

		/// <summary>
		/// Frame 1 marks the selected item, 0 the rest. The normal font and color are set first and
		/// the disabled ones override them, so an item shown as disabled before does not keep that
		/// style.
		/// </summary>
		public override void Init(ScrollableItemData data, bool fullShow)
		{
			base.Init(data, fullShow);
			_back.ImageFrame = (uint)(_data.isSelected () ? 1 : 0);
			var dat = _data as ComboBoxItemData;
			if(dat !=null) {
				if(!string.IsNullOrEmpty(FontIdNormal))
					_textWidget.FontId = FontIdNormal;
				_textWidget.TextColor = FontColorNormal;

				if(!dat.Enabled) {
					if(!string.IsNullOrEmpty(FontIdDisabled))
						_textWidget.FontId = FontIdDisabled;
					_textWidget.TextColor = FontColorDisabled;
				}

				var text = dat.ToString ();
				if (dat.IgnoreFormat)
					text = "<stop_format>" + text;
				_textWidget.Text = Common.TextHelper.truncateTextToWidth(text, (int)_textWidget.Width, _textWidget);
			}
		}

		void _touchArea_tapped (TouchAreaWidget area)
		{
			raiseSelectedEvent ();
		}

		/// <summary>
		/// Refreshes only the background frame when selection changes.
		/// </summary>
		public override void OnSelect()
		{
			var dat = _data as ComboBoxItemData;
			if(dat !=null) {
				_back.ImageFrame = (uint)(_data.isSelected () ? 1 : 0);
			}
		}
	}

	public class ComboBoxItemData : ScrollableItemData
	{
		public string AdditionalText	= string.Empty;

		public bool IgnoreFormat { get; set; }

		public string Text { get; set; }

		public int NumValue { get; set; }

		public ComboBoxItemData(string s, int numValue, bool enabled = true)
				: this(s, numValue, enabled, string.Empty) { }

		public ComboBoxItemData(string s, int numValue, bool enabled, string addText)
				: this(s, numValue, enabled, addText, false) { }

		public ComboBoxItemData(string s, int numValue, bool enabled, string addText, bool ignoreFormat)
		{
			IgnoreFormat	= ignoreFormat;
			Text 			= s;
			NumValue		= numValue;
			AdditionalText	= addText;
			Enabled			= enabled;
		}

		/// <summary>
		/// Appends AdditionalText after a space when present; for example "Easy" with "(locked)"
		/// gives "Easy (locked)".
		/// </summary>
		public override string ToString()
		{
			var s = Text;
			if (!string.IsNullOrEmpty(AdditionalText))
				s += " " + AdditionalText;
			return s;
		}
	}
}
