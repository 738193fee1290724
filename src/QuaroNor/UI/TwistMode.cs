namespace QuaroNor.UI {
    /// <summary>
    /// How platform lanes are laid out. Nothing assigns GameManager.twistMode, so the first value,
    /// Twist (lanes around the tube), is the one played.
    /// </summary>
    public enum TwistMode {
        Twist,
        Flat,
        TwistInverse
    }
}
