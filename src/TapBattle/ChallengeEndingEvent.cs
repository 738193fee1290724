/*
 * Event payload holding one ChallengeEndingEventType value for EventManager listeners.
 */
namespace TapBattle {
    public struct ChallengeEndingEvent {
        public ChallengeEndingEventType eventType;
        public ChallengeEndingEvent(ChallengeEndingEventType eventType) {
            this.eventType = eventType;
        }
    }
}
