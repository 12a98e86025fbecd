/*
 * Shows one group-war member in a slot with four states: Empty, Normal, Reanimation and Defence.
 * initMemberData binds a member, fills the labels and subscribes to the member's data changes, so
 * each change reruns updateTime. updateTime compares the member's rmtm and rvtm with server time
 * to pick the state, the enabled flag and the timer text. Setters only change fields and call
 * InvalidateView; OnUpdateView then derives every child's visibility and the button state from
 * _state, _enabled, _locked and _selected. _clear returns the slot to Empty, drops the data
 * subscription and destroys any injected portraits.
 */
using System;
using UnityEngine;
using Common;
using Logic;
using static GameCore;

namespace Gui
{
	[TypeName("war_revenge_member_slot")]
	public class WarRevengeMemberSlotWidget : Widget
	{
		/// <summary>
		/// Empty has no member; Reanimation and Defence show a countdown in _timerLabel and leave
		/// the button disabled.
		/// </summary>
		public enum State {
			Empty,
			Normal,
			Reanimation,
			Defence,
		}
		
		/// <summary>
		/// Raised with this slot as argument whenever the hero button is pressed.
		/// </summary>
		public event System.Action<WarRevengeMemberSlotWidget>	pressed;
		
		/// <summary>
		/// Selection is drawn only when the state is not Empty.
		/// </summary>
		public bool Selected {
			get { return _selected; }
			set { 
				if(_selected != value) {
					_selected = value;
					InvalidateView();
				}
			}
		}
		
		public bool FlipPortrait {
			get { return _flipPortrait; }
			set 
			{
				if(_flipPortrait != value)
				{
					_flipPortrait = value;
					InvalidateView();
				}
			}
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Group/War/WarRevengeMemberSlotWidget" + Hint);
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			// The portrait's tap action is reset to null and its hint action to _showHeroHint;
			// pressed is raised only from _heroBtn.
			_heroPortrait.resetTap(null);
			
			_heroPortrait.resetHint(_showHeroHint);
			
			_heroBtn.pressed += (btn) =>
			{
				if(pressed != null)
					pressed(this);
			};
		}
		
