/*
 * A service registry keyed by type: services are added, removed and fetched by type parameter.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IServiceContainer
	{
		void AddService<T>(T serviceInstance);
		void RemoveService<T>();
		T GetService<T>();
	}
}
