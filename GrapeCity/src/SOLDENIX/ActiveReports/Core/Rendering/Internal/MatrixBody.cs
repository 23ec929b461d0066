/*
 * Turns a matrix's row and column hierarchies into a flat body: one column entry per leaf of the
 * column hierarchy, and one row per leaf of the row hierarchy with a cell per column. Build first
 * marks every column node that is an extra total or lies beneath one. It then finds each leaf's
 * nearest subtotal by climbing parents with FindParent and FindSubtotal. Every report item in a
 * body cell is duplicated by a serialize and deserialize round trip. The copy takes its style from
 * the row subtotal, or else the column subtotal, and gets a blank label when its column is an
 * extra total.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	// Creates a list of Columns and MatrixRows from a Matrix and a list of Grouping (Row/Column Hierarchy).
	// Builds subtotals/last grouping label from all available items.
	// Copies of report items are made through the serialization provider.
	internal struct MatrixBody
	{
		/// <summary>
		/// ToArray takes a snapshot of both sequences; for the lazy row query that Build passes,
		/// this is the point where each MatrixRow is actually created.
		/// </summary>
		public MatrixBody(IEnumerable<Column> columns, IEnumerable<MatrixRow> rows)
		{
			Columns = columns.ToArray();
			Rows = rows.ToArray();
		}

		public static MatrixBody Build(Matrix matrix, IEnumerable<MatrixNode> columnHierarchy, IEnumerable<MatrixNode> rowHierarchy, Report report)
		{
			// The column roots are put in an array once because they are searched many times: once
			// per root for extra totals, and again by FindSubtotal for every leaf's parent chain.
			var nodes = columnHierarchy.ToArray();
			var extraTotals = new List<MatrixNode>();

			foreach (var node in nodes)
				CollectExtraTotals(extraTotals, node, false);

			// Each column leaf's BodyIndex selects its MatrixColumns entry for the width and is
			// kept as Index to pick the matching cell in every row; e.g. a leaf with BodyIndex 2
			// takes MatrixColumns[2].Width and later MatrixCells[2] of each row prototype.
			var columns = nodes.Flatten(z => z.Children).Where(z => z.IsLeaf).Select(z => new { member = z, col = matrix.MatrixColumns[z.BodyIndex] }).Select(z => new Column(
				z.member.BodyIndex,
				z.col.Width,
				FindSubtotal(nodes, z.member),
				extraTotals.Contains(z.member)
			)).ToArray();

			// One copy function, bound to this report, is shared by all cells.
			var copy = CreateCopyFunction(report);
			var rowNodes = rowHierarchy.ToArray();

			// Rows mirror the columns: each row leaf's BodyIndex selects a prototype in
			// MatrixRows, whose height and Parent are carried over, and whose cells are picked by
			// each column's Index, so cells follow the column order built above rather than the
			// prototype's own cell order.
			var rows = rowNodes.Flatten(z => z.Children).Where(z => z.IsLeaf).Select(z => new
			{
				member = z,

				// Final subtotal-grouping to retrieve subtotal from, may be responsible for multiple final rows.
				subtotal = FindSubtotal(rowNodes, z),
			}).Select(z => new
			{
				entry = z,

				// Final row to apply subtotal to.
				proto = matrix.MatrixRows[z.member.BodyIndex],
			}).Select(z => new MatrixRow(z.proto.Height,
				columns.Select(y => new { col = y, cell = z.proto.MatrixCells[y.Index] }).Select(y => new
				{
					pair = y,
					dup = CreateSubtotalCopier(z.entry.subtotal, y.col.Subtotal, copy, y.col.IsExtraTotal)
				}).Select(y =>
					new MatrixCell(y.pair.cell.ReportItems.Select(item => y.dup(item)))
				)
			)
			{
				Parent = z.proto.Parent
			});

			return new MatrixBody(columns, rows);
		}

		// Find the node whose children hold the given node, searching the whole hierarchy.
		private static MatrixNode FindParent(IEnumerable<MatrixNode> nodes, MatrixNode node)
		{
			// The search starts again at the roots on every call and checks a candidate's direct
			// children before going down into them; the first match wins.
			foreach (var candidate in nodes)
			{
				if (candidate.Children.Contains(node))
					return candidate;

				var found = FindParent(candidate.Children, node);

				if (found != null)
					return found;
			}

			// Null means the node is a root or is absent from nodes; FindSubtotal relies on this
			// to stop climbing.
			return null;
		}

		// Find a subtotal for a member, and seek upwards until the first subtotal is found.
		private static Subtotal FindSubtotal(ICollection<MatrixNode> nodes, MatrixNode node)
		{
			// The node's own Subtotal is checked first, then each ancestor in turn; e.g. for leaf
			// C under B under root A where only A has a subtotal, the walk goes C, B, A and
			// returns A's. Because FindParent searches from the roots again, each step costs a
			// full search.
			for (var current = node; current != null; current = FindParent(nodes, current))
				if (current.Subtotal != null)
					return current.Subtotal;

			// Null when no node on the path has a subtotal; if both the row and column lookups
			// give null, the copier leaves the copied item's style as it was serialized.
			return null;
		}

		// Flatten all extra totals into a single list.
		private static void CollectExtraTotals(ICollection<MatrixNode> extraTotals, MatrixNode node, bool insideExtraTotal)
		{
			// The flag is inherited: once a node is an extra total, every descendant is collected
			// too; e.g. with A (not extra) over B (extra) over C, the list receives B and C but
			// not A.
			var isExtraTotal = insideExtraTotal || node.IsExtraTotal;

			if (isExtraTotal)
				extraTotals.Add(node);

			foreach (var child in node.Children)
				CollectExtraTotals(extraTotals, child, isExtraTotal);
		}

		// First, find the name and style to apply through the subtotal (may be null).
		// Then, determine what to do with it.
		private static Func<ReportItem, ReportItem> CreateSubtotalCopier(Subtotal rowSubtotal, Subtotal columnSubtotal, Func<ReportItem, ReportItem> copy, bool isExtraTotal)
		{
			// A row subtotal wins over a column subtotal; the column one applies only when the row
			// leaf has none anywhere up its chain.
			var subtotal = rowSubtotal ?? columnSubtotal;

			return s =>
			{
				// The checks against s below limit changes to a distinct copy, so when e is the
				// same instance as s, that item is left as it was.
				var e = copy(s);

				// If extra total, display empty string instead.
				if (isExtraTotal && e != s)
					e.Label = ExpressionInfo.EmptyString;

				// Copy style if found.
				if (e != s && subtotal != null)
					e.Style = MergeStyle(subtotal.Style, s);

				return e;
			};
		}

		/// <summary>
		/// Starts from a fresh Style and fills each property: where the subtotal's value equals a
		/// fresh Style's default, the item's own value is kept, otherwise the subtotal's value
		/// overrides it; e.g. a subtotal that leaves Color at its default but sets FontWeight
		/// yields the item's Color with the subtotal's FontWeight.
		/// </summary>
		private static Style MergeStyle(Style source, ReportItem item)
		{
			var merged = new Style();
			var current = item.Style;

			// Each comparison reads merged before that property is assigned, so merged's side of
			// the test is still the fresh default.
			merged.BackgroundColor = merged.BackgroundColor == source.BackgroundColor ? current.BackgroundColor : source.BackgroundColor;
			merged.BackgroundGradientEndColor = merged.BackgroundGradientEndColor == source.BackgroundGradientEndColor ? current.BackgroundGradientEndColor : source.BackgroundGradientEndColor;
			merged.BackgroundGradientType = merged.BackgroundGradientType == source.BackgroundGradientType ? current.BackgroundGradientType : source.BackgroundGradientType;
			merged.BackgroundImage.BackgroundRepeat = merged.BackgroundImage.BackgroundRepeat == source.BackgroundImage.BackgroundRepeat ? current.BackgroundImage.BackgroundRepeat : source.BackgroundImage.BackgroundRepeat;
			merged.BackgroundImage.MIMEType = merged.BackgroundImage.MIMEType == source.BackgroundImage.MIMEType ? current.BackgroundImage.MIMEType : source.BackgroundImage.MIMEType;
			merged.BackgroundImage.Source = merged.BackgroundImage.Source == source.BackgroundImage.Source ? current.BackgroundImage.Source : source.BackgroundImage.Source;
			merged.BackgroundImage.Value = merged.BackgroundImage.Value == source.BackgroundImage.Value ? current.BackgroundImage.Value : source.BackgroundImage.Value;

			// Borders are merged per side and for Default separately, so a subtotal that sets only
			// Default leaves the item's own per-side values in place.
			merged.BorderColor.Bottom = merged.BorderColor.Bottom == source.BorderColor.Bottom ? current.BorderColor.Bottom : source.BorderColor.Bottom;
			merged.BorderColor.Default = merged.BorderColor.Default == source.BorderColor.Default ? current.BorderColor.Default : source.BorderColor.Default;
			merged.BorderColor.Left = merged.BorderColor.Left == source.BorderColor.Left ? current.BorderColor.Left : source.BorderColor.Left;
			merged.BorderColor.Right = merged.BorderColor.Right == source.BorderColor.Right ? current.BorderColor.Right : source.BorderColor.Right;
			merged.BorderColor.Top = merged.BorderColor.Top == source.BorderColor.Top ? current.BorderColor.Top : source.BorderColor.Top;

			merged.BorderStyle.Default = merged.BorderStyle.Default == source.BorderStyle.Default ? current.BorderStyle.Default : source.BorderStyle.Default;
			merged.BorderStyle.Bottom = merged.BorderStyle.Bottom == source.BorderStyle.Bottom ? current.BorderStyle.Bottom : source.BorderStyle.Bottom;
			merged.BorderStyle.Left = merged.BorderStyle.Left == source.BorderStyle.Left ? current.BorderStyle.Left : source.BorderStyle.Left;
			merged.BorderStyle.Right = merged.BorderStyle.Right == source.BorderStyle.Right ? current.BorderStyle.Right : source.BorderStyle.Right;
			merged.BorderStyle.Top = merged.BorderStyle.Top == source.BorderStyle.Top ? current.BorderStyle.Top : source.BorderStyle.Top;

			merged.BorderWidth.Bottom = merged.BorderWidth.Bottom == source.BorderWidth.Bottom ? current.BorderWidth.Bottom : source.BorderWidth.Bottom;
			merged.BorderWidth.Default = merged.BorderWidth.Default == source.BorderWidth.Default ? current.BorderWidth.Default : source.BorderWidth.Default;
			merged.BorderWidth.Left = merged.BorderWidth.Left == source.BorderWidth.Left ? current.BorderWidth.Left : source.BorderWidth.Left;
			merged.BorderWidth.Right = merged.BorderWidth.Right == source.BorderWidth.Right ? current.BorderWidth.Right : source.BorderWidth.Right;
			merged.BorderWidth.Top = merged.BorderWidth.Top == source.BorderWidth.Top ? current.BorderWidth.Top : source.BorderWidth.Top;

			merged.Calendar = merged.Calendar == source.Calendar ? current.Calendar : source.Calendar;
			merged.Color = merged.Color == source.Color ? current.Color : source.Color;
			merged.Direction = merged.Direction == source.Direction ? current.Direction : source.Direction;
			merged.FontFamily = merged.FontFamily == source.FontFamily ? current.FontFamily : source.FontFamily;
			merged.FontSize = merged.FontSize == source.FontSize ? current.FontSize : source.FontSize;
			merged.FontStyle = merged.FontStyle == source.FontStyle ? current.FontStyle : source.FontStyle;
			merged.FontWeight = merged.FontWeight == source.FontWeight ? current.FontWeight : source.FontWeight;
			merged.Format = merged.Format == source.Format ? current.Format : source.Format;
			merged.Language = merged.Language == source.Language ? current.Language : source.Language;
			merged.LineHeight = merged.LineHeight == source.LineHeight ? current.LineHeight : source.LineHeight;
			merged.NumeralLanguage = merged.NumeralLanguage == source.NumeralLanguage ? current.NumeralLanguage : source.NumeralLanguage;
			merged.NumeralVariant = merged.NumeralVariant == source.NumeralVariant ? current.NumeralVariant : source.NumeralVariant;
			merged.PaddingBottom = merged.PaddingBottom == source.PaddingBottom ? current.PaddingBottom : source.PaddingBottom;
			merged.PaddingLeft = merged.PaddingLeft == source.PaddingLeft ? current.PaddingLeft : source.PaddingLeft;
			merged.PaddingRight = merged.PaddingRight == source.PaddingRight ? current.PaddingRight : source.PaddingRight;
			merged.PaddingTop = merged.PaddingTop == source.PaddingTop ? current.PaddingTop : source.PaddingTop;
			merged.TextAlign = merged.TextAlign == source.TextAlign ? current.TextAlign : source.TextAlign;
			merged.TextDecoration = merged.TextDecoration == source.TextDecoration ? current.TextDecoration : source.TextDecoration;
			merged.UnicodeBiDi = merged.UnicodeBiDi == source.UnicodeBiDi ? current.UnicodeBiDi : source.UnicodeBiDi;
			merged.VerticalAlign = merged.VerticalAlign == source.VerticalAlign ? current.VerticalAlign : source.VerticalAlign;
			merged.WritingMode = merged.WritingMode == source.WritingMode ? current.WritingMode : source.WritingMode;

			return merged;
		}

		private static Func<ReportItem, ReportItem> CreateCopyFunction(Report report)
		{
			// The provider receives the report through a delegate and is shared by every copy this
			// function makes.
			IComponentSerializationProvider provider = new DesignerSerializationProvider(() => report);

			return item =>
			{
				// A serializer is looked up for each item's runtime type; a type with no
				// IComponentSerializationService makes the copy throw InvalidOperationException,
				// which aborts building the rows.
				var serializer = provider.GetSerializer(item.GetType()) as IComponentSerializationService;

				if (serializer == null)
					throw new InvalidOperationException();

				var stream = new System.IO.MemoryStream();

				serializer.Serialize(item, stream);

				// After writing, the stream's position sits at its end; wrapping the bytes in a
				// new stream starts reading from the beginning, so Deserialize sees the whole
				// item.
				stream = new System.IO.MemoryStream(stream.ToArray());

				return (ReportItem)serializer.Deserialize(stream);
			};
		}

		/// <summary>
		/// One entry per column leaf, in the order the flattened column hierarchy yields them.
		/// </summary>
		public struct Column
		{
			public Column(int index, Length width, Subtotal subtotal, bool isExtraTotal)
			{
				Index = index;
				Width = width;
				Subtotal = subtotal;
				IsExtraTotal = isExtraTotal;
			}

			/// <summary>
			/// The leaf's BodyIndex, used both for MatrixColumns and as the cell index in each row
			/// prototype.
			/// </summary>
			public readonly Int32 Index;
			public readonly Length Width;
			public readonly Subtotal Subtotal;
			/// <summary>
			/// True when the leaf is an extra total or lies under one; items copied into such a
			/// column get their label replaced.
			/// </summary>
			public readonly Boolean IsExtraTotal;
		}

		/// <summary>
		/// Arrays set by the constructor; in default(MatrixBody) both fields are null.
		/// </summary>
		public readonly IList<Column> Columns;
		public readonly IList<MatrixRow> Rows;
	}
}
