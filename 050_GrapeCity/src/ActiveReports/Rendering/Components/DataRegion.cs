/*
 * DataRegion is the base for data regions. Static settings are read straight from the report
 * definition, while the no-rows message and page name are evaluated by the program against the
 * current data scope. Program must be an IEvalProgram of DataRegion and the definition a
 * PageReportModel.DataRegion; otherwise these properties throw InvalidCastException when read.
 */
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	public abstract class DataRegion : ReportItem, IDataRegion, IPageNameProvider
	{
		protected DataRegion(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
			: base(program, dataScope) { }

		private IEvalProgram<PageReportModel.DataRegion> MyProgram
		{
			get { return (IEvalProgram<PageReportModel.DataRegion>)Program; }
		}

		private PageReportModel.DataRegion Definition { get { return (PageReportModel.DataRegion)this.ReportItemDefinition; } }

		public string DataSetName { get { return (this.Definition.DataSetName); } }

		public string NoRowsMessage { get { return (this.MyProgram.NoRows(this.DataScope)); } }

		/// <summary>
		/// False whenever the data scope is not an IDataScopeEvaluator, so such scopes never report
		/// empty data.
		/// </summary>
		public virtual bool NoRows { get { return (this.DataScope is IDataScopeEvaluator && ((IDataScopeEvaluator)this.DataScope).NoRows); } }

		/// <summary>
		/// Builds a new text box on each read, named after the region, for example
		/// "Table1_NoRowsMessage" for a region named Table1.
		/// </summary>
		public ITextBox NoRowsTextBox { get { return (ReportItemExtensions3.CreateNamedTextBox(this, this.Name + "_NoRowsMessage", this.Definition.NoRows, this.DataScope)); } }

		public string OverflowName { get { return (Definition.OverflowName); } }

		public bool PageBreakAtStart { get { return (Definition.PageBreakAtStart); } }

		public bool PageBreakAtEnd { get { return (Definition.PageBreakAtEnd); } }

		/// <summary>
		/// The definition's NewPage setting is translated into the rendering EndSection value.
		/// </summary>
		public EndSection EndSection { get { return (this.Definition.NewPage.ToEndSection()); } }

		public virtual bool NewSection { get { return (this.Definition.NewSection); } }

		public string PageName { get { return (this.MyProgram.PageName(this.DataScope)); } }

		public Length FixedWidth => Definition.FixedWidth;

		public Length FixedHeight => Definition.FixedHeight;
	}
}
