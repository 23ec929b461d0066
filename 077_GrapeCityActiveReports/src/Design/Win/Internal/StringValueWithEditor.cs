/*
 * Lets a parameter value in the grid be edited through the expression builder dialog.
 * ExpressionFormTypeEditor offers one drop-down action that opens the dialog for a ParameterItem's
 * property. It locates the designer host through the item's Context component and converts the
 * entered text back with the property's converter. ParameterItem wraps a Parameter so its name and
 * value edit the model directly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ExpressionFormTypeEditor : ActionDropDownTypeEditor
    {
        protected override System.Collections.Generic.IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return new[]
            {
                new SimpleTypeEditorAction(Resources.Dashboard.Resources.ValueExpression, ShowExpressionForm),
            };
        }

        /// <summary>
        /// Returns value unchanged when the property has no converter or the item has no Context
        /// component, so nothing is edited in those cases.
        /// </summary>
        private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var converter = context.PropertyDescriptor.Converter;
            if (converter == null)
                return value;

            // Only works when the edited instance is a ParameterItem; any other instance makes the
            // cast throw.
            var container = ((ParameterItem)context.Instance).Context;
            if (container == null)
                return value;

            // The designer host is taken from the container of the component's site, so the
            // component must be sited.
            var exprEditor = new DdrDesigner.Tools.ExpressionForm((IDesignerHost)container.Site.Container);
            var oldExpression = value == null ? String.Empty : converter.ConvertToString(context, value);
            exprEditor.Expression = oldExpression;
            
            // Cancel keeps the old value, as does confirming unchanged text while the value is
            // default; otherwise the entered text is converted into a new value.
            return exprEditor.ShowDialog() == System.Windows.Forms.DialogResult.Cancel
                ? value
                : ((exprEditor.Expression ?? String.Empty).Equals(oldExpression) && IsDefaultValue(value))
                    ? value
                    : converter.ConvertFromString(context, exprEditor.Expression);
        }
    }

    /// <summary>
    /// Wrapper that gives a data set Parameter grid attributes; setters write straight through to
    /// the Parameter.
    /// </summary>
    internal sealed class ParameterItem
    {
        public readonly Parameter Parameter;

        /// <summary>
        /// Component used by ExpressionFormTypeEditor to reach the designer host; it is null when
        /// the constructor gets no context.
        /// </summary>
        public readonly IComponent Context;

        public ParameterItem(Parameter parameter, IComponent context = null)
        {
            Parameter = parameter;
            Context = context;
        }

        [LocalizedDescription("ParameterNameDescription")]
        public string Name
        {
            get => Parameter.Name;
            set => Parameter.Name = value;
        }

        [LocalizedDescription("ParameterValueDescription")]
        [Editor(typeof(ExpressionFormTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(StringExpressionInfoConverter))]
        public ExpressionInfo Value
        {
            get => Parameter.Value;
            set => Parameter.Value = value;
        }
    }
}
