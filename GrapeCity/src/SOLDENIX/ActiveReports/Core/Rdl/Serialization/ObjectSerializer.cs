using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "reviewed")]
	[SuppressMessage(
		"Microsoft.Maintainability",
		"CA1506:AvoidExcessiveClassCoupling",
		Justification = "This class serves to all RDL Serializers - should not be generalized.")]
	internal abstract class ObjectSerializer
	{
		/// <summary>
		/// Set once in the constructor and never null, because the constructor rejects null.
		/// </summary>
		private RdlSerializationContext manager;

		/// <summary> Gets a type of an object this serializer works with.</summary>
		public abstract Type ObjectType { get; }

		/// <summary> Gets a name of the RDL element this serializer works with.</summary>
		public abstract string ElementName { get; }

		/// <summary>
		/// Reads a report object from the reader.
		/// </summary>
		/// <param name="reader">Reader.</param>
		/// <returns>Report item.</returns>
		protected abstract object ReadCore(RdlXmlReader reader);

		/// <summary>
		/// Serializes an <paramref name="reportObject"/>, which is an instance of <see cref="ObjectType"/> to the <paramref name="writer"/>.
		/// </summary>
		/// <param name="reportObject"> An instance of object.</param>
		/// <param name="writer"> A writer to serialize to.</param>
		protected abstract void WriteCore(object reportObject, XmlWriter writer);

		/// <summary>Initializes a new instance of the <see cref="ObjectSerializer"/> class with manager specified.</summary>
		/// <param name="manager">A serialization manager.
		/// Instance contains neccessary settings and services for serializing and deserializing GrapeCity.ActiveReports.Rdl[Rdl] objects.</param>
		protected ObjectSerializer(RdlSerializationContext manager)
		{
			if (manager == null)
			{
				throw new ArgumentNullException("manager");
			}

			this.manager = manager;
		}

		/// <summary> Gets a serialization manager.
		/// Instance contains neccessary settings and services for serializing and deserializing GrapeCity.ActiveReports.Rdl[Rdl] objects.</summary>
		internal RdlSerializationContext Manager2
		{
			get
			{
				return manager;
			}
		}

		/// <summary>
		/// Performs deserialization of the report item.
		/// </summary>
		/// <param name="reader">Xml reader.</param>
		/// <returns>Deserialized report item.</returns>
		public object Read(RdlXmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// Records the context depth before reading so that the finally block can unwind it.
			var itemCount = Manager2.Context.Count;

			object result = null;
			try
			{
				result = ReadCore(reader);
			}
			finally
			{
				// Pops every entry ReadCore pushed, even if it throws or forgets to pop, so
				// nesting stays balanced for the caller.
				while (Manager2.Context.Count > itemCount)
				{
					Manager2.Context.Pop();
				}
			}

			return result;
		}

		/// <summary> Gets a NamespaceURI of last report being processed. For compatibility with other versions.</summary>
		public string NamespaceURI
		{
			get
			{
				return manager.NamespaceUri;
			}
		}

		/// <summary>
		/// Gets a value indicating whether is rdl 2008.
		/// </summary>
		public bool IsRdl2008
		{
			get
			{
				return manager.IsRdl2008;
			}
		}

		/// <summary>
		/// Gets a value indicating whether is base rdl 2008.
		/// </summary>
		public bool IsBaseRdl2008
		{
			get
			{
				return manager.IsBaseRdl2008;
			}
		}

		/// <summary>
		/// Serializes an <paramref name="reportObject"/>, which is an instance of <see cref="ObjectType"/> to the <paramref name="writer"/>.
		/// </summary>
		/// <param name="reportObject"> An instance of object.</param>
		/// <param name="writer"> A writer to serialize to.</param>
		public void Write(object reportObject, XmlWriter writer)
		{
			if (reportObject == null)
			{
				throw new ArgumentNullException("reportObject");
			}

			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			WriteCore(reportObject, writer);
		}

		/// <summary>
		/// Static, so setting it affects every serializer in the process, not one instance.
		/// </summary>
		private static bool _skipCellProcessing;

		public static bool SkipCellProcessing
		{
			get { return _skipCellProcessing; }
			set { _skipCellProcessing = value; }
		}

		/// <summary>
		/// Returns true only when the item sits directly under a table, matrix or tablix cell-like
		/// parent; any other parent, or the static flag, gives false.
		/// </summary>
		protected static bool ShouldProcessCell(ReportItem value)
		{
			if (_skipCellProcessing)
			{
				return false;
			}

			switch (value.Parent)
			{
				case TableCell tableCell:
				case MatrixCell matrixCell:
				case DynamicColumnsRows dynamicColumnsRows:
				case Corner corner:
				case StaticRowColumn staticRowColumn:
				case Subtotal subtotal:
				case Tablix tablix:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Clears position and size so that the containing cell decides the layout.
		/// </summary>
		protected static void ResetGeometry(ReportItem value)
		{
			value.Left = Length.Empty;
			value.Width = Length.Empty;
			value.Top = Length.Empty;
			value.Height = Length.Empty;
		}

		/// <summary>Reads report object of specified type from a reader and ensure that reader is moved to an element end tag (if moved).</summary>
		/// <typeparam name="T">Specifies a type for a result object.</typeparam>
		/// <param name="name">Name of an element serializer to be loaded. Ignored usually.</param>
		/// <param name="reader">An XmlReader to read from.</param>
		/// <returns>An object of specified type.</returns>
		internal T ReadSurrogateNamed<T>(string name, RdlXmlReader reader) where T : class
		{
			// The lookup is optional, so an unknown element name yields null instead of an error.
			var serializer = Manager2.Surrogates.GetSurrogate(name, Manager2.NamespaceUri, useFallback: true);
			return serializer == null ? null : serializer.Read(reader) as T;
		}

		/// <summary>Reads report object of specified type from a reader and ensure that reader is moved to an element end tag (if moved).</summary>
		/// <typeparam name="T">Specifies a type for a result object.</typeparam>
		/// <param name="reader">An XmlReader to read from.</param>
		/// <returns>An object of specified type.</returns>
		internal T ReadSurrogate<T>(RdlXmlReader reader) where T : class
		{
			return ReadSurrogateNamed<T>(typeof(T).Name, reader);
		}

		/// <summary>Reads a report object of specified type from a reader if a serializer for it exists and ensure that reader is moved to an element end tag (if moved).</summary>
		/// <typeparam name="T">Specifies a type for an object to read.</typeparam>
		/// <param name="reader">An XmlReader to read from.</param>
		/// <param name="defaultValue">A value to return if no serializer exists.</param>
		/// <returns>A report object if a serializer exists, and returns default value otherwise.</returns>
		internal T ReadSurrogateOrDefault<T>(RdlXmlReader reader, T defaultValue) where T : class
		{
			var name = typeof(T).Name;
			var serializer = Manager2.Surrogates.GetSurrogate(name, Manager2.NamespaceUri, useFallback: true);
			if (serializer == null)
			{
				return defaultValue;
			}

			return serializer.Read(reader) as T;
		}

		/// <summary>Writes a report object using a specified writer.</summary>
		/// <param name="value">A report object to write if not null.</param>
		/// <param name="name">Name of a serializer to use. Ignored usually.</param>
		/// <param name="writer">An XmlWriter to write to.</param>
		internal void WriteSurrogateNamed(object value, string name, XmlWriter writer)
		{
			// Uses the NamespaceURI property, which reads the same manager value as the read
			// helpers.
			var serializer = Manager2.Surrogates.GetSurrogate(name, NamespaceURI, useFallback: true);
			if (serializer == null)
			{
				return;
			}

			serializer.Write(value, writer);
		}

		/// <summary>Writes a report object using a specified writer.</summary>
		/// <param name="value">A report object to write if not null.</param>
		/// <param name="writer">An XmlWriter to write to.</param>
		internal void WriteObjectSurrogate(object value, XmlWriter writer)
		{
			if (value == null)
			{
				return;
			}

			// The lookup is by the runtime type of the value, so a subclass needs its own
			// registered serializer.
			var serializer = Manager2.Surrogates.GetSurrogate(value.GetType());
			if (serializer == null)
			{
				return;
			}

			serializer.Write(value, writer);
		}

		/// <summary>Looks for ElementName tag and returns true if it's not empty and false otherwise.</summary>
		/// <param name="reader">Xml reader.</param>
		/// <returns>True if the ElementName is opening tag.</returns>
		protected bool IsAtElementEnd(RdlXmlReader reader)
		{
			return this.IsAtNamedElementEnd(reader, this.ElementName);
		}

		/// <summary>Looks for specified tag and returns true if it's not empty and false otherwise.</summary>
		/// <param name="reader">Xml reader.</param>
		/// <param name="localName">A localName of tag to search.</param>
		/// <returns>True if the element is opening tag.</returns>
		protected bool IsAtNamedElementEnd(RdlXmlReader reader, string localName)
		{
			// A self-closing element with the expected name has no children and no end tag, so
			// reading stops at once.
			if (reader.IsEmptyElement && localName == reader.LocalName)
			{
				return false;
			}

			// Advances until a child element from a known namespace or the matching end tag;
			// elements from other namespaces and all other nodes are skipped.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// An element with an empty namespace is accepted too, as it occurs for a value
					// in a cell.
					if (string.IsNullOrEmpty(reader.NamespaceURI) // value in a cell
						|| Manager2.IsRdlNamespace(reader.NamespaceURI) // RDL
						   || Manager2.IsDDRdlExtensionNamespace(reader.NamespaceURI)) // Dynamic Duo extended RDL
					{
						return true;
					}
				}

				if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (localName == reader.LocalName)
					{
						return false;
					}
				}
			}

			// Reaching the end of input also gives false.
			return false;
		}

		/// <summary>Writes an element with value of a report object if it is not null.</summary>
		/// <typeparam name="T">Specifies a type of a report object.</typeparam>
		/// <param name="writer">An XmlWriter to write to.</param>
		/// <param name="reportItem">A report object to write if not null.</param>
		protected void WriteNonEmpty<T>(XmlWriter writer, T reportItem) where T : class
		{
			if (reportItem != null)
			{
				// An object whose ToString is empty counts as unset and is not written.
				if (reportItem.ToString() != string.Empty)
				{
					this.WriteSurrogateNamed(reportItem, typeof(T).Name, writer);
				}
			}
		}
	}
}
