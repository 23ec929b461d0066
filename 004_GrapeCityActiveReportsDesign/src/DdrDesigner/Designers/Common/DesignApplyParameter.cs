/*
 * Edits an ApplyParameter in the designer by attaching type converters to its Name, Type and Value
 * properties. The Name converter offers the names of the report's parameters as a fixed drop-down
 * list. When an edit is committed, EndEdit throws if the name is empty. BeginEdit and CancelEdit
 * do nothing, so a cancelled edit restores nothing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignApplyParameter : ItemDesignerBase<ApplyParameter>, IEditableObject
    {
        public DesignApplyParameter(ApplyParameter component)
            : base(component)
        {
            // The Name converter reads its list from the report that the designer host supplies.
            ComponentProperty(x => x.Name, new TypeConverterAttribute(typeof(ApplyParameterNameTypeConverter)));
            // EnumConverter lets the Type cell show and parse the enum's members.
            ComponentProperty(x => x.Type, new TypeConverterAttribute(typeof(EnumConverter)));
            ComponentProperty(x => x.Value, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
        }
        
        public void BeginEdit()
        {
        }

        /// <summary>
        /// A null or empty Name throws here, so a row cannot be committed without a name.
        /// </summary>
        public void EndEdit()
        {
            if (string.IsNullOrEmpty(Component.Name))
                throw new Exception(Resources.Ddr.Resources.DesignApplyParameter_EndEdit_Parameter_name_cannot_be_empty_);
        }

        public void CancelEdit()
        {
        }

        private sealed class ApplyParameterNameTypeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) =>
                true;

            /// <summary>
            /// Resolves IDesignerHost from the descriptor context, gets the report from it, and
            /// lists the Name of each report parameter.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
                new(DesignerUtilities.GetReportFromServiceProvider(
                    DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as
                        IDesignerHost).ReportParameters.Select(x => x.Name).ToArray());

            /// <summary>
            /// Exclusive values mean only a listed parameter name can be chosen, not free text.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) =>
                true;
        }
    }
}
