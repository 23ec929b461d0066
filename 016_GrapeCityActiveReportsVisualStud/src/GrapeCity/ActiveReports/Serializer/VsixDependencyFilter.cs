/*
 * Decides which assemblies are served from the extension's install directory and loads them.
 * Resolve first filters the requested name through ShouldLoadFromVsix. It then reuses an assembly
 * already in the current AppDomain that matches the name, the culture, a version at least the
 * requested one and any requested public key token. Only when none matches does it load the DLL
 * from disk. Failed lookups return null, and problems go to optional warning or error callbacks.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Serializer
{
	internal static class VsixDependencyFilter
	{
		public const string InstallDirKey = "SOLDENIX.ActiveReports.VsixInstallDir";

		private const string ArPrefix = "SOLDENIX.ActiveReports";

		public static bool ShouldLoadFromVsix(string simpleName)
		{
			if (string.IsNullOrEmpty(simpleName))
			{
				return false;
			}

			// A name with ArPrefix still loads from the install directory when it fits one of
			// these patterns. An ArPrefix name ending in .DataEngine gets past the check below and
			// returns true, while any other ArPrefix name returns false.
			var secondPartyPlugin = simpleName.Contains(".DataProviders.") ||
				simpleName.EndsWith(".ExpressionInfo") ||
				simpleName.EndsWith(".DataEngine") ||
				simpleName.EndsWith(".Design.AI") ||
				simpleName.EndsWith(".Design.AI.Reporting");

			if (simpleName.StartsWith(ArPrefix) && !secondPartyPlugin)
			{
				return false; // stay single-copy with the host
			}
			if (simpleName.Equals("GrapeCity.ActiveReports"))
			{
				return false;
			}
			if (simpleName.StartsWith("Microsoft.VisualStudio"))
			{
				return false;
			}

			// Any name not excluded above loads only if it is in this fixed list; an unlisted name
			// returns false.
			return secondPartyPlugin ||
				simpleName.StartsWith("MySqlConnector") ||
				simpleName.StartsWith("Npgsql") ||
				simpleName.StartsWith("DocumentFormat.OpenXml") ||
				simpleName.Equals("System.Numerics") ||
				simpleName.Equals("System.IO.Compression") ||
				simpleName.Equals("System.Buffers") ||
				simpleName.Equals("System.Memory") ||
				simpleName.Equals("System.Threading.Tasks.Extensions") ||
				simpleName.Equals("System.Runtime.CompilerServices.Unsafe") ||
				simpleName.Equals("Microsoft.Bcl.AsyncInterfaces") ||
				simpleName.StartsWith("Microsoft.Extensions.DependencyInjection") ||
				simpleName.Equals("Microsoft.Extensions.Logging.Abstractions") ||
				simpleName.Equals("System.Diagnostics.DiagnosticSource") ||
				simpleName.Equals("System.Threading.Channels") ||
				simpleName.Equals("System.Text.Json") ||
				simpleName.Equals("System.Text.Encodings.Web");
		}

		public static Assembly Resolve(AssemblyName requested, string installDir, Action<string> logError = null, Action<string> logWarning = null)
		{
			if (!ShouldLoadFromVsix(requested.Name))
			{
				return null;
			}
			// An already-loaded match is reused before the disk is touched, so a second copy is
			// not loaded.
			return FindLoaded(requested) ?? TryLoad(installDir, requested, logError, logWarning);
		}

		public static Assembly TryLoad(string installDir, string simpleName, Action<string> logError = null)
		{
			// The name built here has no version or culture, so the version check is skipped and
			// only the root folder is searched.
			return TryLoad(installDir, new AssemblyName(simpleName), logError);
		}

		public static Assembly TryLoad(string installDir, AssemblyName requested, Action<string> logError = null, Action<string> logWarning = null)
		{
			if (string.IsNullOrEmpty(installDir))
			{
				return null;
			}
			try
			{
				// A request for X with culture de looks for installDir/de/X.dll.
				var dir = string.IsNullOrEmpty(requested.CultureName) ? installDir : Path.Combine(installDir, requested.CultureName);
				var candidate = Path.Combine(dir, requested.Name + ".dll");
				if (!File.Exists(candidate))
				{
					return null;
				}
				// Reject candidates older than the requested version.
				if (requested.Version != null)
				{
					var onDisk = AssemblyName.GetAssemblyName(candidate).Version;
					if (onDisk < requested.Version)
					{
						Report(logWarning, $"Not loading '{candidate}' (version {onDisk}): '{requested.FullName}' is requested.");
						return null;
					}
				}
				return Assembly.LoadFrom(candidate);
			}
			catch (Exception ex)
			{
				// Any failure, such as an unreadable file, is reported as an error and yields
				// null.
				Report(logError, $"Cannot load '{requested.Name}' from '{installDir}': {ex}");
				return null;
			}
		}

		public static Assembly FindLoaded(AssemblyName requested)
		{
			var requestedToken = requested.GetPublicKeyToken();
			foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
			{
				// The trailing comma keeps a request for System.Memory from matching
				// System.Memory.Data.
				if (loaded.IsDynamic || !loaded.FullName.StartsWith(requested.Name + ",", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				var loadedName = loaded.GetName();
				// A null or empty requested token accepts any signing, and a null requested
				// version accepts any version.
				if (string.Equals(loadedName.Name, requested.Name, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(loadedName.CultureName ?? "", requested.CultureName ?? "", StringComparison.OrdinalIgnoreCase)
					&& (requested.Version == null || loadedName.Version >= requested.Version)
					&& (requestedToken == null || requestedToken.Length == 0 || TokensEqual(requestedToken, loadedName.GetPublicKeyToken())))
				{
					return loaded;
				}
			}
			return null;
		}

		static bool TokensEqual(byte[] expected, byte[] actual)
		{
			if (actual == null || actual.Length != expected.Length)
			{
				return false;
			}
			for (int i = 0; i < expected.Length; i++)
			{
				if (expected[i] != actual[i])
				{
					return false;
				}
			}
			return true;
		}

		static void Report(Action<string> logError, string message)
		{
			// Callback exceptions are swallowed so that logging cannot break resolution; warnings
			// also pass through this parameter.
			try { logError?.Invoke(message); } catch { }
		}
	}
}
