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
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
