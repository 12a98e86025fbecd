/*
 * Draws one rating row. The Hint picks a hero or group layout, and each optional widget is
 * null-checked, so one class serves both layouts. A tap on the touch area raises the stack's
 * selection. A long hold on the tooltip area shows a war status hint, and the attack button sends
 * "war.check" with the row's Id as groupId. Init fills the labels and the war state, and OnSelect
 * redraws only the background frame when selection changes.
 */
using UnityEngine;
using System;
using Logic;
using Common;
using static GameCore;
using Logic.ProtocolModels;

namespace Gui
{
	public class RatingItemWidget : ScrollableItemWidget
	{
		[BindWidget("rating_slot_back")]
		private ImageWidget _back = null;
			
		[BindWidget("label_place")]
		private TextWidget _labelPlace = null;
		
		[BindWidget("label_username")]
		private TextWidget _labelUsername = null;

		[BindWidget("label_glory")]
		private TextWidget _labelGlory = null;

		[BindWidget("label_groupname")]
		private TextWidget _labelGroupName = null;
		
		[BindWidget("label_group_groupname")]
		private TextWidget _labelGroupNameGroupTab = null;
		
		[BindWidget("image_icon_class")]
		private ImageWidget _classIcon = null;

		[BindWidget("image_sex")]
		private ImageWidget _sexIcon = null;
		
		[BindWidget("label_level")]
		private TextWidget _labelLevel = null;
		
		[BindWidget("label_size")]
		private TextWidget _labelSize = null;

		[BindWidget("touch_area")]
		private TouchAreaWidget _touchArea = null;

		[BindWidget("war_state")]
		private SwitchWidget _warState = null;


		[BindWidget("btn_attack")]
		private ButtonWidget _btnAttack = null;

		[BindWidget("tooltip_area")]
		private TouchAreaWidget _tooltipAreaWidget = null;
		
		private string _hintText = String.Empty;

		public RatingItemWidget()
		{			
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			// Any other hint applies no prototype, so no bound widgets come from it.
			if (Hint == "hero") {
				ApplyProto("RatingItemHeroWidget");
			} else if (Hint == "group") {
				ApplyProto("RatingItemGroupWidget");
			} else {
				// not supported
			}
		}
		
		protected override void _OnConstructed ()
		{
			base._OnConstructed ();
			
			_touchArea.tapped += _OnTouchArea;

			if( !IsNull(_tooltipAreaWidget) )
			{
				// The tooltip area uses the GUI tooltip delay as its long-tap threshold.
				_tooltipAreaWidget.SetLongTapThreshold( GuiSystem.ToolTipDelayTime );
				_tooltipAreaWidget.tapped += _OnLongHold;
			}

			if( !IsNull(_btnAttack) )
			{
				_btnAttack.pressed += _OnAttackBtn;
			}
		}

		void _OnAttackBtn(ButtonWidget w)
		{
			RatingItemData model = _data as RatingItemData;
			
			if( model != null )
			{
				NetworkClient.SendQuery("war.check", new WarCheckStartRequestProtocolModel(){ groupId = model.Id });
			}
		}
		
		void _OnTouchArea(TouchAreaWidget w)
		{
			raiseSelectedEvent();
		}
		
