// Stand-in for the game engine's Unity.Profiling.ProfilerMarker: a named marker whose scopes
// measure nothing (there is no profiler here).
using System;

namespace Unity.Profiling
{
    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(string name) { }

        public AutoScope Auto() => default;

        public readonly struct AutoScope : IDisposable
        {
            public void Dispose() { }
        }
    }
}
