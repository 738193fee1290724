/*
 * Runs queued actions strictly one after another in the order they were enqueued; each action's
 * completion callback removes it and starts the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor {
	public class DelegateAction : GeneralAction {
		public delegate void DLG_Start(System.Action onComplete);
		public DLG_Start doStart = null;

		public void start (Action onComplete) {
			// doStart must be set through delegateStart before start runs.
			this.doStart (onComplete);
		}

		public DelegateAction delegateStart (DLG_Start doStart) {
			this.doStart = doStart;
			return this;
		}
	}

	public class ActionQueue {
		internal List<GeneralAction> actions = new List<GeneralAction>();

		public void enqueue (GeneralAction action) {
			// New actions go to the front and the running one stays last. Enqueuing A then B gives
			// [B, A]; A runs, and when it completes B starts.
			actions.Insert (0, action);
			if(actions.Count == 1) {
				action.start(() => {
					onActionCompleted(action);
				});
			}
		}

		void onActionCompleted(GeneralAction action) {
			// An action still running when clear() was called is no longer in the queue: its completion
			// changes nothing.
			if (this.actions.Count == 0 || actions[actions.Count - 1] != action) {
				return;
			}
			actions.RemoveAt (actions.Count - 1);
			if(actions.Count > 0) {
				GeneralAction next = actions[actions.Count - 1];
				next.start(() => {
					onActionCompleted(next);
				});
			}
		}

		public void clear() {
			actions.Clear ();
		}
	}
}
