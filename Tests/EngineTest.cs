using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs each test as the host runs the program: a fresh scene and data folder on this thread.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataRoot;

        protected EngineTest()
        {
            EngineLoop.BindToCurrentThread();
            EngineLoop.Reset();
            DataRoot = Path.Combine(Path.GetTempPath(), "i4meeting-tests", Guid.NewGuid().ToString("N"));
            Application.RootFolder = DataRoot;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.isBatchMode = false;
            Lean.Localization.LeanLocalization.ClearPhrases();
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
