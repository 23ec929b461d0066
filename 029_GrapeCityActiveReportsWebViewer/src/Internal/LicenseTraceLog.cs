namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Collects licensing trace records and turns them into readable trace lines.
	/// </summary>
	internal class LicenseTraceLog
	{
		/// <summary>
		/// One record per licence lookup step; the values are kept as given and only formatted in
		/// GetTraceLines.
		/// </summary>
		private class TraceEntry
		{
			public string			Mode;				// Trace_LibLicxFound, etc.
			public Assembly			Assembly;			// Client site assembly requesting license info
			public string			Path;				// Path of the license file
			public string			Key;				// License info, if any
			public string			Target;				// Internal "Target" info, if any
			public Assembly			ExpectedTarget;		// Internal "expected Target" info, if any

			public TraceEntry(string mode, Assembly asm, string path, string key = null, string target = null, Assembly expectedTarget = null)
			{
				this.Mode = mode;
				this.Assembly = asm;
				this.Path = path;
				this.Key = key;
				this.Target = target;
				this.ExpectedTarget = expectedTarget;
			}
		}

		/// <summary>
		/// Entries stay in the order they were added, which is the order of the lookup steps; the
		/// list is not synchronized.
		/// </summary>
		List<TraceEntry>	traceInfo = new List<TraceEntry>();

		public void AppLicxFound(Assembly asm, string key)
		{
			// The app and lib licx steps always record the fixed file name "licenses.licx"; only
			// the Sa3licx steps take a caller path.
			traceInfo.Add(new TraceEntry("Trace_AppLicxFound", asm, "licenses.licx", key));
		}

		public void AppLicxInvalid(Assembly asm)
		{
			traceInfo.Add(new TraceEntry("Trace_AppLicxInvalid", asm, "licenses.licx"));
		}

		public void AppLicxNotFound(Assembly asm)
		{
			traceInfo.Add(new TraceEntry("Trace_AppLicxNotFound", asm, "licenses.licx"));
		}

		public void LibLicxFound(Assembly asm, string key)
		{
			traceInfo.Add(new TraceEntry("Trace_LibLicxFound", asm, "licenses.licx", key));
		}

		public void LibLicxPluginRequired(Assembly asm, string key)
		{
			traceInfo.Add(new TraceEntry("Trace_LibLicxPluginRequired", asm, "licenses.licx", key));
		}

		public void LibLicxInvalid(Assembly asm)
		{
			traceInfo.Add(new TraceEntry("Trace_LibLicxInvalid", asm, "licenses.licx"));
		}

		public void Sa3licxFound(Assembly asm, string path, string key, string target)
		{
			traceInfo.Add(new TraceEntry("Trace_Sa3licxFound", asm, path, key, target));
		}

		public void Sa3licxInvalid(Assembly asm, string path)
		{
			traceInfo.Add(new TraceEntry("Trace_Sa3licxInvalid", asm, path));
		}

		public void Sa3licxInvalidTarget(Assembly asm, string path, string key, string target, Assembly expectedTarget)
		{
			traceInfo.Add(new TraceEntry("Trace_Sa3licxInvalidTarget", asm, path, key, target, expectedTarget));
		}

		public void Sa3licxNotFound(Assembly asm, string path)
		{
			traceInfo.Add(new TraceEntry("Trace_Sa3licxNotFound", asm, path));
		}

		public IEnumerable<KeyValuePair<string, string[]>> GetTraceLines()
		{
			foreach (TraceEntry info in this.traceInfo)
			{
				// Computed from the requesting assembly and the expected target, not from Target,
				// which is reported as its own string.
				string exe = LicenseTraceLog.FileName(info.Assembly, info.ExpectedTarget);
				// Each line pairs the mode with five arguments in fixed order: assembly name,
				// path, key, target, file name. Null values become "[null]"; an empty file name
				// stays empty.
				yield return new KeyValuePair<string, string[]>(
					info.Mode,
					new string[] { info.Assembly?.GetName()?.Name ?? "[null]", info.Path, info.Key ?? "[null]", info.Target ?? "[null]", exe ?? "[null]" }
				);
			}
		}

		/// <summary>
		/// Return the name of the first module of the given assembly.
		/// Otherwise, return an empty string.
		/// </summary>
		private static string FileName(Assembly e)
		{
			// Reading Modules can throw for some assemblies; a trace line must still be produced,
			// so any failure yields an empty name.
			try
			{
				return e?.Modules?.FirstOrDefault()?.Name ?? string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Create a string that looks like "app.exe" or "app.target.dll".
		/// </summary>
		private static string FileName(Assembly app, Assembly target)
		{
			// With app "app" and target "lib", the result is "app.lib.dll"; with no target, or
			// target equal to app, it is "app.exe"; with only a target it is "lib.dll".
			if (app == null)
			{
				if (target == null)
					return string.Empty;
				return LicenseTraceLog.FileName(target) + ".dll";
			}
			else if (target != null && target != app)
				return LicenseTraceLog.FileName(app) + "." + LicenseTraceLog.FileName(target) + ".dll";
			else
				return LicenseTraceLog.FileName(app) + ".exe";
		}
	}
}
