/*
 * Supplies the property-panel pages and a property-grid editor for a formatted-text report item.
 * Each private page class adds one or two editors for its designer's report item, and all pages
 * share one base that sets the panel user context. The UI type editor opens mail-merge field
 * editing by sending a command through a PropertyItemProvider built for the edited item.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	internal static class FormattedTextWizard
	{
		#region Private Classes
		/// <summary>
		/// Passes true and the panel name to ReportItemPageBase, so subclasses only choose the
		/// panel name and their editors.
		/// </summary>
		private class FormattedTextPageBase : ReportItemPageBase
		{
			protected FormattedTextPageBase(ReportItemDesigner designer, string panelName)
				: base(designer, true, panelName)
			{
			}

			/// <summary>
			/// Every page derived from this base reports the same formatted-text context, so all of
			/// them are tied to one smart-panel context.
			/// </summary>
			public override Guid UserContext => SmartPanelContexts.FormattedTextSPContext;
		}

		private sealed class GeneralPage : FormattedTextPageBase
		{
			public GeneralPage(ReportItemDesigner designer)
				: base(designer, "General_Panel")
			{
				// Editors are added inside a using scope, so the transaction object is disposed
				// right after the controls are added.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem));
				}
			}
		}

		private sealed class VisibilityPage : FormattedTextPageBase
		{
			public VisibilityPage(ReportItemDesigner designer)
				: base(designer, "Visibility_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem)));
				}
			}
		}

		private sealed class NavigationPage : FormattedTextPageBase
		{
			public NavigationPage(ReportItemDesigner designer)
				: base(designer, "Navigation_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem));
				}
			}
		}

		private sealed class AppearancePage : FormattedTextPageBase
		{
			public AppearancePage(ReportItemDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// The background editor is added before the border editor, so it comes first
					// in the Controls collection.
					Controls.Add(new StyleBackgroundEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem));
					Controls.Add(new StyleBorderEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem));
				}
			}
		}

		private sealed class DataOutputPage : FormattedTextPageBase
		{
			public DataOutputPage(ReportItemDesigner designer)
				: base(designer, "DataOutput_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
				}
			}
		}
		#endregion
	}

	internal sealed class MailMergeFieldsUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal makes the property grid show an ellipsis button that calls EditValue.
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			// Without a context there is no instance to edit, so the base behaviour, which returns
			// the value unchanged, is used.
			if (context == null)
				return base.EditValue(context, provider, value);

			// context.Instance must be a CustomReportItem, or this cast throws
			// InvalidCastException.
			PropertyItemProvider propertyItemProvider = PropertyItemProvider.Create((CustomReportItem)context.Instance);
			System.Collections.ICollection collection = null;
			propertyItemProvider.ExecuteCommand(ReportCommands.EditMailMergeFields, new int[1], out collection);
			return null;
		}
	}
}
