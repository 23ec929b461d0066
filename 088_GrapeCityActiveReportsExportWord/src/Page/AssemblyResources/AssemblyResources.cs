using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources
{
	/// <summary>
	/// Strongly typed resource manager.
	/// </summary>
	[Obfuscation(Feature = "renaming", Exclude = true)]
	internal sealed class Resources
	{
		/// <summary>
		/// Guards lazy creation of the shared resource manager.
		/// </summary>
		private static object synchRoot = new object();

		private Resources()
		{
		}

		/// <summary>
		/// Gets a resource manager associated with a project strings.
		/// </summary>
		internal static ResourceManager StringsManager
		{
			get
			{
				// Double-checked locking: the unlocked check skips the lock once the manager
				// exists, and the second check inside the lock stops two threads from each
				// creating one.
				if (_stringsManager == null)
				{
					lock (synchRoot)
					{
						if (_stringsManager == null)
						{
							_stringsManager = new ResourceManager(typeof(Resources));
						}
					}
				}

				return _stringsManager;
			}
		}

		/// <summary>
		/// Gets a specified resource string based on a key.
		/// </summary>
		/// <param name="key">A resource key.</param>
		public static string GetString(ResourceKey key)
		{
			var keyName = key.ToString();
			// The enum member name is the resource key, so renaming a ResourceKey member requires
			// a matching entry in the resources.
			return StringsManager.GetString(keyName, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Gets a specified resource string based on a key and injected values.
		/// </summary>
		/// <param name="key">A resource key.</param>
		/// <param name="args">An object array that contains zero or more values to inject into the resource string.</param>
		public static string GetString(ResourceKey key, params object[] args)
		{
			var format = GetString(key);
			// Formats with the UI culture, the same culture used to look up the string.
			return string.Format(CultureInfo.CurrentUICulture, format, args);
		}

		private static ResourceManager _stringsManager;
	}

	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class ResourceDescriptionAttribute : DescriptionAttribute
	{
		private readonly ResourceKey _resourceKey;

		/// <summary>
		/// Initializes a new <see cref="ResourceDescriptionAttribute"/>.
		/// </summary>
		/// <param name="resourceKey">A key of the resource string to be associated with.</param>
		public ResourceDescriptionAttribute(ResourceKey resourceKey)
		{
			_resourceKey = resourceKey;
		}

		/// <summary>
		/// Gets the description stored in this attribute.
		/// </summary>
		public override string Description => Resources.GetString(_resourceKey);
	}
}
