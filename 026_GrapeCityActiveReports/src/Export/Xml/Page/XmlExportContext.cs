/*
 * Holds the writer, settings and cancellation token for one XML export, and dispatches each item
 * to its renderer. RenderChildren first asks every child for a render hint, then splits the
 * children into attribute and element lists. It renders each list in position order. The attribute
 * pass must come first, because an XmlWriter accepts attributes only before an element's content.
 * RenderType tells renderers which pass is running. ToXmlString turns values into culture-neutral
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Export.Xml.Page
{
	/// <summary>
	/// Defines context for XML export
	/// </summary>
	public sealed class XmlExportContext
	{
		private readonly CancellationToken _cancel;
		private readonly XmlWriter _writer;
		private readonly XmlExportSettings _xmlExportSettings;

		internal XmlExportContext(XmlWriter writer, XmlExportSettings xmlExportSettings, CancellationToken cancel)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			if (xmlExportSettings == null)
			{
				throw new ArgumentNullException("xmlExportSettings");
			}
			_cancel = cancel;
			_writer = writer;
			_xmlExportSettings = xmlExportSettings;
			// Output is the state before any RenderChildren pass; RenderChildren later sets
			// Attribute or ElementOnly.
			RenderType = DataElementOutput.Output;
		}

		/// <summary>
		/// Cancellation token
		/// </summary>
		public CancellationToken Cancel => _cancel;

		/// <summary>
		/// Xml writer
		/// </summary>
		public XmlWriter Writer => _writer;

		/// <summary>
		/// Xml export settings
		/// </summary>
		public XmlExportSettings XmlExportSettings => _xmlExportSettings;

		/// <summary>
		/// Read by renderers such as TextItemRenderer to decide between attribute and element
		/// output.
		/// </summary>
		internal DataElementOutput RenderType { get; private set; }

		/// <summary>
		/// Resolves the renderer anew on each call; no per-item cache is kept.
		/// </summary>
		internal IXmlDataRenderer GetRendererFor(IReportItem reportItem) => XmlRendererFactory.Instance.GetRenderer(reportItem);

		/// <summary>
		/// Renders report item
		/// </summary>
		/// <param name="reportItem">Report item for rendering</param>
		/// <returns>one of the DataElementOutputResults enum</returns>
		public DataElementOutputResults RenderReportItem(IReportItem reportItem)
		{
			IXmlDataRenderer renderer = GetRendererFor(reportItem);
			if (renderer == null) return DataElementOutputResults.NoContent;
			return renderer.Render(this, reportItem);
		}

		/// <summary>
		/// Asks the renderer what kind of output the item would produce; GetChildReportItems uses
		/// this to sort children into passes.
		/// </summary>
		internal DataElementOutputResults GetRenderResultHint(IReportItem reportItem)
		{
			IXmlDataRenderer renderer = GetRendererFor(reportItem);
			if (renderer == null) return DataElementOutputResults.NoContent;
			return renderer.GetRenderResultHint(this, reportItem);
		}

		/// <summary>
		/// Known primitives go through XmlConvert, so the text does not depend on the current
		/// culture, for example 1.5 stays "1.5". A string is IConvertible and comes back unchanged.
		/// A byte array and a null value both yield null.
		/// </summary>
		internal string ToXmlString(object value)
		{
			var dateFormat = XmlExportSettings.DefaultDateFormat;

			if (value is bool)
			{
				return XmlConvert.ToString((bool) value);
			}
			if (value is byte)
			{
				return XmlConvert.ToString((byte) value);
			}
			if (value is char)
			{
				return XmlConvert.ToString((char) value);
			}
			if (value is DateTime)
			{
				// With no date format, the DateTime is written in local serialization mode;
				// otherwise the given format string is used.
				if (string.IsNullOrEmpty(dateFormat))
				{
					return XmlConvert.ToString((DateTime) value, XmlDateTimeSerializationMode.Local);
				}
				return XmlConvert.ToString((DateTime) value, dateFormat);
			}
			if (value is decimal)
			{
				return XmlConvert.ToString((decimal) value);
			}
			if (value is double)
			{
				return XmlConvert.ToString((double) value);
			}
			if (value is Guid)
			{
				return XmlConvert.ToString((Guid) value);
			}
			if (value is short)
			{
				return XmlConvert.ToString((short) value);
			}
			if (value is int)
			{
				return XmlConvert.ToString((int) value);
			}
			if (value is long)
			{
				return XmlConvert.ToString((long) value);
			}
			if (value is sbyte)
			{
				return XmlConvert.ToString((sbyte) value);
			}
			if (value is float)
			{
				return XmlConvert.ToString((float) value);
			}
			if (value is TimeSpan)
			{
				return XmlConvert.ToString((TimeSpan) value);
			}
			if (value is ushort)
			{
				return XmlConvert.ToString((ushort) value);
			}
			if (value is uint)
			{
				return XmlConvert.ToString((uint) value);
			}
			if (value is ulong)
			{
				return XmlConvert.ToString((ulong) value);
			}
			// Reached by other formattable types such as enums, formatted with invariant culture.
			if (value is IFormattable)
			{
				return ((IFormattable) value).ToString(null, CultureInfo.InvariantCulture);
			}
			if (value is IConvertible)
			{
				return ((IConvertible) value).ToString(CultureInfo.InvariantCulture);
			}
			if (value is byte[])
			{
				return null;
			}
			if (value != null)
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return null;
		}

		/// <summary>
		/// Either pass can be turned off with the flags. The results of all rendered items are
		/// OR'ed together, so NoContent comes back only when nothing produced output.
		/// </summary>
		internal DataElementOutputResults RenderChildren(IEnumerable<IReportItem> children, bool renderAttributes = true, bool renderElements = true)
		{
			var elements = new List<IReportItem>();
			var attributes = new List<IReportItem>();
			var result = DataElementOutputResults.NoContent;
			GetChildReportItems(children, attributes, elements);
			// Both lists use the Top-then-Left order.
			var reportItemComparer = new ReportItemPositionComparer();
			if (renderAttributes)
			{
				attributes.Sort(reportItemComparer);
				RenderType = DataElementOutput.Attribute;
				foreach (IReportItem attribute in attributes)
				{
					// Cancellation is checked before each child, so a cancelled export stops
					// between items.
					Cancel.ThrowIfCancellationRequested();
					result |= RenderReportItem(attribute);
				}
			}
			if (renderElements)
			{
				elements.Sort(reportItemComparer);
				RenderType = DataElementOutput.ElementOnly;
				foreach (IReportItem childReportItem in elements)
				{
					Cancel.ThrowIfCancellationRequested();
					result |= RenderReportItem(childReportItem);
				}
			}

			return result;
		}

		/// <summary>
		/// Children with a NoContent hint are dropped. A hint with XmlAttribute but no XmlElement
		/// goes to the attribute list, for example XmlAttribute|DynamicContent. Any hint with
		/// XmlElement goes to the element list, even one that also has XmlAttribute. A hint with
		/// neither flag is dropped.
		/// </summary>
		internal void GetChildReportItems(IEnumerable<IReportItem> children, List<IReportItem> reportItemsRenderingAsXmlAttribute, List<IReportItem> reportItemsRenderingAsXmlElement)
		{
			foreach (var child in children)
			{
				Cancel.ThrowIfCancellationRequested();
				var value = GetRenderResultHint(child);
				if (value == DataElementOutputResults.NoContent)
				{
					continue;
				}
				if ((value & DataElementOutputResults.XmlAttribute) != 0 && (value & DataElementOutputResults.XmlElement) == 0)
				{
					reportItemsRenderingAsXmlAttribute.Add(child);
				}
				else if ((value & DataElementOutputResults.XmlElement) != 0)
				{
					reportItemsRenderingAsXmlElement.Add(child);
				}
			}
		}
	}
}
