/*
 * Holds what is gathered while serializing a report class: base type, class and namespace names,
 * event and access-modifier maps, trailing statements and resource metadata. Localizable and
 * Language are views over ResourcesMetaData entries keyed "$this.Localizable" and
 * "$this.Language". When that list is null, the getters return false or null and the setters do
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Linq;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public class SerializationState
	{
		public ResourceManagerType ResourceManagerType { get; set; }
		public string BaseType { get; set; } = typeof(SectionReport).FullName;
		public Dictionary<string, string> Events { get; } = new Dictionary<string, string>();
		public Dictionary<string, AccessModifiers> AccessModifiers { get; } = new Dictionary<string, AccessModifiers>();
		public string ClassName { get; set; }
		public string Namespace { get; set; }
		public object[] TrailingStatements { get; set; }
		public List<DictionaryEntry> ResourcesMetaData { get; set; }
		public bool Localizable
		{
			get
			{
				var metaData = ResourcesMetaData;
				if (metaData == null)
					return false;
				string name = "$this.Localizable";
				// True only when an entry has that exact string key and a boxed bool true value,
				// so a string "True" or a false value both read as not localizable.
				return metaData.Any(x => x.Key is string key && key == name && x.Value is bool value && value);
			}
			set
			{
				string name = "$this.Localizable";
				// Every matching entry is removed first, so at most one remains, and setting false
				// leaves none.
				ResourcesMetaData?.RemoveAll(x => x.Key is string key && key == name);
				if (value)
					ResourcesMetaData?.Add(new DictionaryEntry(name, true));
			}
		}
		public string Language
		{
			get
			{
				var metaData = ResourcesMetaData;
				string name = "$this.Language";
				// With no matching key, FirstOrDefault yields a default DictionaryEntry whose
				// Value is null, so the result is null; a non-string value also reads as null.
				return metaData?.FirstOrDefault(x => x.Key is string key && key == name).Value as string;
			}
			set
			{
				string name = "$this.Language";
				ResourcesMetaData?.RemoveAll(x => x.Key is string key && key == name);
				if (!String.IsNullOrEmpty(value))
					ResourcesMetaData?.Add(new DictionaryEntry(name, value));
			}
		}
	}
}
