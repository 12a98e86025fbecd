/*
 * Shows one club as a slot with four visual states: "normal", "disabled", "disabled_promo" and
 * "active". update chooses the state from the hero's current club, the club's unlimited and promo
 * flags and its cooldown. Init stores the club and formats its name, price and bonuses, and
 * setCooldown stores the cooldown. update runs from both and on every server tick; it switches
 * state, fills that state's labels and enables or hides the buttons. The buttons check the hero's
 * currencies locally before sending gclub.unlock, gclub.start or gclub.reward, and an animated
 * effect placed in the slot's grandparent is shown only while the club is active.
 */
using System;
using Common;
using static GameCore;
using GameUtils;
using Logic;
using Logic.Group;
using UnityEngine;

namespace Gui
{    
	public sealed class GroupClubSlotWidget : Widget
	{
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("GroupClubSlotWidget");
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			// _bonuses maps indices 0 to 2 onto the three bound bonus widgets for Init's loop.
			_bonuses.Clear();
			_bonuses[0] = _bonus1;
			_bonuses[1] = _bonus2;
			_bonuses[2] = _bonus3;
						
			_btnAction.pressed += _onAction;
			_btnUnlockCoins.pressed += _onUnlockCoins;
			_btnUnlockReals.pressed += _onUnlockReals;
			_btnReward.pressed += _onReward;
			
			_btnInfo.pressed += _btnInfo_pressed;
		
			// The effect is spawned without a parent. update attaches it to the slot's grandparent
			// on the first state change, and the Position and Rect setters keep it offset from the
			// slot.
			_slotEffect = Widget.Spawn<AnimationWidget>(widget =>
			                               {
										   widget.UseClip = true;
										   widget.CurRenderMode = "screen_realtime";
									   	   widget.Animation = "gui_clubs_slot_anim";
									   });
			
			_slotEffect.Size = new Geom2d.Size(630f, 1440f);
            _slotEffect.ViewRect = _slotEffect.AnimObject.GetChildBBox(string.Empty); // для рендера вне атласа
		}
		
		protected override void _OnDestroy()
		{
			// The slot destroys the effect only if it was never attached; once attached, it is
			// left to the widget it was attached to.
			if (_slotEffect.Parent == null)
				_slotEffect.Destroy();				
			base._OnDestroy();
		}
		
		public AnimationWidget GetSlotEffect()
		{
			return _slotEffect;
		}
				
		private void _btnInfo_pressed(Gui.ButtonWidget button) 
		{
			if (_club != null)
			{
				CommonHintForm hint = Widget.Spawn<CommonHintForm>();
                hint.SetWidthLimit(800);
                hint.SetHintedPos(button.LocalToScreen(Geom2d.Vector.Zero));
                // The hint text tag is built from the club's short name; for example, shortName
                // "abc" gives GROUP_CLUB_DESCR_ABC.
                hint.addText(TextManager.Singleton.ParseAndFormat("GROUP_CLUB_DESCR_" + _club.shortName.ToUpper()), Graphics.HorzAlign.Left);
			}
		}
		
		private void _onUnlockCoins(Gui.ButtonWidget button)
		{
			// Unlocking works only in the "disabled" state, so a club in "disabled_promo" cannot
			// be unlocked here. The war coin balance is checked before the request, which carries
			// useReals false.
			if (_club != null && _state == "disabled")
            {
            	if (GameData.hero.wcoins < _club.unlockMoney)
            	{
            		_showUnsufficienRingstonesWarning();
            		return;
            	}
            	
                Logic.ProtocolModels.GroupClubUnlockRequestProtocolModel _unlock = new Logic.ProtocolModels.GroupClubUnlockRequestProtocolModel();
                _unlock.clubId = _club.id;
                _unlock.useReals = false;
                NetworkClient.SendQuery("gclub.unlock", _unlock);
            }
		}		
		
		private static void _showUnsufficienRingstonesWarning()
		{
            string str = TextManager.Singleton.GetText(Strings.GetErrorTag(eErrors.GROUP_CLUB_NOT_ENOUGH_WAR_COINS));
            // The hint's own <br> breaks become spaces, so it follows the error text as one block
            // after the <br=20> break.
            str += "<br=20>" + TextManager.Singleton.GetText("HINT_WCOINS_DESC").Replace("<br>"," ");
            MessageForm.Warning().setMessagePlainText(str);
		}
		
