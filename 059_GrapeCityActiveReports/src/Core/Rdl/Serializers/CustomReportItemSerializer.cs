/*
 * Reads and writes the RDL element of a CustomReportItem. ReadContent walks the item's children
 * and does one of three things with each: leaves it to bnt, hands it to a private reader or a
 * surrogate from Manager.Surrogates, or copies it with its subtree into InnerXml. CustomData is
 * parsed by a chain of private readers (CustomDataES, then groupings, rows and cells), each
 * looping to its own end tag. WriteContent mirrors that chain with the Custom* writers. Report
 * items are handed between this code and the surrogates through the Manager.Context stack.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class CustomReportItemSerializer : ReportItemSerializerBase<GrapeCity.ActiveReports.PageReportModel.CustomReportItem>
	{
		public CustomReportItemSerializer(ImportManager manager)
			: base(manager, "CustomReportItem")
		{
		}
		protected override void ReadContent(RdlXmlReader a, GrapeCity.ActiveReports.PageReportModel.CustomReportItem b)
		{
			a.MoveToContent();
			b.Name = a.GetAttribute("Name");
			// Name and Type are first taken from attributes; a Type child element met later in the
			// loop overwrites the attribute value.
			b.Type = a.GetAttribute("Type");
			var sw = new StringWriter();
			var writer = new XmlTextWriter(sw);
			// res is true when WriteNode has already left the reader on the next node, so the loop
			// must not call Read again or that node would be lost.
			var res = false;

			while (res || a.Read())
			{
				res = false;
				// Text, whitespace and the end tags of children are passed over; the loop ends
				// only at the item's own end tag, matched by ElementName.
				if (a.NodeType != XmlNodeType.Element )
				{
					if( a.NodeType != XmlNodeType.EndElement || ElementName != a.LocalName )
						continue;
					break;
				}
				// Elements that bnt reports as handled are not looked at again here.
				if (bnt(a, b, this))
					continue;
				switch (a.LocalName)
				{
					case "Container":
						// The reader is moved from Container onto its ReportItems child before the
						// ReportItems surrogate reads it; the read result is discarded, so the
						// items reach b.ReportItems only through the pushed context entry.
						a.ReadToDescendant("ReportItems");
						Manager.Context.Push(b.ReportItems);
						Manager.Surrogates.GetSurrogate("ReportItems", Manager.NamespaceUri, true).Read(a);
						continue;
					case "LayerName":
						b.LayerName = a.ReadString();
						continue;
					case "Type":
						b.Type = a.ReadString();
						continue;
					case "ReportItems":
						// A bare ReportItems child is wrapped in a new Container and stored as the
						// alternate item, not added to b.ReportItems.
						var container = new Container();
						container.ReportItems.AddRange(ReadChild<ICollection<ReportItem>>("ReportItems", a));
						b.AltReportItem = container;
						continue;
					case "AltReportItem":
						b.AltReportItem = ReportItemES(a);
						continue;
					case "CustomData":
						b.CustomData = CustomDataES(a, b);
						continue;
					case "AccessibleDescription":
						b.AccessibleDescription = ElementReader<CustomReportItem>.blr(a);
						continue;
					default:
						break;
				}
				// Any other element, together with its subtree, is copied verbatim into the
				// InnerXml buffer.
				writer.WriteNode(a, true);
				res = true;
			}

			// Closing flushes the writer so sw holds every copied element; WriteContent replays
			// them after the known elements, not at their original position.
			writer.Close();
			b.InnerXml = sw.ToString(); // It will contain all our "bad" children
		}

		/// <summary>
		/// Reads the children of AltReportItem up to its end tag and returns the first entry of the
		/// collection they are added to. If a ReportItemCollection is on top of Manager.Context it
		/// is popped and used; otherwise a new one is made and the result is the first item read.
		/// Elements with no surrogate, or whose surrogate yields no ReportItem, are skipped.
		/// </summary>
		private ReportItem ReportItemES(RdlXmlReader reader)
		{
			ReportItemCollection rics;
			if (Manager.Context.Count > 0 && Manager.Context.Peek() is ReportItemCollection)
				rics = (ReportItemCollection)Manager.Context.Pop();
			else
				rics = new ReportItemCollection();

			while (reader.Read())
			{
				string localName = reader.LocalName;
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType == XmlNodeType.EndElement && "AltReportItem" == localName)
						break;

					continue;
				}

				SerializerBase sm = Manager.Surrogates.GetSurrogate(localName, NamespaceURI, true);
				if (sm == null)
				{
					reader.Skip(); // skip unknown XML
				}
				else
				{
					ReportItem ri = sm.Read(reader) as ReportItem;
					if (ri == null)
					{
						reader.Skip(); // skip unknown XML
					}
					else
						rics.Add(ri);
				}
			}

			return rics[0];
		}

		/// <summary>
		/// Builds CustomData from the element's children, each handled by CustomDataElement,
		/// stopping at the CustomData end tag; a self-closing element gives an empty CustomData.
		/// </summary>
		private CustomData CustomDataES(RdlXmlReader r, CustomReportItem cri)
		{
			CustomData cd = new CustomData();
			if (!r.IsEmptyElement)
			{
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.EndElement &&
						"CustomData" == r.LocalName)
						break;
					if (r.NodeType == XmlNodeType.Element)
						CustomDataElement(r, cri, cd);
				}
			}
			// With no DataSetName child, the item's DataSetName custom property is used instead:
			// <CustomData/> plus a property DataSetName = "Sales" gives DataSetName "Sales". Only
			// properties already read into cri before CustomData was reached can supply it.
			if (string.IsNullOrEmpty(cd.DataSetName))
			{
				if (cri.CustomProperties["DataSetName"] != null)
					cd.DataSetName = (string)cri.CustomProperties["DataSetName"].Value;
			}
			return cd;
		}

		private void CustomDataElement(RdlXmlReader r, CustomReportItem cri, CustomData cd)
		{
			switch (r.LocalName)
			{
				case "DataSetName":
					// A self-closing DataSetName leaves the name unset, so the custom property
					// fallback in CustomDataES can still apply.
					if (!r.IsEmptyElement)
						cd.DataSetName = r.ReadString();
					break;

				case "Filters":
					SerializerBase filtersSerializer = Manager.Surrogates.GetSurrogate(r.LocalName, Manager.NamespaceUri, true);
					if (filtersSerializer == null)
						break;
					IList<Filter> filterCollection = filtersSerializer.Read(r) as IList<Filter>;
					if (filterCollection != null)
						foreach (Filter filter in filterCollection)
							cd.Filters.Add(filter);
					break;

				case "InteractiveFilters":
					cd.InteractiveFilters.AddRange(ReadChild<IList<InteractiveFilter>>("InteractiveFilters", r));
					break;

				case "DatasetParameters":
					// The element name is spelled DatasetParameters, the same name
					// CustomDataSerialization writes.
					IList<Parameter> dataSetParameters = Manager.Surrogates.GetSurrogate(r.LocalName, Manager.NamespaceUri, true).Read(r) as IList<Parameter>;
					if (dataSetParameters != null)
						foreach (Parameter param in dataSetParameters)
							cd.DataSetParameters.Add(param);
					break;

				// A DataGroupings element directly under CustomData is not stored.
				case "DataGroupings":
					break;

				case "DataColumnGroupings":
					CustomDataGroupingCollection(r, cd.DataColumnGroupings, "DataColumnGroupings", cri);
					break;

				case "DataRowGroupings":
					CustomDataGroupingCollection(r, cd.DataRowGroupings, "DataRowGroupings", cri);
					break;

				case "DataRows":
					CustomDataRowCollection(r, cd.DataRows);
					break;

				default:
					// unknown element at this level
					r.Skip();
					break;
			}
		}

		/// <summary>
		/// Reads a DataColumnGroupings or DataRowGroupings wrapper, appending each DataGroupings
		/// child read by its surrogate to dgc. ElementName here is the parameter, which hides the
		/// serializer's own ElementName, so the loop ends at the wrapper's end tag.
		/// </summary>
		private void CustomDataGroupingCollection(RdlXmlReader r, DataGroupingCollection dgc, string ElementName, CustomReportItem cri)
		{
			if (r.IsEmptyElement)
				return;

			while (r.Read())
			{
				// no check for NamespaceURI - we should present for both 2008/01 and 2010/01
				if (r.NodeType == XmlNodeType.Element)
				{
					if (r.LocalName == "DataGroupings")
					{
						if (Manager.Surrogates.GetSurrogate(r.LocalName, Manager.NamespaceUri, true).Read(r) is DataGroupingCollection dataGroupings)
						{
							dgc.AddRange(dataGroupings);
							UpdateParents(dataGroupings, cri);    // we really need to update all the parents in the list
						}
					}
					else
					{
						// Any other child fails a debug assertion and is skipped, so release
						// builds simply ignore it.
						string msg = string.Format(CultureInfo.InvariantCulture, "Unexpected element ('{0}') found in '{1}'. Expected 'DataGroupings'.", r.LocalName, ElementName);
						Debug.Assert(false, "ReaderExtension.ParsingError - " + msg);
						r.Skip();
					}
				}
				else if (r.NodeType == XmlNodeType.EndElement &&
					ElementName == r.LocalName)   // Done with element
					return;
			}
		}

		// update all the Parent relations (for empty tablix)
		static void UpdateParents(DataGroupingCollection dgc, CustomReportItem cri)
		{
			// The guard also ends the recursion when a grouping's nested collection is null.
			if (dgc == null)
				return;
			foreach (DataGrouping dg in dgc)
			{
				// Every grouping at every depth gets cri as parent, and its report items get
				// whatever dg.Parent is after that call.
				dg.SetParent(cri);
				foreach (ReportItem ri in dg.ReportItems)
					ri.Parent = dg.Parent;    // do the inner list items too

				UpdateParents(dg.DataGroupings, cri);
			}
		}

		/// <summary>
		/// Collects DataRow elements until the DataRows end tag; other children are skipped.
		/// </summary>
		private void CustomDataRowCollection(RdlXmlReader rdr, DataRowCollection drc)
		{
			while (rdr.Read())
			{
				// no check for NamespaceURI - we should present for both 2008/01 and 2010/01
				if (rdr.NodeType == XmlNodeType.Element)
				{
					if (rdr.LocalName == "DataRow")
						drc.Add(CustomDataRow(rdr));
					else
						rdr.Skip();
				}
				else if (rdr.NodeType == XmlNodeType.EndElement &&
					"DataRows" == rdr.LocalName)  // Done with element
					return;
			}
		}

		/// <summary>
		/// Expects the reader to be on a DataRow start tag. A self-closing DataRow has no end tag,
		/// so it yields an empty row.
		/// </summary>
		private DataRow CustomDataRow(RdlXmlReader r)
		{
			DataRow dr = new DataRow();
			if (r.IsEmptyElement)
				return dr;
			// take care of the DataCells sub element
			while (r.Read())
			{
				if (r.NodeType == XmlNodeType.EndElement && "DataRow" == r.LocalName)
					break;
				else if (r.NodeType == XmlNodeType.Element)
				{
					if (r.LocalName == "DataCells")
						CustomDataCellsCollection(r, dr.DataCells);
					else
						r.Skip();
				}
			}
			return dr;
		}

		private void CustomDataCellsCollection(RdlXmlReader rdr, DataCellCollection dcc)
		{
			// Should be at the DataCells element upon entry!
			while (rdr.Read())
			{
				// no check for NamespaceURI - we should present for both 2008/01 and 2010/01
				if (rdr.NodeType == XmlNodeType.Element)
				{
					if (rdr.LocalName == "DataCell")
						dcc.Add(CustomDataCell(rdr));
					else
						rdr.Skip();
				}
				else if (rdr.NodeType == XmlNodeType.EndElement && "DataCells" == rdr.LocalName)
					return;
			}
		}

		/// <summary>
		/// Reads one DataCell up to its end tag. DataValues go through the DataValues surrogate.
		/// For Container, dc.ReportItems is pushed on Manager.Context and the reader, still on
		/// Container, is passed to the ReportItems surrogate; there is no ReadToDescendant step as
		/// in ReadContent.
		/// </summary>
		private DataCell CustomDataCell(RdlXmlReader rdr)
		{
			DataCell dc = new DataCell();
			while (rdr.Read())
			{
				if (rdr.NodeType == XmlNodeType.EndElement && "DataCell" == rdr.LocalName)
					break;
				else if (rdr.NodeType == XmlNodeType.Element)
				{
					string elementName = rdr.LocalName;
					switch (elementName)
					{
						case "DataValues":
							SerializerBase sm = Manager.Surrogates.GetSurrogate("DataValues", Manager.NamespaceUri, true);
							if (sm != null)
							{
								DataValueCollection dvc = sm.Read(rdr) as DataValueCollection;
								dc.DataValues.AddRange(dvc);
							}
							break;
						case "Container":
							Manager.Context.Push(dc.ReportItems);
							Manager.Surrogates.GetSurrogate("ReportItems", Manager.NamespaceUri, true).Read(rdr);
							break;
						default:
							rdr.Skip();
							break;
					}	// end of switch
				}
			}
			return dc;
		}

		/// <summary>
		/// Writes the element in a fixed order: Name attribute, Type, the content from bnu, Label,
		/// ToolTip, Custom, AltReportItem, Container, CustomData, DataElementName,
		/// DataElementOutput, the copied InnerXml, AccessibleDescription.
		/// </summary>
		protected override void WriteContent(XmlWriter w, GrapeCity.ActiveReports.PageReportModel.CustomReportItem e)
		{
			w.WriteStartElement(ElementName, NamespaceURI);
			w.WriteAttributeString("Name", e.Name);
			w.WriteElementString("Type", e.Type);
			bnu(w, e);
			// Label and ToolTip are left out when null or equal to ExpressionInfo.EmptyString.
			if (e.Label != null && e.Label != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
				w.WriteElementString("Label", e.Label);
			if (e.ToolTip != null && e.ToolTip != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
				w.WriteElementString("ToolTip", e.ToolTip);

			// Serialize custom element - just dump out the custom xml
			if (e.Custom.InnerXML.Length > 0)
			{
				SerializerBase crdl = Manager.Surrogates.GetSurrogate("Custom", NamespaceURI, true);
				if (crdl != null)
					crdl.Write(e.Custom, w);
			}

			// AltReportItem
			if (e.AltReportItem != null)
			{
				// If no surrogate is found for the alternate item, an empty AltReportItem element
				// is still written.
				w.WriteStartElement("AltReportItem");

				SerializerBase sm = Manager.Surrogates.GetSurrogate(e.AltReportItem);
				if (sm != null)
				{
					sm.Write(e.AltReportItem, w);
				}
				w.WriteEndElement();
			}

			bool containerExists = e.ReportItems != null && e.ReportItems.Count > 0 ? true : false;
			if (containerExists)
			{
				// The two end calls after the loop close ReportItems first, then Container.
				WriterExtensions.WriteDDStartElement(w, "Container", Manager);
				w.WriteStartElement("ReportItems");
				foreach (ReportItem ri in e.ReportItems)
				{
					SerializerBase sm = Manager.Surrogates.GetSurrogate(ri);
					if (sm != null)
						sm.Write(ri, w);
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}

			// CustomData
			CustomDataSerialization(e, w);

			//Write DataElementName (only need if it differs from Name)
			if (e.DataElementName.Length > 0 && e.DataElementName != e.Name)
				w.WriteElementString("DataElementName", e.DataElementName);
			//Write out the DataElementOutput (only need if it differs from default) 
			if (e.DataElementOutput != DataElementOutputType.Output)
				w.WriteElementString("DataElementOutput", e.DataElementOutput.ToString());

			if (e.InnerXml != null && e.InnerXml.Length > 0)
			{
				// Fragment conformance lets InnerXml hold several sibling elements with no single
				// root, as ReadContent produces; DTDs are refused and no resolver is used.
				var xrs = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null,
					ConformanceLevel = ConformanceLevel.Fragment
				};
				using (XmlReader reader = XmlReader.Create(new StringReader(e.InnerXml), xrs))
				{
					// WriteNode moves the reader forward itself, so the loop only reads once
					// before the first node.
					reader.Read();
					while (!reader.EOF)
						w.WriteNode(reader, true);
					reader.Close();
				}
			}

			bmp<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(w, "AccessibleDescription", e.AccessibleDescription, new Predicate<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>[] { bmm });
			w.WriteEndElement();
		}

		/// <summary>
		/// Writes CustomData in the order DataSetName, Filters, InteractiveFilters,
		/// DatasetParameters, column groupings, row groupings, rows. The early return looks only at
		/// DataSetName, the two grouping collections, DataRows and Filters.
		/// </summary>
		private void CustomDataSerialization(CustomReportItem cri, XmlWriter w)
		{
			if (cri.CustomData == null ||
				(cri.CustomData.DataSetName.Length == 0 &&
				cri.CustomData.DataColumnGroupings.Count == 0 &&
				cri.CustomData.DataRowGroupings.Count == 0 &&
				cri.CustomData.DataRows.Count == 0 &&
				cri.CustomData.Filters.Count == 0))
			{
				return;	// nothing to write 
			}

			w.WriteStartElement("CustomData");
			if (!string.IsNullOrEmpty(cri.CustomData.DataSetName))
				w.WriteElementString("DataSetName", cri.CustomData.DataSetName);

			// Filters written only if there are filters to write
			if (cri.CustomData.Filters != null && cri.CustomData.Filters.Count > 0)
				Manager.Surrogates.GetSurrogate("Filters", Manager.NamespaceUri, true).Write(cri.CustomData.Filters, w);
			if (cri.CustomData.InteractiveFilters != null && cri.CustomData.InteractiveFilters.Count > 0)
				Manager.Surrogates.GetSurrogate("InteractiveFilters", Manager.NamespaceUri, true).Write(cri.CustomData.InteractiveFilters, w);
			if (cri.CustomData.DataSetParameters != null && cri.CustomData.DataSetParameters.Count > 0)
				Manager.Surrogates.GetSurrogate("DatasetParameters", Manager.NamespaceUri, true).Write(cri.CustomData.DataSetParameters, w);

			// DataGroupings and DataRows are the element pair here
			CustomDGC(cri.CustomData.DataColumnGroupings, w, "DataColumnGroupings");
			CustomDGC(cri.CustomData.DataRowGroupings, w, "DataRowGroupings");
			CustomDRC(cri.CustomData.DataRows, w);

			w.WriteEndElement();
		}

		/// <summary>
		/// Wraps the DataGroupings surrogate output in the given element, the shape
		/// CustomDataGroupingCollection expects on read; a null or empty collection writes nothing.
		/// </summary>
		void CustomDGC(DataGroupingCollection dgc, XmlWriter w, string ElementName)
		{
			if (dgc == null || dgc.Count == 0)
				return;

			w.WriteStartElement(ElementName);
			Manager.Surrogates.GetSurrogate("DataGroupings", Manager.NamespaceUri, true).Write(dgc, w);
			w.WriteEndElement();
		}

		void CustomDRC(DataRowCollection drc, XmlWriter w)
		{
			if (drc == null || drc.Count == 0)
				return;

			w.WriteStartElement("DataRows");
			foreach (DataRow dr in drc)
				CustomDR(dr, w);
			w.WriteEndElement();
		}

		void CustomDR(DataRow dr, XmlWriter w)
		{
			if (dr == null)
				return;

			w.WriteStartElement("DataRow");
			// A row with no cells is written as an empty DataRow, which CustomDataRow reads back
			// as an empty row through its IsEmptyElement check.
			CustomDCC(dr.DataCells, w);
			w.WriteEndElement();
		}

		void CustomDCC(DataCellCollection dcc, XmlWriter w)
		{
			if (dcc == null || dcc.Count == 0)
				return;

			w.WriteStartElement("DataCells");
			foreach (DataCell dc in dcc)
				CustomDC(dc, w);
			w.WriteEndElement();
		}

		/// <summary>
		/// Writes DataValues, then a Container with ReportItems when the cell has items, matching
		/// the two cases CustomDataCell reads; a null cell writes nothing.
		/// </summary>
		void CustomDC(DataCell dc, XmlWriter w)
		{
			if (dc == null)
				return;

			w.WriteStartElement("DataCell");
			bool result = dc.DataValues != null && dc.DataValues.Count > 0 ? true : false;
			if (result)
			{
				SerializerBase sm = Manager.Surrogates.GetSurrogate("DataValues", NamespaceURI, true);
				if (sm != null) sm.Write(dc.DataValues, w);
			}
			result = dc.ReportItems != null && dc.ReportItems.Count > 0 ? true : false;
			if (result)
			{
				WriterExtensions.WriteDDStartElement(w, "Container", Manager);
				w.WriteStartElement("ReportItems");
				foreach (ReportItem ri in dc.ReportItems)
				{
					SerializerBase sm = Manager.Surrogates.GetSurrogate(ri);
					if (sm != null)
						sm.Write(ri, w);
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}

			w.WriteEndElement();
		}
	}
}
