/*
 * Hot news side widget for one special offer: Init fills the icon and title from the offer data,
 * and the button opens the offer form.
 */
using UnityEngine;


using Common;
using Logic;

namespace Gui
{
	[TypeName("SpecialOfferWidget")]
	public class SpecialOfferWidget : AnchorWidget
	{
		[BindWidget("icon")]
		ImageWidget _icon = null;
		
		[BindWidget("title")]
		TextWidget _title = null;

		[BindWidget("button")]
		ButtonWidget _btn = null;

		SpecialOfferData _data = null;
		
		public SpecialOfferWidget() : base()
		{}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("HotNews/SpecialOfferWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_btn.pressed += _ButtonPress;
		}
		
		/// <summary>
		/// Must follow construction, since it writes to the bound icon and title widgets.
		/// </summary>
		public void Init(SpecialOfferData data)
		{
			_data = data;
			_icon.Image = ResourceManager.Singleton.GetImage(data.hotNewsIconUrl);
			_title.TextId = data.headerTag;
		}
			
		protected void _ButtonPress(ButtonWidget actionButton)
		{
			if (_data != null)
			{
				// Count-down offers first ask the server for the current counter and recheck
				// availability on a successful reply, warning when the limit is reached; a failed
				// reply does nothing.
				if (_data.type == SpecialOfferData.SpecialOfferType.ItemCountDown)
				{
					SpecialOfferHandler.RequestCounter(_data.offerId).addEventListener(delegate(Logic.Event evt) {
						NetworkQueryEvent nevt = evt as NetworkQueryEvent;
						if (nevt != null && nevt.isSuccess)
						{
							if (_data.CheckAvailability())
								Widget.Spawn<SpecialOfferForm>().SetData(_data);
							else
								MessageForm.Warning("SPECIAL_OFFER_COUNT_LIMIT_REACHED");
						}												
						return true;
					});
				}
				else
					Widget.Spawn<SpecialOfferForm>().SetData(_data);
			}
		}
	}
}
