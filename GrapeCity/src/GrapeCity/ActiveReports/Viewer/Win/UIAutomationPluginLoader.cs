/*
 * Loads an assembly file once per process and uses it to build UI Automation providers through
 * reflection. Instance creates the single loader under a lock, and the constructor tries the load
 * and ignores any failure, which leaves the assembly null. GetProviderResult looks up the named
 * type, constructs it with the viewer control, calls its GetRawElementProvider(hwnd, objId) and
 * returns the pointer it gives back.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal sealed class UIAutomationPluginLoader
    {
        private static UIAutomationPluginLoader instance = null;
        private Assembly uiAutomationProvider = null;
        private static readonly object padlock = new object();

        private UIAutomationPluginLoader()
        {
            try
            {
                uiAutomationProvider = Assembly.LoadFrom("UIAutomationProviders.dll");
            }
            catch
            {
            }
        }

        public static UIAutomationPluginLoader Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so callers arriving
                // together on first use still share one loader.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new UIAutomationPluginLoader();
                    }

                    return instance;
                }
            }
        }

        public IntPtr GetProviderResult(IntPtr hwnd, IntPtr objId, string type, Control viewer)
        {
            if (uiAutomationProvider != null)
            {
                try
                {
                    var providerType = uiAutomationProvider.GetType(type);
                    // The named type must have a public constructor that accepts the viewer
                    // control.
                    var provider = Activator.CreateInstance(providerType, new object[] { viewer });
                    var method = provider.GetType().GetMethod("GetRawElementProvider", new[] { typeof(IntPtr), typeof(IntPtr) });
                    var result = method.Invoke(provider, new object[] { hwnd, objId });
                    // A missing type or method, or a result that is not an IntPtr, throws here and
                    // falls through to IntPtr.Zero.
                    return (IntPtr)result;
                }
                catch
                {
                }
            }

            return IntPtr.Zero;
        }
    }
}
