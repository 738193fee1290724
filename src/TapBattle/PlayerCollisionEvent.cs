/*
 * Event payload wrapping one Collision2D so that listeners can read its details.
 */
using UnityEngine;

namespace TapBattle {
    public struct PlayerCollisionEvent {
        public Collision2D collision;

        public PlayerCollisionEvent(Collision2D collision) {
            this.collision = collision;
        }
    }
}
