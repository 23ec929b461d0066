/*
 * Expression editor for a style sheet reference that extends the base actions. It adds an
 * open-file action when the StyleSheetDesigner's source is a file, and always a new-value action
 * that opens StyleSheetEditorForm. When that dialog is accepted, the designer's Source is set to
 * the chosen kind first. The returned expression holds a path relative to the report for files, or
 * the dialog's value otherwise.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// редактор для StyleSheetDesigner.
	/// </summary>
	internal sealed class StyleSheetTypeEditor : ExpressionInfoUITypeEditor
	{
		/// <summary>
		/// получить действия.
		/// </summary>
		/// <param name="context">контекст.</param>
		/// <param name="provider">сервис.</param>
		/// <returns> действия.</returns>
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context,
			IServiceProvider provider)
		{
			IEnumerable<TypeEditorAction> actions = base.GetActions(context, provider);
			if (NeedOpenCommands(context))
			{
				actions = actions.Concat(
					new[]
					{
						new FileOpenEditorAction(CommonResources.OpenFileEditorAction,
							StyleSheetResources.OpenFileDialogHeader,
							StyleSheetResources.FilesFilter,
							false)
					});
			}

			// The new-value action is appended after any open-file action, so it is always last.
			return actions.Concat(new[]
			{
				new ActionDropDownTypeEditor.SimpleTypeEditorAction(CommonResources.NewValueAction, ShowNewValueDialog),
			});
		}

		/// <summary>
		/// нужно ли отображать команду открытия файла стиля.
		/// </summary>
		/// <param name="context">контекст.</param>
		/// <returns>да или нет.</returns>
		private static bool NeedOpenCommands(ITypeDescriptorContext context)
		{
			var styleSheetDesigner = context.Instance as StyleSheetDesigner;
			// Any instance that is not a StyleSheetDesigner gets no open-file action.
			return styleSheetDesigner != null && styleSheetDesigner.Source == StyleSheetSource.File;
		}

		/// <summary>
		/// показать диалоговое окно для создания нового стиля.
		/// </summary>
		/// <param name="context">контекст.</param>
		/// <param name="provider">сервис.</param>
		/// <param name="value">значение.</param>
		/// <returns>новое значение.</returns>
		private static object ShowNewValueDialog(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var styleDesigner = context.Instance as StyleSheetDesigner;
			// A missing designer, host or UI service each leave the value as it was.
			if (styleDesigner == null)
			{
				return value;
			}

			var host = ContextServiceHelper.GetService<System.ComponentModel.Design.IDesignerHost>(context);
			if (host == null)
			{
				return value;
			}

			var service = ContextServiceHelper.GetService<System.Windows.Forms.Design.IUIService>(context);
			if (service == null)
			{
				return value;
			}

			// The host's root component is cast to PageReport, and the form receives its report
			// and the current source kind.
			var dlg = new StyleSheetEditorForm(((PageReport)host.RootComponent).Report, styleDesigner.Source, null);
			if (service.ShowDialog(dlg) != DialogResult.OK)
			{
				return value;
			}

			// Source is changed on the designer through its property descriptor, apart from the
			// expression, which goes back as the return value.
			styleDesigner.SourceProperty.SetValue(styleDesigner, dlg.Source);
			// A file source is stored relative to the report through GetRelativePath; other
			// sources keep the dialog's value as it is.
			value = ExpressionInfo.FromString(dlg.Source == StyleSheetSource.File
				? ContextServiceHelper.GetRelativePath(dlg.Value, context)
				: dlg.Value);

			return value;
		}
	}
}
