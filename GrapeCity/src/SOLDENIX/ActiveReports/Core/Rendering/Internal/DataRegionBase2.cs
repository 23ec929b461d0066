/*
 * Base for data-region renderers. Static settings such as dataset, page breaks, overflow name and
 * fixed size are read from the DataRegion definition, while NoRowsMessage and PageName are
 * evaluated by the program against the current data scope.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataRegion = GrapeCity.ActiveReports.PageReportModel.DataRegion;
	internal abstract class DataRegionBase2: ReportItemProgramBase, IDataRegion, IPageNameProvider
	{
		protected DataRegionBase2(IReportItemProgram<ReportItem> program, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope) : base(program, dataScope)
		{}

		/// <summary>
		/// The program must implement IProgramEvaluator&lt;DataRegion&gt;; otherwise this cast
		/// throws InvalidCastException the first time NoRowsMessage or PageName is read.
		/// </summary>
		private IProgramEvaluator<DataRegion> ProgramEvaluator => (IProgramEvaluator<DataRegion>)Program;
		private DataRegion DataRegionDefinition => (DataRegion)ReportItemDefinition;
		public string DataSetName => DataRegionDefinition.DataSetName;
		public string NoRowsMessage => ProgramEvaluator.NoRows.Invoke(DataScope);
		/// <summary>
		/// Only a data scope that tracks state can report no rows; any other scope gives false.
		/// </summary>
		public virtual bool NoRows => DataScope is IDataScopeState dataScopeState && dataScopeState.NoRows;
		/// <summary>
		/// The text box name appends a suffix to the region name, so "Table1" gives
		/// "Table1_NoRowsMessage". CreateTextBox is called again on every access.
		/// </summary>
		public ITextBox NoRowsTextBox => ReportItemExtensions3.CreateTextBox(this, Name + "_NoRowsMessage", DataRegionDefinition.NoRows, DataScope);
		public string OverflowName => DataRegionDefinition.OverflowName;
		public bool PageBreakAtStart => DataRegionDefinition.PageBreakAtStart;
		public bool PageBreakAtEnd => DataRegionDefinition.PageBreakAtEnd;
		public EndSection EndSection => (DataRegionDefinition.NewPage).ToEndSection();
		public virtual bool NewSection => DataRegionDefinition.NewSection;
		public string PageName => ProgramEvaluator.PageName.Invoke(DataScope);
		public Length FixedWidth => DataRegionDefinition.FixedWidth;
		public Length FixedHeight => DataRegionDefinition.FixedHeight;
	}
}
