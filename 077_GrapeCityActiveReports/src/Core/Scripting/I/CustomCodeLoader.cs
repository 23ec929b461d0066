/*
 * Validates the inputs, creates a CustomCodeProxy through the loader's CreateInstanceAndUnwrap,
 * and asks it to build the custom code module. Empty custom code returns null before any proxy is
 * created. When source text is present, the module is built under an asserted unrestricted
 * permission set, and a SecurityException turns into a null result.
 */
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using System;
using System.CodeDom.Compiler;
using System.Security;
using System.Reflection;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Collections.Concurrent;
using GrapeCity.ActiveReports.Core.Scripting;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.Core.Scripting.I
{
	internal static class CustomCodeLoader
	{
		public static object Build(IAssemblyLoader assemblyLoader, CustomCode customCode, IInstanceFactory instanceFactory)
		{
			if (assemblyLoader == null)
			{
				throw new InvalidOperationException("IAssemblyLoader is not available");
			}

			if (customCode == null)
			{
				throw new ArgumentNullException(nameof(customCode));
			}

			if (customCode.IsEmpty)
			{
				return null;
			}

			var proxy = Create(assemblyLoader, instanceFactory);
			if (!string.IsNullOrEmpty(customCode.Code))
			{
				var permission = new PermissionSet(PermissionState.Unrestricted);
				// The assert is undone in finally whether CreateModule returns or throws.
				// Exceptions other than SecurityException still propagate to the caller.
				permission.Assert();
				try
				{
					return proxy.CreateModule(customCode);
				}
				catch (SecurityException)
				{
				}
				finally
				{
					PermissionSet.RevertAssert();
				}

				return null;
			}

			return proxy.CreateModule(customCode);
		}

		private static CustomCodeProxy Create(IAssemblyLoader assemblyLoader, IInstanceFactory instanceFactory)
		{
			CustomCodeProxy proxy = null;
			// If the reflection assert or the creation raises SecurityException, the helper calls
			// this lambda again with false. The lambda ignores the flag, so proxy creation is
			// still attempted.
			SecurityAssertHelper.ExecuteWithMemberAccessAssert(_ =>
			{
				proxy = (CustomCodeProxy)assemblyLoader.CreateInstanceAndUnwrap(
					typeof(CustomCodeProxy).Assembly.FullName,
					typeof(CustomCodeProxy).FullName,
					new object[] { assemblyLoader, instanceFactory });
			});
			return proxy;
		}
	}
}
