namespace QuaroNor
{
    /// <summary>
    /// The gameplay theme (GameSystem.currentTheme): Theme1 plays in scene TwistTheme1, Theme2 in
    /// TwistTheme2. ThemeHelper maps theme id n to value n - 1, and needs at least two values.
    /// </summary>
    public enum Themes
    {
        Theme1,
        Theme2
    }
}
