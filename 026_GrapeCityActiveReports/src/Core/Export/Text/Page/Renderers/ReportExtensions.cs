/*
 * Edits report definitions for plain-text page export and clones them. RemoveSpacing walks every
 * component, children before containers. It drops vertical padding and shrinking from text boxes
 * and can snap horizontal padding to whole character widths. It sets every table, tablix and
 * matrix row to one character height. It edits the given report in place, so callers wanting the
 * original kept must Clone first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal static class ReportExtensions
	{
		private const int TwipsPerPoint = 20;

		/// <summary>
		/// Deep copy by round trip: the report is serialized to XML in memory, then the bytes are
		/// loaded back as a new Report.
		/// </summary>
		public static Report Clone(this Report report, ResourceLocator resourceLocator)
		{
			MemoryStream memoryStream = new MemoryStream();
			PersistenceFilter persistenceFilter = new PersistenceFilter(ReportComponentFactory.Instance, report, resourceLocator);
			// The writer is disposed before ToArray so all buffered XML is flushed into the
			// stream.
			using (XmlTextWriter w = new XmlTextWriter(memoryStream, Encoding.UTF8))
			{
				persistenceFilter.SerializeRoot(report, w);
			}
			return PersistenceFilter.Load(new StreamReader(new MemoryStream(memoryStream.ToArray())), resourceLocator);
		}

		public static Report RemoveSpacing(this Report report, TxtSettings settings)
		{
			Report report2 = report;
			// Row height is one character high in points, for example 240 twips / 20 = "12pt";
			// invariant culture keeps the decimal point as '.'.
			string lineHeight = $"{(settings.CharHeightInTwips / 20f).ToString(CultureInfo.InvariantCulture)}pt";
			foreach (IReportComponent reportComponent in report.GetInnerReportComponents())
			{
				switch (reportComponent)
				{
					case TextBox textBox:
						{
							// CanGrow lets a text box extend when zero row heights and no
							// shrinking leave its text too big for the cell.
							textBox.CanGrow = true;
							Style style = textBox.Style;
							style.PaddingBottom = "0pt";
							style.PaddingTop = "0pt";
							style.ShrinkToFit = "false";
							style.MinCondenseRate = "100";
							// Any PaddingsType other than Remove or Keep leaves horizontal padding
							// untouched.
							switch (settings.HorizontalPaddings)
							{
								case PaddingsType.Remove:
									style.PaddingLeft = "0pt";
									style.PaddingRight = "0pt";
									break;
								case PaddingsType.Keep:
									style.PaddingLeft = RemoveIndentation(style.PaddingLeft, settings.CharWidthInTwips);
									style.PaddingRight = RemoveIndentation(style.PaddingRight, settings.CharWidthInTwips);
									break;
							}
							break;
						}
					case Tablix tablix:
						{
							foreach (TablixRow tablixRow in tablix.TablixBody.TablixRows)
							{
								tablixRow.Height = lineHeight;
							}
							break;
						}
					case Table table:
						{
							foreach (TableRow item in table.GetAllRows())
							{
								item.Height = lineHeight;
							}
							break;
						}
					case Matrix matrix:
						{
							foreach (MatrixRow matrixRow in matrix.MatrixRows)
							{
								matrixRow.Height = lineHeight;
							}
							break;
						}
				}
			}
			return report2;
		}

		/// <summary>
		/// Only constant paddings are rounded; expression paddings are returned as they are.
		/// </summary>
		private static ExpressionInfo RemoveIndentation(ExpressionInfo indent, int charWidthInTwips)
		{
			if (!indent.IsConstant)
			{
				return indent;
			}
			// Rounds down to whole characters in integer math: "10pt" is 200 twips, 200/120 = 1,
			// 1*120/20 gives "6pt", while "5pt" (100 twips) gives "0pt".
			return $"{((int)(new Length((string)indent).ToTwips() / charWidthInTwips) * charWidthInTwips / TwipsPerPoint).ToString(CultureInfo.InvariantCulture)}pt";
		}

		private static IEnumerable<TableRow> GetAllRows(this Table table)
		{
			// Null sections or null group lists are skipped through the null-tolerant Concat
			// below, so a table with only details still yields its rows.
			return (table.Header?.TableRows).Concat(table.Details?.TableRows).Concat(table.Footer?.TableRows)
				.Concat(table.TableGroups?.SelectMany((TableGroup tg) => (tg.Header?.TableRows).Concat(tg.Footer?.TableRows)));
		}

		private static IEnumerable<T> Concat<T>(this IEnumerable<T> e, IEnumerable<T> i)
		{
			// Treats a null sequence on either side as empty.
			return Enumerable.Concat(e ?? Enumerable.Empty<T>(), i ?? Enumerable.Empty<T>());
		}

		private static IEnumerable<IReportComponent> GetInnerReportComponents(this IReportComponent component)
		{
			// Post-order walk: a leaf yields itself, and a container yields all its descendants
			// first and then itself.
			return (!(component is IReportComponentContainer reportComponentContainer)) ? Enumerable.Repeat(component, 1) : reportComponentContainer.Components.SelectMany((IReportComponent c) => c.GetInnerReportComponents()).Append(reportComponentContainer);
		}

		public static IEnumerable<T> Append<T>(this IEnumerable<T> collection, T item)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("Collection should not be null");
			}
			return collection.Concat(Enumerable.Repeat(item, 1));
		}
	}
}
