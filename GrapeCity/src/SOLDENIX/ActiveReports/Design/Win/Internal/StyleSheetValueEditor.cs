/*
 * Expression editor for a report's style sheet value. It always adds a New Value action and, for
 * external style sheets, an open-file action placed before it. The New Value action opens the
 * style sheet editor dialog for the page report. It writes the chosen source back to the
 * StyleSheetDesigner. It returns the dialog's value as an expression, made relative to the report
 * file when external.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Defines a user interface (UI) type editor for a StyleSheet value. This class cannot be inherited.
	/// </summary>
	internal sealed class StyleSheetValueEditor : ExpressionInfoUITypeEditor
	{
		/// <inheritdoc />
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context,
			IServiceProvider provider)
		{
			var result = base.GetActions(context, provider).ToList();
			if (NeedOpenCommands(context))
			{
				result.Add(new
					FilePathEditorAction(
						CommonResources.OpenFileEditorAction,
						StyleSheetResources.OpenFileDialogHeader,
						StyleSheetResources.FilesFilter,
						false));
			}

			// Offered for every source, unlike the open-file action.
			result.Add(new ActionDropDownTypeEditor.SimpleTypeEditorAction(CommonResources.NewValueAction, ShowNewValueDialog));

			return result;
		}

		private static bool NeedOpenCommands(ITypeDescriptorContext context)
		{
			return context.Instance is StyleSheetDesigner styleSheetDesigner &&
			       styleSheetDesigner.Source == StyleSheetSource.External;
		}

		private static object ShowNewValueDialog(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Each early return leaves the value unchanged: wrong instance, no host, no UI
			// service, or a dialog result other than OK.
			if (!(context.Instance is StyleSheetDesigner styleSheetDesigner))
				return value;

			var designerHost = DesignerServiceHelper.GetService<IDesignerHost>(context);
			if (designerHost == null)
				return value;

			var uiService = DesignerServiceHelper.GetService<IUIService>(context);
			if (uiService == null)
				return value;

			// The host's root component must be a PageReport for this cast.
			var dialog = new StyleSheetEditor2(((PageReport)designerHost.RootComponent).Report, styleSheetDesigner.Source, null);
			if (uiService.ShowDialog(dialog) != DialogResult.OK)
				return value;

			// The source is set through its property descriptor before the value is returned, so
			// both take the dialog's choice.
			styleSheetDesigner.SourceProperty.SetValue(styleSheetDesigner, dialog.Source);
			// External paths are stored relative to the report's folder; embedded values are kept
			// as the dialog returns them.
			value = ExpressionInfo.FromString(dialog.Source == StyleSheetSource.External
				? DesignerServiceHelper.GetRelativePath(dialog.Value, context)
				: dialog.Value);

			return value;
		}
	}
}
