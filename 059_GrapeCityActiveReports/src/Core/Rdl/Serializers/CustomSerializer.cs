/*
 * Keeps the children of a Custom element as one unformatted XML string and writes that string back
 * unchanged. DataGroupingsSerializer turns a DataGroupings element into a collection of
 * DataGrouping objects. It reads grouping, sorting, custom properties, report items and nested
 * groupings through surrogates from Manager.Surrogates and writes them back through the same
 * surrogates.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class CustomSerializer : ElementReader<GrapeCity.ActiveReports.PageReportModel.Custom>
	{
		public CustomSerializer(ImportManager manager)
			: base(manager, "Custom")
		{
		}

		protected override void ReadContent(RdlXmlReader a, GrapeCity.ActiveReports.PageReportModel.Custom b)
		{
			var sw = new StringWriter();
			var xtw = new XmlTextWriter(sw);
			// Formatting.None keeps the copied markup free of added indentation.
			xtw.Formatting = Formatting.None;

			while (a.Read())
			{
				if (a.NodeType != XmlNodeType.Element)
				{
					if (a.NodeType != XmlNodeType.EndElement || ElementName != a.LocalName)
						continue;
					break;
				}

				// Copy the node and all it contains.
				xtw.WriteNode(a, true);
				// WriteNode leaves the reader on the node after the copied element, which may
				// already be the Custom end tag.
				if (a.NodeType == XmlNodeType.EndElement && ElementName == a.LocalName)
					// Do not read past the "Custom" end tag
					break;
			}

			xtw.Close();
			b.InnerXML = sw.ToString();
		}

		protected override void WriteContent(XmlWriter w, GrapeCity.ActiveReports.PageReportModel.Custom i)
		{
			// An empty InnerXML writes no Custom element at all.
			if (i.InnerXML.Length > 0)
			{
				w.WriteStartElement("Custom");
				// WriteRaw emits the stored markup as it is, without escaping special characters.
				w.WriteRaw(i.InnerXML);
				w.WriteEndElement();
			}
		}
	}

	internal class DataGroupingsSerializer : ElementReader<GrapeCity.ActiveReports.PageReportModel.DataGroupingCollection>
	{
		public DataGroupingsSerializer(ImportManager manager)
			: base(manager, "DataGroupings")
		{
		}

		/// <summary>
		/// Loops while IsAtOwnElement returns true, turning each DataGrouping child into a
		/// DataGrouping and skipping any other element.
		/// </summary>
		protected override void ReadContent(RdlXmlReader a, GrapeCity.ActiveReports.PageReportModel.DataGroupingCollection b)
		{
			while (IsAtOwnElement(a))
			{
				if (a.LocalName == "DataGrouping")
				{
					var dg = ReadDataGrouping(a);
					if (dg != null)
					{
						b.Add(dg);
					}
				}
				else
				{
					a.Skip();
				}
			}
		}

		/// <summary>
		/// A self-closing DataGrouping yields a default object; otherwise children are read until
		/// the DataGrouping end tag.
		/// </summary>
		private PageReportModel.DataGrouping ReadDataGrouping(RdlXmlReader a)
		{
			var b = new PageReportModel.DataGrouping();
			if (a.IsEmptyElement)
				return b;
			while (a.Read())
			{
				if (a.NodeType == XmlNodeType.Element)
				{
					switch (a.LocalName)
					{
						case "Grouping":
						case "Group":
							// Both Grouping and Group are accepted, and a named group also sets
							// Scope: a group named "G1" gives Scope "G1". Scope itself is not
							// written back.
							if (Manager.Surrogates.GetSurrogate(a.LocalName, Manager.NamespaceUri, true).Read(a) is PageReportModel.Grouping gd)
							{
								b.Grouping = gd;
								if (gd != null && gd.Name != null && gd.Name.Length > 0)
									b.Scope = gd.Name;
							}
							break;
						case "Sorting":
							var s = Manager.Surrogates.GetSurrogate(a.LocalName, Manager.NamespaceUri, true).Read(a);
							if (s != null && s is PageReportModel.SortByCollection)
							{
								foreach (PageReportModel.SortBy sitem in (PageReportModel.SortByCollection)s)
									b.Sorting.Add(sitem);
							}
							break;
						case "CustomProperties":
							SerializerBase csm = Manager.Surrogates.GetSurrogate(a.LocalName, Manager.NamespaceUri, true);
							if (csm != null)
							{
								// b.CustomProperties is pushed on Manager.Context before the read
								// and the result is unused, so the properties reach b only through
								// that entry.
								Manager.Context.Push(b.CustomProperties);
								csm.Read(a);
							}
							break;
						case "DataGroupings":
							var dgc = Manager.Surrogates.GetSurrogate(a.LocalName, Manager.NamespaceUri, true).Read(a) as DataGroupingCollection;
							if (dgc != null
								&& dgc.Count > 0)
							{
								// Only the first nested DataGrouping is kept; with more than one,
								// debug builds fail an assertion and the rest are dropped.
								if (dgc.Count > 1)
								{
									Debug.Fail("Cannot handle more than one DataGroupings object");
								}
								b.DataGroupings.Add(dgc[0]);
							}
							break;
						case "Container":
							// The reader is moved from Container to its ReportItems child before
							// the ReportItems surrogate reads it.
							a.ReadToDescendant("ReportItems");
							var ric = Manager.Surrogates.GetSurrogate("ReportItems", Manager.NamespaceUri, true).Read(a) as System.Collections.ICollection;
							if (ric != null)
							{
								// Add these items to our report item collection
								foreach (ReportItem ri in ric)
									b.ReportItems.Add(ri);
							}
							break;
						case "Static":
							b.Static = ReaderExtensions.Read(a, b.Static);
							break;
						case "Subtotal":
							b.Subtotal = ReaderExtensions.Read(a, b.Subtotal);
							break;
						default:
							a.Skip();
							break;
					}
				}
				// Exit the cycle when we reach the DataGrouping closing tag
				else if (a.NodeType == XmlNodeType.EndElement && "DataGrouping" == a.LocalName)
					break;
			}
			return b;
		}

		/// <summary>
		/// A null or empty collection writes nothing, not even an empty DataGroupings element.
		/// </summary>
		protected override void WriteContent(XmlWriter w, GrapeCity.ActiveReports.PageReportModel.DataGroupingCollection dgc)
		{
			if (dgc == null || dgc.Count == 0)
				return;

			w.WriteStartElement("DataGroupings", NamespaceURI);
			foreach (PageReportModel.DataGrouping dg in dgc)
				GenerateDataGrouping(dg, w);
			w.WriteEndElement();
		}

		/// <summary>
		/// Writes one DataGrouping in the order Static, Subtotal, Grouping, Sorting,
		/// CustomProperties, Container, nested DataGroupings; null entries are skipped.
		/// </summary>
		void GenerateDataGrouping(PageReportModel.DataGrouping b, XmlWriter w)
		{
			if (b == null)
				return;

			// A grouping read from a Group element is written back under the Grouping name, and
			// Sorting is written whenever it is non-null, even when empty.
			w.WriteStartElement("DataGrouping", NamespaceURI);

			// Static - optional default = false
			if (b.Static)
				w.WriteElementString("Static", XmlConvert.ToString(b.Static));

			// Subtotal - optional default = false
			if (b.Subtotal)
				w.WriteElementString("Subtotal", XmlConvert.ToString(b.Subtotal));

			// Grouping - optional
			if (b.Grouping != null)
				Manager.Surrogates.GetSurrogate("Grouping", NamespaceURI, true).Write(b.Grouping, w);

			// SortExpressions - optional
			if (b.Sorting != null)
				Manager.Surrogates.GetSurrogate("Sorting", NamespaceURI, true).Write(b.Sorting, w);

			// CustomProperties - optional
			if (b.CustomProperties.Count > 0)
				Manager.Surrogates.GetSurrogate("CustomProperties", Manager.NamespaceUri, true).Write(b.CustomProperties, w);

			// ReportItems - optional
			bool containerExists = b.ReportItems != null && b.ReportItems.Count > 0 ? true : false;
			if (containerExists)
			{
				// The two end calls after the loop close ReportItems first, then Container.
				WriterExtensions.WriteDDStartElement(w, "Container", Manager);
				w.WriteStartElement("ReportItems");
				foreach (ReportItem ri in b.ReportItems)
				{
					SerializerBase sm = Manager.Surrogates.GetSurrogate(ri);
					if (sm != null)
						sm.Write(ri, w);
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}

			// DataGroupings - optional
			if (b.DataGroupings != null && b.DataGroupings.Count > 0)
				Manager.Surrogates.GetSurrogate("DataGroupings", NamespaceURI, true).Write(b.DataGroupings, w);

			w.WriteEndElement(); // DataGrouping
		}
	}
}
