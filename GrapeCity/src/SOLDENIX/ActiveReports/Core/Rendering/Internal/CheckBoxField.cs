using System;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class CheckBoxField : InputFieldBase, IInputCheckBoxField, IInputField, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem
    {
        public CheckBoxField(IReportItemProgram<ReportItem> definition, IDataScopeInternal dataScope) : base(definition, dataScope)
        {
        }

        public bool Checked
        {
            get
            {
                return RdlExpressionEvaluator("Checked", "false");
            }
        }

        public CheckStyle CheckStyle
        {
            get
            {
                return CustomItem.GetCustomPropertyAsEnum(nameof(CheckStyle), CheckStyle.Check);
            }
        }

        public string DataElementValue
        {
            get 
            {
                // No data value is exported for this field, whatever its state.
                return null; 
            }
        }

        private bool RdlExpressionEvaluator(string customProperty, string customPropertyDefaultValue)
        {
            // The default text "false" is converted to an ExpressionInfo, so a check box without a
            // "Checked" property reads as unchecked.
            var valueCheck = (ReportItemDefinition as CustomReportItem).GetCustomPropertyAsExpression(customProperty, (ExpressionInfo)customPropertyDefaultValue);
            return ExpressionEvaluator.Evaluate<bool>(valueCheck, false);
        }
    }
}
