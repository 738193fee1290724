namespace QuaroNor
{
    /// <summary>
    /// A preview note was reached; the argument is the seconds until the next note.
    /// </summary>
    public delegate void OnNotePlayed(float timeToNextNote);
}
