// Stand-in for the Mixed Reality Toolkit's teleport and spatial awareness types: service
// interfaces and the teleport pointer (a holder; no pointer is cast).
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public interface IMixedRealityTeleportSystem : IMixedRealityService
    {
    }

    public interface IMixedRealityTeleportPointer : IMixedRealityPointer
    {
    }

    public class TeleportPointer : MonoBehaviour, IMixedRealityTeleportPointer
    {
        public bool IsInteractionEnabled { get; set; } = true;
    }
}

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public interface IMixedRealitySpatialAwarenessSystem : IMixedRealityService
    {
    }
}
