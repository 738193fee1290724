using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine with an empty data folder for each test.</summary>
    public abstract class Fresh : IDisposable
    {
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        protected Fresh()
        {
            Engine.Reset(dataDir);
            // The same track layouts and draws in every run, whatever ran before.
            UnityEngine.Random.InitState(7);
        }

        public virtual void Dispose()
        {
            // The objects leave the static events and the event bus, as when the app closes: a next test's run must not
            // reach them.
            foreach (UnityEngine.Transform t in UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>())
                if (t.parent == null) UnityEngine.Object.Destroy(t.gameObject);
            Engine.Frame();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
