/*
 * Event payload carrying a single combo count for EventManager listeners.
 */
using UnityEngine;

namespace TapBattle {
    public struct ComboGainEvent {
        public int combo;
        public ComboGainEvent(int combo) {
            this.combo = combo;
        }
    }
}
