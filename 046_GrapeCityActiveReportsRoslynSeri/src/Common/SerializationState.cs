/*
 * Holds the settings that the report serializer reads. These are the base type, which defaults to
 * SectionReport's full name, the class and namespace names, the resource manager kind, the
 * trailing statements, the event and access-modifier maps, and the resource metadata. Localizable
 * and Language have no fields of their own and are read and written as entries in
 * ResourcesMetaData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

// ReSharper disable once CheckNamespace

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public class SerializationState
	{
		public string BaseType { get; set; } = typeof(SectionReport).FullName;
		public ResourceManagerType ResourceManagerType { get; set; }
		public string ClassName { get; set; }
		public string Namespace { get; set; }
		public object[] TrailingStatements { get; set; }
		public List<DictionaryEntry> ResourcesMetaData { get; set; }

		public Dictionary<string, string> Events { get; } = new Dictionary<string, string>();
		public Dictionary<string, AccessModifiers> AccessModifiers { get; } = new Dictionary<string, AccessModifiers>();

		public bool Localizable
		{
			get
			{
				// Only an entry whose value is the boolean true counts, so a missing list, a
				// missing entry or a false value all read as false.
				return ResourcesMetaData?.Any(x => x.Key is string key && key == "$this.Localizable" && x.Value is bool value && value) ?? false;
			}
			set
			{
				// Removing first keeps at most one entry. Setting false only removes it, and with
				// no list the setter does nothing.
				ResourcesMetaData?.RemoveAll(x => x.Key is string key && key == "$this.Localizable");
				if (value)
				{
					ResourcesMetaData?.Add(new DictionaryEntry("$this.Localizable", true));
				}
			}
		}
		public CultureInfo Language
		{
			get
			{
				// With no list or no matching entry the value is null and the switch returns null.
				// A string is looked up as a culture name, and an unknown name gives null.
				var value = ResourcesMetaData?.FirstOrDefault(x => x.Key is string key && key == "$this.Language").Value;
				return value switch
				{
					string str => FindCulture(str),
					CultureInfo culture => culture,
					_ => null
				};

				CultureInfo FindCulture(string name)
				{
					try
					{
						return CultureInfo.GetCultureInfo(name);
					}
					catch (CultureNotFoundException)
					{
						return null;
					}
				}
			}
			set
			{
				ResourcesMetaData?.RemoveAll(x => x.Key is string key && key == "$this.Language");
				if (value is not null)
				{
					ResourcesMetaData?.Add(new DictionaryEntry("$this.Language", value));
				}
			}
		}
	}
}
