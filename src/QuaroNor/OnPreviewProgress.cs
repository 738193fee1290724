namespace QuaroNor
{
    /// <summary>
    /// Song preview progress, from 0 to 1.
    /// </summary>
    public delegate void OnPreviewProgress(float percent);
}
