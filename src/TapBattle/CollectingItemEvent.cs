/*
 * Event payload pairing an item type, one of the TYPE_ITEM constants 0 to 2, with its GameObject.
 * Because the type is a plain int, other values can still be passed.
 */
using UnityEngine;

namespace TapBattle {
    public struct CollectingItemEvent {
        public const int TYPE_ITEM_DIAMOND = 0;
        public const int TYPE_ITEM_CHECK_POINT = 1;
        public const int TYPE_ITEM_COMPLETIONPOINT = 2;

        public GameObject gameObject;
        public int itemType;

        public CollectingItemEvent(int itemType, GameObject gameObject) {
            this.itemType = itemType;
            this.gameObject = gameObject;
        }

    }
}
