using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Ext = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using PRM = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Subreports Host a document within another document 
	/// </summary>
	internal sealed class Subreport : ReportItem<PRM.Subreport, SubreportProgram>, Ext.ISubreport
	{
		#region Fields (3)

		/// <summary>
		/// A global error message in case the subreport fails to process.
		/// </summary>
		internal readonly string ErrorMessage;
		private Ext.IReport _report;
		private Exception _error;

		#endregion Fields

		#region Constructors (1)

		public Subreport(
			SubreportProgram program,
			SubreportScope dataScope,
			string errorMessage
			) : base(program, dataScope)
		{
			ErrorMessage = errorMessage;
		}

		#endregion Constructors

		#region Methods (2)

		/// <summary>
		/// A missing report counts as having no rows. Otherwise the result is true only when at
		/// least one data region exists in the visible section bodies and every one of them is
		/// empty, so a report without data regions is never treated as empty.
		/// </summary>
		private static bool CalcNoRows(Ext.IReport report)
		{
			if (report == null)
				return true;
			// This cast throws if the report is not a ReportBase.
			var drs = ((Ext.ReportBase)report)
				.VisibleReportSections
				.SelectMany(s => s.Body.ReportItems.OfType<Ext.IDataRegion>())
				.ToArray();
			return
				drs.Any() &&
				drs.All(r => r.NoRows);
		}

		/// <summary>
		/// Builds a text box that covers exactly the subreport's area and uses its style, so a
		/// message can stand in for the subreport.
		/// </summary>
		internal static Ext.ITextBox CreateCoveringTextBox(IReportItemRender itemInternal, string name, ExpressionInfo value, IDataScopeInternal dataScope)
		{
			var tb = new PRM.TextBox()
			{
				Name = name,
				Value = value,
				Left = PRM.Length.Zero,
				Top = PRM.Length.Zero,
				Width = itemInternal.ReportItemDefinition.Width,
				Height = itemInternal.ReportItemDefinition.Height,
				Style = itemInternal.ReportItemDefinition.Style
			};
			return new TextBox((TextBoxProgram)itemInternal.Program.RenderingContext.GetProgram(tb, dataScope), dataScope);
		}

		#endregion Methods

		#region Properties (6)

		public string NoRowsMessage
		{
			get
			{
				return Program.NoRowsMessage(DataScope);
			}
		}

		/// <summary>
		/// True if the report was processed with error - use this over the Report == null for checking
		/// </summary>
		public bool ProcessedWithError
		{
			get
			{
				return Report == null && _error != null;
			}
		}

		public Ext.IReport Report
		{
			get
			{
				// Subreport will be instantiated multiple times. Cache it.
				if (_report != null)
					return _report;
				// do not try to process again on error
				if (_error != null)
					return null;
				try
				{
					_report = RenderingContext.CreateSubreportReport(ReportItemDefinition, DataScope, Program.Report.Culture);
					// Running the calculation here means any exception it throws is caught and
					// recorded like a processing failure; the result itself is discarded.
					CalcNoRows(_report);
				}
				catch (Exception ex)
				{
					// Stores the error so later reads return null at once and do not process the
					// report again.
					_report = null;
					_error = ex;
				}
				return _report;
			}
		}

		public bool NoRows
		{
			get
			{
				// A report that failed to process is never reported as empty, so its error text is
				// shown instead of the no-rows message.
				return !ProcessedWithError && CalcNoRows(Report);
			}
		}

		public Ext.ITextBox NoRowsTextBox
		{
			get
			{
				return CreateCoveringTextBox(this, Name + "_NoRowsMessage", ReportItemDefinition.NoRows, DataScope);
			}
		}

		public Ext.ITextBox ErrorTextBox
		{
			get
			{
				return CreateCoveringTextBox(this, Name + "_ErrorMessage", ExpressionInfo.FromString(ErrorMessage), DataScope);
			}
		}

		public string OverflowName
		{
			get
			{
				return ReportItemDefinition.OverflowName;
			}
		}

		/// <summary>
		/// The value derived from PageName property.
		/// </summary>
		/// <returns>Name associated with the page to which the report element belongs.</returns>
		public string PageName
		{
			get
			{
				return Program.PageName(this.DataScope);
			}
		}

		#endregion Properties
	}
}
