/*
 * Keeps one service instance per type, keyed by the exact generic argument given when adding.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal sealed class ServiceContainer : GrapeCity.Viewer.Common.IServiceContainer
    {
        /// <summary>
        /// Registering the same type twice throws, since Dictionary.Add rejects duplicate keys.
        /// </summary>
        public void AddService<T>(T serviceInstance) => _services.Add(typeof(T), serviceInstance);
        public void RemoveService<T>() => _services.Remove(typeof(T));
        /// <summary>
        /// A type with nothing registered yields default, such as null.
        /// </summary>
        public T GetService<T>() => _services.TryGetValue(typeof(T), out var service) ? (T)service : default;
        
        private readonly System.Collections.Generic.IDictionary<System.Type, object> _services = new System.Collections.Generic.Dictionary<System.Type, object>();
    }
}
