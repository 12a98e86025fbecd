/*
 * Keeps battle tactics in two lists: tactics, the working list the other methods change, and
 * savedTactics, a deep-copied snapshot. Parsing a tactic response builds one TacticData per slot
 * and then takes a snapshot. loadFromSave restores the working list from the snapshot, and
 * checkUnsavedChanges compares the two lists by position. updateSave and swapPositions notify
 * listeners after changing state.
 */
using System.Collections.Generic;
using Logic.ProtocolModels;

namespace Logic
{
	public class TacticConditionData : AbstractData
	{
		[PropertyBinder]
		public int slots;
		
		[PropertyBinder]
		public int totalCond;
		
		[PropertyBinder]
		public int maxSlots;
		
		[PropertyBinder]
		public int maxCond;
		
		[PropertyBinder]
		public int slotCost;
		
		[PropertyBinder]
		public int condCost;
		
		public List<TacticData> tactics;
		public List<TacticData> savedTactics;

		protected override bool _parseData (object obj, bool ignoreTargetInlines, bool warningUnknown)
		{

			bool result = base._parseData (obj, ignoreTargetInlines, warningUnknown);
			if (obj is BattleConditionsTacticResponseProtocolModel) 
			{
				var characteristics = obj as BattleConditionsTacticResponseProtocolModel;
				this.maxSlots = characteristics.maxSlotsCount;
				
				if(characteristics.tactic != null)
				{
					this.tactics = new List<TacticData>();
					
					// Builds slots 0 to slots-1. The first response row whose tacticPosition
					// matches is parsed; a slot with no row gets an empty TacticData holding only
					// its position. For example, slots 3 with rows at 0 and 2 yields parsed,
					// empty, parsed.
					for(int i = 0; i < this.slots; i++)
					{
						var created = false;
						TacticData tac = null;
						
						foreach(var row in characteristics.tactic)
						{
							if(row.tacticPosition == i)
							{
								tac = new TacticData();
								tac.parse((object)row, false, false, false);
								created = true;
								break;
							}
						}

						if(!created)
						{
							tac = new TacticData();
							tac.pos = i;
						}
					
						this.tactics.Add(tac);
					}
					
					this.updateSave ();
				}
			}
			return result;
		}

		public TacticData getTacticDataByPosition(int position)
		{
			foreach(TacticData data in this.tactics)
			{
				if(data.pos == position)
				{
					return data;
				}
			}
			return null;
		}
		
		public void updateSave()
		{
			this.savedTactics = new List<TacticData>();
			
			foreach(TacticData data in this.tactics)
			{
				this.savedTactics.Add(data.copy());
			}
			
			this.notify();
		}

		/// <summary>
		/// Puts copies of the saved objects into tactics, so later edits do not change the
		/// snapshot.
		/// </summary>
		public void loadFromSave ()
		{
			this.tactics = new List<TacticData> ();
			
			foreach (TacticData data in this.savedTactics) {
				this.tactics.Add (data.copy ());
			}
		}
		
		public void actualizeTactics ()
		{
			HeroData h = GameData.hero;
			List<Ability> a = h.abilities;
			List<Item> w = h.items;
			
			// Works on savedTactics only. An ability entry whose act matches none of the hero's
			// ability proto ids is reset to type 0 and act 0. So is a pet or weapon entry that
			// matches no battle item that is on and has a slot of zero or more. Hit entries are
			// kept.
			foreach (TacticData t in this.savedTactics) {
				bool isActual = false;
				
				if (t.type == TacticData.TYPE_ABILITY) {
					foreach (Ability ability in a) {
						if (ability.protoId == t.act) {
							isActual = true;
						}
					}
				}
				
				if (t.type == TacticData.TYPE_PET || t.type == TacticData.TYPE_WEAPON) {
					foreach (Item item in w) {
						if (item == null || item.slot < 0 || !item.isBattle () || !item.isOn) {
							continue;
						}
						
						if (item.protoId == t.act) {
							isActual = true;
						}
					}
				}
				
				if (t.type == TacticData.TYPE_HIT) {
					isActual = true;
				}
				
				if (!isActual) {
					t.type = 0;
					t.act = 0;
				}
			}
		}
		
		public void swapPositions (TacticData tacticData1, TacticData tacticData2)
		{
			int n1 = -1;
			int n2 = -1;
			
			// Finds each object's index by reference; if either is absent, nothing changes and no
			// notify is sent.
			for (int i = 0; i < this.tactics.Count; ++i) {
				if (this.tactics [i] == tacticData1) {
					n1 = i;
				}
				if (this.tactics [i] == tacticData2) {
					n2 = i;
				}
			}
			
			if (n1 >= 0 && n2 >= 0) {
				this.tactics [n1] = tacticData2;
				this.tactics [n2] = tacticData1;
				
				// pos is exchanged as well, so each position number stays with its list slot while
				// the contents trade places.
				int temp = tacticData1.pos;
				tacticData1.pos = tacticData2.pos;
				tacticData2.pos = temp;
				
				this.notify ();
			}
		}
		
		public bool checkUnsavedChanges ()
		{
			// A working tactic counts as unsaved if its pos has no saved entry, or if its saved
			// entry differs in act, type or conditions.
			foreach (TacticData tac in this.tactics) {
				bool foundSaved = false;
				foreach (TacticData sav in this.savedTactics) {
					if (tac.pos == sav.pos) {
						if (!tac.compare(sav)) {
							return true;
						}
						foundSaved = true;
					}
				}
				if (!foundSaved) {
					return true;
				}
			}
			
			return false;
		}
		
		public int conditionsCount {
			get {
				int count = 0;
				foreach (TacticData tac in this.tactics) {
					count += tac.conditonsCount; 
				}
				return count;
			}
		}
		
	}
}
