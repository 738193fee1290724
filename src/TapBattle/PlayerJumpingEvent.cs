/*
 * Event payload with a jump's direction as an int and whether the jump was perfect.
 */
using UnityEngine;

namespace TapBattle {
    public struct PlayerJumpingEvent {
        public int direction;
        public bool isPerfect;

        public PlayerJumpingEvent(int direction, bool isPerfect) {
            this.direction = direction;
            this.isPerfect = isPerfect;
        }

    }
}
