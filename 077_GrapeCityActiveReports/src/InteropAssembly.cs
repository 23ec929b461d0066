/*
 * Lazily creates one shared instance that tries once to locate an interop assembly, then
 * instantiates an OLE handler type from it by reflection. Failures are absorbed: loading errors
 * leave the assembly null, and GreateOleHandler returns null instead of throwing. Initialized
 * reports whether the assembly is still usable.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;

namespace GrapeCity.ActiveReports
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InteropAssembly
    {
        private static InteropAssembly _instance;
        private Assembly _assembly;

        public static InteropAssembly Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InteropAssembly();
                }
                return _instance;
            }
        }

        private InteropAssembly()
        {
            try
            {
                _assembly = LoadAssembly();
            }
            catch (Exception)
            {
            }
        }

        public object GreateOleHandler()
        {
            if (_assembly == null)
            {
                return null;
            }
            try
            {
                var type = _assembly.GetType("GrapeCity.ActiveReports.Interop.UOleObject");
                if (type == null)
                {
                    return null;
                }
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException ex)
            {
                // A failed type initializer cannot be retried in the same application domain, so
                // the assembly is dropped; Initialized turns false and later calls return null at
                // once.
                if (ex.InnerException is TypeInitializationException)
                {
                    _assembly = null;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public bool Initialized
        {
            get
            {
                return _assembly != null;
            }
        }

        private static Assembly LoadAssembly()
        {
            // An already loaded copy, matched by simple name ignoring case, is reused before any
            // load is attempted.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Compare(assembly.GetName().Name, "SOLDENIX.ActiveReports.Interop", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return assembly;
                }
            }

            try
            {
                return Assembly.Load("SOLDENIX.ActiveReports.Interop, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff");
            }
            catch (Exception)
            {
                // Falls back to the DLL beside the executing assembly, turning its code-base URI
                // into a local file path. A failure here propagates to the constructor, which
                // swallows it.
                return Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath), "SOLDENIX.ActiveReports.Interop.dll"));
            }
        }
    }
}
