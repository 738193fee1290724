/*
 * Runs the app against a local test server that each test's constructor starts. Dispose stops the
 * server and clears User.main so no signed-in user leaks into the next test. The tests check three
 * things. Boot merges the server's song list with a song cached from an earlier push without
 * showing it twice, and it loads store products. Failed downloads hand null to their callbacks and
 * leave the cached files alone. A best record is merged field by field from server and client.
 */
using System.IO;
using System.Linq;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServerTests : Fresh
    {
        const string Song = "encrypted/Night_Drive";
        readonly ParseServer.Server server;

        public ServerTests()
        {
            server = Backend.StartServer();
        }

        public override void Dispose()
        {
            server.Stop();
            User.main = null;
            base.Dispose();
        }

        [Fact]
        public void BootTakesTheSongListAndProductsFromTheServer()
        {
            // Night Drive was also pushed to this phone before (a cached new song): still one row.
            Launch(("s_new_songs_", "{\"newSongs\":[{\"songId\":\"Night_Drive\",\"title\":\"Night Drive\",\"file\":\"encrypted/Night_Drive\",\"mp3\":\"encrypted/mp3/Night_Drive\",\"type\":\"stars\"}]}"));
            // These are the titles of every song row in any loaded scene.
            string[] rows = Object.FindObjectsOfType<SongHolder>().Select(r => r.title.text).ToArray();
            // Assert.Single with a value requires exactly one row titled Night Drive, even though
            // the song comes from both the cache and the server.
            Assert.Single(rows, "Night Drive");
            Assert.Contains("Pixel Rain", rows);
            Assert.Contains("Renegade", rows);
            // The track URL is built from the local server's port, which shows the song list came
            // from this server.
            Assert.Contains("http://127.0.0.1:" + server.Port + "/tracks/Pixel_Rain.mid", SongData.songList.Select(s => s.urlTrack));
            Assert.Contains(IAPManager.products, p => p.value == 4000);
        }

        [Fact]
        public void AFailedDownloadLeavesTheCachedFileAndGivesNoData()
        {
            Launch();
            string text = Path.Combine(dataDir, "Localization", "EN.txt"), picture = Path.Combine(dataDir, "picture.png");
            Directory.CreateDirectory(Path.GetDirectoryName(text));
            File.WriteAllText(text, "cached");
            File.WriteAllText(picture, "cached");
            // Both values start as non-null so that the null assertions prove the callbacks ran
            // and passed null.
            string gotText = "";
            Texture gotPicture = new Texture2D(1, 1);
            // Both downloads run as coroutines on GameSystem.instance, and the one-second wait
            // lets them fail before the checks.
            GameSystem.instance.StartCoroutine(DownloadHelper.downloadTextFile(server.BaseUrl + "lang/XX.txt", text, s => gotText = s));
            GameSystem.instance.StartCoroutine(DownloadHelper.downloadTexture(server.BaseUrl + "images/none.png", picture, t => gotPicture = t));
            Run("wait 1");
            Assert.Null(gotText);
            Assert.Equal("cached", File.ReadAllText(text));
            Assert.Null(gotPicture);
            Assert.Equal("cached", File.ReadAllText(picture));
        }

        [Fact]
        public void ARecordIsKeptOnlyWhenBetterAndTheClientTakesTheBest()
        {
            string uid = server.SignUp("Ann", "VN", "fb1");
            // The server already holds 500 points and 2 stars for this user.
            server.Call("updateNewSongRecord", "uid", uid, "songId", Song, "score", "500", "stars", "2");
            Launch(("user_uid", uid), ("user_providerUid", "fb1"));
            // The client sends 300 points and 3 stars. The merged best keeps the server's 500 and
            // the client's 3, so score and stars are each taken at their maximum separately.
            ParseClient.updateNewSongRecord(Song, 300, 3);
            Run("wait 1");
            Assert.Equal(500, Score.loadBestScore(Song));
            Assert.Equal(3, Score.loadBestStars(Song));
        }
    }
}
