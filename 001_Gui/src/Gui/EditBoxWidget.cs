/*
 * Builds a composite text-entry box: a background image, an edit field, a placeholder label shown
 * while the box is empty and unfocused, an optional clear button, and an optional scroll bar.
 * OnUpdateView polls the parent form's focused widget to track focus, raise lostFocus and pick the
 * background frame. Attributes from the proto (length limit, placeholder text id, font, character
 * filter) are pushed into the inner widgets during view and data updates. When a scroll bar is
 * bound, text changes resize its range and scroll moves shift the text origin.
 */
using Common;
using System;
namespace Gui
{
	[TypeName("EditBox")]
	public sealed class EditBoxWidget : CanvasWidget
	{
		public enum State
		{
			ENABLED,
			DISABLED
		}
		[BindWidget("background")]
		private ImageWidget _backgroundImage;
		[BindWidget("edit")]
		private EditWidget _textEdit;
		[BindWidget("default")]
		private TextWidget _defaultLabel;
		[BindWidget("scrollBar")]
		private ScrollBarWidget scrollBar;
		[BindWidget("clear_btn")]
		private ButtonWidget _clearBtn;
		/// <summary>
		/// Only copied to the edit field in OnUpdateView while the state is ENABLED.
		/// </summary>
		[BindAttribute("length_limit")]
		public int LengthLimit
		{
			get;
			set;
		}
		[BindAttribute("default_text")]
		private string _defaultTextId = string.Empty;
		[BindAttribute("char_filter")]
		private string _charFilter = string.Empty;
		[BindAttribute("font")]
		private string _fontId = string.Empty;
		private EditBoxWidget.State _state;
		public ButtonWidget ClearBtn
		{
			get
			{
				return this._clearBtn;
			}
		}
		public bool IsFocused
		{
			get;
			private set;
		}
		public bool Enabled
		{
			get;
			private set;
		}
		public event Action<EditBoxWidget> lostFocus;
		/// <summary>
		/// A changed filter marks data dirty; OnUpdateData then copies it into the edit field.
		/// </summary>
		public string CharFilter
		{
			get
			{
				return this._charFilter;
			}
			set
			{
				if (this._charFilter != value)
				{
					this._charFilter = value;
					this.InvalidateData();
				}
			}
		}
		public EditWidget EditWidget
		{
			get
			{
				return this._textEdit;
			}
		}
		/// <summary>
		/// The box takes touches and stops them from passing to widgets behind it.
		/// </summary>
		public EditBoxWidget()
		{
			this._wantTouches = true;
			this._consumeTouches = true;
		}
		/// <summary>
		/// Only the inner edit field is enabled or disabled here; the background frame follows on
		/// the next view update.
		/// </summary>
		public void setState(EditBoxWidget.State state)
		{
			this._state = state;
			if (this._state == EditBoxWidget.State.ENABLED)
			{
				this._textEdit.setEnabled(true);
				return;
			}
			if (this._state == EditBoxWidget.State.DISABLED)
			{
				this._textEdit.setEnabled(false);
			}
		}
		/// <summary>
		/// The scroll range is the part of the text that does not fit. Example: text 300 high in a
		/// 100-high field gives 0..200, and text 80 high gives 0..0.
		/// </summary>
		private void HandleTexthange(EditWidget editWidget)
		{
			this.scrollBar.SetRange(0f, UnityEngine.Mathf.Max(0f, this._textEdit.GetTextSize().y - this._textEdit.Height));
		}
		private void HandleScrollEvent(ScrollBarWidget scrollBar)
		{
			// Scrolling moves the text up by the scroll position.
			this._textEdit.SetTextOrigin(new Geom2d.Vector(0f, -scrollBar.ScrollPos));
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (this.ClearBtn != null)
			{
				this.ClearBtn.pressed += new Action<ButtonWidget>(this._OnBtnPressed);
			}
			// Both handlers are wired only when a scroll bar is bound, because each one uses it.
			if (this.scrollBar != null)
			{
				this._textEdit.changed += new Action<EditWidget>(this.HandleTexthange);
				this.scrollBar.moved += new Action<ScrollBarWidget>(this.HandleScrollEvent);
			}
		}
		private void _OnBtnPressed(ButtonWidget button)
		{
			if (this._textEdit != null)
			{
				this._textEdit.Text = string.Empty;
			}
		}
		protected override void _ConstructHierarchy()
		{
			// Clip is set before the base builds the hierarchy.
			this.Clip = true;
			base._ConstructHierarchy();
			// The Hint selects the proto, for example Hint "Chat" loads "EditBoxChatWidget".
			if (string.IsNullOrEmpty(base.Hint))
			{
				this.ApplyProto("EditBoxWidget");
				return;
			}
			this.ApplyProto("EditBox" + base.Hint + "Widget");
		}
		public override void OnUpdateView()
		{
			base.OnUpdateView();
			if (this._state == EditBoxWidget.State.ENABLED)
			{
				Form form = this.FindAncestorByType<Form>();
				// lostFocus fires once, on the first view update after focus left the edit field.
				// It relies on IsFocused still holding the previous update's value, so it is
				// checked before IsFocused is reassigned.
				if (this.IsFocused && form.FocusedWidget != this._textEdit && this.lostFocus != null)
				{
					this.lostFocus(this);
				}
				this.IsFocused = (form.FocusedWidget == this._textEdit);
				// Frame 0 is unfocused, 1 focused and 2 disabled, below.
				this._backgroundImage.ImageFrame = (this.IsFocused ? 1u : 0u);
				this._defaultLabel.Visible = (!this.IsFocused && string.IsNullOrEmpty(this._textEdit.Text));
				this._defaultLabel.Text = TextManager.Singleton.GetText(this._defaultTextId);
				this._textEdit.LengthLimit = this.LengthLimit;
				this._textEdit.FontId = this._fontId;
				this._defaultLabel.FontId = this._fontId;
			}
			if (this._state == EditBoxWidget.State.DISABLED)
			{
				this._backgroundImage.ImageFrame = 2u;
				this._textEdit.FontId = this._fontId;
				this._defaultLabel.FontId = this._fontId;
			}
		}
		public override void OnUpdateData()
		{
			base.OnUpdateData();
			this._textEdit.charFilter = this._charFilter;
		}
	}
}
