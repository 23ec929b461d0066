/*
 * Loads a UI Automation provider assembly from a file on first use and returns accessibility
 * provider handles that it creates through reflection. The single instance is created under a lock
 * on first access. If loading fails, every later request returns IntPtr.Zero.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal sealed class UIAutomationPluginLoader
    {

        UIAutomationPluginLoader()
        {
            try
            {
                // Any failure here is swallowed and leaves uiAutomationProvider null.
                uiAutomationProvider = System.Reflection.Assembly.LoadFrom("UIAutomationProviders.dll");
            }
            catch
            {
            }
        }

        public static UIAutomationPluginLoader Instance
        {
            get
            {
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

        public IntPtr GetProviderResult(IntPtr wparam, IntPtr lparam, string type, Control control)
        {
            if (uiAutomationProvider == null)
            {
                return IntPtr.Zero;
            }
            try
            {
                // type must name a type in the loaded assembly whose constructor takes the
                // control. A missing type, constructor or method, or a result that is not an
                // IntPtr, throws and ends in IntPtr.Zero.
                var obj = Activator.CreateInstance(uiAutomationProvider.GetType(type), new object[] { control });
                var method = obj.GetType().GetMethod("GetRawElementProvider", new Type[] { typeof(IntPtr), typeof(IntPtr) });
                var result = method.Invoke(obj, new object[] { wparam, lparam });
                return ((IntPtr)result);
            }
            catch
            {
            }
            return IntPtr.Zero;
        }

        private System.Reflection.Assembly uiAutomationProvider;

        private static UIAutomationPluginLoader instance = null;
        private static readonly object padlock = new object();
    }
}
