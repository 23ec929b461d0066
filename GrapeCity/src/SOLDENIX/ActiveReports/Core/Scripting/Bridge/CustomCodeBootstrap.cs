/*
 * Creates a RemoteCodeHost through the report's IAssemblyLoader and asks it to build the custom
 * code module from a CustomCode bundle. Build validates its inputs and returns null for an empty
 * bundle. Only when there is source code to compile does it run the build under an asserted
 * unrestricted permission set, reverted in a finally block. CreateProxy makes the host instance
 * via the loader, passing the loader and instance factory as constructor arguments, under a
 * reflection member-access assert.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

#pragma warning disable 1591
#region Designer generated code

namespace GrapeCity.ActiveReports.Core.Scripting.Bridge
{
    internal static class CustomCodeBootstrap
    {
        public static object Build(GrapeCity.ActiveReports.Core.Scripting.IAssemblyLoader assemblyLoader,
                                   GrapeCity.ActiveReports.Core.Rendering.Remote.CustomCode customCode,
                                   GrapeCity.ActiveReports.Core.Rendering.Remote.IInstanceFactory instanceFactory)
        {
            if (assemblyLoader == null)
            {
                throw new InvalidOperationException("IAssemblyLoader is not available");
            }
            if (customCode == null)
            {
                throw new ArgumentNullException(nameof(customCode));
            }
            // A bundle whose code, modules and class instances are all empty yields no module.
            if (customCode.IsEmpty)
            {
                return null;
            }

            var proxy = CreateProxy(assemblyLoader, instanceFactory);
            // Compiling report code runs under the unrestricted assert; a SecurityException during
            // it is swallowed and Build returns null instead of a module.
            if (!string.IsNullOrEmpty(customCode.Code))
            {
                new System.Security.PermissionSet(System.Security.Permissions.PermissionState.Unrestricted).Assert();
                try
                {
                    return proxy.BuildCustomCodeModule(customCode);
                }
                catch (System.Security.SecurityException)
                {
                }
                finally
                {
                    System.Security.PermissionSet.RevertAssert();
                }
                return null;
            }
            else
            {
                // With modules or class instances but no code, nothing is compiled, so the build
                // runs without any assert.
                return proxy.BuildCustomCodeModule(customCode);
            }
        }

        private static GrapeCity.ActiveReports.Core.Scripting.Bridge.RemoteCodeHost CreateProxy(GrapeCity.ActiveReports.Core.Scripting.IAssemblyLoader assemblyLoader, GrapeCity.ActiveReports.Core.Rendering.Remote.IInstanceFactory instanceFactory)
        {
            GrapeCity.ActiveReports.Core.Scripting.Bridge.RemoteCodeHost proxy = null;
            // If asserting member access throws a SecurityException, ExecuteWithAssert calls this
            // lambda with false; the flag is ignored here, so creation is attempted without the
            // assert.
            AssertHelper.ExecuteWithMemberAccessAssert(_ =>
                                                  {
                                                      // create the remote object instance
                                                      proxy = (GrapeCity.ActiveReports.Core.Scripting.Bridge.RemoteCodeHost)assemblyLoader.CreateInstanceAndUnwrap(
                                                          typeof(GrapeCity.ActiveReports.Core.Scripting.Bridge.RemoteCodeHost).Assembly.FullName,
                                                          typeof(GrapeCity.ActiveReports.Core.Scripting.Bridge.RemoteCodeHost).FullName,
                                                          new object[]
                                                              {
                                                                  assemblyLoader,
                                                                  instanceFactory
                                                              });
                                                  });
            return proxy;
        }
    }
}
#endregion Designer generated code
