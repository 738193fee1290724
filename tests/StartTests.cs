using System.IO;
using System.Linq;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests : Fresh
    {
        void Launch(bool firstTime)
        {
            Directory.CreateDirectory(dataDir);
            if (!firstTime) File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), "{\"played_in_the_first_time\":1}");
            Host.Program.Boot(dataDir);
            new Host.Commands(TextWriter.Null).Run("wait 5");
        }

        [Fact]
        public void LaterLaunchOpensTheSongListWithOneRowPerSong()
        {
            Launch(firstTime: false);
            Assert.True(SceneManager.GetSceneByName("Songbook").isLoaded);
            string[] rows = Object.FindObjectsOfType<SongHolder>().Select(r => r.title.text).ToArray();
            string[] songs = SongData.songList.Where(s => s.songId != SongData.END_LESS).Select(s => s.title).ToArray();
            Assert.Equal(songs, rows);
            Assert.Equal("0", GameObject.Find("Diamonds").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void FirstLaunchGoesToTheFirstSongInsteadOfTheSongList()
        {
            Launch(firstTime: true);
            Assert.False(SceneManager.GetSceneByName("Songbook").isLoaded);
            Assert.Equal(SongData.songList.First(s => s.songId != SongData.END_LESS), GameManager.songData);
        }
    }
}
