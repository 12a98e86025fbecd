/*
 * Shows an upgrade level as text and starts its glow animation group whenever StartGlow is called.
 */
namespace Gui
{
	[TypeName("level_anim")]
	public class EventSpecialPrizeLevelWidget : Widget
	{
		[BindWidget("anims")]
		private AnimationGroupWidget _anims;
		[BindWidget("level_text")]
		private TextWidget _levelText;
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("EventSpecialPrizeLevelWidget");
		}
		public void StartGlow(int level)
		{
			this._levelText.Text = level.ToString();
			this._anims.StartFork();
		}
	}
}
