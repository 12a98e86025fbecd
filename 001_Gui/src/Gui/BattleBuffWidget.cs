/*
 * Shows an icon for a buff or a weapon effect in battle, with a frame whose image frame 0 or 1
 * separates friendly from hostile sources. init fills it from a serialized buff that has an
 * ability id, and initEffect from an item proto id. Both pick a resource id that OnUpdateData
 * joins onto the abilities or items folder. A tap opens a buff hint or a weapon effect hint.
 * BattleBuffAccessor exposes X and Y to tweens and truncates them to ints on write.
 */
using Battle;
using Logic;
using TweenEngine;
using UnityEngine;

namespace Gui
{
	public class BattleBuffAccessor : TweenAccessor<BattleBuffWidget>
	{
		public override int GetValues(BattleBuffWidget target, int tweenType, float[] returnValues)
		{
			returnValues[0] = target.X;
			returnValues[1] = target.Y;
			return 2;
		}

		public override void SetValues(BattleBuffWidget target, int tweenType, float[] newValues)
		{
			target.X = (int)newValues[0];
			target.Y = (int)newValues[1];
		}
	}

	public class BattleBuffWidget : Widget
	{
		// --- Fields ---
		[BindWidget("item_image")]
		ImageWidget _itemImage;
		[BindWidget("frame_image")]
		ImageWidget _frameImage;
		[BindWidget("area_image")]
		TouchAreaWidget _areaImage;

		[BindAttribute("abilities_path")]
		string _abilitiesPath = string.Empty;
		[BindAttribute("items_path")]
		string _itemsPath = string.Empty;

		string _abilityResId = string.Empty;
		string _itemResId = string.Empty;
		bool _flip;
		bool _isBuff = true;

		BattleSerializer.BuffSerializer _buff = null;
		int _protoId = 0;
		// --------------
		public BattleBuffWidget()
		{
			// Registers the tween accessor for this type on each construction.
			Tween.RegisterAccessor(typeof(BattleBuffWidget), new BattleBuffAccessor());
		}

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

					InvalidateData();
				}
			}
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("BattleBuffWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_areaImage.tapped += _areaImage_longHold;
		}

		/// <summary>
		/// A stored buff takes precedence over an effect proto id; with neither, a tap does
		/// nothing.
		/// </summary>
		private void _areaImage_longHold(TouchAreaWidget widget)
		{
			if(_buff != null)
			{
				BattleBuffHintForm hintForm = Widget.Spawn<BattleBuffHintForm>();
				hintForm.Init(_buff);
				hintForm.SetHintedPos(ScreenPos);
			}
			else if(_protoId != 0)
			{
				WeaponEffectHintForm hintForm = Widget.Spawn<WeaponEffectHintForm>();
				hintForm.Init(_protoId);
				hintForm.SetHintedPos(ScreenPos);
			}
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();

			// An ability resource wins over an item resource; with neither, the image is cleared.
			if(!string.IsNullOrEmpty(_abilityResId))
			{
				_itemImage.ImageId = _abilitiesPath + "/" + _abilityResId;
			}
			else if (!string.IsNullOrEmpty(_itemResId))
			{
				_itemImage.ImageId = _itemsPath + "/" + _itemResId;
			}
			else
			{
				_itemImage.ImageId = string.Empty;
			}

			_itemImage.HorzFlip = _flip;
			// Frame 0 for a friendly buff or an effect, 1 for a hostile buff.
			_frameImage.ImageFrame = (uint)(_isBuff ? 0 : 1);
		}

		public void init(BattleSerializer.BuffSerializer buff, Battle.BattleUnit battleUnit)
		{
			_buff = buff;
			// A null buff or ability id 0 leaves the previous icon state untouched and does not
			// invalidate.
			if (_buff != null && _buff.abilityId != 0)
			{
				LogicSession logic = BattleArenaForm.getLogicSession();
				BattleUnit caster = logic.battleController.getUnit(_buff.caster);
				
				// The buff counts as friendly only when its caster is found and shares
				// battleUnit's team; a caster that is not found counts as hostile.
				if (caster != null && caster.teamId == battleUnit.teamId)
				{
					_isBuff = true;
				}
				else
				{
					_isBuff = false;
				}
				
				// An unknown ability proto clears both resource ids, leaving an empty image.
				AbilityProto proto = GameData.abilityProto(_buff.abilityId);
				if (proto != null)
				{
					_abilityResId = proto.shortName;
					_itemResId = string.Empty;
				}
				else
				{
					_abilityResId = string.Empty;
					_itemResId = string.Empty;
				}
				
				InvalidateData();
			}
		}

		public BattleSerializer.BuffSerializer getBuffData()
		{
			return _buff;
		}
		
		public int getProtoData()
		{
			return _protoId;
		}
		
		public void initEffect(int protoId)
		{		
			// Id 0 clears the resource ids but keeps the previous _protoId and _isBuff, so a tap
			// can still open the old effect hint.
			if(protoId != 0)
			{
				_protoId = protoId;
				_isBuff = true;
				
				ItemProto proto = GameData.getItemProto(_protoId);
				if (proto != null)
				{
					_itemResId = proto.resId;
					_abilityResId = string.Empty;
				}
				else
				{
					_abilityResId = string.Empty;
					_itemResId = string.Empty;
				}
			}
			else
			{
				_abilityResId = string.Empty;
				_itemResId = string.Empty;
			}
			
			InvalidateData();
		}

		public void applyBuff()
		{
		}
	}
}