		private void _onUnlockReals(ButtonWidget button)
		{
			// Same flow as _onUnlockCoins but paid in reals; a shortfall opens the buy reals
			// message instead of a plain warning.
			if (_club != null && _state == "disabled")
            {
            	if (GameData.hero.reals < _club.unlockReals)
            	{
            		MessageForm.BuyReals(Strings.GetErrorTag(eErrors.GROUP_CLUB_NOT_ENOUGH_REALS));
            		return;
            	}
            	
                Logic.ProtocolModels.GroupClubUnlockRequestProtocolModel _unlock = new Logic.ProtocolModels.GroupClubUnlockRequestProtocolModel();
                _unlock.clubId = _club.id;
                _unlock.useReals = true;
                NetworkClient.SendQuery("gclub.unlock", _unlock);
            }
		}
		
		public void Init(GroupClubProto club)
		{
			_club = club;
			
			if (_club != null)
			{
				if (_switchBg != null)
				{
					_switchBg.Switch(_club.shortName);
				}				
				
				_nameId = _club.name;					
				
				// Example: actionPrice 50 and actionTime 3600 give "50" plus the small war point
				// icon and 60 as the format arguments. An actionPrice of 0 leaves the price part
				// empty.
				string actionPrice = club.actionPrice > 0 ? club.actionPrice + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, GameRender.IconSize.SMALL) : string.Empty;
			
				// Custom price icons appear only if setCooldown ran before Init, which is why the
				// form sets the cooldown first on a new promo slot.
				if (_cooldown != null && _cooldown.hasCustomPrice())
				{
					actionPrice += " " + ClubCooldown.buildClubCooldownIcons(_cooldown, GameRender.IconSize.SMALL, " ");
				}
				
				_price = TextManager.Singleton.ParseAndFormat("GROUP_CLUB_SLOT_ACTION_PRICE", actionPrice, club.actionTime / 60);
				
				// b counts bonuses already shown, so accepted bonuses fill the bonus widgets from
				// the first one onward. Meanwhile i + 1 is the bonus number used in the text tag,
				// and a bonus id of 0 is skipped.
				int b = 0;
				for (int i = 0; i < _club.bonuses.Count; i++)
				{
					if (_bonuses[i] != null && club.bonuses[i] != 0 && _initBonus(_bonuses[b], club.bonuses[i], club.bonusChances[i],i + 1))
					{
						b++;
					}
				}
			}

			// Init ends with update and the button texts, so a fresh slot shows its state at once.
			update(GameCore.LogicSession.serverTimeL);
			
