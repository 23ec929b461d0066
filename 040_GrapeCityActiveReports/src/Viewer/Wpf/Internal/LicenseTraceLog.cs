/*
 * Collects license lookup events in call order and hands them back later as mode keys paired with
 * printable fields. Each recording method appends one entry under a fixed mode string. The
 * licenses.licx methods fix the path themselves, while the Sa3licx methods take it from the
 * caller. Nothing is formatted until GetTraceLines is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal class LicenseTraceLog
	{
		/// <summary>
		/// One recorded event; optional fields stay null when the recording method has no value for
		/// them.
		/// </summary>
		private class LicenseTraceEntry
		{
			public string Mode;

			public Assembly Assembly;

			public string Path;

			public string Key;

			public string Target;

			public Assembly ExpectedTarget;

			public LicenseTraceEntry(string mode, Assembly asm, string path, string key = null, string target = null, Assembly expectedTarget = null)
			{
				Mode = mode;
				Assembly = asm;
				Path = path;
				Key = key;
				Target = target;
				ExpectedTarget = expectedTarget;
			}
		}

		/// <summary>
		/// Appended to in call order and never cleared, so entries build up for the life of the
		/// instance.
		/// </summary>
		private List<LicenseTraceEntry> traceLines = new List<LicenseTraceEntry>();

		public void AppLicxFound(Assembly asm, string key)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_AppLicxFound", asm, "licenses.licx", key));
		}

		public void AppLicxInvalid(Assembly asm)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_AppLicxInvalid", asm, "licenses.licx"));
		}

		public void AppLicxNotFound(Assembly asm)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_AppLicxNotFound", asm, "licenses.licx"));
		}

		public void LibLicxFound(Assembly asm, string key)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_LibLicxFound", asm, "licenses.licx", key));
		}

		public void LibLicxPluginRequired(Assembly asm, string key)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_LibLicxPluginRequired", asm, "licenses.licx", key));
		}

		public void LibLicxInvalid(Assembly asm)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_LibLicxInvalid", asm, "licenses.licx"));
		}

		public void Sa3licxFound(Assembly asm, string path, string key, string target)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_Sa3licxFound", asm, path, key, target));
		}

		public void Sa3licxInvalid(Assembly asm, string path)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_Sa3licxInvalid", asm, path));
		}

		public void Sa3licxInvalidTarget(Assembly asm, string path, string key, string target, Assembly expectedTarget)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_Sa3licxInvalidTarget", asm, path, key, target, expectedTarget));
		}

		public void Sa3licxNotFound(Assembly asm, string path)
		{
			traceLines.Add(new LicenseTraceEntry("Trace_Sa3licxNotFound", asm, path));
		}

		/// <summary>
		/// Lazily yields one pair per entry, keyed by its mode. The array holds assembly name,
		/// path, key, target and expected target name, with a null in any field but the path shown
		/// as [null].
		/// </summary>
		public IEnumerable<KeyValuePair<string, string[]>> GetTraceLines()
		{
			foreach (LicenseTraceEntry traceLine in traceLines)
			{
				string expectedTargetName = GetExpectedTargetName(traceLine.Assembly, traceLine.ExpectedTarget);
				yield return new KeyValuePair<string, string[]>(value: new string[5]
				{
					traceLine.Assembly?.GetName()?.Name ?? "[null]",
					traceLine.Path,
					traceLine.Key ?? "[null]",
					traceLine.Target ?? "[null]",
					expectedTargetName ?? "[null]"
				}, key: traceLine.Mode);
			}
		}

		/// <summary>
		/// Returns the first module's name, or an empty string when the assembly is null, has no
		/// modules or throws while they are read.
		/// </summary>
		private static string GetAssemblyModuleName(Assembly asm)
		{
			try
			{
				string text = asm?.Modules.FirstOrDefault()?.Name;
				if (text == null)
				{
					return string.Empty;
				}
				return text;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// For app and lib module names M and N: a distinct lib gives M.N.dll, lib alone gives
		/// N.dll, app alone or equal to lib gives M.exe, and neither gives an empty string.
		/// </summary>
		private static string GetExpectedTargetName(Assembly app, Assembly lib)
		{
			if (app == null)
			{
				if (lib == null)
				{
					return string.Empty;
				}
				return GetAssemblyModuleName(lib) + ".dll";
			}
			if (lib != null && lib != app)
			{
				return GetAssemblyModuleName(app) + "." + GetAssemblyModuleName(lib) + ".dll";
			}
			return GetAssemblyModuleName(app) + ".exe";
		}
	}
}
