/*
 * Renders a subreport item of a page report. On first access it builds the nested report through
 * the rendering context and keeps either that report or the exception that stopped the build. It
 * also reports whether all of the nested report's data regions are empty. The no-rows and error
 * text boxes are page-model text boxes that cover the item, compiled through the rendering context
 * for the same data scope.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.Components;

internal sealed class Subreport : ReportItemRenderer<PageReportModel.Subreport, SubreportProgram>, ISubreport, IOverflowItem, IPageNameProvider
{
    public Subreport(SubreportProgram program, SubreportScope scope, string errorMessage) : base(program, scope) { ErrorMessage = errorMessage; }
    internal readonly string ErrorMessage;
    public string NoRowsMessage => Program.NoRowsMessage.Invoke(DataScope);
    /// <summary>
    /// Reading Report here starts the build on first use, so this is true exactly when that build
    /// threw.
    /// </summary>
    public bool ProcessedWithError => Report == null && _error != null;

    public IReport Report
    {
        get
        {
            if (_report != null)
                return _report;
            // A failure is cached, so later reads return null without trying the build again.
            if (_error != null)
                return null;
            try
            {
                _report = RenderingContext.CreateSubreportReport(ReportItemDefinition, DataScope, Program.Report.Culture);
                CalcNoRows(_report);
            }
            catch (Exception e)
            {
                _report = null;
                _error = e;
            }
            return _report;
        }
    }
    public bool NoRows => !ProcessedWithError && CalcNoRows(Report);

    private static bool CalcNoRows(IReport report)
    {
        if (report == null)
            return true;
        var rds = ((ReportBase)report).ReportSections.SelectMany(section => section.Body.ReportItems.OfType<IDataRegion>()).ToArray();

        // A report with no data regions counts as having rows; two regions with one of them empty
        // also give false.
        return rds.Any() && rds.All(region => region.NoRows);
    }
    private IReport _report;
    private Exception _error;
    public ITextBox NoRowsTextBox => CreateCoveringTextBox(this, Name + "_NoRowsMessage", ReportItemDefinition.NoRows, DataScope);
    public ITextBox ErrorTextBox => CreateCoveringTextBox(this, Name + "_ErrorMessage", ExpressionInfo.FromString(ErrorMessage), DataScope);
    public string OverflowName => ReportItemDefinition.OverflowName;
    public string PageName => Program.PageName.Invoke(DataScope);
    /// <summary>
    /// The text box is placed at the owner's origin with the owner's width, height and style, so it
    /// covers the whole item.
    /// </summary>
    internal static ITextBox CreateCoveringTextBox(IReportItedalteVik owner, string name, ExpressionInfo value, IDataScopeInternal dataScope)
    {
        var textBox = new PageReportModel.TextBox()
        {
            Name = name,
            Value = value,
            Left = Length.Zero,
            Top = Length.Zero,
            Width = owner.ReportItemDefinition.Width,
            Height = owner.ReportItemDefinition.Height,
            Style = owner.ReportItemDefinition.Style
        };
        return new TextBox((TextBoxProgram)owner.Program.RenderingContext.GetProgram(textBox, dataScope), dataScope);
    }
}
