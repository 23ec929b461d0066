/*
 * Expands a matrix into a flat grid of body cells, with one column per leaf column member and one
 * row per leaf row member. Each cell holds fresh copies of the report items from the matching
 * prototype cell. Build marks extra-total column members first, then resolves each leaf column's
 * width and nearest subtotal. It then builds each row by copying prototype items through a
 * serialization round trip. Copies in subtotal rows or columns get a style merged from the
 * subtotal, and copies in extra-total columns have their label cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Functions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct MatrixLayout
	{
		public readonly IList<MatrixLayout.Column> Columns;
		public readonly IList<MatrixRow> Rows;

		/// <summary>
		/// Both sequences are materialized with ToArray, so the lazy queries Build passes in run
		/// once here, including the row query that creates each MatrixRow.
		/// </summary>
		public MatrixLayout(IEnumerable<Column> columns, IEnumerable<MatrixRow> rows)
		{
			this.Columns = columns.ToArray();
			this.Rows = rows.ToArray();
		}

		public static MatrixLayout Build(Matrix matrix, IEnumerable<MatrixMember> columnMembers, IEnumerable<MatrixMember> rowMembers, Report report)
		{
			// The array is used three times: for collecting extra totals, for flattening to
			// leaves, and by FindSubtotal, which needs an ICollection to search for parents.
			var cma = columnMembers.ToArray();
			var extraTotals = new List<MatrixMember>();
			// Each root starts with the flag off, so only members flagged themselves, or lying
			// under a flagged member, end up in extraTotals.
			foreach (MatrixMember item in cma)
			{
				MatrixLayout.CollectExtraTotals(extraTotals, item, false);
			}
			// Each leaf column member becomes a Column keyed by its BodyIndex. That index selects
			// the width from matrix.MatrixColumns here and, later, the cell in every prototype
			// row's MatrixCells. ToArray fixes the list so that every row is built against the
			// same columns.
			var columns = cma.Flatten((MatrixMember a) => a.Children).Where((MatrixMember a) => a.IsLeaf).Select((MatrixMember a) =>
				new
				{
					member = a,
					col = matrix.MatrixColumns[a.BodyIndex]
				})
				.Select(a => new Column(a.member.BodyIndex, a.col.Width, MatrixLayout.FindSubtotal(cma, a.member), extraTotals.Contains(a.member)))
				.ToArray();
			// A single copier is created per Build and shared by every cell; its serializer
			// provider resolves to this report.
			var copyFn = CreateCopier(report);
			// Rows come from leaf row members and use only the leaf's own Subtotal, whereas
			// columns inherit the nearest ancestor's subtotal through FindSubtotal. Each row takes
			// its height and Parent from the prototype row and gets one cell per layout column.
			return new MatrixLayout(columns,
				rowMembers.Flatten((MatrixMember a) => a.Children).Where((MatrixMember a) => a.IsLeaf).Select((MatrixMember a) =>
					new
					{
						member = a,
						subtotal = a.Subtotal
					})
					.Select(a =>
						new
						{
							proto = matrix.MatrixRows[a.member.BodyIndex],
							subtotal = a.subtotal
						})
					.Select(a =>
						new MatrixRow(a.proto.Height,
							columns
								.Select(tcol => new
								{
									col = tcol,
									cell = a.proto.MatrixCells[tcol.Index]
								})
								.Select(a0 =>
									new
									{
										col = a0.col,
										cell = a0.cell,
										copy = MatrixLayout.CreateStyledCopier(a.subtotal, a0.col.Subtotal, copyFn, a0.col.IsExtraTotal)
									})
								.Select(a0 => new MatrixCell(((ReportComponentContainer)a0.cell).ReportItems.Select(a0.copy)))
						) { Parent = a.proto.Parent }
					)
			);
		}

		/// <summary>
		/// Searches depth-first and returns the first member whose direct Children contain the
		/// given member. It returns null when the member is a root or is not in the tree. For
		/// example, with roots A (children B, C) and D, the parent of C is A and the parent of D is
		/// null.
		/// </summary>
		private static MatrixMember FindParent(IEnumerable<MatrixMember> members, MatrixMember member)
		{
			foreach (MatrixMember item in members)
			{
				if (item.Children.Contains<MatrixMember>(member))
				{
					return item;
				}
				var parent = MatrixLayout.FindParent(item.Children, member);
				if (parent != null)
				{
					return parent;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks from the member itself up through its ancestors and returns the first non-null
		/// Subtotal. For example, a leaf without a subtotal whose parent has subtotal S yields S.
		/// It returns null when no member on the path has a subtotal. Each step rescans the whole
		/// tree via FindParent.
		/// </summary>
		private static Subtotal FindSubtotal(ICollection<MatrixMember> members, MatrixMember member)
		{
			for (; member != null; member = MatrixLayout.FindParent(members, member))
			{
				if (member.Subtotal != null)
				{
					return member.Subtotal;
				}
			}
			return null;
		}

		/// <summary>
		/// The flag is passed down and never reset, so once a member is an extra total, all of its
		/// descendants are added too. For example, root A is unflagged, its child B is flagged, and
		/// B has a child C: B and C are added, A is not.
		/// </summary>
		private static void CollectExtraTotals(ICollection<MatrixMember> extraTotals, MatrixMember member, bool isExtraTotal)
		{
			isExtraTotal = isExtraTotal || member.IsExtraTotal;
			if (isExtraTotal)
			{
				extraTotals.Add(member);
			}
			foreach (MatrixMember item in member.Children)
			{
				MatrixLayout.CollectExtraTotals(extraTotals, item, isExtraTotal);
			}
		}

		/// <summary>
		/// The row subtotal takes precedence over the column subtotal. A cell in a subtotal row
		/// therefore uses the row's style even inside a subtotal column.
		/// </summary>
		private static Func<ReportItem, ReportItem> CreateStyledCopier(Subtotal rowSubtotal, Subtotal columnSubtotal, Func<ReportItem, ReportItem> copy, bool isExtraTotal)
		{
			var subtotal = rowSubtotal ?? columnSubtotal;
			return (ReportItem item) => {
				var reportItemCopy = copy(item);
				// The label is cleared only when the copier returned a new object and the column
				// lies under an extra-total member.
				if (reportItemCopy != item & isExtraTotal)
				{
					reportItemCopy.Label = ExpressionInfo.EmptyString;
				}
				// The style is replaced only on a real copy, leaving the original prototype item
				// untouched.
				if (reportItemCopy != item && subtotal != null)
				{
					reportItemCopy.Style = MatrixLayout.MergeStyle(subtotal.Style, item);
				}
				return reportItemCopy;
			};
		}

		/// <summary>
		/// Copies an item by serializing it and deserializing the bytes with the serializer the
		/// provider returns for the item's runtime type.
		/// </summary>
		private static Func<ReportItem, ReportItem> CreateCopier(Report report)
		{
			var designerSerializationProvider = new DesignerSerializationProvider(() => report);
			return (ReportItem item) => {
				var componentSerializationService = designerSerializationProvider.GetSerializer(item.GetType()) as IComponentSerializationService;
				if (componentSerializationService == null)
				{
					// Thrown when the provider returns no serializer implementing
					// IComponentSerializationService for that type.
					throw new InvalidOperationException();
				}
				var memoryStream = new MemoryStream();
				componentSerializationService.Serialize(item, memoryStream);
				// After Serialize the stream is positioned at its end, so the bytes are rewrapped
				// in a new stream that reads from position zero.
				memoryStream = new MemoryStream(memoryStream.ToArray());
				return (ReportItem)componentSerializationService.Deserialize(memoryStream);
			};
		}

		/// <summary>
		/// Starts from a fresh Style and, for each property, compares the subtotal's value with
		/// that fresh default. If they match, the item's own value is kept; otherwise the
		/// subtotal's value wins. For example, a subtotal that leaves Color at its default keeps
		/// the item's Color, while a subtotal with a non-default PaddingLeft overrides the item's
		/// PaddingLeft.
		/// </summary>
		private static Style MergeStyle(Style subtotalStyle, ReportItem item)
		{
			Style style = new Style();
			Style itemStyle = item.Style;
			style.BackgroundColor = style.BackgroundColor == subtotalStyle.BackgroundColor ? itemStyle.BackgroundColor : subtotalStyle.BackgroundColor;
			style.BackgroundGradientEndColor = style.BackgroundGradientEndColor == subtotalStyle.BackgroundGradientEndColor ? itemStyle.BackgroundGradientEndColor : subtotalStyle.BackgroundGradientEndColor;
			style.BackgroundGradientType = style.BackgroundGradientType == subtotalStyle.BackgroundGradientType ? itemStyle.BackgroundGradientType : subtotalStyle.BackgroundGradientType;
			style.BackgroundImage.BackgroundRepeat = style.BackgroundImage.BackgroundRepeat == subtotalStyle.BackgroundImage.BackgroundRepeat ? itemStyle.BackgroundImage.BackgroundRepeat : subtotalStyle.BackgroundImage.BackgroundRepeat;
			style.BackgroundImage.MIMEType = style.BackgroundImage.MIMEType == subtotalStyle.BackgroundImage.MIMEType ? itemStyle.BackgroundImage.MIMEType : subtotalStyle.BackgroundImage.MIMEType;
			style.BackgroundImage.Source = style.BackgroundImage.Source == subtotalStyle.BackgroundImage.Source ? itemStyle.BackgroundImage.Source : subtotalStyle.BackgroundImage.Source;
			style.BackgroundImage.Value = style.BackgroundImage.Value == subtotalStyle.BackgroundImage.Value ? itemStyle.BackgroundImage.Value : subtotalStyle.BackgroundImage.Value;
			style.BorderColor.Bottom = style.BorderColor.Bottom == subtotalStyle.BorderColor.Bottom ? itemStyle.BorderColor.Bottom : subtotalStyle.BorderColor.Bottom;
			style.BorderColor.Default = style.BorderColor.Default == subtotalStyle.BorderColor.Default ? itemStyle.BorderColor.Default : subtotalStyle.BorderColor.Default;
			style.BorderColor.Left = style.BorderColor.Left == subtotalStyle.BorderColor.Left ? itemStyle.BorderColor.Left : subtotalStyle.BorderColor.Left;
			style.BorderColor.Right = style.BorderColor.Right == subtotalStyle.BorderColor.Right ? itemStyle.BorderColor.Right : subtotalStyle.BorderColor.Right;
			style.BorderColor.Top = style.BorderColor.Top == subtotalStyle.BorderColor.Top ? itemStyle.BorderColor.Top : subtotalStyle.BorderColor.Top;
			style.BorderStyle.Default = style.BorderStyle.Default == subtotalStyle.BorderStyle.Default ? itemStyle.BorderStyle.Default : subtotalStyle.BorderStyle.Default;
			style.BorderStyle.Bottom = style.BorderStyle.Bottom == subtotalStyle.BorderStyle.Bottom ? itemStyle.BorderStyle.Bottom : subtotalStyle.BorderStyle.Bottom;
			style.BorderStyle.Left = style.BorderStyle.Left == subtotalStyle.BorderStyle.Left ? itemStyle.BorderStyle.Left : subtotalStyle.BorderStyle.Left;
			style.BorderStyle.Right = style.BorderStyle.Right == subtotalStyle.BorderStyle.Right ? itemStyle.BorderStyle.Right : subtotalStyle.BorderStyle.Right;
			style.BorderStyle.Top = style.BorderStyle.Top == subtotalStyle.BorderStyle.Top ? itemStyle.BorderStyle.Top : subtotalStyle.BorderStyle.Top;
			style.BorderWidth.Bottom = style.BorderWidth.Bottom == subtotalStyle.BorderWidth.Bottom ? itemStyle.BorderWidth.Bottom : subtotalStyle.BorderWidth.Bottom;
			style.BorderWidth.Default = style.BorderWidth.Default == subtotalStyle.BorderWidth.Default ? itemStyle.BorderWidth.Default : subtotalStyle.BorderWidth.Default;
			style.BorderWidth.Left = style.BorderWidth.Left == subtotalStyle.BorderWidth.Left ? itemStyle.BorderWidth.Left : subtotalStyle.BorderWidth.Left;
			style.BorderWidth.Right = style.BorderWidth.Right == subtotalStyle.BorderWidth.Right ? itemStyle.BorderWidth.Right : subtotalStyle.BorderWidth.Right;
			style.BorderWidth.Top = style.BorderWidth.Top == subtotalStyle.BorderWidth.Top ? itemStyle.BorderWidth.Top : subtotalStyle.BorderWidth.Top;
			style.Calendar = style.Calendar == subtotalStyle.Calendar ? itemStyle.Calendar : subtotalStyle.Calendar;
			style.Color = style.Color == subtotalStyle.Color ? itemStyle.Color : subtotalStyle.Color;
			style.Direction = style.Direction == subtotalStyle.Direction ? itemStyle.Direction : subtotalStyle.Direction;
			style.FontFamily = style.FontFamily == subtotalStyle.FontFamily ? itemStyle.FontFamily : subtotalStyle.FontFamily;
			style.FontSize = style.FontSize == subtotalStyle.FontSize ? itemStyle.FontSize : subtotalStyle.FontSize;
			style.FontStyle = style.FontStyle == subtotalStyle.FontStyle ? itemStyle.FontStyle : subtotalStyle.FontStyle;
			style.FontWeight = style.FontWeight == subtotalStyle.FontWeight ? itemStyle.FontWeight : subtotalStyle.FontWeight;
			style.Format = style.Format == subtotalStyle.Format ? itemStyle.Format : subtotalStyle.Format;
			style.Language = style.Language == subtotalStyle.Language ? itemStyle.Language : subtotalStyle.Language;
			style.LineHeight = style.LineHeight == subtotalStyle.LineHeight ? itemStyle.LineHeight : subtotalStyle.LineHeight;
			style.NumeralLanguage = style.NumeralLanguage == subtotalStyle.NumeralLanguage ? itemStyle.NumeralLanguage : subtotalStyle.NumeralLanguage;
			style.NumeralVariant = style.NumeralVariant == subtotalStyle.NumeralVariant ? itemStyle.NumeralVariant : subtotalStyle.NumeralVariant;
			style.PaddingBottom = style.PaddingBottom == subtotalStyle.PaddingBottom ? itemStyle.PaddingBottom : subtotalStyle.PaddingBottom;
			style.PaddingLeft = style.PaddingLeft == subtotalStyle.PaddingLeft ? itemStyle.PaddingLeft : subtotalStyle.PaddingLeft;
			style.PaddingRight = style.PaddingRight == subtotalStyle.PaddingRight ? itemStyle.PaddingRight : subtotalStyle.PaddingRight;
			style.PaddingTop = style.PaddingTop == subtotalStyle.PaddingTop ? itemStyle.PaddingTop : subtotalStyle.PaddingTop;
			style.TextAlign = style.TextAlign == subtotalStyle.TextAlign ? itemStyle.TextAlign : subtotalStyle.TextAlign;
			style.TextDecoration = style.TextDecoration == subtotalStyle.TextDecoration ? itemStyle.TextDecoration : subtotalStyle.TextDecoration;
			style.UnicodeBiDi = style.UnicodeBiDi == subtotalStyle.UnicodeBiDi ? itemStyle.UnicodeBiDi : subtotalStyle.UnicodeBiDi;
			style.VerticalAlign = style.VerticalAlign == subtotalStyle.VerticalAlign ? itemStyle.VerticalAlign : subtotalStyle.VerticalAlign;
			style.WritingMode = style.WritingMode == subtotalStyle.WritingMode ? itemStyle.WritingMode : subtotalStyle.WritingMode;
			return style;
		}

		/// <summary>
		/// Index is the leaf member's BodyIndex, used to pick the matching cell in each prototype
		/// row. Subtotal is the nearest subtotal found on the leaf's ancestor path, or null if
		/// there is none. IsExtraTotal marks leaves at or under an extra-total member.
		/// </summary>
		public struct Column
		{
			public readonly int Index;
			public readonly Length Width;
			public readonly Subtotal Subtotal;
			public readonly bool IsExtraTotal;

			public Column(int index, Length width, Subtotal subtotal, bool isExtraTotal)
			{
				this.Index = index;
				this.Width = width;
				this.Subtotal = subtotal;
				this.IsExtraTotal = isExtraTotal;
			}
		}
	}
}
