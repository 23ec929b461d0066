using System.Drawing.Design;
using System.Windows.Forms.Design;
using System;
using System.ComponentModel;
using System.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Modal editor for a subreport's report name; the edited value is returned unchanged.
	/// </summary>
	internal sealed class SubreportReportNameTypeEditor : UITypeEditor
	{
		/// <summary>
		/// The field is never assigned in this class.
		/// </summary>
		private DataSourceEditorControl _dataSourceEditor;

		// Indicates whether the UITypeEditor provides a form-based (modal) dialog, drop down dialog, or no UI outside of the properties window.
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		// Edits the specified object's value using the editor style indicated by the GetEditStyle method.
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Although the style is Modal, no dialog is shown and the value always comes back
			// unchanged.
			return value;
		}
	}
}
