// Stand-in for the game engine's profiler markers (Unity.Profiling): a named section of code that
// the profiler would time. Nothing is measured here.
using System;

namespace Unity.Profiling
{
    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>Begins the section; it ends when the returned scope is disposed.</summary>
        public AutoScope Auto() => new AutoScope();

        public readonly struct AutoScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