		public override void OnUpdateView()
		{
			base.OnUpdateView();
			
			// The button is enabled only when updateTime has set _enabled and setMaxRevengeDisable
			// has not locked the slot.
			_heroBtn.SetState(_enabled && !_locked ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

			_checkImage.Visible = _state != State.Empty && _selected;
			_checkSelect.Visible = _state != State.Empty && _selected;
			
			// Picks the injected snapshot for the current state; with none injected, the portrait
			// keeps whatever it last showed.
			GeometrySnapshot portrait = _enabled && !_locked ? _heroPortretNormal : _heroPortretDisabled;
			if(portrait != null)
				_heroPortrait.setPortrait(portrait);
			
			_heroPortrait.showPortrait(_state == State.Normal);
			
			_heroPortrait.Visible = _state != State.Empty;
			
			_deadImage.Visible = _state == State.Reanimation;
			_timeImage.Visible = _state == State.Defence;
			_emptyImage.Visible = _state == State.Empty;
			_timerLabel.Visible = _state == State.Reanimation || _state == State.Defence;
			_levelImage.Visible = _state != State.Empty;
		}
		
		/// <summary>
		/// _clear runs first, so a null member leaves an empty slot; with a member, the state
		/// becomes Normal, but _enabled stays false until updateTime runs.
		/// </summary>
		public void initMemberData(GroupWarMemberData member, WarInfoData warInfo, bool externalPortrait, bool isEnemy)
		{
			_clear();
			
			_warInfo = warInfo;
			
			if(_member != null)
			{
				_dataNotifier.removeDataToListen(_member);
			}
			
			_member = member;
			
			_isEnemy = isEnemy;
			
			if (_member != null)
			{
				_state = State.Normal;
				if (!externalPortrait)
				{
					_heroPortrait.setPortraitData(_member);
				}
				_heroPortrait.setLevel(-1);
				_levelLabel.Text = _member.lvl.ToString();
				_heroPortrait.setHeroData(_member);
				// The name is bold for enemies and for the player's own hero.
				_nameLabel.Text = _isEnemy || _member.id == GameData.hero.id? FormattedText.getBold(_member.name) : _member.name;
				
				// Every change notification reruns updateTime through the virtual _updateMember;
				// the handler returns false.
				_dataNotifier.addDataToListen(_member, (evt) => { _updateMember(); return false; }, true);
				
				InvalidateView();
			}
		}

		public void setEmpty()
		{
			_clear();
		}
		
		/// <summary>
		/// Leaves the slot Empty, disabled and unlocked, stops listening to the old member, and
		/// destroys the injected portrait snapshots, which the slot owns.
		/// </summary>
		private void _clear()
		{
			_enabled = false;
			_locked = false;
			
			_state = State.Empty;
			
			_nameLabel.TextId = "WAR_REVENGE_EMPTY_SLOT";
			_levelLabel.Text = "?";
			
			_heroPortrait.clear();
			
			_destroyPortrets();
			
			if(_member != null)
			{
				_dataNotifier.removeDataToListen(_member);
			}
			
			_member = null;
			
			_warInfo = null;
			
			InvalidateView();
		}

		void _destroyPortrets()
		{
			if(_heroPortretNormal != null)
			{
				_heroPortretNormal.Destroy();
				_heroPortretNormal = null;
			}
			
			if(_heroPortretDisabled != null)
			{
				_heroPortretDisabled.Destroy();
				_heroPortretDisabled = null;
			}
		}
		
		protected virtual void _updateMember()
		{
			updateTime();
		}
		
		/// <summary>
		/// rmtm and rvtm are absolute server times, and the remaining time is each minus now.
		/// Example: now 1000, rmtm 5000 and rvtm 3000 give 4000 and 2000, so the state is
		/// Reanimation and the timer shows 4000. Defence alone disables only non-enemy members
		/// other than the player's hero. Once reanimation is pending, the larger timer picks the
		/// state even for enemies.
		/// </summary>
		public void updateTime()
		{
			if(_member == null) return;
			
			long curTime = GameCore.LogicSession.serverTimeL;
			
			long reanimationTime = _member.rmtm - curTime;
			long defenceTime = _member.rvtm - curTime;
			long maxTime	= reanimationTime;
			
			if(reanimationTime > 0 || (defenceTime > 0 && !_isEnemy && GameData.hero.id != _member.id))
			{
				_enabled = false;
				
				if(maxTime < defenceTime)
				{
					maxTime = defenceTime;
					_state = State.Defence;
				}
				else
				{
					_state = State.Reanimation;
				}

				// Seconds are shown only in the final minute, measured in the same unit as
				// Constant.MILISECONDS_IN_A_SECOND.
				bool showSec = maxTime <= 60 * Constant.MILISECONDS_IN_A_SECOND;
				
				if(maxTime > 0)
				{
					_timerLabel.Text = TextHelper.MakeTimeDiff(maxTime, true, showSec, true);
				}
			}
			else
			{
				// Once both timers have expired the slot returns to Normal.
				_state = State.Normal;
				_enabled = true;
			}
			
			InvalidateView();
		}
		
		/// <summary>
		/// Only a member ready for revenge at the current server time can be locked or unlocked;
		/// for others the call changes nothing, so an earlier lock stays until _clear.
		/// </summary>
		public void setMaxRevengeDisable(bool value)
		{
			if(_member == null || !_member.isReadyForRevenge(GameCore.LogicSession.serverTimeL)) return;
			
			_locked = value;
			
			InvalidateView();
		}
		
		/// <summary>
		/// Destroys the snapshots held before taking ownership of the new pair; passing nulls just
		/// drops the old ones.
		/// </summary>
		public void setPortrait(GeometrySnapshot heroPortretNormal, GeometrySnapshot heroPortretDisabled)
		{
			_destroyPortrets();
			
			_heroPortretNormal = heroPortretNormal;
			_heroPortretDisabled = heroPortretDisabled;
			
			InvalidateView();
		}

		public GroupWarMemberData   memberData
		{
			get
			{
				return _member;
			}
		}
		
		public void RemoveDataListeners()
		{
			_dataNotifier.RemoveDataListeners();
		}

		/// <summary>
		/// _clear removes the member's subscription first, then clearAllData empties the notifier.
		/// </summary>
		protected override void _OnDestroy()
		{
			base._OnDestroy();
			_clear();
			_dataNotifier.clearAllData();
		}
		
		[BindWidget("image_select")] 	private ImageWidget	_checkSelect;
		[BindWidget("image_check")] 	private ImageWidget	_checkImage;
		
		[BindWidget("portrait")]		private HeroPortraitWidget _heroPortrait;
		[BindWidget("label_name")]		private TextWidget	_nameLabel;
		[BindWidget("image_dead")]		protected ImageWidget _deadImage;
		[BindWidget("image_time")]		protected ImageWidget _timeImage;
		[BindWidget("image_empty")]		protected ImageWidget _emptyImage;
		[BindWidget("label_timer")]		protected TextWidget _timerLabel;
		[BindWidget("image_level")]		protected ImageWidget _levelImage;
		[BindWidget("label_level")]		protected TextWidget _levelLabel;
		
		[BindWidget("hero_button")] 	private ButtonWidget _heroBtn;
		
		private AbstractDataChangeNotifier _dataNotifier = new AbstractDataChangeNotifier();
		
		private bool				_enabled;
		private bool				_locked;

		protected GroupWarMemberData _member;
		protected WarInfoData _warInfo;
		
		private State _state;
		
		private bool _selected;

		protected bool _flipPortrait = false;
		
		private GeometrySnapshot _heroPortretNormal;
		private GeometrySnapshot _heroPortretDisabled;
		
		protected bool _isEnemy;
		
		/// <summary>
		/// Opens a hint form for the current member at the touch point. It cancels the hero
		/// button's gesture now and again whenever the form starts receiving touches, so that touch
		/// does not also finish as a button press.
		/// </summary>
		private void _showHeroHint(TouchAreaWidget w)
		{
			WarHeroHintForm form = Widget.Spawn<WarHeroHintForm>();
			
			form.Init(_member, _warInfo);
			
			form.SetHintedPos(w.LastTouchPos);
			
			_cancelButtonGesture();
			form.beganRecieveTouches += (HintForm f) => {
				_cancelButtonGesture();
			};
		}
		
		private void _cancelButtonGesture()
		{
			if(_heroBtn != null)
			{
				_heroBtn.CancelGesture();
			}
		}
	}
}
