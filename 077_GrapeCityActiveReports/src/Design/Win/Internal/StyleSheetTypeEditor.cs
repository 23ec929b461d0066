/*
 * Edits a style sheet expression. It appends an open-file action when the designer's source is
 * External, and always appends a New Value action last. New Value needs a StyleSheetDesigner
 * instance, a designer host and a UI service; if any is missing the value is kept. After OK in the
 * style sheet form, the designer's Source is set from the form. The form's value is then returned
 * as an expression, made relative to the report's folder when the source is External.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class StyleSheetTypeEditor : ExpressionInfoUITypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            var actions = base.GetActions(context, provider).ToList();
            if (NeedOpenCommands(context))
                actions.Add(new FilePathEditorAction(CommonResources.OpenFileEditorAction,
                    StyleSheetResources.OpenFileDialogHeader,
                    StyleSheetResources.FilesFilter,
                    false));
            // Added after any open-file action, so it is always the last action.
            actions.Add(new SimpleTypeEditorAction(CommonResources.NewValueAction, ShowNewValueDialog));
            return actions;
        }

        private static bool NeedOpenCommands(ITypeDescriptorContext context)
        {
            var styleSheetDesigner = context.Instance as StyleSheetDesigner;
            return styleSheetDesigner is not null && styleSheetDesigner.Source == StyleSheetSource.External;
        }

        private static object ShowNewValueDialog(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context.Instance is not StyleSheetDesigner designer)
                return value;
            if (EditorServiceHelper.GetService<IDesignerHost>(context) is not { } host)
                return value;
            if (EditorServiceHelper.GetService<IUIService>(context) is not { } uiService)
                return value;
            // The form is built from the host's root PageReport and the designer's current source.
            var form = new StyleSheetEditorForm(((PageReport)host.RootComponent).Report, designer.Source, null);
            if (uiService.ShowDialog(form) != DialogResult.OK)
                return value;
            // Source is set through its property descriptor before the value is returned, so the
            // source and the value change together.
            designer.SourceProperty.SetValue(designer, form.Source);
            // An external path like C:\r\styles\s.rdlx-styles becomes relative to the report's
            // folder; an empty report path leaves it as it is.
            value = ExpressionInfo.FromString(form.Source == StyleSheetSource.External ? EditorServiceHelper.GetRelativePath(form.Value, context) : form.Value);
            return value;
        }
    }
}
