/*
 * Shows one special offer. SetData fills in the titles, texts, picture and one slot per lot. The
 * remaining time is refreshed on each server time event, from construction until the form is
 * destroyed. Get finds the open form and Close destroys it.
 */
using System;
using Common;
using Logic;

namespace Gui
{
	/// <summary>
	/// A special offer: its pictures and texts, the time left and one slot per lot to buy. At
	/// most one is open at a time.
	/// </summary>
	public sealed class SpecialOfferForm : DialogForm
	{
		[BindWidget("label_title")]
		private TextWidget _title;

		[BindWidget("label_title2")]
		private TextWidget _title2;

		[BindWidget("label_advert")]
		private TextWidget _advert;

		[BindWidget("label_advert2")]
		private TextWidget _advert2;

		[BindWidget("image_offer")]
		private ImageWidget _image;

		[BindWidget("label_time")]
		private TextWidget _time;

		[BindWidget("lots")]
		private StackWidget _lots;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		private SpecialOfferData _data;

		public static SpecialOfferForm Get()
		{
			return Form.Query(f => f is SpecialOfferForm) as SpecialOfferForm;
		}

		public static void Close()
		{
			var form = Get();
			if (form != null)
				form.Destroy();
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("SpecialOfferForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_closeButton != null)
				_closeButton.pressed += b => Destroy();
			// This subscription lasts for the form's life; _OnDestroy removes it so a destroyed
			// form gets no more time events.
			LogicSession.serverTimeEvent += _OnTime;
		}

		protected override void _OnDestroy()
		{
			LogicSession.serverTimeEvent -= _OnTime;
			base._OnDestroy();
		}

		public SpecialOfferData GetData()
		{
			return _data;
		}

		public void SetData(SpecialOfferData data)
		{
			_data = data;
			// A null offer is stored but leaves the widgets as they were, and the time label then
			// stops updating.
			if (data == null)
				return;

			_SetText(_title, data.headerTag);
			_SetText(_title2, data.header2Tag);
			_SetText(_advert, data.advertTag);
			_SetText(_advert2, data.advert2Tag);
			if (_image != null && !string.IsNullOrEmpty(data.urlImage))
				_image.Image = ResourceManager.Singleton.GetImage(data.urlImage);

			if (_lots != null)
			{
				// Old slots are destroyed first, so setting a new offer does not pile up lots.
				_lots.DestroyChilds();
				foreach (SpecialOfferLotDataBase lot in data.lots)
				{
					var slot = Widget.Spawn<SpecialOfferLotWidget>();
					slot.SetLot(lot);
					slot.AttachTo(_lots);
				}
			}
			// The time is shown at once instead of waiting for the next server time event.
			_OnTime(DateTime.Now);
		}

		private static void _SetText(TextWidget label, string textId)
		{
			if (label == null)
				return;
			// A label with no text id is hidden and given an empty id.
			label.Visible = !string.IsNullOrEmpty(textId);
			label.TextId = textId ?? string.Empty;
		}

		private void _OnTime(DateTime time)
		{
			if (_time != null && _data != null)
				_time.Text = TextHelper.MakeTimeDiff(_data.GetRemainingOfferTime(), true, true);
		}
	}
}
