namespace QuaroNor.UI {
    /// <summary>
    /// How much track GameManager keeps built ahead of the ball.
    /// </summary>
    public static class GameManagerSetting {
        // World units of track ahead of the ball: 12 s at the default speed of 5.
        public static float platformsSize = 60f;
        // Most platforms active at once.
        public static int platformsNumber = 30;

        // No saved or remote value exists for these, so the defaults above stand.
        public static void init() {
        }
    }
}
