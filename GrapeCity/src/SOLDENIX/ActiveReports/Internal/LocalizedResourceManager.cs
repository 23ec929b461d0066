/*
 * A ResourceManager that takes the place of the one in a generated resource class. On Windows,
 * cultures other than en-US can then read resources embedded in the main assembly under
 * culture-specific names. InjectTo swaps the class's resourceMan field once. After that, GetString
 * and GetObject first ask a per-culture manager, cached by culture name. They fall back to the
 * base lookup when there is no such manager or it returns null.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Internal
{
	internal
	sealed class LocalizedResourceManager : ResourceManager
	{
		private
		readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();

		private
		static readonly bool IsWindows;

		static LocalizedResourceManager()
		{
			IsWindows =	Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		private
		LocalizedResourceManager(string baseName, Assembly assembly)
			:base(baseName, assembly)
		{
		}

		public static void InjectTo(Type resourceDesignerType)
		{
			var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// A static property named ResourceManager is tried first, then any static property of
			// type ResourceManager.
			var property = resourceDesignerType.GetProperty("ResourceManager", flags) ??
				   Array.Find(resourceDesignerType.GetProperties(flags), candidate => candidate.PropertyType == typeof(ResourceManager));
			if (property == null)
				throw new ArgumentOutOfRangeException(
					paramName: "resourceDesignerType",
					message: $"Specified type '{resourceDesignerType.Name}' does not contain ResourceManager property.");

			var field = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
			if (field == null)
				throw new ArgumentOutOfRangeException(
					paramName: "resourceDesignerType",
					message: $"Specified type '{resourceDesignerType.Name}' does not contain resourceMan private field");

			// An already injected manager is left in place, so a second call changes nothing.
			var initialValue = (ResourceManager)property.GetValue(null);
			if (initialValue is LocalizedResourceManager)
				return;

			var injectedValue = new LocalizedResourceManager(initialValue.BaseName, resourceDesignerType.Assembly);
			field.SetValue(null, injectedValue);
		}

		public override string GetString(string name, CultureInfo culture)
		{
			var manager = GetResourceManager(ref culture);
			// A null result from the localized manager, which includes a missing key, falls
			// through to the base lookup with the resolved culture.
			return manager?.GetString(name) ?? base.GetString(name, culture);
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			var manager = GetResourceManager(ref culture);
			return manager?.GetObject(name) ?? base.GetObject(name, culture);
		}

		private
		ResourceManager GetResourceManager(ref CultureInfo culture)
		{
			if (!IsWindows)
			{
				return null;
			}

			// A null culture resolves to the current UI culture; en-US, like non-Windows, returns
			// null and so uses the base lookup.
			culture = culture ?? Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			if (culture.Name == "en-US")
			{
				return null;
			}

			var cultureName = GetCultureName(culture);
			// Only a successful lookup is cached, so a culture with no match is searched again on
			// every call.
			if (!_localizedManagers.TryGetValue(cultureName, out var manager))
			{
				// first search resources with full names,
				// like SOLDENIX.ActiveReports.Design.zh-TW.resources

				if (FindResourceManager(cultureName, BaseName + "." + cultureName, out manager))
				{
					return manager;
				}

				// For a specific culture, the parent's full-name resources are tried next, cached
				// under the specific culture's name.
				if (!culture.IsNeutralCulture)
				{
					if (FindResourceManager(cultureName, BaseName + "." + GetCultureName(culture.Parent), out manager))
					{
						return manager;
					}
				}

				// after that search neutral resources,
				// like SOLDENIX.ActiveReports.Design.zh.resources

				if (!culture.IsNeutralCulture)
				{
					// The last attempt is cached under the parent's name and returns null when
					// nothing matches.
					FindResourceManager(GetCultureName(culture.Parent), BaseName + "." + GetCultureName(culture.Parent), out manager);
					return manager;
				}
			}

			return manager;
		}

		private
		static string GetCultureName(CultureInfo culture)
		{
			var name = culture.Name;
			// zh-Hans is mapped to zh-CN so that it can match the zh-CN resource names.
			if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
			{
				return "zh-CN";
			}

			return name;
		}

		private
		bool FindResourceManager(string cultureName, string baseName, out ResourceManager manager)
		{
			// Only zh-CN and ja are searched; any other name gives no manager. The first manifest
			// name that starts with baseName and ends in .resources wins, ignoring case. That name
			// without its suffix becomes the base name of a new manager over the main assembly. If
			// another thread has already cached an entry, TryAdd keeps it, but this call still
			// returns the new manager.
			switch (cultureName)
			{
				case "zh-CN":
				case "ja":
					var manifestName = MainAssembly.GetManifestResourceNames()
						.FirstOrDefault(name => name.StartsWith(baseName, StringComparison.InvariantCultureIgnoreCase)
							&& name.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
					if (manifestName != null)
					{

						var resourceBaseName = manifestName.Remove(manifestName.Length - ".resources".Length);
						manager = new ResourceManager(resourceBaseName, MainAssembly);
						_localizedManagers.TryAdd(cultureName, manager);
						return true;
					}

					break;
			}

			manager = null;
			return false;
		}

	}
}
