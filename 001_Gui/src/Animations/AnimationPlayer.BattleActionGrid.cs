/*
 * Builds a battle-actions grid from a fixed list of 23 ability names and runs it as an AnimTester.
 * The constructor wraps each name in a slot handler that keeps its list index. Update advances the
 * grid's animation object, and OnGUI draws it only on repaint.
 */
using UnityEngine;
using Gui;
using System.Collections.Generic;
using System.Linq;

namespace Animations
{
	public class BattleActionGridTester:AnimTester
	{
		private BattleActionsGrid.IBattleActionsGrid mGrid = null;
		private Geom2d.Vector mCursorPos = Geom2d.Vector.Zero;
		private class SlotHander: BattleActionsGrid.ISlotHandler
		{
			int mSlotId;
			string mName;
			public SlotHander(int slotId, string name)
			{
				mSlotId = slotId;
				mName = name;
			}
			public string SlotTypeName
			{
				get 
				{
					return mName;
				}
			}
			public Matrix2D Wiggle(BattleActionsGrid.SlotState slotState, Geom2d.Vector centerPos)
			{
				// The phase is real time times PI plus the slot id, so each slot wiggles out of
				// step with its neighbours.
				return BattleAbilitySlot.WiggleImpl(slotState, Time.realtimeSinceStartup * Mathf.PI + mSlotId, centerPos);
			}
		}
		public BattleActionGridTester():base("BattleActionGrid")
		{
			string[] mabilityNames_ = 
			{"add_turn","airstrike","boss_call","curse","desperado","dirt",
			"disarm","dragon_fly","fast_kick","football","full_heal","heal",
			"hell_rider","housewife","lightning","pet_poison","petKiller",
			"resurrect","sabotage","skip","uppercut","vamp", "agility"};
			List<SlotHander> slotNames = new List<SlotHander>();
			int count = mabilityNames_.Count();
			for (int id = 0; id < count; id++)
			{
				slotNames.Add(new SlotHander(id, mabilityNames_[id]));
			}
			
			// The lambda maps a slot index to id / 6 when there are more than nine slots. With 23
			// here, ids 0–5 give 0 and ids 18–22 give 3. With nine or fewer slots it gives 1 for
			// every slot.
			mGrid = BattleActionsGrid.ConstructAbilities(slotNames, (id => (count > 9 ? id / 6 : 1)) );
			mGrid.AnimObject.Visible = true;
		}
		public override void Update()
		{
			mGrid.AnimObject.Update();
		}
		public override void OnGUI(Matrix2D transform)
		{
			// Geometry is drawn only on Repaint, as OnGUI also runs for input events.
			if (Event.current.type.Equals(EventType.Repaint))
			{
				// Shifts the origin by mPosition less half the screen size.
				transform *= Matrix2D.Translate(mPosition.x - Screen.width / 2, mPosition.y - Screen.height / 2);
				mGrid.AnimObject.PrepareGeometry(transform);
				mGrid.AnimObject.Draw(null);
			}
		}
	}
}
