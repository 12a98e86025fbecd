using System;
using Logic;

namespace Gui
{
	/// <summary>
	/// One master's side of the lab (free or paid): its button and the price labels for money only (price1),
	/// stars only (price2) or both together (price4). Only the label that fits the price is shown.
	/// </summary>
	public class LabPanel
	{
		private readonly TextWidget _price1;
		private readonly TextWidget _price2;
		private readonly TextWidget _price4;
		private readonly ButtonWidget _button;

		public LabPanel(bool paid, TextWidget price1, TextWidget price2, TextWidget price4, ButtonWidget button, Action<ButtonWidget> pressed)
		{
			_price1 = price1;
			_price2 = price2;
			_price4 = price4;
			_button = button;
			if (_button != null)
				_button.pressed += pressed;
			clear();
		}

		public void clear()
		{
			_show(_price1, null);
			_show(_price2, null);
			_show(_price4, null);
			if (_button != null)
				_button.Visible = false;
		}

		public void setParams(int money, int stars)
		{
			_setPrice(money, stars);
		}

		public void setRepair(int money, int stars)
		{
			_setPrice(money, stars);
		}

		private void _setPrice(int money, int stars)
		{
			clear();
			string moneyText = money + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM);
			string starsText = stars + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.MEDIUM);
			if (money > 0 && stars > 0)
				_show(_price4, moneyText + " " + starsText);
			else if (stars > 0)
				_show(_price2, starsText);
			else
				_show(_price1, moneyText);
			if (_button != null)
				_button.Visible = true;
		}

		private static void _show(TextWidget label, string text)
		{
			if (label == null)
				return;
			label.Visible = text != null;
			label.Text = text ?? string.Empty;
		}
	}
}
