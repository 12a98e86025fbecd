/*
 * Groups four attribute bars built from the "BattleAttributesWidget" proto and forwards values,
 * averages and the flip state to each of them. Tapping a bar's hint area shows the hint for that
 * bar's parameter. Whether the hint is for the player's own hero comes from the last SetValues
 * call.
 */
using UnityEngine;
using Battle;
using Logic;

namespace Gui
{
	[TypeName("battle_attributes")]
	public sealed class BattleAttributesWidget : Widget
	{
		[BindWidget("strength_bar")]
		private BattleAttributeBarWidget _strengthBar;
		
		[BindWidget("dexterity_bar")]
		private BattleAttributeBarWidget _agilityBar;
		
		[BindWidget("talent_bar")]
		private BattleAttributeBarWidget _talentBar;
		
		[BindWidget("vitality_bar")]
		private BattleAttributeBarWidget _vitalityBar;
		
		[BindAttribute("flip")]
		private bool _flip = false;

		/// <summary>
		/// Read by the tap handlers when the tap happens, so hints follow the latest SetValues
		/// call.
		/// </summary>
		private bool _isOwnHero = false;
		// --------------

		public bool Flip
		{
			get
			{
				return _flip;
			}
			set
			{
				if (_flip != value)
				{
					_flip = value;
					
					this._Flip();
				}
			}
		}

		/// <summary>
		/// Pushes the same flip state to all four bars.
		/// </summary>
		private void _Flip()
		{
			this._strengthBar.Flip = this._flip;
			this._agilityBar.Flip = this._flip;
			this._talentBar.Flip = this._flip;
			this._vitalityBar.Flip = this._flip;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("BattleAttributesWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			this._initHint(this._strengthBar, CharsParam.STRENGTH);
			this._initHint(this._agilityBar, CharsParam.DEXTERITY);
			this._initHint(this._talentBar, CharsParam.TALENT);
			this._initHint(this._vitalityBar, CharsParam.VITALITY);
		}

		public void SetValues(int baseStr, int actualStr, int baseAgl, int actualAgl, int baseTal, int actualTal, int baseVit, int actualVit, bool isOwnHero)
		{
			this._isOwnHero = isOwnHero;
			_strengthBar.SetValues(baseStr, actualStr);
			_agilityBar.SetValues(baseAgl, actualAgl);
			_talentBar.SetValues(baseTal, actualTal);
			_vitalityBar.SetValues(baseVit, actualVit);
		}

		public void SetAverage(int average)
		{
			this._strengthBar.SetAverage(average);
			this._agilityBar.SetAverage(average);
			this._talentBar.SetAverage(average);
			this._vitalityBar.SetAverage(average);
		}

		private void _initHint(BattleAttributeBarWidget bar, Logic.CharsParam charParam)
		{
			// A missing bar or hint area is skipped, so nothing is shown for it.
			if (bar != null && bar.hintArea != null)
			{
				// The lambda captures charParam per call, so each bar shows its own parameter
				// hint.
				bar.hintArea.tapped += (a) =>
				{
					HintHelper.showCharacterParamHint(charParam, a.LastTouchPos, this._isOwnHero);
				};
			}
		}
	}
}
