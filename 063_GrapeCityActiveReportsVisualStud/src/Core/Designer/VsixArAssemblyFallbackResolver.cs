using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Designer
{
	/// <summary>
	/// Last-resort resolver for Active Reports assemblies: serves a same-identity copy that is already
	/// loaded from the install directory, or loads it from there.
	/// </summary>
	public sealed class VsixArAssemblyFallbackResolver
	{
		const string ArPrefix = "SOLDENIX.ActiveReports";

		static readonly FieldInfo AssemblyResolveField = typeof(AppDomain)
			.GetField("_AssemblyResolve", BindingFlags.Instance | BindingFlags.NonPublic);

		readonly ResolveEventHandler _handler;
		readonly Func<IEnumerable<Assembly>> _getLoadedAssemblies;
		readonly string _installDir;

		public VsixArAssemblyFallbackResolver(string installDir)
			: this(installDir, () => AppDomain.CurrentDomain.GetAssemblies())
		{
		}

		public VsixArAssemblyFallbackResolver(string installDir, Func<IEnumerable<Assembly>> getLoadedAssemblies)
		{
			_installDir = installDir ?? throw new ArgumentNullException(nameof(installDir));
			_getLoadedAssemblies = getLoadedAssemblies ?? throw new ArgumentNullException(nameof(getLoadedAssemblies));
			_handler = OnAssemblyResolve;
		}

		public void Attach(AppDomain domain)
		{
			if (domain == null)
				throw new ArgumentNullException(nameof(domain));
			domain.AssemblyResolve += _handler;
			// Moved last so existing handlers run first. Handlers added afterwards still go after
			// it until MoveToBack is called again.
			MoveToBack(domain);
		}

		public void Detach(AppDomain domain)
		{
			if (domain == null)
				throw new ArgumentNullException(nameof(domain));
			domain.AssemblyResolve -= _handler;
		}

		public bool MoveToBack(AppDomain domain)
		{
			if (domain == null)
				throw new ArgumentNullException(nameof(domain));
			if (AssemblyResolveField == null)
				return false;

			lock (domain)
			{
				var current = (Delegate)AssemblyResolveField.GetValue(domain);
				var invocations = current?.GetInvocationList();
				// Returns false when the handler is not subscribed, rather than adding it.
				if (invocations == null || invocations.Length == 0 || !invocations.Contains(_handler))
					return false;
				if (invocations[invocations.Length - 1].Equals(_handler))
					return true;

				// Example: [ours, A, B] becomes [A, B, ours].
				var moved = Delegate.Combine(Delegate.Remove(current, _handler), _handler);
				AssemblyResolveField.SetValue(domain, moved);
				return AssemblyResolveField.GetValue(domain) == moved;
			}
		}

		public Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				var requesting = args.RequestingAssembly;
				// A missing or dynamic requester is treated as a non-AR requester.
				return requesting == null || requesting.IsDynamic
					? Resolve(new AssemblyName(args.Name), null, null)
					: Resolve(new AssemblyName(args.Name), requesting.GetName(), requesting.Location);
			}
			catch
			{
				return null;
			}
		}

		// Second-chance fallback only; the handler is kept last so existing handlers run first.
		// Requests from an AR assembly outside the install directory are rejected, and a non-AR requester
		// is left alone while a copy from outside the install directory is already loaded.
		public Assembly Resolve(AssemblyName requested, AssemblyName requestingName, string requestingLocation)
		{
			// Satellite requests and non-AR names pass through untouched.
			if (!IsAr(requested.Name) || !string.IsNullOrEmpty(requested.CultureName))
				return null;

			var loaded = _getLoadedAssemblies()
				.Where(a => !a.IsDynamic && Matches(a.GetName(), requested))
				.ToList();

			if (requestingName != null && IsAr(requestingName.Name))
			{
				// Inside the AR assembly graph, serve only requesters from the install directory.
				if (!IsInInstallDir(requestingLocation))
					return null;
			}
			else if (loaded.Any(a => !IsInInstallDir(a.Location)))
			{
				// A non-AR requester with another AR copy already loaded: leave it to serve.
				return null;
			}

			// Prefer an already-loaded copy from the install directory, else load it from there.
			var inVsix = loaded.FirstOrDefault(a => IsInInstallDir(a.Location));
			if (inVsix != null)
				return inVsix;

			var path = Path.Combine(_installDir, requested.Name + ".dll");
			// The file on disk must match the requested name, version and token before it is
			// loaded; otherwise null.
			if (!File.Exists(path) || !Matches(AssemblyName.GetAssemblyName(path), requested))
				return null;

			// Once loaded, the copy shows up in the domain's assemblies, so later requests are
			// served from the already-loaded list.
			return Assembly.LoadFrom(path);
		}

		static bool IsAr(string name) => name != null && name.StartsWith(ArPrefix, StringComparison.OrdinalIgnoreCase);

		static bool Matches(AssemblyName candidate, AssemblyName requested)
		{
			if (!string.Equals(candidate.Name, requested.Name, StringComparison.OrdinalIgnoreCase))
				return false;
			// A null requested version accepts any version, while a set one needs an exact match.
			// An absent or empty requested token accepts any candidate, while a set token rejects
			// unsigned candidates.
			if (requested.Version != null && candidate.Version != requested.Version)
				return false;

			var token = requested.GetPublicKeyToken();
			return token == null || token.Length == 0 || (candidate.GetPublicKeyToken() ?? Array.Empty<byte>()).SequenceEqual(token);
		}

		bool IsInInstallDir(string location)
		{
			// An empty location, as with assemblies loaded from bytes, counts as outside the
			// install directory.
			if (string.IsNullOrEmpty(location))
				return false;

			var dir = Path.GetFullPath(Path.GetDirectoryName(location)).TrimEnd(Path.DirectorySeparatorChar);
			var root = Path.GetFullPath(_installDir).TrimEnd(Path.DirectorySeparatorChar);
			return string.Equals(dir, root, StringComparison.OrdinalIgnoreCase);
		}
	}
}
