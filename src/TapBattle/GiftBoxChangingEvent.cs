/*
 * Event payload carrying a single gift box int for listeners.
 */
namespace TapBattle {
    public struct GiftBoxChangingEvent {
        public int giftBox;
        public GiftBoxChangingEvent(int giftBox) {
            this.giftBox = giftBox;
        }
    }
}
