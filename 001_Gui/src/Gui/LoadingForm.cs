namespace Gui
{
	/// <summary>
	/// The loading screen, at most one at a time. Its progress (0 to 1) is raised by the loading
	/// tasks, which may run on other threads: a stage gets a share of the progress split into
	/// equal steps, and each finished step adds one of them, never past the stage's share.
	/// </summary>
	public sealed class LoadingForm : Form
	{
		private static LoadingForm _instance;

		[BindWidget("progress")]
		private ProgressWidget _progress;

		[BindWidget("label_progress")]
		private TextWidget _progressLabel;

		private float _totalProgress;
		private float _stageLimit;
		private float _stageStep;

		public LoadingForm()
		{
			_formType = Form.Type.Modal;
			_layer = Gui.Layer.Dialog;
			_autoSize = WidgetAutoSize.Fill;
			_wantTouches = true;
			_consumeTouches = true;
		}

		public static LoadingForm Get()
		{
			return _instance;
		}

		public static LoadingForm Show()
		{
			if (_instance == null)
				_instance = Widget.Spawn<LoadingForm>();
			return _instance;
		}

		public static void Close()
		{
			if (_instance != null)
				_instance.Destroy();
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("LoadingForm");
		}

		protected override void _OnDestroying()
		{
			base._OnDestroying();
			if (_instance == this)
				_instance = null;
		}

		public float getTotalProgress()
		{
			return _totalProgress;
		}

		public void SetTotalProgress(float progress)
		{
			_totalProgress = System.Math.Min(1.0f, System.Math.Max(0.0f, progress));
			_stageLimit = _totalProgress;
			_stageStep = 0;
			InvalidateView();
		}

		public void SetStageProgressLimit(int stageSteps, float changeProgress)
		{
			_stageLimit = System.Math.Min(1.0f, _totalProgress + changeProgress);
			_stageStep = stageSteps > 0 ? changeProgress / stageSteps : changeProgress;
		}

		public void IncreaseCurrStageProgress()
		{
			_totalProgress = System.Math.Min(_stageLimit, _totalProgress + _stageStep);
			InvalidateView();
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			if (_progress != null)
				_progress.Value = _totalProgress;
			if (_progressLabel != null)
				_progressLabel.Text = ((int)(_totalProgress * 100)).ToString() + "%";
		}
	}
}
