/*
 * Supplies the common behavior of input field report items by reading field settings from the
 * item's custom report item definition. Initialization through the report item interface stores
 * that definition as CustomItem. The flag, type and tab index getters then read from it with fixed
 * defaults, while FieldName evaluates an expression on each read. Derived fields such as
 * TextInputField add their own properties on top.
 */
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class InputFieldBase : ReportItemProgramBase, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ICustomReportItem, IInputFieldWithTabIndex
    {
        /// <summary>
        /// Holds ReportItemDefinition as a CustomReportItem once the interface Initialize has run;
        /// it stays null before that, or when the definition is of another type, and the ReadOnly,
        /// Required, Type and TabIndex getters dereference it.
        /// </summary>
        protected GrapeCity.ActiveReports.PageReportModel.CustomReportItem CustomItem;

        private readonly string _dataElementValue;

        public InputFieldBase(
            GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> program,
            GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
        }

        void GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem.Initialize(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope scope, GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag properties)
        {
            Initialize(scope, properties);
            CustomItem = ReportItemDefinition as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
        }

        public GrapeCity.ActiveReports.Extensibility.Rendering.CustomData CustomData
        {
            // Always null: these items expose no custom data to the renderer.
            get { return null; }
        }

        public string DataElementValue { get { return _dataElementValue; } }

        /// <summary>
        /// Evaluated anew on each read; an absent property falls back to an empty-string
        /// expression.
        /// </summary>
        public string FieldName { get { return EvaluateExpression(CustomPropertyNames.FieldName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString).ToString(); } }

        public bool ReadOnly { get { return CustomItem.GetCustomPropertyAsBoolean(CustomPropertyNames.Readonly, false); } }

        public bool Required { get { return CustomItem.GetCustomPropertyAsBoolean(CustomPropertyNames.Required, false); } }

        public InputType Type { get { return CustomItem.GetCustomPropertyAsEnum<InputType>(CustomPropertyNames.InputType, InputType.Text); } }

        public int TabIndex { get { return CustomItem.GetCustomPropertyAsInteger(CustomPropertyNames.TabIndex, 0); } }

        /// <summary>
        /// Evaluates and returns the value of the specified expression within a CustomReportItem object.
        /// </summary>
        protected object EvaluateExpression(string customPropertyName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo defaultValue)
        {
            // Casts ReportItemDefinition directly instead of using CustomItem, so it does not need
            // the interface Initialize to have run.
            var value = (ReportItemDefinition as GrapeCity.ActiveReports.PageReportModel.CustomReportItem).GetCustomPropertyAsExpression(customPropertyName, defaultValue);
            return ExpressionEvaluator.Evaluate(value);
        }
    }
}
