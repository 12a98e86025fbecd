/*
 * Left-panel button for the hero group's war. It is visible only when the group has war info with
 * status 2 or 3. On press, status 3 opens the war form and status 2 opens the group form with the
 * rating form's war-search flag set. While the status is 2, the labels show the local clock time
 * of the war start and a countdown text; otherwise both are cleared.
 */
using UnityEngine;
using System;
using Common;
using Logic;
using Logic.ProtocolModels;
using static Config;
using static Log;

namespace Gui.Hud {
  [TypeName("WarButton")]
	class WarButtonWidget : LeftPartBonusButton
	{
		public WarButtonWidget() {
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("Hud/WarButtonWidget");
		}

		protected override void _HandleActionButtonPress(ButtonWidget actionButton) {
			base._HandleActionButtonPress(actionButton);
			if (Logic.GameData.heroGroup.warInfo != null) {
				if (Logic.GameData.heroGroup.warInfo.status == 3) {
					WarForm.show(Logic.GameData.heroGroup.warInfo.id);
				}

				if (Logic.GameData.heroGroup.warInfo.status == 2) {
					// The war-search flag is set before the group form is spawned.
					RatingForm.isWarFind = true;
					GroupForm.Spawn (Logic.GameData.heroGroup.id);
				}
			}
		}

		[BindWidget("label_time")]
		private TextWidget _labelTime = null;

		protected override void _HandleHintAreaHold(TouchAreaWidget hintArea) {
			base._HandleHintAreaHold(hintArea);
			_ShowHint(hintArea);
		}

		protected override void _ShowHint(TouchAreaWidget hintArea) {
			base._ShowHint(hintArea);

			// The hint appears only for the player's own hero, is capped at 500 wide, and picks
			// its text from the same status values the press handler checks.
			if (_IsSelfHero()) {
				CommonHintForm hint = HintHelper.createHintForm(hintArea, _actionButton);
				hint.SetWidthLimit (500);
				if (Logic.GameData.heroGroup.warInfo.status == 3) {
					hint.addText (TextManager.Singleton.GetText("STUDIO_WAR_HINT"), Graphics.HorzAlign.Center, Color.black);
				} else if (Logic.GameData.heroGroup.warInfo.status == 2) {
					hint.addText(TextManager.Singleton.GetText("STUDIO_WAR_PREPARE_HINT"), Graphics.HorzAlign.Center, Color.black);
				}
			}
		}

		protected override bool _visibilityCheck() {
			return (Logic.GameData.heroGroup.warInfo != null) && (Logic.GameData.heroGroup.warInfo.status == 3 || Logic.GameData.heroGroup.warInfo.status == 2);
		}
		
		protected override void _UpdateText() {
			if (!Visible)
				return;

			// LEFT EDGE PART
			if (Logic.GameData.heroGroup != null && Logic.GameData.heroGroup.warInfo != null && Logic.GameData.heroGroup.warInfo.status == 2) {
				// wtm is scaled by 1000, and that one value is used both for the countdown delta
				// against serverTimeU and for the local start time.
				double targetUnixTime = Logic.GameData.heroGroup.wtm * 1000.0;
				double deltaSeconds = targetUnixTime - GameCore.LogicSession.serverTimeU;
				string time = _createTimeTextForLeftPanel(deltaSeconds);
				DateTime warTime = LogicSession.UnixTimeToDateTime (targetUnixTime).ToLocalTime();
				_valueLabel.Text = TextHelper.MakeTime(warTime.Hour, warTime.Minute);
				_labelTime.Text = TextManager.Singleton.ParseAndFormat("STUDIO_WAR_BTN_ACROSS", time);
			} else {
				// Any other state clears both labels, so no stale countdown stays on screen.
				_valueLabel.Text = String.Empty;
				_labelTime.Text = String.Empty;
			}
		}
	} // WarButtonWidget class
}
