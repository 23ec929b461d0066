/*
 * Reports a modal edit style for a subreport's report name, but EditValue opens no dialog and
 * returns the incoming value unchanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    internal sealed class SubreportReportNameTypeEditor : UITypeEditor
    {
        private DataSourceEditorControl _dataSourceEditor;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return value;
		}
	}
}
