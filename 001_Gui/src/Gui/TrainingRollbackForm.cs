/*
 * Lists the trainings to undo and their ruby cost, and sends the rollback request. The programs
 * must be put in the static TrainingProgramsData before the form is built, since they are read
 * once in _OnConstructed. The cost can be set before or after, because its setter redraws any open
 * form through InvalidateData and OnUpdateData.
 */
using System.Collections.Generic;
using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	/// <summary>
	/// Offers to take back the hero's last trainings, shown one by one, for RollbackCost rubies.
	/// The cost may arrive just after the form opens; it is shown as soon as it is set.
	/// </summary>
	public sealed class TrainingRollbackForm : DialogForm
	{
		public static List<TrainProgramData> TrainingProgramsData;

		private static int _rollbackCost;

		public static int RollbackCost
		{
			get { return _rollbackCost; }
			set
			{
				_rollbackCost = value;
				var form = Form.Query(f => f is TrainingRollbackForm);
				if (form != null)
					form.InvalidateData();
			}
		}

		[BindWidget("programs")]
		private StackWidget _programs;

		[BindWidget("label_cost")]
		private TextWidget _costLabel;

		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		[BindWidget("button_cancel")]
		private ButtonWidget _cancelButton;

		private List<TrainProgramData> _data;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("TrainingRollbackForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// A null list becomes empty, which disables OK below, so no request for zero programs
			// can be sent.
			_data = TrainingProgramsData ?? new List<TrainProgramData>();
			if (_programs != null)
			{
				foreach (TrainProgramData program in _data)
				{
					var widget = Widget.Spawn<TrainingProgramWidget>();
					widget.SetProgram(program, false);
					widget.ShowFinished();
					widget.AttachTo(_programs);
				}
			}
			if (_okButton != null)
			{
				_okButton.pressed += _OnRollback;
				if (_data.Count == 0)
					_okButton.SetState(ButtonWidget.State.Disabled);
			}
			if (_cancelButton != null)
				_cancelButton.pressed += b => Destroy();
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();
			if (_costLabel != null)
				_costLabel.Text = _rollbackCost + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM);
		}

		private void _OnRollback(ButtonWidget button)
		{
			// With a cost of 50 and 40 rubies the buy dialog opens and this form stays. With 60
			// rubies a request is sent with levelUpsCount equal to the number of listed programs,
			// say 3, and the form closes.
			if (_rollbackCost > GameData.hero.reals)
			{
				MessageForm.BuyReals(Strings.GetErrorTag(eErrors.NOT_ENOUGH_REALS));
				return;
			}
			Statistics.VirtualGoods.TrainRollbackToBuy = _data.Count;
			var request = new TrainHeroRollbackRequestProtocolModel();
			request.levelUpsCount = _data.Count;
			GameCore.NetworkClient.SendQuery("train.rollback", request, true);
			Destroy();
		}
	}
}
