/*
 * Dialog for choosing a group's daily war-immunity window as a start hour and a length in hours.
 * On construction it loads the hero group's current window, turns it into start and duration, and
 * points both wheels at those indexes. Each wheel change updates one of the two values, then
 * _updateTime clamps them and recomputes the end hour and the label. OK sends the start hour, end
 * hour and local UTC offset to the server and closes the form.
 */
using Common;
using Logic;
using Logic.Group;
using Logic.ProtocolModels;
using static GameCore;
using System;

namespace Gui
{
	public sealed class WarImmunityForm : DialogForm, WheelPickerController
	{
		/// <summary>
		/// Longest window in hours; _updateTime clamps the duration to 1..MAX_DURATION.
		/// </summary>
		private const Int32 MAX_DURATION = 8;
        /// <summary>
        /// Ruby cost of a change when the free change is not yet available.
        /// </summary>
        private const Int32 IMMUNITY_PRICE = 99;

        [BindWidget("button_close")]
		private ButtonWidget _btnClose;
		[BindWidget("button_ok")]
		private ButtonWidget _btnOk;
		[BindWidget("label_time")]
		private TextWidget _lblTime;
		[BindWidget("start_select")]
		private WheelPickerWidget _wheelStart;
		[BindWidget("duration_select")]
		private WheelPickerWidget _wheelDuration;

		private Int32 _startTime;
		private Int32 _endTime;
		private Int32 _durationTime;
        /// <summary>
        /// True when server time is past the group's wimmfree time. It picks the OK button text and
        /// whether _onOk checks the ruby balance.
        /// </summary>
        private Boolean _isFree;

		public WarImmunityForm() {}

		void WheelPickerController.HandleIndexChange(WheelPickerWidget wheelPicker, Int32 index) {
			if (wheelPicker == _wheelStart) {
				_startTime = index;
			} else if (wheelPicker == _wheelDuration) {
				_durationTime = index;
			}
			_updateTime();
		}

		/// <summary>
		/// Both wheels label an index as a whole hour, so index 7 reads "7:00".
		/// </summary>
		String WheelPickerController.MakeIndexLabel(WheelPickerWidget wheelPicker, Int32 index) {
			if (wheelPicker == _wheelStart) {
				return index + ":00";
			} else if (wheelPicker == _wheelDuration) {
				return index + ":00";
			}
			return index.ToString();
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("Group/WarImmunityForm");
		}

		protected override void _OnConstructed() {
			base._OnConstructed();

			_btnClose.pressed 	+= _onClose;
			_btnOk.pressed		+= _onOk;

			if (_wheelStart != null) {
				_wheelStart.SetController(this);
			}
			if (_wheelDuration != null) {
				_wheelDuration.SetController(this);
			}

			GroupData hero = GameData.heroGroup;
			if (hero != null) {
				_startTime 		= hero.warImmunityStart;
				_endTime		= hero.warImmunityEnd;
				// A window that wraps past midnight is unwrapped first. For example, start 22 and
				// end 3 becomes end 27, so the duration is 5.
				if (_endTime < _startTime) {
					_endTime += 24; 
				}
				_durationTime 	= (_endTime - _startTime) % 24; 
				
				_updateTime();

                _isFree = global::GameCore.LogicSession.serverTimeL > hero.wimmfree;
                _btnOk.Text = _isFree ? TextManager.Singleton.GetText("WAR_IMMUNITY_SET_FREE") : TextManager.Singleton.ParseAndFormat("WAR_IMMUNITY_SET_FOR_REAL", IMMUNITY_PRICE + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY));
                // OK is enabled only once server time has passed wimmnext.
                _btnOk.SetState(global::GameCore.LogicSession.serverTimeL > hero.wimmnext ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

				_wheelStart.JumpToIndex(_startTime);
				_wheelDuration.JumpToIndex(_durationTime);
			}
		}

		/// <summary>
		/// Start hour wraps: -1 becomes 23 and 24 becomes 0. Duration is clamped to 1..8, so an
		/// equal stored start and end becomes a 1-hour window. The end wraps past midnight: start
		/// 20 plus 6 hours gives end 2.
		/// </summary>
		private void _updateTime() {
			if (_startTime < 0) {
				_startTime = 23; 
			} 
			if (_startTime > 23) {
				_startTime = 0; 
			}

			if (_durationTime < 1) {
				_durationTime = 1;
			}
			if (_durationTime > MAX_DURATION) {
				_durationTime = MAX_DURATION;
			}

			_endTime = (_startTime + _durationTime) % 24; 

			_updateTimeLabels();
		}

		private void _updateTimeLabels() {
			String startTimeText    = TextHelper.MakeTime(_startTime, 0, 0);
			String endTimeText      = TextHelper.MakeTime(_endTime, 0, 0);

			_lblTime.Text = TextManager.Singleton.ParseAndFormat("WAR_IMMUNITY_TIME", startTimeText, endTimeText);
		}

		private void _onOk(ButtonWidget button) {
            // Without enough rubies for a paid change, the click does nothing and the form stays
            // open.
            if (!_isFree && IMMUNITY_PRICE > GameData.hero.reals) {
                return;
            }

			// Only the whole-hour part of the local offset is sent. An offset of +5:30 is sent as
			// 5.
			Int32 timeZone				 	= TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;

			WarImmunityRequestProtocolModel model 	= new WarImmunityRequestProtocolModel();
			model.startHour							= _startTime;
			model.endHour 							= _endTime;
			model.timeZone							= timeZone;

			NetworkClient.SendQuery("war.immunity", model, true, 15);
			Destroy();
		}
		
		private void _onClose(ButtonWidget button) {
			Destroy();
		}


		public static WarImmunityForm Spawn() {
			return Widget.Spawn<WarImmunityForm>();
		}
	}
}
