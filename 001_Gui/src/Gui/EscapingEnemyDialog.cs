using Common;
using System;
using UnityEngine;
namespace Gui
{
	/// <summary>
	/// Shows a full-screen dialog with the portrait and name of an enemy who is running away and a
	/// button to pursue. The caller sets IsRetry and then Hero; setting a new Hero builds the
	/// portrait through the shared unit customizer and fills the description. Closing the dialog by
	/// any route raises Closed once with true only if the pursue button was pressed.
	/// </summary>
	public sealed class EscapingEnemyDialog : DialogForm
	{
		/// <summary>
		/// Name of the child symbol whose bounding box frames the portrait and whose appearance
		/// triggers the stand pose.
		/// </summary>
		private static readonly string ActionSymbolName = "anims";
		[BindWidget("HeroPortrait")]
		private HeroWidget HeroPortrait;
		[BindWidget("PursueButton")]
		private ButtonWidget PursueButton;
		[BindWidget("DescriptionLabel")]
		private TextWidget DescriptionLabel;
		private Logic.UnitRenderData __Hero;
		private bool DialogResult;
		public event Action<bool> Closed;
		public bool IsRetry
		{
			get;
			set;
		}
		private static Animations.SearchPath ActionSymbolPath
		{
			get
			{
				return new Animations.SearchPath(EscapingEnemyDialog.ActionSymbolName, 1);
			}
		}
		public Logic.UnitRenderData Hero
		{
			get
			{
				return this.__Hero;
			}
			set
			{
				// Assigning the same hero again does not rebuild the portrait or the text.
				if (value != this.__Hero)
				{
					this.__Hero = value;
					this.UpdateHero();
				}
			}
		}
		public EscapingEnemyDialog()
		{
		}
		protected override void _Construct()
		{
			base._Construct();
			this.AutoSize = WidgetAutoSize.Fill;
		}
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("EscapingEnemyDialog");
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			this.PursueButton.pressed += new Action<ButtonWidget>(this.HandlePursueButtonPress);
		}
		protected override void _OnDestroy()
		{
			base._OnDestroy();
			// Closed is cleared after the call so subscribers are invoked at most once and are not
			// kept alive by the dialog.
			if (this.Closed != null)
			{
				this.Closed(this.DialogResult);
				this.Closed = null;
			}
		}
		private void HandlePursueButtonPress(ButtonWidget Button)
		{
			this.DialogResult = true;
			this.Destroy();
		}
		/// <summary>
		/// Runs only from UpdateHero, so IsRetry has to be set before Hero for the right text to
		/// appear.
		/// </summary>
		private void UpdateText()
		{
			if (this.IsRetry)
			{
				this.DescriptionLabel.TextId = "BATTLE_COWARD_SECOND";
			}
			else
			{
				this.DescriptionLabel.TextId = "BATTLE_COWARD_FIST";
			}
            if (Hero != null)
            {
                DescriptionLabel.Format(Hero.name);
            }
		}
		private void UpdateHero()
		{
            // The customizer is shared, so it is reset before unpacking; if unpacking fails, the
            // portrait keeps its previous unit data.
            Logic.GameRender.customizer.reset();
            if (Logic.GameRender.customizer.unpackUnit(Hero))
            {
                this.HeroPortrait.unitData = Logic.GameRender.customizer.unitData;
                this.HeroPortrait.updateUnitData(true);
            }
			this.HeroPortrait.UpdateView(true);
			this.HeroPortrait.ViewRect = this.HeroPortrait.HeroObject.GetChildBBox(EscapingEnemyDialog.ActionSymbolName);
			// When the anims symbol is reached, the portrait is mirrored and switched to the stand
			// action.
			this.HeroPortrait.AnimObject.AttachCommand(EscapingEnemyDialog.ActionSymbolPath, -1, new Animations.CommandRTDelegate(new Animations.CommandRTDelegate.SymbolAction(delegate(Animations.ISymbol S)
			{
				this.HeroPortrait.Flip = true;
				this.HeroPortrait.Action = "stand";
				return true;
			})));
			this.UpdateText();
		}
	}
}
