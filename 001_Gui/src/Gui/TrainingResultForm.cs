using Logic;

namespace Gui
{
	/// <summary>
	/// Shows what the master's program, just applied, gave the hero. The program is read when the
	/// form opens, since the masters' programs are cleared right after.
	/// </summary>
	public sealed class TrainingResultForm : DialogForm
	{
		public static MasterData MaterData;

		[BindWidget("label_master")]
		private TextWidget _masterLabel;

		[BindWidget("program")]
		private TrainingProgramWidget _program;

		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("TrainingResultForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			MasterData master = MaterData;
			MaterData = null;
			if (master != null)
			{
				if (_masterLabel != null)
					_masterLabel.TextId = master.name;
				if (_program != null && master.program != null)
				{
					_program.SetProgram(master.program, false);
					_program.ShowFinished();
				}
			}
			if (_okButton != null)
				_okButton.pressed += b => Destroy();
		}
	}
}