			_initButtonsTexts();
		}
                               
		private bool _initBonus(GroupClubBonusWidget bonus, int protoId,int chance, int bonusNum)
		{
			// Returns false and leaves the widget untouched for a missing widget, for proto id
			// 418, or for an item proto GameData does not return.
			if (bonus == null)
				return false;
			
			if (protoId == 418)
				return false;
				
			ItemProto proto = GameData.getItemProto(protoId);
			if (proto == null)
				return false;
			// Example: shortName "abc" and bonusNum 2 give GROUP_CLUB_BONUS_ITEM_TEXT_ABC_2,
			// formatted with the chance.
			string tag = "GROUP_CLUB_BONUS_ITEM_TEXT_" +  _club.shortName.ToUpper() + "_" + bonusNum;
			bonus.init(proto, TextManager.Singleton.ParseAndFormat(tag, chance));
			bonus.Visible = true;
			return true;
		}
		
		public void setCooldown(ClubCooldown cooldown, bool needUpdate)
		{
			// needUpdate false defers the refresh to a following Init, which calls update itself.
			_cooldown = cooldown;	
			if (needUpdate)
				update(GameCore.LogicSession.serverTimeL);
		}
		
		#region POSITIONING 
		public override Geom2d.Vector Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                // The effect sits in the slot's grandparent, so the parent's position is added to
                // reach its coordinates, plus a fixed (-50, -200) offset.
                _slotEffect.Position = Position + Parent.Position + new Geom2d.Vector(-50, -200);
            }
        }
		
		[Gui.BindAttribute("rect")]
        public override Geom2d.Rect Rect
        {
            get
            {
                return base.Rect;
            }
            set
            {
                base.Rect = value;
                // The null check lets Rect be set while the effect does not exist yet.
                if (_slotEffect != null)
                {
                    _slotEffect.Position = Position + new Geom2d.Vector(-50, -200);
                }
            }
        }
		#endregion
		
		/// <summary>
		/// Server time stm is in milliseconds; hero.clubtm and cooldown tm are seconds, hence the
		/// *1000, taken in long (a Unix time in ms overflows an int).
		/// </summary>
		public void update(long stm)
		{
			if (_club != null)
			{
				HeroData hero = GameData.hero;
				
				long activeTime = 0;
				
				string state = _state;
				// The hero's own club is always "active". Any other club is "normal" when
				// unlimited or when its cooldown reports it unlocked; otherwise it is
				// "disabled_promo" for promo clubs and "disabled" for the rest.
				if (hero.clubId == _club.id)
				{
					state = "active";
					activeTime = (long)hero.clubtm * 1000;
				} else
				{
					bool unlocked = _club.unlimited || (_cooldown != null && _cooldown.isUnlocked(stm, _club.promo));
					state = unlocked ? "normal" : _club.promo ? "disabled_promo" : "disabled";
				}
				
				// _state starts empty, so the first update always applies a state. After that,
				// visuals switch and the animation restarts only on a real change.
				if (state != _state)
				{
					
					// The effect is attached once, to the grandparent, and only when both parent
					// levels exist.
					if (_slotEffect.Parent == null && Parent != null && Parent.Parent != null)
					{
						_slotEffect.AttachTo(Parent.Parent);
					}
					
					if (state == "active")
					{
						_slotEffect.Visible = true;
						_slotEffect.ResetAnimation();
					}
					else
					{
						_slotEffect.Visible = false;
					}
						
					_state = state;
                    _switchState.Switch(_state);
				}
				
				// Labels are refreshed on every call, not only on a state change, because Init can
				// change the name and price.
				switch (_state)
				{
					case "normal":
						_lblNormalName.TextId = _nameId;
						_lblNormalPrice.Text = _price;
						break;
					case "disabled":
						_lblDisabledName.TextId = _nameId;
						_lblDisabledPrice.Text = _price;
						break;
					case "active":
						_lblActiveName.TextId = _nameId;
						_lblActivePrice.Text = _price;
						break;
					case "disabled_promo":
						_lblDisabledPromoName.TextId = _nameId;
						_lblDisabledPromoPrice.Text = _price;
						break;
				}
				
				// Example: stm 1,000,000 and clubtm 1,600 give 1,600,000 - 1,000,000 = 600,000 ms
				// left. Both values clamp at 0 once the time has passed, and with no cooldown the
				// unlock wait is 0.
				long activeSecLeft = Math.Max(activeTime - stm, 0);
				long unlockSecLeft = _cooldown != null ? Math.Max(((long)_cooldown.tm * 1000) - stm, 0) : 0;
				
				// A slot is locked when it is not the hero's club and either checkClub reports the
				// hero's club in cooldown or this promo club still has unlock time left. finished
				// means the hero's club in this slot has run out of time.
				bool locked = (GameData.clubCooldowns.checkClub(hero.clubId) || (_club.promo && unlockSecLeft > 0)) && hero.clubId != _club.id;
				bool finished = hero.clubId == _club.id && activeSecLeft <= 0;

                _updateInfoText(_state, activeSecLeft, unlockSecLeft);
				_updateButtons(locked, finished);
			}
		}
		
		/// <summary>
		/// Returns 0 before Init or for a null club.
		/// </summary>
		public int clubId()
		{
			return _club != null ? _club.id : 0;
		}
		
		private void _initButtonsTexts()
		{
			// The button uses the big cooldown icons, while Init's price text uses the small ones.
			string actionBtnText = FormattedText.getBold(TextManager.Singleton.ParseAndFormat("GROUP_CLUB_SLOT_ACTION_TEXT", _club.actionPrice > 0 ? _club.actionPrice + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT) : string.Empty));
			
			if (_cooldown != null && _cooldown.hasCustomPrice())
			{
				actionBtnText += " " + ClubCooldown.buildClubCooldownIcons(_cooldown, GameRender.IconSize.BIG, " ");
			}			
			
			_btnAction.Text = actionBtnText;
			_btnUnlockCoins.Text = FormattedText.getBold(_club.unlockMoney.ToString()) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT);
			_btnUnlockReals.Text = FormattedText.getBold(_club.unlockReals.ToString()) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY);
		}

		private void _updateInfoText(string state, long activeTime, long unlockTime)
		{
			// Both thresholds are in ms: the seconds part shows under one day (86,400,000) and the
			// finer part under five minutes (300,000).
			bool showSec = unlockTime < 86400000;
			bool showMSec = unlockTime < 300000;
			string unlockTimeTxt = TextHelper.MakeTimeDiff(Utils.truncateTime(unlockTime), showSec, showMSec);
			switch (_state)
			{
			case "normal":
				// A promo club with a cooldown uses the UNLIMIT text with the remaining time;
				// other clubs pick UNLIMIT or TIME from the unlimited flag.
				if (_club.promo && _cooldown != null)
				{
					_lblNormalInfo.Text = TextManager.Singleton.ParseAndFormat("GROUP_CLUB_SLOT_UNLOCKED_UNLIMIT", unlockTimeTxt);							
				}
				else
				{
					_lblNormalInfo.Text = TextManager.Singleton.ParseAndFormat("GROUP_CLUB_SLOT_UNLOCKED_" + (_club.unlimited ? "UNLIMIT" : "TIME"), unlockTimeTxt);			
				}
				break;
			case "disabled":
				// Integer division by 86400, so 172800 shows as 2 and 100000 as 1.
				_lblDisabledInfo.Text = TextManager.Singleton.ParseAndFormat("GROUP_CLUB_SLOT_UNLOCK", _club.unlockTime / 86400);
					break;
				case "active":
					// At zero time left the finish text is shown and the timer label is cleared.
					_lblActiveInfo.Text = TextManager.Singleton.GetText("GROUP_CLUB_SLOT_" + (activeTime > 0 ? "ACTIVE_TEXT" : "FINISH_TEXT"));
					_lblActiveTime.Text = activeTime > 0 ? TextHelper.MakeTimeDiff(Utils.truncateTime(activeTime)) : string.Empty;
					break;
				case "disabled_promo":
					// The remaining time goes on its own line, with its font size changed by 4.
					_lblDisabledPromoInfo.Text = TextManager.Singleton.ParseAndFormat("GROUP_CLUB_SLOT_PROMO_COOLDOWN", "<br>" + FormattedText.changeFontSize(unlockTimeTxt, 4));
					break;
			}
		}
		
		private void _updateButtons(bool locked, bool finished)
		{
			// Locked disables both buttons, and the reward button is visible only when finished,
			// so only the hero's own club can show it.
			_btnAction.SetState(locked ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);
			_btnReward.SetState(locked ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);
			_btnReward.Visible = finished;
		}

        private void _onAction(ButtonWidget button)
		{
			HeroData hero = GameData.hero;
			// Starting requires the "normal" state and no cooldown on the hero's current club; the
			// war coin price is checked first.
			if (_club != null && _state == "normal" && !GameData.clubCooldowns.checkClub(hero.clubId))
            {
				if (hero.wcoins < _club.actionPrice)
				{
            		_showUnsufficienRingstonesWarning();
					return;
				}
				
				// For a promo club with a custom price, each non-zero requirement is checked in
				// turn: stars, money, reals, then ads1 to ads3. The first shortfall shows its
				// message and nothing is sent.
				if (_club.promo && _cooldown != null && _cooldown.hasCustomPrice())
				{
					if (_cooldown.stars != 0 && hero.stars < _cooldown.stars)
					{		
						MessageForm.BuyStars(Strings.GetErrorTag(eErrors.NOT_ENOUGH_STARS));
						return;
					}
				
					if (_cooldown.money != 0 && hero.money < _cooldown.money)
					{		
						MessageForm.Warning(Strings.GetErrorTag(eErrors.NOT_ENOUGH_MONEY));
						return;
					}
				
					if (_cooldown.reals != 0 && hero.reals < _cooldown.reals)
					{		
						MessageForm.BuyReals(Strings.GetErrorTag(eErrors.NOT_ENOUGH_REALS));
						return;
					}
				
					if (_cooldown.ads1 != 0 && hero.ads1 < _cooldown.ads1)
					{		
						MessageForm.Warning(Strings.GetErrorTag(eErrors.NOT_ENOUGH_ADSCORES1));
						return;
					}
				
					if (_cooldown.ads2 != 0 && hero.ads2 < _cooldown.ads2)
					{		
						MessageForm.Warning(Strings.GetErrorTag(eErrors.NOT_ENOUGH_ADSCORES2));
						return;
					}
				
					if (_cooldown.ads3 != 0 && hero.ads3 < _cooldown.ads3)
					{		
						MessageForm.Warning(Strings.GetErrorTag(eErrors.NOT_ENOUGH_ADSCORES3));
						return;
					}
				}
				
                Logic.ProtocolModels.GroupClubStartRequestProtocolModel _start = new Logic.ProtocolModels.GroupClubStartRequestProtocolModel();
                _start.clubId = _club.id;
                NetworkClient.SendQuery("gclub.start", _start);
				
				// The premium notification is cleared as soon as the start request goes out for a
				// promo cooldown.
				if (_cooldown != null && _cooldown.proto().promo)
					GameData.notificationData.clearNotification("group_clubs_premium");
            }			
		}
        
        private void _onReward(ButtonWidget button)
        {
			// A reward can be claimed only from the active slot of the hero's own club, and the
			// group_clubs notification is cleared right away.
			if (_club != null && _state == "active" && GameData.hero.clubId == _club.id)
            {
				NetworkClient.SendQuery("gclub.reward");
				GameData.notificationData.clearNotification("group_clubs");
            }			
		}
		
		private System.Collections.Generic.Dictionary<int, GroupClubBonusWidget> _bonuses = new System.Collections.Generic.Dictionary<int, GroupClubBonusWidget>();
		               
        [Gui.BindWidget("switch_bg")]
        private Gui.SwitchWidget _switchBg;
        
		[Gui.BindWidget("switch_state")]
        private Gui.SwitchWidget _switchState;
		        
        [Gui.BindWidget("normal_label_name")]
        private Gui.TextWidget _lblNormalName;
        
        [Gui.BindWidget("normal_label_price")]
        private Gui.TextWidget _lblNormalPrice;
        
        [Gui.BindWidget("active_label_price")]
        private Gui.TextWidget _lblActivePrice;        
        
        [Gui.BindWidget("normal_label_info")]
        private Gui.TextWidget _lblNormalInfo;
        
        [Gui.BindWidget("disabled_label_name")]
        private Gui.TextWidget _lblDisabledName;
        
        [Gui.BindWidget("disabled_label_price")]
        private Gui.TextWidget _lblDisabledPrice;
        
        [Gui.BindWidget("disabled_label_info")]
        private Gui.TextWidget _lblDisabledInfo;
        
        [Gui.BindWidget("active_label_name")]
        private Gui.TextWidget _lblActiveName;

        [Gui.BindWidget("active_label_info")]
        private Gui.TextWidget _lblActiveInfo;
        
        [Gui.BindWidget("active_label_time")]
        private Gui.TextWidget _lblActiveTime;
        
        [Gui.BindWidget("disabled_promo_label_info")]
        private Gui.TextWidget _lblDisabledPromoInfo;
        
        [Gui.BindWidget("disabled_promo_name")]
        private Gui.TextWidget _lblDisabledPromoName;
        
        [Gui.BindWidget("disabled_promo_price")]
        private Gui.TextWidget _lblDisabledPromoPrice;        
        
        [Gui.BindWidget("button_go")]
        private Gui.ButtonWidget _btnAction;
        
        [Gui.BindWidget("button_unlock1")]
        private Gui.ButtonWidget _btnUnlockCoins;
        
        [Gui.BindWidget("button_unlock2")]
        private Gui.ButtonWidget _btnUnlockReals;
        
        [Gui.BindWidget("button_reward")]
        private Gui.ButtonWidget _btnReward;
        
        [Gui.BindWidget("bonus1")]
        private Gui.GroupClubBonusWidget _bonus1;

        [Gui.BindWidget("bonus2")]
        private Gui.GroupClubBonusWidget _bonus2;

        [Gui.BindWidget("bonus3")]
        private Gui.GroupClubBonusWidget _bonus3;
        
        [Gui.BindWidget("button_info")]
        private Gui.ButtonWidget _btnInfo;
        
        private string _state = string.Empty;
        /// <summary>
        /// _nameId is a text id and _price an already formatted string. Both are set in Init and
        /// copied into the current state's labels by update.
        /// </summary>
        private string _nameId = string.Empty;
        private string _price = string.Empty;

        private AnimationWidget _slotEffect;
		        
		private GroupClubProto _club;
		private ClubCooldown _cooldown;
	}
}
