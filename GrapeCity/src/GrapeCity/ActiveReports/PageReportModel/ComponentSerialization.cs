/*
 * Converts report components to and from XML streams through the RdlSerializationContext
 * surrogates. GetSerializer picks a serializer by the exact type requested. Six model types get
 * CustomTypeSerializer, which writes the bare surrogate output. Every other type gets
 * DesignerSerialization: it wraps a report item or a page header/footer in a snp-prefixed snippet
 * document, adds any localized properties, and on reading merges those properties into the report
 * that the factory returned when the serializer was created. LocalizationResourceCollection maps a
 * culture name to a LocalizationResource, which is a locked key-to-string map.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Marker attribute allowed only on properties; it carries no data, so its presence alone is
	/// the signal.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class CplOnlyAttribute : Attribute { }

	/// <summary>
	/// Marker attribute allowed only on properties, with no data of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class FplOnlyAttribute : Attribute { }

	public sealed class DesignerSerializationProvider : IComponentSerializationProvider
	{
		/// <summary>
		/// Called once per GetSerializer call that falls through to DesignerSerialization, so each
		/// serializer keeps the report that was current when it was created.
		/// </summary>
		private readonly Func<Report> _report;

		public DesignerSerializationProvider() { }

		public DesignerSerializationProvider(Func<Report> report)
		{
			if (report == null)
				throw new ArgumentNullException(nameof(report));
			_report = report;
		}

		/// <summary>
		/// Types are compared with ==, so a subclass of a listed type is not matched and gets
		/// DesignerSerialization instead.
		/// </summary>
		object IComponentSerializationProvider.GetSerializer(Type objectType)
		{
			if (objectType == null)
				throw new ArgumentNullException(nameof(objectType));

			if (objectType == typeof(DataSet))
				return new CustomTypeSerializer<DataSet>();

			if (objectType == typeof(DataSource))
				return new CustomTypeSerializer<DataSource>();

			if (objectType == typeof(EmbeddedImage))
				return new CustomTypeSerializer<EmbeddedImage>();

			if (objectType == typeof(EmbeddedStyleSheet))
				return new CustomTypeSerializer<EmbeddedStyleSheet>();

			if (objectType == typeof(ReportParameter))
				return new CustomTypeSerializer<ReportParameter>();

			if (objectType == typeof(ReportSection))
				return new CustomTypeSerializer<ReportSection>();

			// Every type not listed above goes through the report-aware serializer; with the
			// parameterless constructor there is no report factory and no report is passed.
			return new DesignerSerialization(_report != null ? _report() : null, objectType);
		}

		/// <summary>
		/// Reads and writes the snippet envelope. _type picks the surrogate only in Deserialize;
		/// Serialize chooses the branch from the runtime type of the object it is given.
		/// </summary>
		private sealed class DesignerSerialization : IComponentSerializationService
		{
			private readonly RdlSerializationContext _manager;
			private readonly Type _type;
			private readonly Report _report;

			public DesignerSerialization(Report report, Type type)
			{
				_type = type;
				// Each serializer instance owns its own context, so its surrogates and namespace
				// lookups are not shared with other instances.
				_manager = new RdlSerializationContext();
				_report = report;
			}

			void IComponentSerializationService.Serialize(object sourceObject, Stream toStream)
			{
				// This static flag is reset in the finally block, also when an exception is thrown
				// below.
				ObjectSerializer.SkipCellProcessing = true;
				try
				{
				if (sourceObject == null)
					throw new ArgumentNullException(nameof(sourceObject));
				if (toStream == null)
					throw new ArgumentNullException(nameof(toStream));

				var reportItem = sourceObject as ReportItem;
				var pageHeaderFooter = sourceObject as PageHeaderFooter;
				// Any object that is neither a ReportItem nor a PageHeaderFooter ends in the
				// ArgumentException below, after the finally block has reset the flag.
				if (reportItem != null)
				{
					SerializeReportItem(reportItem, toStream);
				}
				else if (pageHeaderFooter != null)
				{
					SerializePageHeaderFooter(pageHeaderFooter, toStream);
				}
				else
				{
					throw new ArgumentException("Can serialize only ReportItems and PageHeaders/Footer", nameof(sourceObject));
				}
				}
				finally
				{
				ObjectSerializer.SkipCellProcessing = false;
				}
			}

			/// <summary>
			/// Output shape: an XML declaration, then Snippet containing ReportItems with the item,
			/// then an optional LocalizedProperties element, all in the snippet namespace. The
			/// surrogate is looked up from the instance, not from its type.
			/// </summary>
			private void SerializeReportItem(ReportItem reportItem, Stream toStream)
			{
				var surrogate = _manager.Surrogates.GetSurrogate(reportItem);
				if (surrogate == null)
					throw new InvalidOperationException("Failed to obtain surrogate");


				var writer = new XmlTextWriter(toStream, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 1;
				writer.IndentChar = '\t';
				writer.WriteStartDocument();
				writer.WriteStartElement("snp", "Snippet", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
				writer.WriteStartElement("snp", "ReportItems", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
				// The default namespace is declared on ReportItems, so elements written by the
				// surrogate fall in the report namespace while the wrapper elements keep the snp
				// prefix.
				writer.WriteAttributeString("xmlns", _manager.NamespaceUri);
				surrogate.Write(reportItem, writer);
				writer.WriteEndElement();

				// write localized properties if any 
				var props = RomUtils.FindLocalizedProperties(reportItem, _report);
				if (props != null && props.Count > 0)
				{
					writer.WriteStartElement("snp", "LocalizedProperties", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
					_manager.Surrogates.GetSurrogate(typeof(LocalizationResourceCollection)).Write(props, writer);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
				// XmlTextWriter.Close flushes the output and also closes the caller's stream.
				writer.Close();
			}

			/// <summary>
			/// Uses the same envelope as SerializeReportItem, with a PageHeaderFooter wrapper and
			/// no localized section. Here the surrogate is chosen by the static type.
			/// </summary>
			private void SerializePageHeaderFooter(PageHeaderFooter pageHeaderFooter, Stream toStream)
			{
				var surrogate = _manager.Surrogates.GetSurrogate(typeof(PageHeaderFooter));
				if (surrogate == null)
					throw new InvalidOperationException("Failed to obtain surrogate");


				var writer = new XmlTextWriter(toStream, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 1;
				writer.IndentChar = '\t';
				writer.WriteStartDocument();
				writer.WriteStartElement("snp", "Snippet", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
				writer.WriteStartElement("snp", "PageHeaderFooter", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
				writer.WriteAttributeString("xmlns", _manager.NamespaceUri);
				surrogate.Write(pageHeaderFooter, writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.Close();
			}

			/// <summary>
			/// Mirrors SerializeReportItem. It steps past the Snippet and inner wrapper start tags,
			/// reads one object with the surrogate for _type, then closes both wrappers and looks
			/// for an optional LocalizedProperties element. The input must have this two-level
			/// wrapper shape.
			/// </summary>
			object IComponentSerializationService.Deserialize(Stream fromStream)
			{
				if (fromStream == null)
					throw new ArgumentException("Invalid stream to deserialize", nameof(fromStream));

				var surrogate = _manager.Surrogates.GetSurrogate(_type);
				if (surrogate == null)
					throw new InvalidOperationException("Failed to obtain surrogate");


				var reader = new RdlXmlReader(new XmlTextReader(fromStream), _manager);
				reader.MoveToContent();
				reader.ReadStartElement();
				reader.MoveToContent();
				reader.ReadStartElement();
				reader.MoveToContent();

				// This result is returned whether or not localized data follows or can be applied.
				var metadata = surrogate.Read(reader);

				if (!reader.EOF)
				{
					reader.ReadEndElement();
					reader.MoveToContent();
					reader.ReadEndElement();

					reader.MoveToContent();
					// Localized data is read only when there is a report to receive it. Otherwise
					// the element is left unread and the reader is closed.
					if (reader.IsStartElement() && _report != null)
					{
						reader.ReadStartElement();
						reader.MoveToContent();

						var localizationData = _manager.Surrogates.GetSurrogate(typeof(LocalizationResourceCollection)).Read(reader) as LocalizationResourceCollection;

						if (localizationData != null)
						{
							// Example: a snippet holding culture "de" with key "TextBox1.Value"
							// creates or reuses _report.LocalizationResources["de"] and sets that
							// key, replacing any value already there.
							foreach (System.Collections.Generic.KeyValuePair<string, LocalizationResource> resultResource in localizationData)
							{
								foreach (var record in resultResource.Value.Data)
								{
									_report.LocalizationResources[resultResource.Key].AddResourceValue(record.Key, record.Value);
								}
							}
						}
					}
				}


				reader.Close();
				return metadata;
			}
		}

		/// <summary>
		/// Writes the plain surrogate output, with no snippet wrapper, no XML declaration and no
		/// null checks. Serialize closes the caller's stream through the writer.
		/// </summary>
		private class CustomTypeSerializer<T> : IComponentSerializationService
		{
			private readonly RdlSerializationContext _manager = new RdlSerializationContext();

			public void Serialize(object sourceObject, Stream toStream)
			{
				var surrogate = _manager.Surrogates.GetSurrogate(typeof(T));
				var writer = new XmlTextWriter(toStream, Encoding.UTF8);
				using (writer)
				{
					surrogate.Write(sourceObject, writer);
					writer.Close();
				}
			}

			public object Deserialize(Stream fromStream)
			{
				var surrogate = _manager.Surrogates.GetSurrogate(typeof(T));
				using (var reader = new RdlXmlReader(new XmlTextReader(fromStream), _manager))
				{
					// A single Read moves to the first node before the surrogate starts. Disposing
					// the reader at the end of the using block closes it.
					reader.Read();
					return surrogate.Read(reader);
				}
			}
		}
	}

	/// <summary>
	/// Holds the values for one culture. Keys follow KeyFormat, an item name and a property name
	/// joined by a dot.
	/// </summary>
	public sealed class LocalizationResource
	{
		/// <summary>
		/// Example: string.Format(KeyFormat, "TextBox1", "Value") gives "TextBox1.Value", and an
		/// empty second argument gives the prefix "TextBox1.".
		/// </summary>
		public static readonly string KeyFormat = "{0}.{1}";

		private readonly System.Collections.Generic.Dictionary<string, string> _values
			= new System.Collections.Generic.Dictionary<string, string>();

		private readonly object syncRoot = new object();

		internal LocalizationResource()
		{
		}

		/// <summary>
		/// The indexer assignment adds a new key or overwrites an existing one, so adding a key
		/// twice keeps only the last value.
		/// </summary>
		public void AddResourceValue(string key, string value)
		{
			lock (syncRoot)
			{
				_values[key] = value;
			}
		}

		/// <summary>
		/// Returns null when the key is absent.
		/// </summary>
		public string GetResourceValue(string key)
		{
			lock (syncRoot)
			{
				return _values.TryGetValue(key, out string result) ? result : default;

			}
		}

		/// <summary>
		/// Matches keys that start with itemName followed by a dot, using invariant culture.
		/// Because the dot is part of the prefix, "TextBox1" matches "TextBox1.Value" but not
		/// "TextBox10.Value".
		/// </summary>
		public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> GetResourcesByItemName(string itemName)
		{
			lock (syncRoot)
			{
				return System.Linq.Enumerable.Where(_values,
					x => x.Key.StartsWith(string.Format(LocalizationResource.KeyFormat, itemName, string.Empty),
						System.StringComparison.InvariantCulture));
			}
		}

		/// <summary>
		/// Removing a key that is not present does nothing.
		/// </summary>
		public void RemoveResourceValue(string key)
		{
			lock (syncRoot)
			{
				_values.Remove(key);
			}
		}

		internal int Count
		{
			get
			{
				return _values.Count;
			}
		}

		/// <summary>
		/// Exposes the underlying dictionary, which Deserialize iterates to copy values into the
		/// report.
		/// </summary>
		internal System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> Data
		{
			get
			{
				return _values;
			}
		}
	}

	/// <summary>
	/// Maps a culture name to its LocalizationResource. Entries are created on demand by the
	/// indexer.
	/// </summary>
	public sealed class LocalizationResourceCollection : System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, LocalizationResource>>
	{
		private readonly System.Collections.Generic.Dictionary<string, LocalizationResource> _resources
			= new System.Collections.Generic.Dictionary<string, LocalizationResource>();

		private readonly object syncRoot = new object();

		internal LocalizationResourceCollection()
		{
		}

		/// <summary>
		/// Never returns null: reading an unknown culture adds an empty resource, so a plain lookup
		/// also grows the collection and its Count. A null culture makes the dictionary throw.
		/// </summary>
		public LocalizationResource this[string culture]
		{
			get
			{
				LocalizationResource resource;
				lock (syncRoot)
				{
					if (!_resources.TryGetValue(culture, out resource))
					{
						resource = new LocalizationResource();
						_resources.Add(culture, resource);
					}
				}
				return resource;
			}
		}

		internal int Count
		{
			get
			{
				return _resources.Count;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _resources.GetEnumerator();
		}

		/// <summary>
		/// Enumerates LocalizationResources
		/// </summary>
		/// <returns>An System.Collections.Generic.IEnumerator of KeyValuePair of culture and LocalizationResource instances</returns>
		public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, LocalizationResource>> GetEnumerator()
		{
			return _resources.GetEnumerator();
		}

		/// <summary>
		/// Removing a culture that is not present does nothing.
		/// </summary>
		internal void RemoveResource(string key)
		{
			lock (syncRoot)
			{
				_resources.Remove(key);
			}
		}
	}

	/// <summary>
	/// An immutable pair of code strings; a default instance has both set to null.
	/// </summary>
	public struct MasterContentCode
	{
		private readonly string _childCode;
		private readonly string _masterCode;

		public MasterContentCode(string masterCode, string childCode)
		{
			_masterCode = masterCode;
			_childCode = childCode;
		}

		public string MasterCode
		{
			get
			{
				return _masterCode;
			}
		}
		public string ChildCode
		{
			get
			{
				return _childCode;
			}
		}
	}
}
