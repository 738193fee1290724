using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;

namespace Evvezo.Data
{
    /// <summary>
    /// Reads a song's note track, a standard MIDI file, into the line of notes the ball plays.
    /// The game's own track files are encrypted and no decoder is written, so only plain MIDI
    /// files are read.
    /// </summary>
    public static class NoteGeneration
    {
        /// <summary>
        /// Calls onSuccess before returning, because Song computes the duration right after the
        /// call. It gets one note per onset in ascending time: the ball lands once per onset, so a
        /// chord gives its highest key. onError gets the reason when the bytes are not a MIDI file
        /// with notes. NORMAL is the only difficulty and keeps every onset.
        /// </summary>
        public static void LoadFileContent(byte[] data, Difficulty difficulty, Action<IEnumerable<NoteData>> onSuccess, Action<string> onError)
        {
            List<NoteData> notes;
            try
            {
                notes = readNotes(new MidiFile(new MemoryStream(data), false));
            }
            catch (Exception e)
            {
                onError(e.Message);
                return;
            }
            // Callers index the last note, so an empty track is an error too.
            if (notes.Count == 0)
            {
                onError("no notes in the track file");
                return;
            }
            onSuccess(notes);
        }

        static List<NoteData> readNotes(MidiFile midi)
        {
            var events = midi.Events.SelectMany(track => track).ToList();
            var tempos = events.OfType<TempoEvent>().OrderBy(e => e.AbsoluteTime).ToList();
            int ticksPerQuarter = midi.DeltaTicksPerQuarterNote;

            // Seconds at a tick, through the tempo changes before it; 120 bpm until the first one.
            Func<long, float> seconds = tick =>
            {
                double micros = 0;
                long lastTick = 0;
                int microsPerQuarter = 500000;
                foreach (var tempo in tempos)
                {
                    if (tempo.AbsoluteTime >= tick) break;
                    micros += (tempo.AbsoluteTime - lastTick) * (double)microsPerQuarter / ticksPerQuarter;
                    lastTick = tempo.AbsoluteTime;
                    microsPerQuarter = tempo.MicrosecondsPerQuarterNote;
                }
                micros += (tick - lastTick) * (double)microsPerQuarter / ticksPerQuarter;
                return (float)(micros / 1000000);
            };

            return events.Where(MidiEvent.IsNoteOn).Cast<NoteOnEvent>()
                .GroupBy(note => note.AbsoluteTime)
                .OrderBy(onset => onset.Key)
                .Select(onset =>
                {
                    var note = onset.OrderByDescending(n => n.NoteNumber).First();
                    float start = seconds(note.AbsoluteTime);
                    // A note with no note-off (allowed when reading leniently) lasts 0.
                    float end = note.OffEvent != null ? seconds(note.OffEvent.AbsoluteTime) : start;
                    return new NoteData { timeAppear = start, duration = end - start, nodeID = note.NoteNumber };
                })
                .ToList();
        }
    }
}
