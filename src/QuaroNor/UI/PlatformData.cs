namespace QuaroNor.UI {
    /// <summary>
    /// What GameManager keeps per spawned platform. A class, since GameManager sets fields through
    /// its dictionary indexer.
    /// </summary>
    public class PlatformData {
        public int noteIndex;
        // Lane of the platform: 45° steps around the tube in Twist mode, side steps in Flat mode.
        public int distanceChannel;
        // Signed lane step taken into this platform.
        public int direction;

        public PlatformData(int noteIndex) {
            this.noteIndex = noteIndex;
        }
    }
}
