using Logic;

namespace Gui
{
	/// <summary>
	/// Congratulation at the end of the tutorial with the prize the server gave for it.
	/// </summary>
	public sealed class TutorialCompleteForm : PresentForm
	{
		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		protected override void _ApplyCustomProto()
		{
			ApplyProto("TutorialCompleteForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_okButton != null)
				_okButton.pressed += _buttonOk_pressed;
		}

		public static void Show(RewardData rewardData)
		{
			TutorialCompleteForm form = Spawn<TutorialCompleteForm>();
			form.Init(rewardData);
		}
	}
}
