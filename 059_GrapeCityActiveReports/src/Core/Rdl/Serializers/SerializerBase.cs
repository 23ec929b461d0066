using System;
using System.Xml;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	/// Base class for the serializers that read and write report definition elements.
	/// </summary>
	internal abstract class SerializerBase
	{
#region Fields
		private readonly SerializationContext _manager;

		/// <summary>
		/// Static, so setting it affects every serializer in the process, not just one context.
		/// </summary>
		private static bool _skipCellProcessing;

#endregion //Fields

#region Public Functions

        protected SerializerBase(SerializationContext manager)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");
            _manager = manager;
        }

        internal SerializationContext Manager => _manager;

        /// <summary>
        /// Reads an object in from an XML stream and returns it.
        /// </summary>
        /// <param name="reader">The XML stream to read from.</param>
        /// <returns>The object read from the stream.</returns>
        /// <remarks>No need to call this explicitly.</remarks>
		public object Read(RdlXmlReader reader)
		{
            if (reader == null)
				throw new ArgumentNullException("reader");

			// expectedLevel and currentDepth are captured but not used to check or move the
			// reader.
			int expectedLevel = reader.Depth;

            // saved context depth is used for restoring context stack after reading object
			int contextCount = Manager.Context.Count;
			object readObject = null;

		    try
		    {
			    readObject = ReadElement(reader);
		    }
		    finally
		    {
                // Context entries pushed while reading are popped even when ReadElement throws, so
                // a failed child cannot leave stale objects for the next read, such as a list that
                // CollectionSerializer would pop and reuse.
                while (Manager.Context.Count > contextCount)
                {
                    Manager.Context.Pop();
                }
            }

		    int currentDepth = reader.Depth;
            return readObject;
		}

		/// <summary>
		/// Gets the rdl namespace URI
		/// </summary>
		/// <value>An RDL namespace URI.</value>
		public virtual string NamespaceURI => Manager.NamespaceUri;

		public bool IsRdl2008 => Manager.IsRdl2008;
        public bool IsBaseRdl2008 => Manager.IsBaseRdl2008;

        /// <summary>
        /// Writes an object out to an XML stream.
        /// </summary>
        /// <param name="reportObject">The object to persist to the XML stream.</param>
        /// <param name="writer">The XML stream to write to.</param>
        /// <remarks>No need to call this explicitly.</remarks>
        public void Write(object reportObject, XmlWriter writer)
        {
            if (reportObject == null)
                throw new ArgumentNullException("reportObject");

            if (writer == null)
                throw new ArgumentNullException("writer");

			WriteStruct(reportObject, writer);
		}

	    public static bool SkipCellProcessing
	    {
	        get { return _skipCellProcessing;}
	        set { _skipCellProcessing = value; }
	    }

	    protected static bool IsTableItem(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
	    {
	        // When cell processing is skipped, no item counts as a table item, whatever its
	        // parent.
	        if (_skipCellProcessing)
	            return false;
	        // True when the parent is any of the table, matrix or tablix container parts listed
	        // here.
	        if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.TableCell ||
	            reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.MatrixCell ||
	            reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows ||
	            reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Corner ||
	            reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.StaticRowColumn ||
	            reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Subtotal ||
	            reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Tablix)
	            return true;
	        return false;
	    }

	    protected static void ResetGeometry(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
	    { 
            reportItem.Left = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
            reportItem.Width = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
            reportItem.Top = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
            reportItem.Height = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
	    }

        /// <summary>
        /// Reads an element using the surrogate set for the node name provided.
        /// </summary>
        /// <typeparam name="T">The type of object to read</typeparam>
        /// <param name="name">The xml node name.</param>
        /// <param name="reader">An RdlXmlReader.</param>
        internal T ReadChild<T>(string name, RdlXmlReader reader) where T : class
        {
            // Same namespace rule as the list reader: an explicit xmlns attribute wins over the
            // reader's namespace.
            var surrogate = Manager.Surrogates.GetSurrogate(name, reader.GetAttribute("xmlns") ?? reader.NamespaceURI,
                reader.GetAttribute("xmlns") == null);
            // Returns null both when no surrogate matches the name and when the result is not a T.
            return surrogate != null ? surrogate.Read(reader) as T : default(T);
        }

        /// <summary>
        /// Reads an element using the surrogate set for the ObjectType provided.
        /// </summary>
        /// <typeparam name="T">The type of object to read</typeparam>
        /// <param name="reader">An RdlXmlReader.</param>
        internal T ReadChildByType<T>(RdlXmlReader reader) where T : class
        {
            // The element name is taken from the type's short name, so T must be named like its
            // element.
            return ReadChild<T>(typeof(T).Name, reader);
        }

        internal void WriteChild(object value, string surrogateName, XmlWriter writer)
        {
            // Writes are looked up in this serializer's own namespace; with no surrogate the value
            // is silently not written.
            var surrogate = Manager.Surrogates.GetSurrogate(surrogateName, NamespaceURI, true);
            if (surrogate == null)
                return;
            surrogate.Write(value, writer);
        }

        internal void WriteObject(object objectValue, XmlWriter writer)
        {
            if (objectValue == null)
                return;
            var surrogate = Manager.Surrogates.GetSurrogate(objectValue.GetType());
            if (surrogate == null)
                return;
            surrogate.Write(objectValue, writer);
        }

        /// <summary>
        /// Probes the current node to see if its our element. Used to test whether the current reader position is that of ElementName.
        /// </summary>
        protected bool IsAtOwnElement(RdlXmlReader reader)
        {
            return IsAtElement(reader, ElementName);
        }

		protected bool IsAtElement(RdlXmlReader reader, string elementName)
		{
			// An empty element with the wanted name has no content to step into, so report it as
			// absent without reading.
			while (reader.IsEmptyElement && elementName == reader.LocalName)
				return false;

		    // Moves the reader forward to the first child element in the RDL, extension or no
		    // namespace; elements in other namespaces are passed over.
		    while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						//Make sure that this node is in our namespace
					    if (string.IsNullOrEmpty(reader.NamespaceURI) || Manager.IsRdlNamespace(reader.NamespaceURI) || Manager.IsDDRdlExtensionNamespace(reader.NamespaceURI))
					    {
					        return true;
					    }
					    break;
					case XmlNodeType.EndElement:
						//We've hit the end of the element before even trying to read it, which means it crudely speaking wasn't present (will also occur for some badly formatted input, perhaps).
                        if (elementName == reader.LocalName)
							return false;
						break;
				}
			}

			return false;
		}

        protected void WriteNonEmpty<T>(XmlWriter writer, T value) where T : class
        {
            // A value whose ToString is empty is treated as unset and not written.
            if (value != null && value.ToString() != string.Empty)
                WriteChild(value, typeof(T).Name, writer);
        }

	    protected abstract object ReadElement(RdlXmlReader reader);

	    /// <summary>
        /// Writes an object out to the file using the RdlWriter.
        /// </summary>
        /// <param name="writer">An Xml writer to write to.</param>
	    protected abstract void WriteStruct(object reportObject, XmlWriter writer);

        /// <summary>
        /// Gets the object type associated with the node the serializer manages.
        /// </summary>
        public abstract Type ObjectType { get; }

        /// <summary>
        /// Gets the element name.
        /// </summary>
        /// <value>The name of the element.</value>
        public abstract string ElementName { get; }
#endregion //Public Functions
    }
}
