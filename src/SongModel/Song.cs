/*
 * Builds Song charts in two ways. The first deserializes a JSON file from streaming assets. The
 * second decodes notes from a bytes resource or file through NoteGeneration into a single track.
 * Both paths give the main track three checkpoints when it lacks them and set the song duration to
 * the latest end of any track's last note.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Evvezo.Data;
using QuaroNor;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace SongModel
{
    public class Song
    {
        /// <summary>
        /// tracks[0] is the main track; checkpoints are built only for it.
        /// </summary>
        public const int mainTrackIndex = 0;

        public Header header;
        public float startTime;
        public float duration;
        public List<Track> tracks;

        //Internal props
        private static Action<string> logHandler;

        private static void Log(object message)
        {
            Utils.Log("Song", message);
        }
        /// <summary>
        /// Coroutine that loads a JSON chart from streaming assets and hands the song to the
        /// callback; the callback is skipped when the request fails.
        /// </summary>
        public static IEnumerator fromFile(string pathEndpoint, Action<Song> callback)
        {
            using WWW www = new WWW(Path.Combine(Application.streamingAssetsPath, pathEndpoint));
            yield return www;
            // On a failed request the callback is never called, so callers get no result at all.
            if (string.IsNullOrEmpty(www.error))
            {
                Song song = JsonReader.Deserialize<Song>(www.text);
                //process for track 1 (main track)
                Track track = song.tracks[mainTrackIndex];
                // Example: with 10 notes, integer division gives checkpoints at indexes 3, 6 and
                // 9.
                if (track.checkPoints == null || track.checkPoints.Count == 0)
                {
                    Log("add 3 checkPoints");
                    track.checkPoints = new List<int>();
                    track.checkPoints.Add(track.notes.Count / 3);
                    track.checkPoints.Add(2 * track.notes.Count / 3);
                    track.checkPoints.Add(track.notes.Count - 1);
                }
                Log("checkPoint = [" + string.Join(", ", track.checkPoints) + "]");

                //recalculate duration
                song.duration = calculateSongDuration(song);
                callback(song);
            }
            yield break;
        }
        /// <summary>
        /// Throws if any track has no notes, since index -1 is read. Example: last notes ending at
        /// 12.0 + 0.5 and 11.8 + 1.0 give 12.8.
        /// </summary>
        private static float calculateSongDuration(Song song)
        {
            float duration = 0;
            //find duration = note lasted longest on all tracks
            foreach (Track track in song.tracks)
            {
                Note lastNote = track.notes[track.notes.Count - 1];
                duration = Mathf.Max(duration, lastNote.time + lastNote.duration);
            }
            return duration;
        }
        public static Song fromEncryptedFile(MonoBehaviour behaviour, SongData songData)
        {

            Song song = new Song();
            song.tracks = new List<Track>();
            Track track = new Track();
            song.tracks.Add(track);
            // Three sources are possible: a bundled Resources asset, a file under
            // persistentDataPath with ".bytes" appended, or a device path used as given. Device
            // files ignore maxDuration.
            if (!songData.fromDevice)
            {
                Debug.Log("====> Song.fromEncryptedFile.notfromDevice");
                if (songData.isLocalSong())
                {
                    Debug.Log("====> Song.fromEncryptedFile.isLocalSong");
                    // Resources.Load gives null for a missing asset, and reading bytes from it
                    // then throws.
                    TextAsset txtAsset = Resources.Load(songData.file) as TextAsset;
                    parseNotesToTrack(track, txtAsset.bytes, songData.maxDuration);
                }
                else
                {
                    // read file bnyte from persitent data path 
                    Debug.Log("====> Song.fromEncryptedFile.notisLocalSong");
                    var path = Path.Combine(Application.persistentDataPath, songData.file) + ".bytes";
                    var data = System.IO.File.ReadAllBytes(path);
                    parseNotesToTrack(track, data, songData.maxDuration);
                }
            }
            else
            {
                Debug.Log("====> Song.fromEncryptedFile.fromDevice");
                var data = System.IO.File.ReadAllBytes(songData.file);
                parseNotesToTrack(track, data);
            }

            // The duration is computed right after parsing, so it relies on the parse callback
            // having filled the notes by the time the parse call returns; a failed parse throws.
            song.duration = calculateSongDuration(song);
            Log("song duration = " + song.duration);

            return song;

        }


        /// <summary>
        /// A maxDuration of 0 keeps every note; otherwise notes appearing after it are dropped. On
        /// error it throws with the reason.
        /// </summary>
        private static void parseNotesToTrack(Track track, byte[] fileData, float maxDuration = 0)
        {
            NoteGeneration.LoadFileContent(fileData, Difficulty.NORMAL, (resSucess) =>
            {
                track.notes = new List<Note>();
                // Example: with 100 notes and percents of 0.3 and 0.6, the checkpoints are 30, 60
                // and 99. With zero notes the last checkpoint is -1.
                float pct1 = RemoteConfig.getInstance().getFirstCheckpointPercent();
                float pct2 = RemoteConfig.getInstance().getSecondCheckpointPercent();
                foreach (NoteData note in resSucess)
                {
                    // The cut is inclusive, so a note appearing exactly at maxDuration is kept.
                    if (maxDuration == 0 || note.timeAppear <= maxDuration)
                    {
                        Note newNote = new Note();
                        newNote.duration = note.duration;
                        newNote.midi = note.nodeID;
                        newNote.time = note.timeAppear;
                        track.notes.Add(newNote);
                    }
                }

                track.checkPoints = new List<int>();
                track.checkPoints.Add((int)(track.notes.Count * pct1));
                track.checkPoints.Add((int)(track.notes.Count * pct2));
                track.checkPoints.Add(track.notes.Count - 1);
            }, (resError) =>
            {
                Debug.LogError("Error:" + resError);
                // The exception is thrown from inside the error callback and reaches
                // fromEncryptedFile only if NoteGeneration calls this callback before
                // LoadFileContent returns.
                throw new InvalidDataException(resError);
            });
        }


    }



    public class Track
    {
        public float startTime;
        public float duration;
        public int length;
        public List<Note> notes;
        public Dictionary<string, List<Event>> controlChanges;
        public int id;
        public int instrumentNumber;
        public string instrument;
        public string instrumentFamily;
        public int channelNumber;
        public bool isPercussion;
        /// <summary>
        /// Indexes into notes where checkpoints fall; the last entry built by Song is the final
        /// note's index.
        /// </summary>
        public List<int> checkPoints;
    }

}
