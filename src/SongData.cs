/*
 * Builds and orders the global song list that the rest of the game reads. Built-in rows from a
 * static table are added first. Then come songs from server JSON cached in PlayerPrefs, or from an
 * embedded default JSON when nothing is cached, and finally songs cached as new. The built-ins
 * must be in the list before the server data is parsed, because server entries whose ids match
 * built-in songs update those entries in place rather than being added again. Star thresholds are
 * then chosen by a remote-config tier and the list is sorted. New songs are kept across sessions
 * by AddToListNewSong and merged back by loadNewSongsCached.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroNor.Parse;
using UnityEngine;
using QuaroNor;
using Pathfinding.Serialization.JsonFx;
using CloudOnce.Internal;

public class SongData
{   
    /// <summary>
    /// Sentinel revision marking a song whose files ship with the app; isLocalSong tests for it.
    /// </summary>
    public const int BUILDIN_SONG_REVISION = -99;
    public const string TYPE_ADS   = "ads";
    public const string TYPE_STAR  = "stars";
    public const string TYPE_DIAMOND = "diamonds";
    /// <summary>
    /// PlayerPrefs key for the JSON of songs cached as new.
    /// </summary>
    public const string PREFS_NEW_SONGS   = "s_new_songs_";

    /// <summary>
    /// Shared song list; sortSongList replaces it with a new list object rather than sorting it in
    /// place.
    /// </summary>
    public static List<SongData> songList = new List<SongData>();

    /// <summary>
    /// Id for which buildSongList skips the "songs/" path prefix.
    /// </summary>
    public static string END_LESS = "EndLess";

    /// <summary>
    /// Columns: title, artist, starsToUnlock, songId (also the file name), leaderboard, EM
    /// threshold, isEncrypted, offsetTime, type; buildSongList checks the row length before reading
    /// the later columns.
    /// </summary>
    private static List<object[]> textData = new List<object[]>
    {
        new object[] {"Emotional EDM", "Unknown", 0, "Emotional EDM", null, 0.35f, true, 0f, TYPE_STAR},
        new object[] {"EDM Party", "Unknown", 1, "EDM Party", null, 0.35f, true, 0f, TYPE_STAR},
        new object[] {"Epic Dubstep Sport", "Unknown", 4, "Epic Dubstep Sport", null, 0.35f, true, 0f, TYPE_ADS},
        new object[] {"Make Them Move", "Unknown", 5, "Make_Them_Move", null, 0.35f, true, 0f, TYPE_STAR}
    };
   
    
    public static List<object[]> endlessSongData = new List<object[]>
    {
        new object[] { "Twinkle", 0 },
        new object[] { "JingleBell", 0 },
        new object[] { "WeWish", 0 }
    };

    public string title;
    public float offsetTime = -0.4f;
    public string artist;
    public int starsToUnlock;
    public string file;
    public string mp3;
    public string type = TYPE_STAR;
    /// <summary>
    /// -1 unless a cloud song supplies a price.
    /// </summary>
    public int price = -1;
    public UnifiedLeaderboard leaderboard = null;

    public bool isEncrypted = false;
    public bool fromDevice = false;

    public int revision;
    public string urlAudio;
    public string urlTrack;
    public string songId;

    public float maxDuration;
    public bool isNewSong;
    public float EMThreshold = 0.35f;
    public int star1;
    public int star2;
    public int star3;

    public int sortIndex;
    
    internal bool fromBuiltin = false;

    public SongData(){
    }

    public SongData(Song cloudSong) {
        parseCloudSongToLocalSong (cloudSong, this);
    }

    public bool isLocalSong ()
    {
        return revision == BUILDIN_SONG_REVISION;
    }

    /// <summary>
    /// Registers every *.bytes file in baseDir as an encrypted device song with a sibling .mp3 of
    /// the same base name; e.g. "A.bytes" becomes id "A" titled "A (Test)". Returns true when at
    /// least one was added; any exception, such as a missing folder, is logged and ends the scan
    /// with whatever was added so far.
    /// </summary>
    private static bool addFiles(string baseDir)
    {
        QuaroNor.Utils.Log("SongData", "Add Files from:" + baseDir);
        bool foundSong = false;
        
        try
        {
            var dir = new System.IO.DirectoryInfo(baseDir);
            var fiArr = dir.GetFiles("*.bytes");
            foreach (var fi in fiArr)
            {
                var songName = fi.Name.Substring(0, fi.Name.LastIndexOf(".bytes"));
                QuaroNor.Utils.Log("SongData", songName);
                var song = new SongData();
                song.title = songName + " (Test)";
                song.artist = string.Empty;
                song.starsToUnlock = 0;
                song.file = baseDir + "/" + fi.Name;
                song.leaderboard = null;
                song.mp3 = baseDir + "/" + songName + ".mp3";
                song.songId = songName;
                song.isEncrypted = true;
                song.fromDevice = true;

                songList.Add(song);
                foundSong = true;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Error: " + e.ToString());
        }

        return foundSong;
    }
    
    private static void addTestSongs()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            addFiles("C:/Magic Twist Songs");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the second folder is tried only when the first yields no songs.
            var found = false;
            var path = "/storage/emulated/0/Magic Twist Songs";
            found = addFiles(path);

            var path1 = "/sdcard/Magic Twist Songs";
            if (!found)
            {
                addFiles(path1);
            }
        }
    }

    public static void buildSongList()
    {
        // Cleared so a rebuild doesn't duplicate entries.
        songList.Clear();

        for (var i = 0; i < textData.Count; i++)
        {
            var textRow = textData[i];
            var song = new SongData();

            song.title = textRow[0].ToString();
            song.artist = textRow[1].ToString();
            song.starsToUnlock = (int)textRow[2];
            // Built-ins use the same threshold for all three tiers, so the tier chosen in
            // sortSongList doesn't move them.
            song.star1 = song.starsToUnlock;
            song.star2 = song.starsToUnlock;
            song.star3 = song.starsToUnlock;
            song.songId = textRow[3].ToString();
            song.revision = BUILDIN_SONG_REVISION;

            // The "songs/" path is replaced by the encrypted path below for rows with seven or
            // more entries, which every current row has.
            if (!textRow [3].ToString ().Equals (END_LESS)) {
				song.file = "songs/" + textRow[3];
			} else {
				song.file = textRow [3].ToString ();
			}

            try
            {
                // A null entry casts to null; the catch covers a value that is not a leaderboard.
                song.leaderboard = (UnifiedLeaderboard)textRow[4];
            }
            catch
            {
                song.leaderboard = null;
            }

            if (textRow.Length >= 6)
            {
                // Unboxing needs an exact float, hence the 0.35f literals in the table.
                song.EMThreshold = (float)textRow[5];
            }

            if (textRow.Length >= 7)
            {
                // With exactly seven entries, reading index 7 throws; the catch then keeps the
                // file, mp3 and isEncrypted values already set and leaves the default offsetTime.
                try
                {
                    song.file = "encrypted/" + textRow[3];
                    song.mp3 = "encrypted/mp3/" + textRow[3] + "";
                    song.isEncrypted = (bool)textRow[6];
                    song.offsetTime = (float)textRow[7];
                }
                catch { }
            }

            //Type
            if(textRow.Length >= 9)
            {
                song.type = (string)textRow[8];
            }

            //Max Duration
            song.maxDuration = RemoteConfig.getInstance().getMaxDurationOfSong(song.songId);

            songList.Add(song);
        }

        // Server JSON cached in PlayerPrefs under this key; when it is null or empty the embedded
        // default list below is used.
        var songListFromServer = PlayerPrefs.GetString("song_list_from_server", null);
        if (!string.IsNullOrEmpty(songListFromServer))
        {
            try
            {
                // A parse failure is logged and drops all server songs, leaving just the built-in ones.
                songList.AddRange(parseSongListFromServer(songListFromServer));
            }
            catch (System.Exception e)
            {
                Debug.LogError("parse song list from server error: " + e.ToString());
            }
        }
        else
        {
            // Fallback catalogue in the same shape as a server response; a parse failure only logs
            // and leaves just the built-ins.
            var defaultSongData = "{\"result\":[{\"songId\":\"Accomplishments\",\"title\":\"Accomplishments\",\"urlAudio\":\"Accomplishments.mp3\",\"urlTrack\":\"Accomplishments.mid.encrypted\",\"starsToUnlock\":7,\"revision\":2,\"type\":\"stars\",\"star1\":17,\"star2\":7,\"star3\":7},{\"songId\":\"Adventurous_Lives\",\"title\":\"Adventurous Lives\",\"urlAudio\":\"Adventurous_Lives.mp3\",\"urlTrack\":\"Adventurous_Lives.mid.encrypted\",\"starsToUnlock\":8,\"revision\":0,\"type\":\"ads\",\"star1\":8,\"star2\":8,\"star3\":8},{\"songId\":\"Brooklyn_Heights\",\"title\":\"Brooklyn Heights\",\"urlAudio\":\"Brooklyn_Heights.mp3\",\"urlTrack\":\"Brooklyn_Heights.mid.encrypted\",\"starsToUnlock\":12,\"revision\":1,\"type\":\"stars\",\"star1\":12,\"star2\":12,\"star3\":12},{\"songId\":\"Electro_Essentials\",\"title\":\"Electro Essentials\",\"urlAudio\":\"Electro_Essentials.mp3\",\"urlTrack\":\"Electro_Essentials.mid.encrypted\",\"starsToUnlock\":13,\"revision\":1,\"type\":\"ads\",\"star1\":13,\"star2\":13,\"star3\":13},{\"songId\":\"Girl_Power\",\"title\":\"Girl Power\",\"urlAudio\":\"Girl_Power.mp3\",\"urlTrack\":\"Girl_Power.mid.encrypted\",\"starsToUnlock\":21,\"revision\":1,\"type\":\"stars\",\"star1\":21,\"star2\":21,\"star3\":21},{\"songId\":\"Hummer\",\"title\":\"Hummer\",\"urlAudio\":\"Hummer.mp3\",\"urlTrack\":\"Hummer.mid.encrypted\",\"starsToUnlock\":28,\"revision\":1,\"type\":\"ads\",\"star1\":28,\"star2\":28,\"star3\":28},{\"songId\":\"Journey_South\",\"title\":\"Journey South\",\"urlAudio\":\"Journey_South.mp3\",\"urlTrack\":\"Journey_South.mid.encrypted\",\"starsToUnlock\":33,\"revision\":2,\"type\":\"stars\",\"star1\":33,\"star2\":33,\"star3\":33},{\"songId\":\"Pump_Da_Club\",\"title\":\"Pump Da Club\",\"urlAudio\":\"Pump_Da_Club.mp3\",\"urlTrack\":\"Pump_Da_Club.mid.encrypted\",\"starsToUnlock\":36,\"revision\":2,\"type\":\"stars\",\"star1\":36,\"star2\":36,\"star3\":36},{\"songId\":\"Great_Achievements\",\"title\":\"Great Achievements\",\"urlAudio\":\"Great_Achievements.mp3\",\"urlTrack\":\"Great_Achievements.mid.encrypted\",\"starsToUnlock\":27,\"revision\":1,\"type\":\"stars\",\"star1\":27,\"star2\":27,\"star3\":27},{\"songId\":\"Trap_To_The_Future\",\"title\":\"Trap To The Future\",\"urlAudio\":\"Trap_To_The_Future.mp3\",\"urlTrack\":\"Trap_To_The_Future.mid.encrypted\",\"starsToUnlock\":39,\"revision\":2,\"type\":\"stars\",\"star1\":39,\"star2\":39,\"star3\":39},{\"songId\":\"Make_Them_Move\",\"title\":\"Make Them Move\",\"urlAudio\":\"Make_Them_Move.mp3\",\"urlTrack\":\"Make_Them_Move.mid.encrypted\",\"starsToUnlock\":4,\"revision\":1,\"type\":\"stars\",\"star1\":4,\"star2\":4,\"star3\":4},{\"songId\":\"Eternity_and_More\",\"title\":\"Eternity and More\",\"urlAudio\":\"Eternity_And_More.mp3\",\"urlTrack\":\"Eternity_And_More.mid.encrypted\",\"starsToUnlock\":6,\"revision\":1,\"type\":\"ads\",\"star1\":6,\"star2\":6,\"star3\":6},{\"songId\":\"Renegade\",\"title\":\"Renegade\",\"urlAudio\":\"Renegade.mp3\",\"urlTrack\":\"Renegade.mid.encrypted\",\"starsToUnlock\":9,\"revision\":1,\"type\":\"stars\",\"star1\":9,\"star2\":9,\"star3\":9}]}";
            try
            {
                songList.AddRange(parseSongListFromServer(defaultSongData));
            }
            catch
            {
                Debug.Log("add default song error");
            }
        }
        
        //build new songs
        loadNewSongsCached();
        
        // Sorting comes after every source has been merged, so server and cached songs take their
        // places among the built-ins.
        sortSongList();

        checkToReorderSongs();
    }

    public static void sortSongList()
    {
        // A star-order value of 1, 2 or 3 copies that tier into starsToUnlock; any other value
        // keeps the current thresholds.
        var order = RemoteConfig.getInstance().getConfigStarOrder();
        foreach (var song in songList)
        {
            switch (order)
            {
                case 1: song.starsToUnlock = song.star1;
                    break;
                case 2: song.starsToUnlock = song.star2;
                    break;
                case 3: song.starsToUnlock = song.star3;
                    break;
            }
        }
        
        // OrderBy is stable, so songs with equal stars and sortIndex keep their insertion order.
        songList = songList.OrderBy(song => song.starsToUnlock).ThenBy(song => song.sortIndex).ToList();
    }

    public static void  loadNewSongsCached()
    {
        // Each cached song whose id is missing from the list is appended as stored; if the id is
        // already there, that entry is only flagged as new. Malformed JSON is silently ignored.
        var cachedNewSongsJson = PlayerPrefs.GetString(PREFS_NEW_SONGS, null);
        if (!string.IsNullOrEmpty(cachedNewSongsJson))
        {
            try
            {
                var listCachedNewSongObj = JsonReader.Deserialize<ListNewSong>(cachedNewSongsJson);
                foreach (var song in listCachedNewSongObj.newSongs)
                {
                    var existedSong = songList.Find(s => s.songId.Equals(song.songId));
                    if (existedSong == null)
                    {
                        songList.Add(song);
                    }
                    else
                    {
                        existedSong.isNewSong = true;
                    }
                }
            }
            catch
            {
                
            }
        }
    }
    
    /// <summary>
    /// Converts a server response into SongData. Entries whose id is both in the current list and
    /// in the built-in table update that existing song and are left out of the returned list.
    /// Deserialization and parse errors propagate to the caller.
    /// </summary>
    public static List<SongData> parseSongListFromServer(string jsonData)
    {
        var songListResponse = JsonReader.Deserialize<SongListResponse>(jsonData);
        var songList = songListResponse.result;
        var newSongList = new List<SongData>();
        foreach (var cloudSong in songList)
        {
            var songBuiltIn = false;
            // Qualified with the class name because the local songList above holds the server
            // entries.
            foreach (var song in SongData.songList)
            {
                if (cloudSong.songId.Equals(song.songId) && isBuildinSong(cloudSong.songId))
                {
                    //add star from cloud
                    songBuiltIn = true;
                    parseCloudSongToLocalSong(cloudSong, song);
                    song.fromBuiltin = true;
                    break;
                }
            }

            if (songBuiltIn)
            {
                continue;
            }

            var localSong = new SongData();
            parseCloudSongToLocalSong(cloudSong, localSong);
            newSongList.Add(localSong);
            // A new song that isn't installed yet is marked unplayed and queued in the game
            // system's pending list.
            if (localSong.isNewSong)
            {
                var installed = SongHelper.isNewSongInstalled(localSong);
                if (!installed)
                {
                    SongHelper.setUnplayedForNewSong(localSong);
                    
                    GameSystem.instance.pendingNewSongs.Add(localSong);
                }
            }
        }

        return newSongList;
    }

    /// <summary>
    /// Copies cloud fields onto localSong. The file becomes "encrypted/&lt;id&gt;" and the mp3
    /// becomes "encrypted/mp3/&lt;id&gt;". maxDuration is parsed with the invariant culture, so a
    /// null or malformed value throws.
    /// </summary>
    private static void parseCloudSongToLocalSong(Song cloudSong, SongData localSong)
    {
        localSong.title = cloudSong.title;
        localSong.artist = cloudSong.artist;
        localSong.starsToUnlock = cloudSong.starsToUnlock;
        localSong.songId = cloudSong.songId;
        localSong.file = "encrypted/" + cloudSong.songId;
        localSong.offsetTime = cloudSong.offsetTime;
        localSong.revision = cloudSong.revision;
        localSong.type = cloudSong.type;
        localSong.isEncrypted = true;
        localSong.mp3 = localSong.file.Replace("encrypted/", "encrypted/mp3/");
        localSong.maxDuration = float.Parse(cloudSong.maxDuration, System.Globalization.CultureInfo.InvariantCulture);
        localSong.isNewSong = cloudSong.isNewSong;
        localSong.star1 = cloudSong.star1;
        localSong.star2 = cloudSong.star2;
        localSong.star3 = cloudSong.star3;
        localSong.sortIndex = cloudSong.sortIndex;
        localSong.price = cloudSong.price;
        // A built-in song with no audio or track URL keeps its bundled files: it is marked local
        // and gets no URLs.
        if (string.IsNullOrEmpty(cloudSong.urlAudio) || string.IsNullOrEmpty(cloudSong.urlTrack))
        {
            if (isBuildinSong(localSong.songId))
            {
                localSong.revision = BUILDIN_SONG_REVISION;
                return;
            }
        }
        // Starts from the song's baseUrl or the configured file host, then switches to baseUrl2, 3
        // or 4 when the URL index selects that one and it is non-empty; e.g. index 3 with an empty
        // baseUrl3 keeps the first choice.
        var host = string.IsNullOrEmpty(cloudSong.baseUrl) ? RemoteConfig.getInstance().getFileHostURL() :cloudSong.baseUrl;
        var songUrlIndex = RemoteConfig.getInstance().getConfigSongUrlIndex();
        if (songUrlIndex == 2 && !string.IsNullOrEmpty(cloudSong.baseUrl2))
        {
            host = cloudSong.baseUrl2;
        }
        else if (songUrlIndex == 3 && !string.IsNullOrEmpty(cloudSong.baseUrl3))
        {
            host = cloudSong.baseUrl3;
        }
        else if (songUrlIndex == 4 && !string.IsNullOrEmpty(cloudSong.baseUrl4))
        {
            host = cloudSong.baseUrl4;
        }
        // Plain concatenation; no separator is inserted between host and path.
        localSong.urlAudio = host + cloudSong.urlAudio;
        localSong.urlTrack = host + cloudSong.urlTrack;
    }

    internal static void checkToReorderSongs()
    {
        // Moves Make_Them_Move to 1 star and forces it local, shifts EDM Party to 4, then
        // re-sorts. The star tiers move too, as the sort takes starsToUnlock from them.
        if (RemoteConfig.getInstance().getConfigNewOrderSongMakeThemMove())
        {
            foreach (var song in songList)
            {
                if (song.songId.Equals("Make_Them_Move"))
                {
                    song.starsToUnlock = song.star1 = song.star2 = song.star3 = 1;
                    song.revision = BUILDIN_SONG_REVISION;
                }
                else if (song.songId.Equals("EDM Party"))
                {
                    song.starsToUnlock = song.star1 = song.star2 = song.star3 = 4;
                }
            }

            sortSongList();
        }

        // Logs the final order of ids.
        foreach (var song in songList)
        {
            Utils.Log("SongData", "song id=" + song.songId);
        }
    }

    /// <summary>
    /// Counts back from the end: with 10 songs and deltaIndex 2 it returns the id at index 7. When
    /// out of range it returns the literal string "null", not a null reference.
    /// </summary>
    public static string getLastSongId(int deltaIndex = 0) {
        var lastSongId = "null";
        var lindex = songList.Count - 1 - deltaIndex;
        if(lindex >= 0 && lindex < songList.Count){
            lastSongId = songList [lindex].songId;
        }

        return lastSongId;
    }

    /// <summary>
    /// Appends songData to the stored new-song list unless its id is already there. Stored data
    /// that fails to parse is replaced by a list holding only this song. The result is written back
    /// and saved at once.
    /// </summary>
    public static void AddToListNewSong(SongData songData) {
        var dataStr = PlayerPrefs.GetString (PREFS_NEW_SONGS, null);
        var listNewSong = new ListNewSong ();
        if (string.IsNullOrEmpty (dataStr)) {
            listNewSong = new ListNewSong ();
            listNewSong.newSongs = new List<SongData>();
            listNewSong.newSongs.Add (songData);
        } else {
            try {
                var currentNewSong = JsonReader.Deserialize<ListNewSong> (dataStr);
                foreach (var ns in currentNewSong.newSongs) {
                    if (ns.songId.Equals(songData.songId)) {
                        return;
                    }
                }
                currentNewSong.newSongs.Add (songData);
                listNewSong = currentNewSong;
            } catch (System.Exception e) {
                Debug.LogError ("parse current new song error: " + e.ToString ());
                listNewSong = new ListNewSong ();
                listNewSong.newSongs = new List<SongData> ();
                listNewSong.newSongs.Add (songData);
            }
        }

        dataStr = JsonWriter.Serialize (listNewSong);
        PlayerPrefs.SetString (PREFS_NEW_SONGS, dataStr);
        PlayerPrefs.Save ();
    }

    public static bool isBuildinSong(string songId)
    {
        // Matches against the id column of the built-in table, not against titles.
        var songData = textData.Find(songText => songId.Equals(songText[3].ToString()));
        return songData != null;
    }
    
}

/// <summary>
/// Wrapper so the new-song list can be serialized to and from JSON as one object.
/// </summary>
public class ListNewSong
{
    public List<SongData> newSongs;
}
