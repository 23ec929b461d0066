/*
 * Reads and writes the RDL CustomReportItem element. It maps the element's name, type, layer,
 * alternate item, nested container items, custom data grid and accessibility text onto a
 * CustomReportItem. Child elements it does not recognize are kept as a raw XML string and written
 * back out near the end of the element. The custom data grid is parsed by a chain of private
 * readers (CustomData, groupings, rows, cells, values) and emitted by a matching chain of writers.
 * Nested items are parsed by pushing the target collection onto Manager2.Context before calling
 * the ReportItems surrogate, which fills that collection.
 */
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Provides serialization functionality for the RDL element CustomReportItem.
	/// </summary>	
	internal sealed class CustomReportItemSerializer : ReportItemSerializerBase<CustomReportItem>
	{
        /// <summary> 
        /// Initializes a new instance of the <see cref="CustomReportItemSerializer" /> class. 
        /// </summary>
        /// <param name="manager">element serializer manager</param>
        public CustomReportItemSerializer(RdlSerializationContext manager)
            : base(manager, "CustomReportItem")
        {
        }
	    #region Deserialization
		/// <summary>
		/// Reads the Name and Type attributes first, while the reader is still on the start tag,
		/// then walks the children with the same reader. Shared report item properties go to
		/// ReadReportItemAttribute and known children are dispatched by name. The loop ends at the
		/// matching CustomReportItem end tag.
		/// </summary>
		override protected void ReadProperties2(RdlXmlReader reader, CustomReportItem obj)
		{
			reader.MoveToContent();
		    obj.Name = reader.GetAttribute("Name");
			obj.Type = reader.GetAttribute("Type");

		    // Unrecognized child elements are copied into this writer and end up in obj.InnerXml,
		    // so WriteProperties2 can emit them again.
		    StringWriter strWriter = new StringWriter();
		    XmlTextWriter xmlWriter = new XmlTextWriter(strWriter);

		    // WriteNode leaves the reader already on the node after the copied element. This flag
		    // makes the next pass test that node instead of calling Read, which would skip a
		    // sibling.
		    bool readFlag = false;

			while (readFlag || reader.Read() )
			{
                readFlag = false;
					
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType == XmlNodeType.EndElement && ElementName == reader.LocalName)
					{
						break;
					}
						
					continue;
				}
					
				if (ReadReportItemAttribute(reader, obj, this))
				{
					continue;
				}
					
				switch (reader.LocalName)
				{
					case "Container":
						// Moves inside Container to its ReportItems child. Pushing obj.ReportItems
						// onto the context is how the ReportItems surrogate learns which
						// collection to fill, so the push must come before the Read.
						reader.ReadToDescendant("ReportItems");
						Manager2.Context.Push(obj.ReportItems);
							
						// Parse ReportItems; this populates the ReportItemCollection
						Manager2.Surrogates.GetSurrogate("ReportItems", Manager2.NamespaceUri, true).Read(reader);
						break;
					case "LayerName":
                        obj.LayerName = reader.ReadString();
						break;
					case "Type":
                        obj.Type = reader.ReadString();
						break;
					case "ReportItems":
						// A bare ReportItems child is wrapped in a new Container, and that
						// container becomes the alternate item.
						Container container = new Container();
						container.ReportItems.AddRange(ReadSurrogateNamed<ICollection<ReportItem>>("ReportItems", reader));
						obj.AltReportItem = container;
						break;
					case "AltReportItem":
						obj.AltReportItem = ReadReportItemContainer(reader);
						break;
					case "CustomData":
						obj.CustomData = ReadCustomData(reader, obj);
						break;
					case "AccessibleDescription":
						obj.AccessibleDescription = ReadExpression(reader);
						break;
					default:
		                // Preserve unrecognized elements
                        xmlWriter.WriteNode(reader, true);
		                readFlag = true;
						break;
				}
			}
	        xmlWriter.Close();
	        obj.InnerXml = strWriter.ToString();
        }
        
		/// <summary>
		/// Parses the children of AltReportItem through the surrogate matching each element name
		/// and returns the first report item read. When the top of Manager2.Context is a
		/// ReportItemCollection, it is popped and the items collect there; otherwise a fresh
		/// collection is used. Elements with no surrogate, or whose surrogate does not yield a
		/// ReportItem, are skipped.
		/// </summary>
		ReportItem ReadReportItemContainer(RdlXmlReader reader)
		{
		    ReportItemCollection reportItemCollection;
		    if (Manager2.Context.Count > 0
		        && Manager2.Context.Peek() is ReportItemCollection)
            {
                reportItemCollection = (ReportItemCollection)Manager2.Context.Pop();
            }
            else
            {
                reportItemCollection = new ReportItemCollection();
            }
			while(reader.Read())
			{
				string localName = reader.LocalName;
				if(reader.NodeType == XmlNodeType.EndElement && "AltReportItem" == localName)
				{
					break;
				}
				
				if(reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				ObjectSerializer ls = Manager2.Surrogates.GetSurrogate(localName, NamespaceURI, true);
				if(ls == null)
				{
					reader.Skip();
				}
				else
				{
					ReportItem ri = ls.Read(reader) as ReportItem;
					if(ri == null)
					{
						reader.Skip();
					}
					else
					{
						reportItemCollection.Add(ri);
					}
				}
			}
			return reportItemCollection[0];
		}

		/// <summary>
		/// Builds a CustomData from the child elements of CustomData; a self-closing CustomData
		/// yields an empty object without moving the reader.
		/// </summary>
		CustomData ReadCustomData(RdlXmlReader reader, CustomReportItem parent)
		{
			CustomData cd = new CustomData();
			if(!reader.IsEmptyElement)
			{
				while(reader.Read())
				{
					if(reader.NodeType == XmlNodeType.EndElement && "CustomData" == reader.LocalName)
					{
						break;
					}
				
					if(reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					ReadCustomDataInternal(reader, parent, cd);
				}
			}
			// When the markup gives no DataSetName, the parent's DataSetName custom property
			// supplies it, so a data set named only in custom properties still reaches CustomData.
			if (string.IsNullOrEmpty(cd.DataSetName) && parent.CustomProperties["DataSetName"] != null)
			{
				cd.DataSetName = (string) parent.CustomProperties["DataSetName"].Value;
			}

			return cd;
		}

		/// <summary>
		/// Handles one child of CustomData. Filters and dataset parameters are read by their
		/// surrogates and copied item by item into cd; a surrogate result that is not the expected
		/// list is ignored.
		/// </summary>
		private void ReadCustomDataInternal(RdlXmlReader reader, CustomReportItem parent, CustomData cd)
		{
			switch (reader.LocalName)
			{
				case "Filters":
				{
					ObjectSerializer s = Manager2.Surrogates.GetSurrogate(reader.LocalName,
						Manager2.NamespaceUri, true);
					if (s == null)
					{
						break;
					}
					IList<Filter> filters = s.Read(reader) as IList<Filter>;
					if (filters == null)
					{
						break;
					}
					foreach (Filter filter in filters)
					{
						cd.Filters.Add(filter);
					}
					break;
				}
				case "DatasetParameters":
				{
					IList<Parameter> datasetParameters =
						Manager2.Surrogates.GetSurrogate(reader.LocalName, Manager2.NamespaceUri,
							true)
							.Read(reader) as IList<Parameter>;

					if (datasetParameters == null)
					{
						break;
					}
					foreach (Parameter datasetParameter in datasetParameters)
					{
						cd.DataSetParameters.Add(datasetParameter);
					}
					break;
				}
				// DataGroupings directly under CustomData is not read here; only the column and
				// row grouping wrappers are.
				case "DataGroupings":
					break;
				case "DataColumnGroupings":
					ReadDataGroupingIntoDataGroupingCollection(reader, cd.DataColumnGroupings, "DataColumnGroupings", parent);
					break;
				case "DataRowGroupings":
					ReadDataGroupingIntoDataGroupingCollection(reader, cd.DataRowGroupings, "DataRowGroupings", parent);
					break;
				case "DataRows":
					ReadDataRowCollection(reader, cd.DataRows);
					break;
                case "DataSetName":
			        // An empty DataSetName element leaves the current value, so the custom
			        // property fallback in ReadCustomData can still apply.
			        if (!reader.IsEmptyElement)
			        {
			            cd.DataSetName = reader.ReadString();
			        }
			        break;
                default:
					reader.Skip();
					break;
			}
		}

		/// <summary>
		/// Reads a DataColumnGroupings or DataRowGroupings wrapper, named by groupingType. Its
		/// DataGroupings children are parsed by the DataGroupings surrogate, and each parsed set is
		/// appended to collection and re-parented; other children are skipped. For example, a
		/// wrapper holding two DataGroupings elements of three groupings each adds six groupings.
		/// </summary>
		void ReadDataGroupingIntoDataGroupingCollection(RdlXmlReader reader, DataGroupingCollection collection, string groupingType, CustomReportItem parent)
		{
			if (reader.IsEmptyElement)
			{
				return;
			}
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && groupingType == reader.LocalName)
				{
					break;
				}
				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				if (reader.LocalName != "DataGroupings")
				{
					reader.Skip();
					continue;
				}

				ObjectSerializer s = Manager2.Surrogates.GetSurrogate(reader.LocalName,
					Manager2.NamespaceUri, true);
				DataGroupingCollection dgc = s.Read(reader) as DataGroupingCollection;
				if (dgc == null)
				{
					continue;
				}
				collection.AddRange(dgc);
				FixDataGroupingParents(dgc, parent);
			}
		}

		// Recursively sets the parent of the data groupings and of their report items.
		static void FixDataGroupingParents(DataGroupingCollection dgc, CustomReportItem parent)
		{
			// Recursion stops at a null collection. Nested groupings are walked depth first, and
			// each grouping's report items get whatever Parent the grouping holds after SetParent.
			if (dgc == null)
			{
				return;
			}
			foreach (DataGrouping dg in dgc)
			{
				dg.SetParent(parent);
				foreach (var item in dg.ReportItems)
				{
					((ReportItem)item).Parent = dg.Parent;
				}
				FixDataGroupingParents(dg.DataGroupings, parent);
			}
		}

		/// <summary>
		/// Collects each DataRow child until the DataRows end tag, skipping other elements.
		/// </summary>
		void ReadDataRowCollection(RdlXmlReader reader, DataRowCollection collection)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && "DataRows" == reader.LocalName)
				{
					break;
				}

				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}

				if (reader.LocalName == "DataRow")
				{
					collection.Add(ReadDataRow(reader));
				}
				else
				{
					reader.Skip();
				}
			}
		}

		DataRow ReadDataRow(RdlXmlReader reader)
		{
			DataRow row = new DataRow();
			// A self-closing DataRow has no end tag and yields an empty row.
			if (reader.IsEmptyElement)
				return row;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && "DataRow" == reader.LocalName)
				{
					break;
				}
				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				
				// Only DataCells children contribute to the row; cells from several DataCells
				// elements are all appended to the same row.
				if (reader.LocalName == "DataCells")
				{
					ReadDataCells(reader, row.DataCells);
				}
				else
				{
					reader.Skip();
				}
			}
			return row;
		}

		void ReadDataCells(RdlXmlReader reader, DataCellCollection collection)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && "DataCells" == reader.LocalName)
				{
					break;
				}

				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				if (reader.LocalName == "DataCell")
				{
					collection.Add(ReadDataCell(reader));
				}
				else
				{
					reader.Skip();
				}
			}
		}

		/// <summary>
		/// Fills one DataCell from its DataValues and Container children, skipping any other
		/// element.
		/// </summary>
		DataCell ReadDataCell(RdlXmlReader reader)
		{
			DataCell dataCell = new DataCell();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && "DataCell" == reader.LocalName)
				{
					break;
				}

				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}

				switch (reader.LocalName)
				{
					case "DataValues":
						ObjectSerializer ls = Manager2.Surrogates.GetSurrogate("DataValues",
							Manager2.NamespaceUri, true);
						if (ls == null)
						{
							break;
						}

						// The DataValues surrogate's result is appended to the cell's existing
						// values.
						dataCell.DataValues.AddRange(ls.Read(reader) as DataValueCollection);
						break;
					case "Container":
						// Unlike the Container case in ReadProperties2, the reader is not moved to
						// ReportItems first; the surrogate is called on the Container element
						// itself.
						Manager2.Context.Push(dataCell.ReportItems);

						//Actual ReportItem will be ignored but needs to be read
						//to have populated the collection
						Manager2.Surrogates.GetSurrogate("ReportItems",
							Manager2.NamespaceUri, true)
							.Read(reader);
						break;
					default:
						reader.Skip();
						break;
				}
			}
			return dataCell;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Writes the element in a fixed order: Name attribute, Type, shared report item
		/// properties, Label and ToolTip, Custom, AltReportItem, the Container of nested items,
		/// CustomData, data element settings, the kept unrecognized elements and, last,
		/// AccessibleDescription.
		/// </summary>
		override protected void WriteProperties2(XmlWriter writer, CustomReportItem obj)
		{
			//Begin with opening tag
			writer.WriteStartElement(ElementName, NamespaceURI);
			//Write Attributes
            writer.WriteAttributeString("Name", obj.Name);
			
			//Write Elements
			writer.WriteElementString("Type", obj.Type);

			WriteReportItemAttributes(writer, obj);
			
			// Label and ToolTip are written only when set to something other than the empty
			// expression.
			if(obj.Label != null && obj.Label != ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("Label", obj.Label);
			}

			if(obj.ToolTip != null && obj.ToolTip != ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("ToolTip", obj.ToolTip);
			}


			// Custom is written only when it holds raw inner XML; CustomSerializer wraps that text
			// in a Custom element.
			if(obj.Custom.InnerXML.Length > 0)
			{
				ObjectSerializer ls = Manager2.Surrogates.GetSurrogate("Custom",
					NamespaceURI, true);
				if(ls != null)
				{
					ls.Write(obj.Custom, writer);
				}
			}
			if(obj.AltReportItem != null)
			{
				// AltReportItem is written as a wrapper around the item's own element, which is
				// the shape ReadReportItemContainer reads back.
				writer.WriteStartElement("AltReportItem");
				ObjectSerializer ls = Manager2.Surrogates.GetSurrogate(obj.AltReportItem);
				if(ls != null)
				{
					ls.Write(obj.AltReportItem, writer);
				}
				writer.WriteEndElement();
			}

			if(obj.ReportItems != null && obj.ReportItems.Count > 0)
			{
				// Opens Container through WriterExtensions and ReportItems directly; the two
				// WriteEndElement calls below close them in reverse order.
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
			
			WriteCustomData(obj, writer);

			// DataElementName is omitted when empty or equal to Name, and DataElementOutput is
			// omitted when Auto.
			if(obj.DataElementName.Length > 0 && obj.DataElementName != obj.Name)
			{
				writer.WriteElementString("DataElementName",
					obj.DataElementName);
			}

			if(obj.DataElementOutput != DataElementOutput.Auto)
			{
				writer.WriteElementString("DataElementOutput",
					obj.DataElementOutput.ToString());
			}
			// The kept elements go out after the known ones, so on a round trip they move to this
			// position among their siblings.
			if (obj.InnerXml != null && obj.InnerXml.Length > 0)
			{
				// The kept elements are read as a fragment, since they may be several roots.
				XmlTextReader xmlTextReader = new XmlTextReader(obj.InnerXml, XmlNodeType.Element, null);
				// WriteNode advances the reader itself to the next node, so the loop reads only
				// once, before the first node.
				xmlTextReader.Read();
				while (!xmlTextReader.EOF)
				{
					writer.WriteNode(xmlTextReader, true);
				}
				xmlTextReader.Close();
			}

			WriteValue<ExpressionInfo>(writer, "AccessibleDescription", obj.AccessibleDescription, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

			//End by closing the start tag
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Writes CustomData with DataSetName, Filters, DatasetParameters, column and row groupings
		/// and rows, each only when non-empty.
		/// </summary>
		void WriteCustomData(CustomReportItem obj, XmlWriter writer)
		{
			// The element is skipped when there is no CustomData, or when its data set name,
			// groupings, rows and filters are all empty. Dataset parameters do not count toward
			// this test.
			if (obj.CustomData == null
			    || (obj.CustomData.DataSetName.Length == 0 
			        && obj.CustomData.DataColumnGroupings.Count == 0
				    && obj.CustomData.DataRowGroupings.Count == 0
				    && obj.CustomData.DataRows.Count == 0
			        && obj.CustomData.Filters.Count == 0))
			{
				return;
			}
			writer.WriteStartElement("CustomData");

			if (!string.IsNullOrEmpty(obj.CustomData.DataSetName))
			{
				writer.WriteElementString("DataSetName", obj.CustomData.DataSetName);
			}
			if (obj.CustomData.Filters != null && obj.CustomData.Filters.Count > 0)
			{
				Manager2.Surrogates
					.GetSurrogate("Filters", Manager2.NamespaceUri, true)
					.Write(obj.CustomData.Filters, writer);
			}
			if (obj.CustomData.DataSetParameters != null && obj.CustomData.DataSetParameters.Count > 0)
			{
				Manager2.Surrogates
					.GetSurrogate("DatasetParameters", Manager2.NamespaceUri, true)
					.Write(obj.CustomData.DataSetParameters, writer);
			}
			// Each grouping list is wrapped in its named element, inside which the DataGroupings
			// surrogate writes its own DataGroupings element. This gives, for example,
			// DataColumnGroupings > DataGroupings > DataGrouping, the nesting
			// ReadDataGroupingIntoDataGroupingCollection expects.
			WriteDataGroupings(obj.CustomData.DataColumnGroupings, writer, "DataColumnGroupings");
			WriteDataGroupings(obj.CustomData.DataRowGroupings, writer, "DataRowGroupings");
			WriteDataRows(obj.CustomData.DataRows, writer);

			writer.WriteEndElement();
		}

		void WriteDataGroupings(DataGroupingCollection dataGroupings, XmlWriter writer, string outerElementName)
		{
			if (dataGroupings == null || dataGroupings.Count == 0)
			{
				return;
			}
			writer.WriteStartElement(outerElementName);

			Manager2.Surrogates.GetSurrogate("DataGroupings",
				Manager2.NamespaceUri, true)
				.Write(dataGroupings, writer);

			writer.WriteEndElement();
		}

		void WriteDataRows(DataRowCollection rows, XmlWriter writer)
		{
			if (rows == null || rows.Count == 0)
			{
				return;
			}
			writer.WriteStartElement("DataRows");

			foreach (DataRow row in rows)
			{
				WriteDataRow(row, writer);
			}

			writer.WriteEndElement();
		}

		void WriteDataRow(DataRow row, XmlWriter writer)
		{
			if (row == null)
			{
				return;
			}
			// A row with no cells is written as an empty DataRow element, which ReadDataRow turns
			// back into an empty row.
			writer.WriteStartElement("DataRow");
			
			WriteDataCells(row.DataCells, writer);

			writer.WriteEndElement();
		}
		
		void WriteDataCells(DataCellCollection cells, XmlWriter writer)
		{
			if (cells == null || cells.Count == 0)
			{
				return;
			}
			writer.WriteStartElement("DataCells");

			foreach (DataCell cell in cells)
			{
				WriteDataCell(cell, writer);
			}

			writer.WriteEndElement();
		}

		void WriteDataCell(DataCell cell, XmlWriter writer)
		{
			if (cell == null)
			{
				return;
			}
			writer.WriteStartElement("DataCell");

			// Values go before the Container, and the Container uses the same two-element wrapper
			// as the item's own nested items.
			if (cell.DataValues != null && cell.DataValues.Count > 0)
			{
				var dataValuesSerializer = Manager2.Surrogates
					.GetSurrogate("DataValues", NamespaceURI, true);
				dataValuesSerializer?.Write(cell.DataValues, writer);
			}

			if (cell.ReportItems != null && cell.ReportItems.Count > 0)
			{
				WriterExtensions.WriteDDStartElement(writer, "Container", Manager2);
				writer.WriteStartElement("ReportItems");
				foreach (ReportItem ri in cell.ReportItems)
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

			writer.WriteEndElement();
		}
		#endregion
	}
}
