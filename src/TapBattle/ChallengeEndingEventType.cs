namespace TapBattle {
    /// <summary>
    /// Stages of a challenge's end raised by ChallengeCountDown: 5 and 2 minutes left, then ended.
    /// </summary>
    public enum ChallengeEndingEventType {
        Remain5,
        Remain2,
        Ended
    }
}
