/*
 * Returns a service of type T from the provider, or else from the IDesignerHost that the same
 * provider offers, and returns null when neither supplies it.
 */
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DesignServiceExtensions
    {
        public static T GetDesignService<T>(this System.IServiceProvider provider) where T : class
        {
            var svc = provider.GetService(typeof(T)) as T;
            if (svc != null)
            {
                return svc;
            }

            var designerHost = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designerHost == null)
            {
                return default(T);
            }

            return designerHost.GetService(typeof(T)) as T;
        }
    }
}
