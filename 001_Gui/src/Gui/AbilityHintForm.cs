/*
 * Builds an ability tooltip from either an ability instance or its prototype. Init resolves the
 * prototype and picks the hero whose stats feed the text. _updateText then appends a title line,
 * the hint body and, for master abilities, a next-level preview. Hint text is expanded through
 * context-key callbacks that pass the prototype, ability, hero and hint data to AbilTextsHelper.
 * When a learned ability has no loaded hint data, a server query is sent, and an AbilityChanged
 * event on a bound ability clears and rebuilds the whole content.
 */
using UnityEngine;
using System;

using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
	public class AbilityHintForm : CommonHintForm
	{		
		protected const int _fontSize = 12;
		
		AbilityProto _proto;
		Ability _abil;
		HeroData _hero;
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			// Widens the inherited width limit by 70, so ability text gets more room than a plain
			// hint.
			SetWidthLimit(GetWidthLimit() + 70);
		}

		private bool _OnAbilChanged(Logic.Event e)
		{
			if (_proto != null)
			{
				// _updateText only appends, so without clearing first the old text would stay
				// above the rebuilt one.
				_ClearContent();
				_updateText();
				InvalidateView();
			}
			return true;
		}
		
		public void Init(int data)
		{
			AbilityProto proto = GameData.abilityProto(data);
			Init(proto);
		}
			
		public void Init(AbstractData data)
		{
			// All three fields are reset first so a reused form never mixes data from an earlier
			// call; null or an unsupported type leaves the form without text.
			_proto = null;
			_abil = null;
			_hero = null;
			if (data == null) return;
			
			if (data is Ability)
			{
				_abil = data as Ability;
				_abil.addEventListener(GameEvent.AbilityChanged, _OnAbilChanged);
				_proto = GameData.abilityProto(_abil.protoId);
			}
			else if (data is AbilityProto)
			{
				_proto = data as AbilityProto;
			}

			if (_proto != null)
			{
				// The hero defaults to the global one; an ability bound to a specific hero (heroId
				// above zero) uses that hero instead.
				_hero = GameData.hero;
				if (_abil != null && _abil.heroId > 0)
					_hero = _abil.hero;

				_updateText();
			}
		}
			
		void _updateText()
		{
			string text = TextManager.Singleton.GetText(_proto.name);
			// For example, level 3 gives "<name> 3 <LVL text>"; level 0 or a bare prototype shows
			// only the name.
			if (_abil != null && _abil.lvl > 0)
				text = text +  " " + _abil.lvl + " " + TextManager.Singleton.ParseAndFormat("LVL");
			addText(text, Graphics.HorzAlign.Center, Color.black, _fontSize);
			
			string hintTag = _proto.hint;
			// A hint tag with no text entry falls back to a body built from image, type,
			// requirement and description fragments joined by <br>, and returns before any server
			// query or next-level preview.
			if (!TextManager.Singleton.IsText(hintTag))
			{
				string hint = string.Empty;
				hint += AbilTextsHelper.makeImgText(_proto, _abil) + "<br>";
				hint += AbilTextsHelper.makeTypeText(_proto, _abil) + "<br>";
				hint += AbilTextsHelper.makeReqText(_proto, _abil, _hero) + "<br>";

				hint += AbilTextsHelper.makeDescText(_proto, _abil);
				addText(hint, Graphics.HorzAlign.Left, Color.black, _fontSize, false);
				return;
			}
			
			hintTag = TextManager.Singleton.ParseAndFormat(hintTag, _on_hint_ctx_key);
			// For example, "+15%" becomes "+15<nbsp0>%".
			hintTag = hintTag.Replace("%", "<nbsp0>%");
			addText(hintTag, Graphics.HorzAlign.Left, Color.black, _fontSize, false);

			if (_abil != null)
			{
				// Requested only for learned abilities (level above zero) whose hint data is
				// missing or not yet initialised.
				if (_abil.HintData == null || !_abil.HintData.hintsInited())
				{
					if (_abil.lvl > 0)
					{
						if (_abil.isMaster)
						{
							GameCore.NetworkClient.SendQuery("hint.master_abil", new HintMasterAbilityRequestProtocolModel()
							{
								abilityId = _abil.protoId,
								level = _abil.lvl,
							});
						}
						else
						{
							// The train flag comes from the form's hint params; only when it is
							// set is _OnHint subscribed and the ability attached to the message.
							bool needTrain = false;
							if (_hintParams != null) 
								needTrain = this._checkHintParam<bool>("train");
							ClientMsg msg = GameCore.NetworkClient.SendQuery("hint.ability", new HintAbilityRequestProtocolModel()
							{	
								abilityId = _abil.protoId,
								train = needTrain
							});
							if (needTrain)
							{
								msg.addEventListener(_OnHint);
								msg.reqDataObj = _abil;
							}
						}
					}
				}
			}

			if (_abil != null)
			{
				// The preview appears only for a master ability that has a next ability and is
				// below the prototype's max level; it reuses the same hint tag with the next
				// ability's hint data.
				if (_abil.isMaster && _abil.nextAbility != null && _abil.getLevel() < _proto.maxLevel)
				{	
					string nextText = TextManager.Singleton.ParseAndFormat(_proto.hint, _on_hint_next_ctx_key);
					nextText = nextText.Replace("%", "<nbsp0>%");
					
					HintHelper.addLineSpacer(this);
					string backBr = String.Empty;
				
					// Keeps exactly one line break between the gray next-level label and the body
					// when the body does not already start with one.
					if (!nextText.StartsWith("<br>"))
						backBr = "<br>";
					addText(FormattedText.getColored(TextManager.Singleton.ParseAndFormat("LABEL_HINT_NEXT_LEVEL") + " " + _abil.nextAbility.lvl, HintHelper.GRAY_COLOR) + backBr + nextText, 
						Graphics.HorzAlign.Left, Color.black, _fontSize, false);
				}
			}	
		}
		
		private bool _OnHint(Logic.Event evt)
		{
			ClientMsg msg = evt.owner as ClientMsg;
			Ability abil = msg.reqDataObj as Ability;
			if (abil != null)
			{
				// The response's hints are written into the ability carried in reqDataObj, which
				// is then notified.
				HintAbilityResponseProtocolModel rpm = msg.GetModel<HintAbilityResponseProtocolModel>();
				if (rpm != null)
				{
					AbilityProtocolModel model = rpm.ability;
					abil.setAbilityHints(model.hints);
					abil.notify();
				}
			}

			return true;
		}

		private void _on_hint_ctx_key(string name, ref string val, ref bool res)
		{
			// With no ability, the prototype's own hints serve as both current and base data; the
			// final false marks current-level values, while the next-level callback passes true.
			AbilTextsHelper.OnContextParam(name, ref val, ref res, _proto, _abil, _hero, _abil != null ? _abil.HintData : _proto.hints, _proto.hints, HintHelper.PLUS_COLOR, false);
		}

		private void _on_hint_next_ctx_key(string name, ref string val, ref bool res)
		{
			AbilTextsHelper.OnContextParam(name, ref val, ref res, _proto, _abil, _hero, _abil.nextAbility.HintData, _proto.hints, HintHelper.PLUS_COLOR, true);
		}
	}

}
