/*
 * Checks that a later launch opens the song list with one row per song in list order and a zero
 * diamond count.
 */
using System.Linq;
using QuaroNor.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : Fresh
    {
        [Fact]
        public void LaterLaunchOpensTheSongListWithOneRowPerSong()
        {
            Launch();
            Assert.True(Loaded("Songbook"));
            string[] rows = Object.FindObjectsOfType<SongHolder>().Select(r => r.title.text).ToArray();
            // The endless entry has no row, so it is dropped before comparing titles in order.
            string[] songs = SongData.songList.Where(s => s.songId != SongData.END_LESS).Select(s => s.title).ToArray();
            Assert.Equal(songs, rows);
            Assert.Equal("0", GameObject.Find("Diamonds").GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}