		public override void Init(ScrollableItemData data, bool fullShow)
		{
			base.Init(data, fullShow);
			
			RatingItemData rData = _data as RatingItemData;
			
			if(rData != null)
			{
				// Frame 2 marks the selected row; otherwise the row keeps its 0 or 1 stripe from
				// ImageFrameId.
				_back.ImageFrame = rData.ImageFrameId;
				
				uint newFrame = _back.ImageFrame;
				
				_back.ImageFrame = _data.isSelected() ? 2 : newFrame;	

				if( ! IsNull(_labelPlace) )
					_labelPlace.Text = rData.Rate.ToString();
				
				if( ! IsNull(_labelGroupNameGroupTab) )
				{
					// This label shows Username linked with the row Id, or the literal "null" when
					// the name is empty.
					_labelGroupNameGroupTab.Text = String.IsNullOrEmpty(rData.Username) ? "null" : Strings.BuildGroupLink( rData.Username, rData.Id );
				}

				if( ! IsNull(_labelGroupName) )
				{
					if( !string.IsNullOrEmpty( rData.Groupname ) )
					{
						string name = Strings.BuildGroupLink( rData.Groupname, rData.GroupId );
						
						// The group link is truncated to fit the label width.
						TextHelper.truncateTextToWidth( name, (int)_labelGroupName.Width, _labelGroupName);
					}
					else
					{
						_labelGroupName.Text = "-";
					}
				}

				if( ! IsNull(_labelUsername) )
				{
					_labelUsername.Text = String.IsNullOrEmpty(rData.Username) ? "null" : Strings.BuildHeroLink( rData.Username, rData.Id, rData.ClassId );
				}
				
				if( ! IsNull(_labelLevel) )
				{
					_labelLevel.Text = rData.Level.ToString();
				}
				
				if( ! IsNull(_labelSize) )
				{
					_labelSize.Text = rData.Size.ToString();
				}
				
				if( ! IsNull(_labelGlory) )
				{
					_labelGlory.Text = rData.Fame.ToString();
				}
				
				if( ! IsNull(_classIcon) )
				{
					// Only these four styles set a frame; other class ids leave the frame as it
					// was.
					switch( (HeroStyle)rData.ClassId )
					{
						case HeroStyle.Rock:
							_classIcon.ImageFrame = 1;
							break;
	
						case HeroStyle.Urban:
							_classIcon.ImageFrame = 2;
							break;
	
						case HeroStyle.Club:
							_classIcon.ImageFrame = 3;
							break;
	
						case HeroStyle.Karaoke:
							_classIcon.ImageFrame = 0;
							break;
					
					}
				}
				
				if( ! IsNull(_sexIcon) )
				{
					// The sex value is used directly as the frame index.
					_sexIcon.ImageFrame = (uint)rData.Sex;
				}

				if( !IsNull(_warState) )
				{
					_setWarState( rData );
				}
			}
		}
		
		void _OnLongHold(TouchAreaWidget w)
		{
			if ( ! String.IsNullOrEmpty(_hintText) )
			{
				CommonHintForm hint;
				
				// When the attack button is showing, the hint is anchored to it; otherwise it
				// appears at the last touch point.
				if ( ! IsNull(_warState) && _warState.ActiveTag == "attack" )
				{
					hint = HintHelper.createHintForm( w, _btnAttack);
				}
				else
				{
					hint = Widget.Spawn<CommonHintForm>();
					hint.SetHintedPos( w.LastTouchPos );
				}
				
				hint.addText( _hintText, Graphics.HorzAlign.Center);
			}
		}
		
		/// <summary>
		/// Clears the hint, then picks a war state tag and hint key from WarStatus; unknown
		/// statuses give "empty" and no hint. The time text comes from WarStatusTime times 1000
		/// minus serverTimeL. Status 1 shows the attack button only if the hero is in a group, the
		/// row is another group with Size at least 5, and the hero's group can start a war or the
		/// hero is its leader.
		/// </summary>
		void _setWarState( RatingItemData localData )
		{
			string warState = "empty";
			
			string warText = String.Empty;
			
			_hintText = String.Empty; 
			
			string statusTimes = TextHelper.MakeTimeDiff( ((long)localData.WarStatusTime*1000) - GameCore.LogicSession.serverTimeL );
			
			bool needToShowAttackBtn = (GameData.hero.grId > 0) && (GameData.hero.grId != localData.Id) && (localData.Size >= 5) && (GameData.heroGroup.canStartWar(GameCore.LogicSession.serverTimeL) || GameData.heroGroup.isLeader());
			
			switch( localData.WarStatus )
			{
				case 1:
					
					if( needToShowAttackBtn )
					{
						warState = "attack";
						
						warText = "WAR_RATING_START_WAR_BUTTON_HINT";
					}
					
				break;
				
				case 2:
					
					warState = "fight";
					
					warText = "WAR_RATING_STATUS_3";
					
				break;
				
				case 3:
					
					warState = "war";
					
					warText = "WAR_RATING_STATUS_WAR";
					
				break;
			
				case 4:
					
					warState = "time";
					
					warText = "WAR_RATING_STATUS_4";
					
				break;
			
				case -1:
					
					warState = "shield";
					
					warText = "WAR_RATING_STATUS_IMMUNITY";
					
				break;
			
				case 7:
					
					warState = "freez";
					
					warText = "WAR_RATING_STATUS_FROZEN";
					
				break;
			}
			
			_warState.Switch( warState );
			
			if( !string.IsNullOrEmpty( warText ) )
			{
				_hintText = TextManager.Singleton.ParseAndFormat( warText, statusTimes );
			}
		}
		
		public override void OnSelect()
		{
			if(_data != null)
			{
				RatingItemData rData = _data as RatingItemData;
				
				// Uses the same frame rule as Init.
				_back.ImageFrame = _data.isSelected() ? 2 : rData.ImageFrameId;				
			}
		}
	}
}
