/*
 * Resolves a design-time service of type T from the provider itself, else from the provider's
 * IDesignerHost, returning null when neither supplies it.
 */
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DesignServiceExtensions
    {
        public static T GetDesignService<T>(this IServiceProvider provider) where T : class
        {
            var desiredObj = provider.GetService(typeof(T)) as T;
            if (desiredObj != null) return desiredObj;

            var host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            return host?.GetService(typeof(T)) as T;
        }
    }
}
