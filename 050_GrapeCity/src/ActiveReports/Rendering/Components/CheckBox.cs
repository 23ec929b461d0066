/*
 * Renders a checkbox report item by evaluating its compiled program in the item's data scope.
 * Checked, Value, custom CSS classes and the action are evaluated on every read, while
 * ContentValue caches its text unless the program asks for evaluation each time. That text is
 * formatted through the formatting service found via GetService when the style says formatting is
 * needed. DataElementStyle and DataElementOutput translate the definition's settings, with Auto
 * resolved from the parent report.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    internal sealed class CheckBox : ReportItem<PageReportModel.CheckBox, CheckBoxProgram>, ICheckBox, ICustomCssStyles
    {
        private string _contentValue;
        public CheckBox(CheckBoxProgram program, IDataScopeInternal dataScope) : base(program, dataScope)
        {
        }

        public DataElementStyle DataElementStyle
        {
            get
            {
                PageReportModel.DataElementStyle style = ReportItemDefinition.DataElementStyle;
                switch (style)
                {
                    // Auto takes the parent report's style, and AttributeNormal when there is no
                    // parent report.
                    case PageReportModel.DataElementStyle.Auto:
                        IReport report = this.ParentReport;
                        if (report == null)
                        {
                            return DataElementStyle.AttributeNormal;
                        }
                        else
                        {
                            return report.DataElementStyle;
                        }

                    case PageReportModel.DataElementStyle.AttributeNormal:
                        return DataElementStyle.AttributeNormal;

                    case PageReportModel.DataElementStyle.ElementNormal:
                        return DataElementStyle.ElementNormal;

                    // Any value other than the three named ones maps to ElementNormal.
                    default:
                        return DataElementStyle.ElementNormal;
                }
            }
        }

        public override DataElementOutput DataElementOutput
        {
            get
            {
                return RenderTools.ConvertRdlDataElementOutput(this.ReportItemDefinition.DataElementOutput, this.ReportItemDefinition);
            }
        }

        /// <summary>
        /// A null result from the program reads as unchecked.
        /// </summary>
        public bool Checked => this.Program.Checked(this.DataScope).GetValueOrDefault();

        public PageReportModel.CheckAlignment CheckAlignment => this.ReportItemDefinition.CheckAlignment;

        public object Value
        {
            get
            {
                // The generic error message replaces the program's value only when the report
                // rendering context asks for it and Checked evaluates to null.
                if (RenderingContext is ReportRenderingContext rmlCtx && rmlCtx.RenderingOptions.ErrorsRenderingMode == ErrorsRenderingMode.GenericMessage)
                {
                    if (!Program.Checked(this.DataScope).HasValue)
                    {
                        return rmlCtx.RenderingOptions.ErrorGenericMessage;
                    }
                }

                return this.Program.Value(this.DataScope);
            }
        }

        private bool NeedsEvaluation => this.Program.AlwaysEvaluate;

        public string ContentValue
        {
            get
            {
                // After the first read the field is never null, since a null value becomes an
                // empty string, so it is reused unless the program sets AlwaysEvaluate.
                if (this._contentValue == null || NeedsEvaluation)
                {
                    object value = this.Value;
                    if (value == null)
                    {
                        _contentValue = string.Empty;
                    }
                    else
                    {
                        // The formatting service is used with the item's style only when that
                        // style reports it needs formatting; otherwise ToString gives the text.
                        _contentValue = this.NeedsFormatting ? this.LayoutService.Format(value, this.Style) : value.ToString();
                    }
                }

                return _contentValue;
            }
        }

        private bool NeedsFormatting => this.Style is IStyleExtended extended && extended.NeedsFormatting;

        private IFormattingService LayoutService => (IFormattingService)this.GetService(typeof(IFormattingService));

        /// <summary>
        /// A missing action yields NullAction.Instance rather than null.
        /// </summary>
        public override IAction Action => Program.Action == null ? NullAction.Instance : Program.Action.Create(DataScope, null);

        public string CustomCSSClasses => Program.CustomCSSClasses(DataScope);
    }
}
