/*
 * Plain data holders for a parsed song track: a timing header, notes with pitch, start and length,
 * and numbered value events.
 */
using System.Collections.Generic;

namespace SongModel
{
    public class Header
    {
        public float PPQ;
        public List<int> timeSignature;
        public float bpm;
        public string name;
    }

    public class Note
    {
        public float velocity = 127f;
        public string name;
        public int midi;
        public float time;
        public float duration;
    }

    public class Event
    {
        public int number;
        public float time;
        public float value;
    }
}
