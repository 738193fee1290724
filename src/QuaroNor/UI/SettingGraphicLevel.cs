namespace QuaroNor.UI
{
    /// <summary>
    /// Graphic quality levels in slider order; the saved value is the index, and each name is
    /// also the phrase name of its label.
    /// </summary>
    public enum SettingGraphicLevel
    {
        Low,
        Medium,
        High,
    }
}
