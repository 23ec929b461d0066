using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Represents the rendering component of a <see cref="GrapeCity.ActiveReports.PageReportModel.List"/> report item.
	/// </summary>
	internal sealed class List : DataRegionBase2, IListGrid, ISectionRegion
	{
		private readonly IReportItemProgram<PageReportModel.ReportItem> _contentProgram;

		/// <summary>
		/// Creates a new instance of <see cref="List">List Report Item</see>.
		/// </summary>
		/// <param name="program">A <see cref="ListProgram">List Program</see> which generated this component.</param>
		/// <param name="dataScope">The data scope of this component.</param>
		public List(ListProgram program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
			// The group content must be set on the program before the content program is fetched,
			// or the content program would not reflect this scope's group.
			program.SetListContent(((GroupScope)dataScope).Definition.GroupContent);
			_contentProgram = program.GetContentProgram();
		}

		/// <summary>
		/// Gets the report item definition of this component.
		/// </summary>
		public PageReportModel.List Definition
		{
			get { return (PageReportModel.List)ReportItemDefinition; }
		}

		public bool CanGrowHorizontally { get { return true; } }

		/// <summary>
		/// Gets the action for this component.
		/// </summary>
		public IAction Action
		{
			get { return EmptyAction.Instance; }
		}

		/// <summary>
		/// Gets the component contents for this component.
		/// </summary>
		public IEnumerable<IListContent> Contents
		{
			// Each call builds fresh ListContent objects, one per group member, so enumerating
			// twice creates new instances.
			get { return ((GroupScope)DataScope).GetMembers().Select(scope => new ListContent(_contentProgram, scope)); }
		}

		/// <summary>
		/// Gets the next level of nested <see cref="IRenderComponent">render components</see>.
		/// </summary>
		/// <value>The render components.</value>
		public override IEnumerable<IRenderComponent> RenderComponents
		{
			get { return Contents; }
		}

		/// <summary>
		/// Gets a Boolean value indicating whether the component is hidden.
		/// </summary>
		/// <b>Returns: </b><see langword="true"/> if the render component is hidden; otherwise, <see langword="false"/>.<br/>
		public override bool Hidden
		{
			get
			{
				// With an expression-based visibility each content is evaluated on its own, and
				// the list counts as hidden only when all contents are; with no members All
				// returns true, so an empty list is hidden.
				if (CheckIndividualListContentVisibility)
				{
					return Contents.All(x => ((IReportItem)x).Hidden);
				}

				return base.Hidden;
			}
		}

		/// <summary>
		/// Gets a Boolean value indicating whether to create a place holder for individual list content.
		/// </summary>
		/// <value>
		/// <list type="bullet">
		/// <item>
		/// <description><see langword="true"/> - create a place holder for individual list content and check it against the page.</description>
		/// </item>
		/// <item>
		/// <description><see langword="false"/> - do not create place holder for individual list content.</description>
		/// </item>
		/// </list>
		/// </value>
		internal bool CheckIndividualListContentVisibility => Definition.Visibility?.Hidden.IsConstant == false;

		/// <summary>
		/// Gets a Boolean value indicating whether to consume all whitespace
		/// in the page footer or body and move the available height to 0.
		/// </summary>
		/// <value>
		/// <list type="bullet">
		/// <item>
		/// <description><see langword="true" /> - consume whitespace to in the page footer or body.</description>
		/// </item>
		/// <item>
		/// <description><see langword="false" /> - do not consume whitespace.</description>
		/// </item>
		/// </list>
		/// </value>
		public bool ConsumeWhiteSpace => ParentReport.ConsumeContainerWhitespace || Definition.ConsumeWhiteSpace;

		/// <summary>
		/// Gets number of columns and rows to tile contents. Used with DataRegion for crosstab output.
		/// </summary>
		/// <value>A <see cref="int"/> with the number of columns or rows.</value>
		public int RowsOrColumnsCount => Definition.RowsOrColumnsCount;

		/// <summary>
		/// Gets the direction in which to fill contents in crosstab output.
		/// </summary>
		/// <value>A <see cref="GrowDirection"/> enumeration value.</value>
		public GrowDirection GrowDirection => Definition.GrowDirection;
	}
}
