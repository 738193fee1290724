namespace Evvezo.Data
{
    /// <summary>
    /// One note of a track: nodeID is the MIDI key number, times are in seconds from the song's
    /// start.
    /// </summary>
    public class NoteData
    {
        public float timeAppear;
        public float duration;
        public int nodeID;
    }
}
