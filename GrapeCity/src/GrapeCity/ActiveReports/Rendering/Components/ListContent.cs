/*
 * Renders one member of a list's group scope: List.Contents creates one ListContent per member
 * scope, and this class exposes that member's items, visibility, export names and page-break
 * settings. Grouping settings (data element name and output, page break, end section, label, group
 * name) are read from Definition.Grouping only when the grouping has at least one group
 * expression; otherwise list-level values or fixed defaults apply. Width and Height are worked out
 * on first read and kept in the two fields, splitting the list's size across RowsOrColumnsCount
 * tiles along the grow direction.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Represents the rendering component of a <see cref="GrapeCity.ActiveReports.PageReportModel.ListContent"/> report item.
	/// </summary>
	internal sealed class ListContent : ReportItemProgramBase, IListContent, IGroup, ISectionRegion
	{
		/// <summary>
		/// Holds the computed width; Width fills it whenever it reports IsUndefined and returns the
		/// stored value afterwards, so later definition changes are not seen.
		/// </summary>
		private Length _width;
		private Length _height;

		/// <summary>
		/// Creates a new instance of <see cref="ListContent">List Content Report Item</see>.
		/// </summary>
		/// <param name="program">A list content program which generated this component.</param>
		/// <param name="dataScope">The data scope of this component.</param>
		internal ListContent(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
			// EMPTY
		}

		/// <summary>
		/// Style cannot be read on list content: any read throws InvalidOperationException, so
		/// renderers must take style from elsewhere.
		/// </summary>
		public override IStyle Style
		{
			get { throw new InvalidOperationException($"The '{nameof(Style)}' property of {nameof(IListContent)} should not be used"); }
		}

		/// <inheritdoc />
		public override bool Hidden
		{
			get
			{
				// The Hidden expression is evaluated against this member's own data scope only
				// when it is not constant; with no visibility, or a constant Hidden, this returns
				// false. List.Hidden relies on this per-member result to decide whether every
				// member is hidden.
				var visibility = this.ReportItemDefinition.Visibility;
				return visibility != null && !visibility.Hidden.IsConstant
					? Program.Hidden.Invoke(DataScope)
					: false;
			}
		}

		/// <summary>
		/// Gets the definition of this list content report item.
		/// </summary>
		private PageReportModel.List Definition => (PageReportModel.List)ReportItemDefinition;

		/// <inheritdoc />
		public override string DataElementName
		{
			get
			{
				string name;
				// A grouping counts only when it has group expressions; a grouping with none falls
				// through to the list's own element name.
				if (Definition.Grouping != null && Definition.Grouping.GroupExpressions.Count > 0)
				{
					// An empty group DataElementName falls back to the group Name.
					name = Definition.Grouping.DataElementName;
					if (string.IsNullOrEmpty(name))
					{
						name = Definition.Grouping.Name;
					}
				}
				else
				{
					name = Definition.DataElementName;
					if (string.IsNullOrEmpty(name))
					{
						// With no usable list DataElementName, each member is exported under the
						// fixed name "Item".
						name = "Item";
					}
				}

				return name;
			}
		}

		/// <inheritdoc />
		public override DataElementOutput DataElementOutput
		{
			get
			{
				// Uses the same grouping rule as DataElementName: the group's output setting
				// applies only when group expressions exist, otherwise the list's setting is
				// converted.
				if (Definition.Grouping != null)
				{
					if (Definition.Grouping.GroupExpressions.Count > 0)
					{
						return RenderTools.ConvertRdlDataElementOutput(Definition.Grouping.DataElementOutput, Definition);
					}
				}

				return RenderTools.ConvertRdlDataElementOutput(Definition.DataElementOutput, Definition);
			}
		}

		/// <summary>
		/// Gets a bool value indicating whether the list content is a group.
		/// </summary>
		private bool IsGrouping
		{
			// True only when Grouping is set, its GroupExpressions is non-null and holds at least
			// one expression. PageBreak, EndSection, Label and IGroup.Name fall back to None,
			// PageBreak, null and an empty string when it is false.
			get
			{
				if (Definition.Grouping != null)
				{
					if (Definition.Grouping.GroupExpressions != null)
					{
						if (Definition.Grouping.GroupExpressions.Count > 0)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <inheritdoc />
		public override bool KeepTogether => true;

		/// <inheritdoc />
		public override IEnumerable<IRenderComponent> RenderComponents => ReportItems;

		/// <inheritdoc />
		public override IAction Action => Program.Action?.Create(DataScope, null) ?? EmptyAction.Instance;

		/// <summary>
		/// Gets a collection of render components.
		/// </summary>
		public IEnumerable<IReportItem> ReportItems => RenderingContext.CreateReportItems(Definition.ReportItems, DataScope);

		/// <inheritdoc />
		public PageBreakLocation PageBreak => IsGrouping && Definition?.Grouping != null ? (PageBreakLocation)Definition.Grouping.PageBreak.BreakLocation : PageBreakLocation.None;

		/// <inheritdoc />
		public EndSection EndSection => IsGrouping && Definition?.Grouping != null ? NewPageExtension.ToEndSection(Definition.Grouping.PageBreak.NewPage) : EndSection.PageBreak;

		/// <summary>
		/// Every list member reports the same fixed collection name, whether or not it is grouped.
		/// </summary>
		string IGroup.DataCollectionName => "ListContent";

		/// <inheritdoc />
		public override string Label => IsGrouping ? EvalServiceExtension.Evaluate<string>((IExpressionEvaluatorService)DataScope, Definition.Grouping.Label) : null;

		/// <inheritdoc />
		string IGroup.Name => IsGrouping ? Definition.Grouping.Name : string.Empty;

		/// <inheritdoc />
		object IGroup.LabelValue => Label;

		/// <inheritdoc />
		string IGroup.Custom => Definition.Grouping?.Custom.InnerXML ?? string.Empty;

		/// <inheritdoc />
		CustomPropertyCollection IGroup.CustomProperties => null;

		/// <inheritdoc />
		public bool ConsumeWhiteSpace => Definition.ConsumeWhiteSpace;

		/// <inheritdoc />
		public bool NewSection => Definition.Grouping?.NewSection ?? false;

		/// <inheritdoc />
		public override Length Width => _width.IsUndefined
			? _width = Definition.RowsOrColumnsCount > 1 && (Definition.GrowDirection == GrowDirection.Column || Definition.GrowDirection == GrowDirection.ColumnReverse) ? Length.DivideBy(base.Width, Definition.RowsOrColumnsCount) : base.Width
			: _width;

		/// <inheritdoc />
		public override Length Height => _height.IsUndefined
			? _height = Definition.RowsOrColumnsCount > 1 && (Definition.GrowDirection == GrowDirection.Row || Definition.GrowDirection == GrowDirection.RowReverse) ? Length.DivideBy(base.Height, Definition.RowsOrColumnsCount) : base.Height
			: _height;
	}
}
