/*
 * Wraps an apply-parameters action and each of its parameters in designer objects so a property
 * grid or data grid can edit them. DesignApplyParametersAction builds a
 * DesignApplyParametersCollection over the action's Parameters and exposes it as a property, and
 * the collection makes one DesignApplyParameter per item through CreateDesigner. Each parameter
 * designer exposes Name, Type and Value with type converters. Its Name converter lists the report
 * parameters found through the designer host. Committing an edit with an empty name throws.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignApplyParametersAction : ItemDesignerBase<ApplyParametersAction>
    {
        public DesignApplyParametersAction(ApplyParametersAction component) : base(component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            // Built once here; the property has no setter, so the same collection instance is
            // exposed for the designer's lifetime.
            Parameters = new DesignApplyParametersCollection(component.Parameters);

            this.AddProperty<DesignApplyParametersAction>(this, x => x.Parameters);
        }

        public DesignApplyParametersCollection Parameters { get; }
    }

    internal class DesignApplyParametersCollection : DesignCollection<ApplyParameter, DesignApplyParameter>
    {
        public DesignApplyParametersCollection(ApplyParametersCollection parameters)
        {
            Initialize(parameters);
        }

        /// <inheritdoc />
        public override DesignApplyParameter CreateDesigner(ApplyParameter component) 
            => new DesignApplyParameter(component);
    }

    internal class DesignApplyParameter : ItemDesignerBase<ApplyParameter>, IEditableObject
    {
        public DesignApplyParameter(ApplyParameter component) : base(component)
        {
            // Name picks from the report parameter names supplied by the converter below, Type
            // goes through the enum converter, and Value is edited as a string expression.
            ComponentProperty(x => x.Name, new TypeConverterAttribute(typeof(ApplyParameterNameTypeConverter)));
            ComponentProperty(x => x.Type, new TypeConverterAttribute(typeof(EnumConverter)));
            ComponentProperty(x => x.Value, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
        }

        public void BeginEdit()
        {
        }

        /// <summary>
        /// BeginEdit and CancelEdit do nothing, so a cancelled edit keeps any values already
        /// written. Only EndEdit validates, and it throws when Name is null or empty.
        /// </summary>
        public void EndEdit()
        {
            if (string.IsNullOrEmpty(Component.Name))
            {
                throw new Exception(DdrResources.DesignApplyParameter_EndEdit_Parameter_name_cannot_be_empty_);
            }
        }

        public void CancelEdit()
        {
        }

        private sealed class ApplyParameterNameTypeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Resolves the designer host from the grid's context and the report from that
                // host, then returns every report parameter name in the report's order.
                var designerHost = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
                var report = DesignerHelpers.GetReportFromServiceProvider(designerHost);
                var names = report.ReportParameters.Select(parameter => parameter.Name).ToArray();
                return new StandardValuesCollection(names);
            }

            /// <summary>
            /// Returning true marks the list as exclusive, so only names of parameters the report
            /// declares are offered as valid choices.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;
        }
    }
}
