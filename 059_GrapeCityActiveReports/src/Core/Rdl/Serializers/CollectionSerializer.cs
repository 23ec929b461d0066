using System;
using System.Collections.Generic;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    /// <summary>
    /// Reads and writes an object that wraps a list of child types.
    /// </summary>
    internal abstract class CollectionSerializer<TListType, TItemType> : SerializerBase
        where TListType : class, IList<TItemType>, new()
        where TItemType : class
    {
        private readonly bool _useDDStartElement;

        protected CollectionSerializer(SerializationContext manager, bool useDDStartElement):this(manager)
        {
            _useDDStartElement = useDDStartElement;
        }

        protected CollectionSerializer(SerializationContext manager) : base(manager)
        {
        }

        /// <summary>
        /// Gets the object type associated with the node the surrogate
        /// manages.
        /// </summary>
        /// <value>An object instance.</value>
        public override Type ObjectType
        {
            get { return typeof(TListType); }
        }

        /// <summary>
        /// Reads a list object from the XML node provided
        /// </summary>
        /// <param name="reader">An Xml reader positioned on the list element.</param>
        /// <returns>A generic object.</returns>
        protected override object ReadElement(RdlXmlReader reader)
        {
            TListType listObject;
            // A list already pushed onto the context by the caller is filled in place instead of a
            // fresh list being created.
            if (Manager.Context.Count > 0 && Manager.Context.Peek() is TListType)
            {
                listObject = (TListType)Manager.Context.Pop();
            }
            else
            {
                listObject = new TListType();
            }

		    // An empty element has no end tag, so the read loop below would run past the list;
		    // return at once.
		    if (reader.IsEmptyElement)
                return listObject;
			while (reader.Read())
			{
				string nodeName = reader.LocalName;
				string nodeNamespace = reader.NamespaceURI;
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						SerializerBase surrogate = Manager.Surrogates.GetSurrogate(
                            nodeName, reader.GetAttribute("xmlns") ?? nodeNamespace, reader.GetAttribute("xmlns") == null);
						if (surrogate == null)
						{
							// Unknown children and children that read as the wrong type are
							// skipped whole, so the list keeps only items of TItemType.
							reader.Skip();
							continue;
						}
						if (!TryReadItem(reader, surrogate, out TItemType child))
						{
							continue;
						}
						listObject.Add(child);
						break;
					case XmlNodeType.EndElement:
						// Only the end tag with this list's own name stops reading; end tags of
						// nested children fall through.
						if (ElementName == nodeName)
							return listObject;
						break;
				}
			}

			return listObject;
		}

		/// <summary>
		/// Returns false when the surrogate yields null or an object that is not T.
		/// </summary>
		protected virtual bool TryReadItem<T>(RdlXmlReader reader, SerializerBase surrogate, out T child) where T : class
		{
			child = surrogate.Read(reader) as T;
			if (child == null)
				return false;

			return true;
		}

		/// <summary>
		/// Writes an object out to the file using the RdlWriter.
		/// </summary>
		/// <param name="writer">An Xml writer to write to.</param>
		protected override void WriteStruct(object reportObject, System.Xml.XmlWriter writer) => WriteStruct((TListType)reportObject, writer);

		private void WriteStruct(TListType listObject, XmlWriter writer)
		{
			// An empty list writes nothing, not even an empty wrapper element.
			if (listObject.Count == 0)
				return;

			//Open the element tag
			if (_useDDStartElement)
			{
				writer.WriteDDStartElement(ElementName, Manager);
			}
			else
			{
				writer.WriteStartElement(ElementName);
			}

			//Loop through the items, and call their surrogate object to write out their specific tags
			foreach (TItemType listItem in listObject)
			{
				object item = listItem;
				Type t = item.GetType();
				// Items are written by their runtime type, so a list can hold derived item types;
				// items without a surrogate are left out silently.
				SerializerBase s = Manager.Surrogates.GetSurrogate(t);
				if (s != null) s.Write(item, writer);
			}
			//Close the element tag
			writer.WriteEndElement();
		}
	}
}
