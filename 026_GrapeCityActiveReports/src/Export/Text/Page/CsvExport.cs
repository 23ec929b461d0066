/*
 * Turns a report's data into CSV text written to a TextWriter. Export gathers data members from
 * each visible report section, reading item data from non-hidden pages when a section body starts
 * with a fixed page. GetRows and GetMemberRows turn those members into object-array rows, and
 * Format turns each cell into escaped text. An OperationCanceledException raised while rows are
 * produced ends the export quietly, and what was already written stays in the writer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	public static class CsvExport
	{
		public static void Export(IReport report, TextWriter writer, CsvExportSettings settings = null)
		{
			Export(report, writer, CancellationToken.None, settings);
		}

		public static void Export(IReport report, TextWriter writer, CancellationToken cancel, CsvExportSettings settings = null)
		{
			// A null argument means all defaults apply.
			settings = settings ?? new CsvExportSettings();

			// The query is lazy, so members are read and rows built only as the loop below pulls
			// them, inside the try. Rows that are null or have no cells are dropped, for example
			// the empty value row GetRows yields when a section has no fields.
			var rows = GetRows(
				((ReportBase)report).VisibleReportSections
					.SelectMany(section => section.Body.ReportItems.FirstOrDefault() is IFixedPage
						? section.Body.ReportItems
							.OfType<IFixedPage>()
							.SelectMany(x => x.Contents)
							.SelectMany(x => x.Pages.Where(e => !e.Hidden))
							.SelectMany(x => x.ReportItems)
							.SelectMany(DataMemberBuilder.GetReportItemData)
						: DataMemberBuilder.GetReportSectionData(section, settings.Target))
				, settings.NoHeader
				, cancel)
				.Where(x => x != null && x.Length > 0);

			// Cells that are not strings or formatted values are converted with this service's
			// culture, falling back to the invariant culture.
			var formatter = new TextLayoutService(CultureInfo.InvariantCulture);

			try
			{
				// Each row becomes a deferred write action, and GlueBy adds actions that write
				// RowsDelimiter, so all output happens in this one loop.
				foreach (var writeRow in rows
					.Select(x => new System.Action(() => WriteRow(settings, writer, x, formatter)))
					.GlueBy(() => writer.Write(settings.RowsDelimiter)))
				{
					writeRow();
				}
			}
			catch (OperationCanceledException)
			{ }
		}

		private static void WriteRow(CsvExportSettings settings, TextWriter writer, object[] data, ITextLayoutService formatter)
		{
			foreach (var value in Format(settings, data, formatter).GlueBy(settings.ColumnsDelimiter))
			{
				writer.Write(value);
			}
		}

		private static IEnumerable<string> Format(CsvExportSettings settings, object[] data, ITextLayoutService formatter)
		{
			// A quotation symbol inside a quoted cell is escaped by doubling it.
			var doubleSymbol = $"{settings.QuotationSymbol}{settings.QuotationSymbol}";
			for (int i = 0; i < data.Length; i++)
			{
				var value = data[i];
				// Nulls, DBNull and evaluation errors become empty cells.
				if (value == null || value is DBNull || value is GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError)
				{
					yield return string.Empty;
					continue;
				}
				var str = value as string;
				if (str == null)
				{
					// The default formats are empty, so by default dates and numbers fall through
					// to Convert.ToString.
					if (value is DateTime && !string.IsNullOrWhiteSpace(settings.DateTimeFormat))
					{
						str = formatter.Format(value, settings.DateTimeFormat);
					}
					else if (value.IsNumber() && !string.IsNullOrWhiteSpace(settings.NumericFormat))
					{
						str = formatter.Format(value, settings.NumericFormat);
					}
					else
					{
						str = Convert.ToString(value, formatter.CurrentCulture ?? CultureInfo.InvariantCulture);
					}
				}
				// With default settings, a,b becomes "a,b", and say "hi" becomes "say ""hi""".
				// With AlwaysQuote, every non-empty cell is quoted.
				if (str.Contains(settings.ColumnsDelimiter)
					|| str.Contains(settings.RowsDelimiter)
					|| str.Contains("\n")
					|| str.Contains("\r")
					|| str.Contains(settings.QuotationSymbol)
					|| settings.QuotationMode == QuotationMode.AlwaysQuote)
				{
					str = $"{settings.QuotationSymbol}{str.Replace(settings.QuotationSymbol.ToString(), doubleSymbol)}{settings.QuotationSymbol}";
				}
				yield return str;
			}
		}

		/// <summary>
		/// Field members make one header row, unless noHeader is set, and one value row. Each other
		/// member is then ungrouped and expanded into its own block of rows.
		/// </summary>
		private static IEnumerable<object[]> GetRows(IEnumerable<DataMember> members, bool noHeader, CancellationToken cancel)
		{
			var itemData = members.ToList();
			var names = itemData
				.Where(x => x.Type == DataType.Field)
				.ToList();
			if (!noHeader)
			{
				yield return names.Select(x => (object)x.Name).ToArray();
			}

			yield return names.Select(x => (object)x.Value).ToArray();

			var groups = itemData
				.Where(x => x.Type != DataType.Field)
				.Select(x => DataMemberUngrouper.Ungroup(x));
			foreach (var group in groups)
			{
				var itemRows = GetMemberRows(group, noHeader, cancel);
				foreach (var row in itemRows)
				{
					yield return row;
				}
			}
		}

		private static IEnumerable<object[]> GetMemberRows(IEnumerable<DataMember> itemData, bool noHeader, CancellationToken cancel)
		{
			// When a collection is present at this level, only its children are followed. The
			// other members at this level are skipped.
			var collection = itemData.FirstOrDefault(x => x.Type == DataType.Collection);
			if (collection != null)
			{
				var itemRows = GetMemberRows(collection.Children, noHeader, cancel);
				foreach (var itemRow in itemRows)
				{
					yield return itemRow;
				}
			}
			else
			{
				var fieldMember = itemData.FirstOrDefault();
				// Grouping is done only when the first member is a record (an object of fields).
				// Its children are grouped by name, so each distinct name becomes one column, in
				// order of first appearance.
				var fieldMembers = fieldMember?.Type == DataType.Object ? itemData
					.ThrowIfCancelled(cancel)
					.SelectMany(x => x.Children)
					.GroupBy(x => x.Name)
					.ToList()
					: null;
				if (!noHeader && fieldMembers != null)
				{
					yield return fieldMembers.ThrowIfCancelled(cancel).Select(x => (object)x.First().Name).ToArray();
				}

				// An empty grouping, meaning records that have no children, yields no value rows.
				if (fieldMembers?.Count > 0)
				{
					var enumerators = fieldMembers.ThrowIfCancelled(cancel).Select(s => s.GetEnumerator()).ToArray();
					foreach (var row in ZipAll(enumerators))
					{
						yield return row;
					}
				}
				else if (fieldMembers == null)
				{
					// Members that are not records are written as two single-cell rows: the name,
					// then the value.
					foreach (var member in itemData.ThrowIfCancelled(cancel))
					{
						yield return new object[] { member.Name };
						yield return new object[] { member.Value };
					}
				}
			}
		}

		/// <summary>
		/// Rows stop as soon as any column runs out. If column A has 3 values and column B has 2,
		/// the output has 2 rows.
		/// </summary>
		private static IEnumerable<object[]> ZipAll(IEnumerator<DataMember>[] enumerators)
		{
			while (enumerators.All(e => e.MoveNext()))
			{
				yield return enumerators.Select(e => e.Current.Value).ToArray();
			}
		}
	}

	public class CsvExportSettings
	{
		public string ColumnsDelimiter { get; set; } = ",";
		public string RowsDelimiter { get; set; } = "\r\n";
		public char QuotationSymbol { get; set; } = '"';
		public bool NoHeader { get; set; } = false;
		public string DateTimeFormat { get; set; } = string.Empty;
		public string NumericFormat { get; set; } = string.Empty;
		public TargetDeviceKind Target { get; set; } = TargetDeviceKind.Export;
		/// <summary>
		/// Left unset, this takes the enum's default value. Only AlwaysQuote changes quoting
		/// behaviour in Format.
		/// </summary>
		public QuotationMode QuotationMode { get; set; }
	}
}
