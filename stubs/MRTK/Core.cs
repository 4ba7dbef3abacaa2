// Stand-in for the Mixed Reality Toolkit's core: its service registry and CoreServices. The
// registry starts with the input system (as the toolkit's profile would add it); other services
// (teleport, spatial awareness, the device manager) are added with the stand-in AddService.
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Input;

namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityService
    {
    }

    public static class MixedRealityServiceRegistry
    {
        private static readonly List<IMixedRealityService> services = new List<IMixedRealityService> { new MixedRealityInputSystem() };

        public static bool TryGetService<T>(out T service) where T : IMixedRealityService
        {
            service = services.OfType<T>().FirstOrDefault();
            return service != null;
        }

        /// <summary>Stand-in: registers a service.</summary>
        public static void AddService(IMixedRealityService service) => services.Add(service);

        /// <summary>Stand-in: unregisters a service.</summary>
        public static void RemoveService(IMixedRealityService service) => services.Remove(service);

        /// <summary>Stand-in: back to a fresh input system alone (between test runs).</summary>
        public static void Reset()
        {
            services.Clear();
            services.Add(new MixedRealityInputSystem());
        }
    }

    public static class CoreServices
    {
        public static IMixedRealityInputSystem InputSystem
            => MixedRealityServiceRegistry.TryGetService(out IMixedRealityInputSystem inputSystem) ? inputSystem : null;
    }
}
