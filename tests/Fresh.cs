using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine with an empty data folder for each test, and the steps the tests share.</summary>
    public abstract class Fresh : IDisposable
    {
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        protected Fresh()
        {
            Engine.Reset(dataDir);
            // A new process: a run that an earlier test left playing must not swallow this one's first tap,
            // and a popup that it left showing must not hold up this one's.
            GameManager.isPlaying = false;
            PopupQueue.clear();
            // The same track layouts and draws in every run, whatever ran before.
            UnityEngine.Random.InitState(7);
        }

        /// <summary>A host command: wait, click, tap, back ...</summary>
        protected static void Run(string command) => new Host.Commands(TextWriter.Null).Run(command);
        protected static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
        protected static GameManager Game => UnityEngine.Object.FindObjectOfType<GameManager>();
        /// <summary>The day's reward claimed, so the song list opens with no popup.</summary>
        protected static (string key, object value) ClaimedToday => ("prefs_claim_daily", int.Parse(DateTime.Now.ToString("yyyyMMdd")));

        /// <summary>A later launch of a new process (no user in memory) with these PlayerPrefs: Boot().</summary>
        protected void Launch(params (string key, object value)[] prefs)
        {
            var all = new Dictionary<string, object> { ["played_in_the_first_time"] = 1 };
            foreach (var (key, value) in prefs) all[key] = value;
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), JsonConvert.SerializeObject(all));
            User.main = null;
            Boot();
        }

        /// <summary>The app starts on the data folder as it is (without PlayerPrefs: the first launch) and runs 5 s.</summary>
        protected virtual void Boot()
        {
            Host.Program.Boot(dataDir);
            Run("wait 5");
        }

        /// <summary>The app closes: its objects go (OnDisable, OnDestroy) and leave the static events and the event bus.</summary>
        protected static void CloseApp()
        {
            foreach (UnityEngine.Transform t in UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>())
                if (t.parent == null) UnityEngine.Object.Destroy(t.gameObject);
            Engine.Frame();
        }

        public virtual void Dispose()
        {
            // As when the app closes: a next test's run must not reach these objects.
            CloseApp();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
