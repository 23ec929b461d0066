/*
 * Wraps a PageReportModel.Parameter for property-grid editing. Name and Value read and write
 * straight through to the wrapped parameter, so each edit changes that parameter at once. Value is
 * shown as a string and edited through ExpressionDropDownTypeEditor, which reaches a designer host
 * through Context.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DdrDesigner = GrapeCity.ActiveReports.Design.DdrDesigner;
using Internal = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Dashboard.Design.Designers.Sparkline
{
    using Internal = GrapeCity.ActiveReports.Design.Win.Internal;
    internal sealed class DatasetParameterDesigner
    {
        public readonly PageReportModel.Parameter Parameter;
        /// <summary>
        /// Optional. When it is null, ExpressionDropDownTypeEditor returns Value unchanged instead
        /// of opening its expression dialog.
        /// </summary>
        public readonly IComponent Context;

        public DatasetParameterDesigner(PageReportModel.Parameter parameter, IComponent context = null)
        {
            Parameter = parameter;
            Context = context;
        }

        [Internal.LocalizedDescription("ParameterNameDescription")]
        public string Name
        {
            get => Parameter.Name;
            set => Parameter.Name = value;
        }

        [Internal.LocalizedDescription("ParameterValueDescription")]
        [Editor(typeof(Internal.ExpressionDropDownTypeEditor), typeof(UITypeEditor))]
        [TypeConverterAttribute(typeof(DdrDesigner.Tools.StringExpressionInfoConverter))]
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
        {
            get => Parameter.Value;
            set => Parameter.Value = value;
        }
    }
}
