/*
 * Base for a map quest marker that spawns an icon child for its quest and shows a hint form with
 * the quest's details. SetQuest invalidates data, and OnUpdateData rebuilds the icon: a task icon
 * for quests with an avatar id, otherwise the subclass's _SpawnQuestIcon. Tapping the icon's touch
 * area shows the hint for quests not yet inited. A pending quest's hint also registers
 * _UpdateTimer on the form's timer, so the remaining time keeps refreshing.
 */
using Animations;
using Common;
using Logic;
using System;
using UnityEngine;

namespace Gui.Map {
	public abstract class QuestWidget : AnchorWidget {
		protected QuestBase _questData;
		private CommonHintForm _tooltipTimerForm;
		private TextWidget _tooltipTimerText;

		/// <summary>
		/// Rewrites the hint's timer line with the time from server time to the quest's tm, which
		/// is multiplied by 1000 before UnixTimeToDateTime. It does nothing once the quest is no
		/// longer pending.
		/// </summary>
		private void _UpdateTimer(DateTime time) {
			if(!_IsPendingQuest())
				return;
			var tsPending = Logic.LogicSession.UnixTimeToDateTime(_questData.tm * 1000d) - GameCore.LogicSession.serverTime;
			if(_tooltipTimerForm != null && _tooltipTimerText != null) {
				string strPending = TextHelper.MakeTimeDiff(tsPending, true, true);
				_tooltipTimerForm.setText(_tooltipTimerText, TextManager.Singleton.ParseAndFormat("BATTLE_QUEST_NEXT_HINT", FormattedText.getColored(strPending, 0x800000)), Graphics.HorzAlign.center, Color.black, 12, false);
			}
		}
		protected abstract QuestIconWidget _SpawnQuestIcon();
		private QuestIconWidget _SpawnTaskQuestIcon() {
			var curQuest = _questData;
			// Only unique quests with avid of at least 1 get a task icon; otherwise this returns
			// null.
			if(curQuest == null || !curQuest.unq || curQuest.avid < 1)
				return null;
			TaskQuestIcon widget = Widget.Spawn<TaskQuestIcon>();
			widget.SetAvatar(curQuest.getAvatar());
			return widget;
		}

		private void _RespawnQuestIcon() {
			DestroyChilds();
			if(_questData == null)
				return;
			QuestIconWidget widget = null;
			// A quest with avid above 0 that is not unique gets no icon at all, since
			// _SpawnTaskQuestIcon returns null.
			if(_questData.avid > 0) {
				widget = _SpawnTaskQuestIcon();
			} else {
				widget = _SpawnQuestIcon();
			}
			if(widget != null) {
				// Each margin is 20% of the icon's width or height: a 50 x 40 icon gives 10 and 8.
				float ofsX = widget.Width * 0.2f, ofsY = widget.Height * 0.2f;
				widget.SetTouchMargin(new Geom2d.RectIndent(ofsX, ofsX, ofsY, ofsY));
				widget.HorzAnchor = WidgetHorzAnchor.Center;
				widget.VertAnchor = WidgetVertAnchor.Bottom;
				widget.pressed += w => _HandleIconTap();
				widget.AttachTo(this);
				TouchAreaWidget taw = widget.SpawnChild<TouchAreaWidget>();
				taw.AutoSize = WidgetAutoSize.Fill;
				taw.tapped += w => {
					if(!_questData.isInited())
						_ShowHint();
				};
			}
		}
		protected bool _IsPendingQuest() {
			var curQuest = _questData;
			// Pending means the quest is set, not inited, and has a positive tm.
			return curQuest != null && !curQuest.isInited() && curQuest.tm > 0;
		}
		/// <summary>
		/// For a quest not inited, the form gets its title and, if the quest is pending, a live
		/// timer line, and null is returned. Inited battle and text quests get name, type and
		/// energy cost, then reward or duration, and the form is returned. Missing data or proto
		/// also returns null.
		/// </summary>
		protected virtual CommonHintForm _ShowHint() {
			CommonHintForm form = Widget.Spawn<CommonHintForm>();
			form.SetHintedPos(ScreenPos);
			if(_questData == null)
				return null;
			if(!_questData.isInited()) {
				string sActionName = TextManager.Singleton.GetText(_questData.isBattle() ? "QUEST_BATTLE" : "QUEST_TEXT");
				form.addText(sActionName, Graphics.HorzAlign.center, Color.black, 12, true);
				if(_IsPendingQuest()) {
					form.SetWidthLimit(800);
					_tooltipTimerForm = form;
					_tooltipTimerText = form.addText(string.Empty, Graphics.HorzAlign.center, Color.black, 12, false);
					_tooltipTimerForm.timer += _UpdateTimer;
					_UpdateTimer(DateTime.Now);
				}
				return null;
			}
			if(_questData.isBattle()) {
				var questData = _questData as BattleQuestData;
				if(questData == null)
					return null;
				var proto = questData.proto();
				if(proto == null)
					return null;
				form.addText(TextManager.Singleton.GetText(proto.name), Graphics.HorzAlign.center, Color.black, 12, true);
				form.addSpace(10);
				form.addText(TextManager.Singleton.GetText("QUEST_TYPE_BATTLE"), Graphics.HorzAlign.left, Color.black, 12);
				string eng = proto.getEnergyText(GameData.hero) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.MEDIUM);
				form.addText(TextManager.Singleton.ParseAndFormat("QUEST_NEED", eng), Graphics.HorzAlign.left, Color.black, 12);

				form.addText(TextManager.Singleton.GetText("QUEST_REWARD"), Graphics.HorzAlign.left, Color.black, 12);
				string rew = questData.reward2str(true, true, GameRender.IconSize.MEDIUM);
				form.addText(rew, Graphics.HorzAlign.left, Color.black, 12, false);
				form.addSpace(10);
			} else {
				var questData = _questData as TextQuestData;
				if(questData == null)
					return null;
				TextQuestProto proto = questData.proto();
				if(proto == null)
					return null;
				form.addText(TextManager.Singleton.GetText(questData.name), Graphics.HorzAlign.center, Color.black, 12, true);
				form.addSpace(10);
				form.addText(TextManager.Singleton.GetText("QUEST_TYPE_TEXT"), Graphics.HorzAlign.left, Color.black, 12);
				string eng = proto.getEnergyText(GameData.hero) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.MEDIUM);
				form.addText(TextManager.Singleton.ParseAndFormat("QUEST_NEED", eng), Graphics.HorzAlign.left, Color.black, 12);
				TimeSpan dur = TimeSpan.FromSeconds(proto.duration);
				form.addText(TextManager.Singleton.ParseAndFormat("TQUEST_DURATION", TextHelper.MakeTimeDiff(dur, true, true)), Graphics.HorzAlign.left, Color.black, 12);
			}
			return form;
		}
		protected virtual void _HandleIconTap() {
		}
		protected virtual void _HandleIconHold() {
			_ShowHint();
		}

		protected override void _Construct() {
			base._Construct();
			WantTouches = true;
			ConsumeTouches = true;
			AutoSize = WidgetAutoSize.Fill;
		}
		public override void OnUpdateData() {
			base.OnUpdateData();
			_RespawnQuestIcon();
		}
		/// <summary>
		/// Passing the same reference again does nothing, so the icon is not rebuilt.
		/// </summary>
		public void SetQuest(QuestBase quest) {
			if(_questData == quest)
				return;
			_questData = quest;
			InvalidateData();
		}
	}
}
