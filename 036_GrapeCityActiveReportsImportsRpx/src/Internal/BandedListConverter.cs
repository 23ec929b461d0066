/*
 * Turns a BandedListDefinition into a CustomReportItem of type BandedList. Position, size, style
 * and custom data are copied across, and the bands are serialized into an XML string stored as the
 * item's inner XML. The XML is built top-down: a root config element, the list header and footer
 * bands, a Groups element holding each group's header and footer, and then the detail band. Every
 * band goes through the shared band writer, then adds keep-together and page-break elements, with
 * repeat and print-at-bottom elements for headers and footers. Most flags produce an element for
 * only one of their two values.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	internal static class BandedListConverter
	{
		/// <summary>
		/// Namespace given to the root BandedListConfig element.
		/// </summary>
		private const string XmlNamespace = "http://schemas.reporting.example/reporting/2005/02/reportdefinition/";
		/// <summary>
		/// Requires bandedListInfo.CustomData to be non-null, since its DataSetName is read.
		/// </summary>
		internal static CustomReportItem ToCustomReportItem(BandedListDefinition bandedListInfo)
		{
			CustomReportItem customReportItem = new CustomReportItem();
			customReportItem.Name = bandedListInfo.Name;
			customReportItem.Top = bandedListInfo.Top;
			customReportItem.Left = bandedListInfo.Left;
			customReportItem.Height = bandedListInfo.Height;
			customReportItem.Width = bandedListInfo.Width;
			customReportItem.Style = bandedListInfo.Style;
			customReportItem.CustomData = bandedListInfo.CustomData;
			customReportItem.CustomData.DataSetName = bandedListInfo.CustomData.DataSetName;
			customReportItem.InnerXml = BuildInnerXml(bandedListInfo);
			customReportItem.Type = "BandedList";
			return customReportItem;
		}

		/// <summary>
		/// Formats output with one tab per nesting level. The writer is flushed and closed before
		/// the StringWriter is read, so no buffered output is left out of the returned string.
		/// </summary>
		internal static string BuildInnerXml(BandedListDefinition bandedListInfo)
		{
			var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
			var writer = new XmlTextWriter(stringWriter);
			writer.Indentation = 1;
			writer.IndentChar = '\t';
			writer.Formatting = Formatting.Indented;
			WriteRootConfig(writer, bandedListInfo);
			writer.Flush();
			writer.Close();
			return stringWriter.ToString();
		}

		private static void WriteRootConfig(XmlTextWriter writer, BandedListDefinition bandedListInfo)
		{
			// Children are written in a fixed order: OverflowName, HeaderBand, FooterBand, Groups,
			// Details.
			writer.WriteStartElement("BandedListConfig", XmlNamespace);

			// OverflowName is omitted when it is null, empty or only whitespace.
			if (!string.IsNullOrWhiteSpace(bandedListInfo.OverflowName))
			{
				writer.WriteElementString("OverflowName", bandedListInfo.OverflowName);
			}
			if (bandedListInfo.Header != null)
			{
				writer.WriteStartElement("HeaderBand");
				WriteHeaderConfig(writer, bandedListInfo.Header);
				writer.WriteEndElement();

			}
			if (bandedListInfo.Footer != null)
			{
				writer.WriteStartElement("FooterBand");
				WriteFooterConfig(writer, bandedListInfo.Footer);
				writer.WriteEndElement();
			}
			//Groups
			writer.WriteStartElement("Groups");
			// The Groups element is always written, even when it is empty. A null entry stops the
			// loop, so for groups [A, null, B] only A is written.
			foreach (var group in bandedListInfo.Groups)
			{
				if (group == null)
				{
					break;
				};
				WriteGroupConfig(writer, group);
			}
			writer.WriteEndElement();
			if (bandedListInfo.Details != null)
			{
				writer.WriteStartElement("Details");
				WriteDetailConfig(writer, bandedListInfo.Details);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private static void WriteGroupConfig(XmlWriter writer, GroupDefinition groupInfo)
		{
			writer.WriteStartElement("Group");
			// Header and footer bands are written only when present, so a group with neither
			// yields a Group element carrying only its Name attribute.
			writer.WriteAttributeString("Name", groupInfo.Name);
			if (groupInfo.Header != null)
			{
				writer.WriteStartElement("HeaderBand");
				WriteHeaderConfig(writer, groupInfo.Header);
				writer.WriteEndElement();
			}
			if (groupInfo.Footer != null)
			{
				writer.WriteStartElement("FooterBand");
				WriteFooterConfig(writer, groupInfo.Footer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		private static void WriteBandConfig(XmlWriter writer, Band bandInfo)
		{
			// Height is written only when it is both defined and valid.
			if (!bandInfo.Height.IsUndefined)
			{
				if (bandInfo.Height.IsValid)
				{
					writer.WriteElementString("Height", bandInfo.Height.ToString());
				}
			}
			// CanGrow is written only when false and CanShrink only when true, so a band with
			// CanGrow true and CanShrink false writes neither element. Bool ToString gives "True"
			// or "False".
			if (!bandInfo.CanGrow)
			{
				writer.WriteElementString("CanGrow", bandInfo.CanGrow.ToString());
			}
			if (bandInfo.CanShrink)
			{
				writer.WriteElementString("CanShrink", bandInfo.CanShrink.ToString());
			}
			// Hidden is compared by its string form, so the Visibility element appears only when
			// that form is exactly "True".
			if (bandInfo.Visibility.Hidden.ToString().Equals("True"))
			{
				writer.WriteStartElement("Visibility");
				writer.WriteElementString("Hidden", bandInfo.Visibility.Hidden.ToString());
				writer.WriteEndElement();
			}
			// Report items are referenced by name only, not serialized. A null or empty collection
			// leaves out the ReportItems element.
			if (bandInfo.ReportItems != null && bandInfo.ReportItems.Count > 0)
			{
				writer.WriteStartElement("ReportItems");
				foreach (ReportItem aReportItem in bandInfo.ReportItems)
				{
					writer.WriteStartElement("ReportItemReference");
					writer.WriteAttributeString("Name", aReportItem.Name);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Header bands add RepeatOnNewPage but not PrintAtBottom.
		/// </summary>
		private static void WriteHeaderConfig(XmlWriter writer, Band bandInfo)
		{
			WriteBandConfig(writer, bandInfo);
			WriteKeepTogether(writer, bandInfo);
			WritePageBreak(writer, bandInfo);
			WriteRepeatOnNewPageElement(writer, bandInfo);
		}

		/// <summary>
		/// Footer bands alone write PrintAtBottom, placed before RepeatOnNewPage.
		/// </summary>
		private static void WriteFooterConfig(XmlWriter writer, Band bandInfo)
		{
			WriteBandConfig(writer, bandInfo);
			WriteKeepTogether(writer, bandInfo);
			WritePageBreak(writer, bandInfo);
			WritePrintAtBottom(writer, bandInfo);
			WriteRepeatOnNewPageElement(writer, bandInfo);
		}

		/// <summary>
		/// Detail bands write neither RepeatOnNewPage nor PrintAtBottom.
		/// </summary>
		private static void WriteDetailConfig(XmlWriter writer, Band bandInfo)
		{
			WriteBandConfig(writer, bandInfo);
			WriteKeepTogether(writer, bandInfo);
			WritePageBreak(writer, bandInfo);
		}

		/// <summary>
		/// Each page-break element appears only when its flag is true.
		/// </summary>
		private static void WritePageBreak(XmlWriter writer, Band bandInfo)
		{
			if (bandInfo.PageBreakAtStart)
			{
				writer.WriteElementString("PageBreakAtStart", bandInfo.PageBreakAtStart.ToString());
			}
			if (bandInfo.PageBreakAtEnd)
			{
				writer.WriteElementString("PageBreakAtEnd", bandInfo.PageBreakAtEnd.ToString());
			}
		}

		private static void WriteKeepTogether(XmlWriter writer, Band bandInfo)
		{
			// KeepTogether comes from the ReportItem base and is written only when false.
			if (!bandInfo.KeepTogether)
			{
				writer.WriteElementString("KeepTogether", bandInfo.KeepTogether.ToString());
			}
		}

		private static void WriteRepeatOnNewPage(XmlWriter writer, Band bandInfo)
		{
			WriteRepeatOnNewPageElement(writer, bandInfo);
		}

		private static void WritePrintAtBottom(XmlWriter writer, Band bandInfo)
		{
			if (bandInfo.PrintAtBottom)
			{
				writer.WriteElementString("PrintAtBottom", bandInfo.PrintAtBottom.ToString());
			}
		}

		private static void WriteRepeatOnNewPageElement(XmlWriter writer, Band capInfo)
		{
			// Unlike the other flags, RepeatOnNewPage is written for both values.
			writer.WriteElementString("RepeatOnNewPage", capInfo.RepeatOnNewPage.ToString());
		}
	}
}
