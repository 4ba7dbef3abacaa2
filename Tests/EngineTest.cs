/*
 * Base class for the engine-backed tests. Its constructor binds the engine loop to the test thread
 * and resets it, then gives the test its own temporary data folder. It also puts the application,
 * localization, input, XR, voice and network-error statics back to fixed defaults. Dispose resets
 * the loop again. The assembly attribute stops tests from running in parallel, since they all
 * share this static state.
 */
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
        /// <summary>
        /// A fresh folder per test, so files written by one test never reach the next.
        /// </summary>
        protected readonly string DataRoot;

        protected EngineTest()
        {
            EngineLoop.BindToCurrentThread();
            EngineLoop.Reset();
            DataRoot = Path.Combine(Path.GetTempPath(), "i4meeting-tests", Guid.NewGuid().ToString("N"));
            Application.RootFolder = DataRoot;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.isBatchMode = false;
            Application.version = "1.0.0";
            // Phrases, languages and tokens added by one test are cleared, and English is selected
            // for the next.
            Lean.Localization.LeanLocalization.ClearPhrases();
            Lean.Localization.LeanLocalization.ClearLanguages();
            Lean.Localization.LeanLocalization.ClearTokens();
            Lean.Localization.LeanLocalization.CurrentLanguage = "English";
            Rewired.ReInput.Reset();
            UnityEngine.XR.InputDevices.Reset();
            UnityEngine.XR.XRSettings.enabled = false;
            Microsoft.MixedReality.Toolkit.MixedRealityServiceRegistry.Reset();
            Mumble.MumbleClient.ConnectionFails = false;
            RENDABEX.i4MEETING.Network.Core.RENDABEXNetworkError.ShortNetworkError = RENDABEX.i4MEETING.Network.Core.RENDABEXShortNetworkError.Nothing;
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
