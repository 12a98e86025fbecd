/*
 * Keeps an undo stack of restore delegates. Store asks an IRestorable for a delegate and pushes
 * it, Restore pops delegates and runs them newest first, and Clear drops them all. While a
 * delegate runs, the history is locked, so Store, Restore or Clear called from inside it logs an
 * error and does nothing.
 */
using System;
using System.Collections.Generic;

namespace Gui {
	
	public sealed class History {
		
		public bool IsLocked { get; private set; }
		private readonly Stack<RestoreAction> Entries = new Stack<RestoreAction>();
		
		public int Depth {
			get { return Entries.Count; }
		}
		
		public void Store(IRestorable Entry) {
			if (IsLocked) {
				Log.e("Cannot store entry - History is locked");
				return;
			}
			
			RestoreAction Action = Entry.Store();
			if (Action != null) Entries.Push(Action);
		}
		
		public void Restore() {
			Restore(1);
		}
		
		public void Restore(int Depth) {
			if (IsLocked) {
				Log.e("Cannot restore entry - History is locked");
				return;
			}
			
			if (Entries.Count < 1) {
				Log.e("Cannot restore entry - History is empty");
				return;
			}
			
			if (Depth < 1 || Depth > Entries.Count) {
				Log.e("Cannot restore entry - Specified depth ({0}) is out of range (1..{1})", Depth, Entries.Count);
				return;
			}
			
			RestoreAction Action = null;
			
			// Entries above the target are popped and discarded: with A, B and C pushed in that
			// order, Restore(2) drops C and runs B.
			for (int i=0; i < Depth; i++) {
				Action = Entries.Pop();
			}
			
			// A delegate that returns false or throws counts as failed, and the next older entry
			// is tried until one succeeds or the stack is empty.
			while (!InvokeRestoreAction(Action)) {
				if (Entries.Count < 1) {
					break; // there are not more entries to be restored
				}
				Action = Entries.Pop();
			}
		}
		
		public void Clear() {
			if (IsLocked) {
				Log.e("Cannot clear history - History is locked");
				return;
			}
			
			Entries.Clear();
		}
		
		private bool InvokeRestoreAction(RestoreAction RestoreAction) {
			bool result = false;
			IsLocked = true;
			try {
				result = RestoreAction();
			} catch (Exception e) {
				Log.wtf(e);
			}
			IsLocked = false;
			return result;
		}

		public delegate bool RestoreAction();

	}
	
}
