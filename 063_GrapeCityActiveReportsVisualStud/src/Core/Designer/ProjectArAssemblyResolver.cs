using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Designer
{
	/// <summary>
	/// Anchors the host AppDomain's <c>AssemblyResolve</c> to the project's own Active Reports copy instead
	/// of the newest AR the Visual Studio environment last loaded.
	/// <para>
	/// A request for an assembly the install directory provides, arriving from a project AR copy, is
	/// delegated to the designers' type resolution services first, taking the first copy that does not
	/// live in the install directory.
	/// </para>
	/// </summary>
	public sealed class ProjectArAssemblyResolver
	{
		/// <summary>
		/// Matched case-insensitively against both simple and full names to recognise AR
		/// assemblies.
		/// </summary>
		const string ArPrefix = "SOLDENIX.ActiveReports";

		// Guards against re-entrant resolution.
		[ThreadStatic]
		private static HashSet<string> _resolving;

		/// <summary>
		/// Non-public backing fields of the AppDomain events. If either is absent, MoveToFront
		/// returns false and nothing is reordered.
		/// </summary>
		static readonly FieldInfo AssemblyResolveField = typeof(AppDomain)
			.GetField("_AssemblyResolve", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly FieldInfo AssemblyLoadField = typeof(AppDomain)
			.GetField("AssemblyLoad", BindingFlags.Instance | BindingFlags.NonPublic);

		readonly ResolveEventHandler _handler;
		readonly AssemblyLoadEventHandler _loadHandler;
		readonly string _installDir;
		readonly Func<IEnumerable<ITypeResolutionService>> _getTypeResolutionServices;
		readonly Func<bool> _isMainThread;
		/// <summary>
		/// The install directory's DLL list is read once on first use, so DLLs added later are not
		/// seen.
		/// </summary>
		readonly Lazy<Dictionary<string, string>> _vsixFiles;
		readonly Dictionary<string, string> _vsixTokens = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public ProjectArAssemblyResolver(
			string installDir,
			Func<IEnumerable<ITypeResolutionService>> getTypeResolutionServices,
			Func<bool> isMainThread)
		{
			_installDir = installDir ?? throw new ArgumentNullException(nameof(installDir));
			_getTypeResolutionServices = getTypeResolutionServices ?? throw new ArgumentNullException(nameof(getTypeResolutionServices));
			_isMainThread = isMainThread ?? throw new ArgumentNullException(nameof(isMainThread));
			_handler = OnAssemblyResolve;
			_loadHandler = OnAssemblyLoad;
			_vsixFiles = new Lazy<Dictionary<string, string>>(ReadVsixFiles);
		}

		public void Attach(AppDomain domain)
		{
			if (domain == null)
				throw new ArgumentNullException(nameof(domain));
			// Subscribes both handlers, then reorders them so they run first.
			domain.AssemblyResolve += _handler;
			domain.AssemblyLoad += _loadHandler;
			MoveToFront(domain);
		}

		public void Detach(AppDomain domain)
		{
			if (domain == null)
				throw new ArgumentNullException(nameof(domain));
			domain.AssemblyResolve -= _handler;
			domain.AssemblyLoad -= _loadHandler;
		}

		// Keeps the handler first in AssemblyResolve and AssemblyLoad so the project's own AR copies are
		// preferred over whatever AR revisions other extensions inject into the Visual Studio domain.
		public bool MoveToFront(AppDomain domain)
		{
			if (AssemblyResolveField == null || AssemblyLoadField == null)
				return false;
			// Locking on the domain serialises reordering with anything else that locks it. Each
			// write is verified by reading back, and a change in between fails that attempt, so up
			// to three attempts are made.
			lock (domain)
			{
				for (int attempt = 0; attempt < 3; attempt++)
				{
					bool resolveFirst = MoveFirst(AssemblyResolveField, domain, _handler);
					bool loadFirst = MoveFirst(AssemblyLoadField, domain, _loadHandler);
					if (resolveFirst && loadFirst)
						return true;
				}
				return false;
			}
		}

		static bool MoveFirst(FieldInfo field, AppDomain domain, Delegate handler)
		{
			var current = (Delegate)field.GetValue(domain);
			var invocations = current?.GetInvocationList();
			if (invocations != null && invocations.Length > 0 && invocations[0].Equals(handler))
				return true;

			// Example: handlers [A, ours, B] become [A, B] after Remove and [ours, A, B] after
			// Combine. If ours was not subscribed, it is added at the front.
			var moved = Delegate.Combine(handler, Delegate.Remove(current, handler));
			field.SetValue(domain, moved);
			return field.GetValue(domain) == moved;
		}

		// Re-anchor the handlers whenever a project AR copy loads in this domain so they stay ahead of
		// handlers added later.
		void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
		{
			try
			{
				var loaded = args.LoadedAssembly;
				// Location throws on dynamic assemblies, so those are filtered out before
				// IsProjectArCopy reads it.
				if (sender is AppDomain domain
					&& !loaded.IsDynamic
					&& loaded.FullName.StartsWith(ArPrefix, StringComparison.OrdinalIgnoreCase)
					&& IsProjectArCopy(loaded.GetName(), loaded.Location))
				{
					MoveToFront(domain);
				}
			}
			catch
			{
				// Ignore: this is a best-effort reordering hook.
			}
		}

		/// <summary>
		/// <see cref="ResolveEventHandler"/> implementation.
		/// </summary>
		public Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			var requesting = args.RequestingAssembly;
			// Without a requesting assembly the project-copy test cannot be applied, so the
			// request goes to other handlers.
			if (requesting == null || requesting.IsDynamic)
				return null;

			try
			{
				return Resolve(new AssemblyName(args.Name), requesting.GetName(), requesting.Location);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Core decision logic in terms of pure values (testable without a live resolver). Returns the
		/// copy to delegate to, or <c>null</c> to yield to the other resolvers.
		/// </summary>
		public Assembly Resolve(AssemblyName requested, AssemblyName requestingName, string requestingLocation)
		{
			// Handle only assemblies the install directory provides, requested by a project AR copy;
			// every other binding stays unchanged.
			if (!IsInVsix(requested) || !IsProjectArCopy(requestingName, requestingLocation))
				return null;

			// Keep the service lookup on the Visual Studio UI thread so background assembly loads cannot
			// block while synchronously waiting for the UI thread.
			if (!_isMainThread())
				return null;

			// Re-entrancy: a service-driven load can re-request the same assembly while we're resolving.
			var inFlight = _resolving ?? (_resolving = new HashSet<string>(StringComparer.OrdinalIgnoreCase));
			// The set is per thread, so only same-thread re-entry is caught. The finally removes
			// the entry, so a later request for the same name is handled again.
			if (!inFlight.Add(requested.FullName))
				return null;

			try
			{
				// Ask each designer's ITypeResolutionService for a copy and take the first one outside the
				// install directory.
				foreach (var service in _getTypeResolutionServices())
				{
					var candidate = service?.GetAssembly(requested, throwOnError: false);
					// Install-directory copies are never returned. If services yield only those or
					// null, the request falls through to other handlers.
					if (candidate != null && !IsFromInstallDir(candidate))
						return candidate;
				}
				return null;
			}
			finally
			{
				inFlight.Remove(requested.FullName);
			}
		}

		/// <summary>
		/// True for an Active Reports copy outside this VSIX's own directory whose public key token
		/// matches the install directory's copy of the same name.
		/// </summary>
		bool IsProjectArCopy(AssemblyName name, string location)
		{
			// Requires the prefix, a non-empty location outside the install directory, and a
			// public key token equal to the install copy's token for the same simple name.
			if (name.Name == null || !name.Name.StartsWith(ArPrefix, StringComparison.OrdinalIgnoreCase))
				return false;
			if (string.IsNullOrEmpty(location) || IsInInstallDir(location))
				return false;

			// Only match when the install dir carries a same-identity AR (simple name + matching public
			// key token); otherwise leave the request to the domain's other handlers.
			var vsixToken = GetVsixToken(name.Name);
			// Tokens are compared as hex strings, case-insensitively.
			return vsixToken != null
				&& string.Equals(vsixToken, ToHex(name.GetPublicKeyToken()), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True if <paramref name="name"/> is one of the AR assemblies that the install directory can provide.
		/// </summary>
		bool IsInVsix(AssemblyName name)
		{
			// Culture-specific (satellite) requests are excluded. Only neutral names whose simple
			// name matches a DLL file name in the install directory count.
			return name.Name != null
				&& string.IsNullOrEmpty(name.CultureName)
				&& _vsixFiles.Value.ContainsKey(name.Name);
		}

		string GetVsixToken(string simpleName)
		{
			if (!_vsixFiles.Value.TryGetValue(simpleName, out var path))
				return null;

			lock (_vsixTokens)
			{
				if (!_vsixTokens.TryGetValue(simpleName, out var token))
				{
					try
					{
						// GetAssemblyName reads metadata without loading the file into the domain.
						// A failure is not cached, so the next call retries.
						token = ToHex(AssemblyName.GetAssemblyName(path).GetPublicKeyToken());
						_vsixTokens[simpleName] = token;
					}
					catch
					{
						return null;
					}
				}
				// Unsigned install copies cache an empty string, so the file is read only once but
				// the result is still null.
				return token.Length == 0 ? null : token; // unsigned AR copies can't be matched by identity
			}
		}

		Dictionary<string, string> ReadVsixFiles()
		{
			try
			{
				// A missing directory or an I/O error gives an empty map, which makes IsInVsix
				// always false and the resolver inert.
				return !Directory.Exists(_installDir)
					? new Dictionary<string, string>()
					: Directory.GetFiles(_installDir, "*.dll")
						.ToDictionary(Path.GetFileNameWithoutExtension, p => p, StringComparer.OrdinalIgnoreCase);
			}
			catch
			{
				return new Dictionary<string, string>();
			}
		}

		/// <summary>
		/// Example: bytes {0xB7, 0x7A} give "B7-7A", then "B77A". A null token gives an empty
		/// string.
		/// </summary>
		static string ToHex(byte[] token) => token == null ? string.Empty : BitConverter.ToString(token).Replace("-", string.Empty);

		bool IsFromInstallDir(Assembly assembly)
		{
			return !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location) && IsInInstallDir(assembly.Location);
		}

		bool IsInInstallDir(string location)
		{
			// Only the immediate directory counts, so a file in a subfolder of the install
			// directory is treated as outside. Trailing separators are trimmed so both forms of
			// the root compare equal.
			var dir = Path.GetFullPath(Path.GetDirectoryName(location)).TrimEnd(Path.DirectorySeparatorChar);
			var root = Path.GetFullPath(_installDir).TrimEnd(Path.DirectorySeparatorChar);
			return string.Equals(dir, root, StringComparison.OrdinalIgnoreCase);
		}
	}
}
