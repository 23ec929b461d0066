/*
 * Reads and writes a DataGroupings element as a DataGroupingCollection, one DataGrouping per child
 * element. Each grouping's definition, sorting, custom properties, nested report items and nested
 * DataGroupings are handed to the surrogates registered in Manager2. Nested levels go back through
 * the DataGroupings surrogate, so deep trees are handled by recursion. Static and Subtotal are
 * read as booleans and written only when true.
 */
using System.Xml;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Provides serialization functionality for the RDL element DataGroupings.
	/// </summary>	
	internal class DataGroupingsSerializer : ReportElementSerializer<DataGroupingCollection>
	{
        /// <summary> 
        /// Initializes a new instance of the <see cref="DataGroupingsSerializer" /> class. 
        /// </summary>
        /// <param name="manager">element serializer manager</param>
        public DataGroupingsSerializer(RdlSerializationContext manager)
            : base(manager, "DataGroupings")
        { }
		#region Deserialization
		protected override void ReadProperties2(RdlXmlReader reader, DataGroupingCollection obj)
		{
			// The loop is driven by IsAtElementEnd; DataGrouping children are parsed and every
			// other element is skipped.
			while( IsAtElementEnd(reader) )
			{
				if (reader.LocalName == "DataGrouping")
				{
					DataGrouping dataGrouping = ReadDataGrouping(reader);
					if(dataGrouping != null)
					{
						obj.Add(dataGrouping);
					}
				}
				else
				{
					reader.Skip();
				}
			}
		}

		/// <summary>
		/// A self-closing DataGrouping yields an empty grouping without reading further.
		/// </summary>
		private DataGrouping ReadDataGrouping(RdlXmlReader reader)
		{
			DataGrouping dataGrouping = new DataGrouping();
			
			if(reader.IsEmptyElement)
			{
				return dataGrouping;
			}
			while( reader.Read() )
			{
				if (reader.NodeType == XmlNodeType.EndElement && "DataGrouping" == reader.LocalName)
				{
					break;
				}
					
				if (reader.NodeType != XmlNodeType.Element)
					continue;
					
				switch(reader.LocalName)
				{
					case "Grouping":
					// Both Grouping and Group are accepted and read through the surrogate of that
					// name. A non-empty grouping name also becomes the Scope, so for a grouping
					// named Region the scope is Region.
					case "Group":
                        Grouping grouping =
						Manager2.Surrogates.GetSurrogate(reader.LocalName,
							Manager2.NamespaceUri, true).Read(reader) as Grouping;
                        if (grouping == null)
                            break;
                        dataGrouping.Grouping = grouping;
                        if (grouping != null && grouping.Name != null && grouping.Name.Length > 0)
                            dataGrouping.Scope = grouping.Name;
						break;
					case "Sorting":
					{
						object s =
							Manager2.Surrogates.GetSurrogate(reader.LocalName,
								Manager2.NamespaceUri, true).Read(reader);

						if (s == null || !(s is SortByCollection))
						{
							break;
						}

						// Sort entries are appended to the grouping's existing Sorting collection
						// rather than replacing it.
						foreach (SortBy sorting in (SortByCollection) s)
						{
							dataGrouping.Sorting.Add(sorting);
						}
						break;
					}
					case "CustomProperties":
					{
						ObjectSerializer ls = Manager2.Surrogates.GetSurrogate(reader.LocalName,
							Manager2.NamespaceUri, true);
						if (ls == null)
						{
							break;
						}
						// The CustomProperties surrogate fills the collection on top of the
						// context stack, so pushing this grouping's collection first directs the
						// properties there.
						Manager2.Context.Push(dataGrouping.CustomProperties);
						ls.Read(reader);
						break;
					}
					case "DataGroupings":
					{
						DataGroupingCollection dataGroupings = Manager2.Surrogates.GetSurrogate(reader.LocalName,
							Manager2.NamespaceUri, true).Read(reader) as DataGroupingCollection;
						if (dataGroupings == null || dataGroupings.Count == 0)
						{
							break;
						}
						// Every grouping of a nested DataGroupings is kept.
						dataGrouping.DataGroupings.AddRange(dataGroupings);
						break;
					}
					case "Container":
						// Moves from Container to its ReportItems child before handing over to the
						// ReportItems surrogate; every item it returns is added to this grouping.
						reader.ReadToDescendant("ReportItems");

						// Parse ReportItems
						ICollection reportItems =
							Manager2.Surrogates.GetSurrogate("ReportItems",
								Manager2.NamespaceUri, true).Read(reader) as ICollection;

						if(reportItems != null)
						{
							foreach(object o in reportItems)
							{
								dataGrouping.ReportItems.Add((ReportItem)o);
							}
						}
						break;
					case "Static":
						dataGrouping.Static = ReaderExtensions.Read(reader, dataGrouping.Static);
                        break;
                    case "Subtotal":
                        dataGrouping.Subtotal = ReaderExtensions.Read(reader, dataGrouping.Subtotal);
				        break;
					default:
						reader.Skip();
						break;
				}
			}

			return dataGrouping;
		}
		#endregion

		#region Serialization
		protected override void WriteProperties2(XmlWriter writer, DataGroupingCollection obj)
		{
            // A null or empty collection writes nothing at all, not even an empty DataGroupings
            // element.
            if (obj == null || obj.Count == 0) return;
			writer.WriteStartElement("DataGroupings", NamespaceURI);
            foreach (DataGrouping dataGrouping in obj)
				WriteDataGrouping(dataGrouping, writer);
			writer.WriteEndElement();
		}
		
		private void WriteDataGrouping(DataGrouping obj, XmlWriter writer)
		{
			if(obj == null)
				return;
			writer.WriteStartElement("DataGrouping", NamespaceURI);
			if (obj.Static)
			{
				writer.WriteElementString("Static", XmlConvert.ToString(obj.Static));
			}
			if (obj.Subtotal)
			{
				writer.WriteElementString("Subtotal", XmlConvert.ToString(obj.Subtotal));
			}
			if (obj.Grouping != null)
			{
				Manager2.Surrogates.GetSurrogate("Grouping", NamespaceURI, true).Write(obj.Grouping, writer);
			}
			// Sorting is handed to its surrogate whenever the collection exists, even if empty,
			// while CustomProperties is written only when it has entries.
			if (obj.Sorting != null)
			{
				Manager2.Surrogates.GetSurrogate("Sorting", NamespaceURI, true).Write(obj.Sorting, writer);
			}
			if (obj.CustomProperties.Count > 0)
			{
				Manager2.Surrogates.GetSurrogate("CustomProperties",
					Manager2.NamespaceUri, true)
					.Write(obj.CustomProperties, writer);
			}
			if (obj.ReportItems != null && obj.ReportItems.Count > 0)
			{
				// Nested items go in the Container and ReportItems wrapper that the Container case
				// in ReadDataGrouping reads back.
				WriterExtensions.WriteDDStartElement(writer, "Container", Manager2);
				writer.WriteStartElement("ReportItems");
				foreach (ReportItem ri in obj.ReportItems)
				{
					ObjectSerializer ls = Manager2.Surrogates.GetSurrogate(ri);
					if(ls != null)
					{
						ls.Write(ri, writer);
					}
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			if (obj.DataGroupings != null && obj.DataGroupings.Count > 0)
			{
				// Nested groupings are written through the DataGroupings surrogate, mirroring the
				// DataGroupings case in ReadDataGrouping.
				Manager2.Surrogates.GetSurrogate("DataGroupings", NamespaceURI, true)
					.Write(obj.DataGroupings, writer);
			}
			writer.WriteEndElement();
		}
		#endregion
	}
}
