using Logic;

namespace Gui
{
	/// <summary>
	/// Note on the tote: either the stakes are closed (amount -1) or the stake on a hero was
	/// raised to the amount shown.
	/// </summary>
	public sealed class TotalizatorNotifyForm : DialogForm
	{
		[BindWidget("label_text")]
		private TextWidget _text;

		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("totalizator/totalizatornotifyform");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_okButton != null)
				_okButton.pressed += b => Destroy();
		}

		public static void show(int amount, GameRender.CurrencyType currencyType)
		{
			var form = Widget.Spawn<TotalizatorNotifyForm>();
			if (form._text == null)
				return;
			if (amount < 0)
				form._text.TextId = "TOTE_STAKES_CLOSED";
			else
				form._text.Text = Common.TextManager.Singleton.ParseAndFormat("TOTE_STAKE_RAISED",
					amount + " " + GameRender.GetCurrencyIcon(currencyType, GameRender.IconSize.MEDIUM));
		}
	}
}
