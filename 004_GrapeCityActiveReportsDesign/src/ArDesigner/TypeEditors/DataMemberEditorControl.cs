using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Contains the user interface to be displayed when the
	/// DataMember property is clicked. 
	/// </summary>
	internal sealed partial class DataMemberEditorControl : ListBox
	{
		private const int WM_LBUTTONDOWN = 0x0201;

		public DataMemberEditorControl()
		{
			InitializeComponent();
			noneString = CommonResources.DESIGNNONE;
		}

		/// <summary>
		/// Fills the list with the data set's table names plus a trailing "none" entry, then blocks
		/// in DropDownControl until the drop-down is closed.
		/// </summary>
		public void Start(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc,
			DataSet ds, string currvalue)
		{
			_edSvc = edSvc;
			_currentSelectedItem = currvalue;
			
			int length = ds.Tables.Count;
			for(int i=0; i < length; i++)
			{
				this.Items.Add(ds.Tables[i].TableName);
			}
			this.Items.Add(noneString);

			// Tall enough for every table plus the "none" row, so no scrolling is needed.
			this.Height = (length + 1) * this.ItemHeight;

			// A null or "none" current value selects the "none" row; a name missing from the list
			// leaves nothing selected.
			if(_currentSelectedItem != null && _currentSelectedItem.CompareTo(noneString) != 0)
				this.SelectedItem = _currentSelectedItem;
			else
				this.SelectedItem = noneString;

			_edSvc.DropDownControl(this);
			//finished with the list
		}

		protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			BorderStyle = BorderStyle.None;
			// DataMemberEditorControl
			this.Size = new System.Drawing.Size(100, 200);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// List responds to Enter key differently than
			// other controls. With this fix, the event is
			// caught and properly escalated properties grid.
			if(keyData == Keys.Return)
				return true;
			
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Provides support for making a selection
			// by pressing the Enter key.
			base.OnKeyUp(e);
			
			if(e.KeyData == Keys.Return)
			{
				if(this.SelectedItem != null)
					_edSvc.CloseDropDown();
			}
		}

		protected override void WndProc(ref Message m)
		{
			if(m.Msg == WM_LBUTTONDOWN)
			{
				// Change default the behavior of the mouse
				// click to behave more like non Win32 applications. 
				// The WM_LBUTTONDOWN message is processed to provide
				// selection with a single click. Otherwise, the default 
				// behavior behaves oddly with the mouse.
				base.WndProc (ref m);
			
				if(this.SelectedItem != null)
				{
					// The click has already been handled by the list box, so the item under the
					// pointer is selected before the drop-down closes.
					_edSvc.CloseDropDown();
					return;
				}
			}
			else
				base.WndProc (ref m);
		}
	}

	/// <summary>
	/// Drop-down UI editor for the DataMember property - 
	/// it lists the tables of the report's DataSet data source.
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public sealed partial class DataMemberUIEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			_edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService; 
			if(_edSvc == null)
				return value;
			
			// Only a SectionReport instance can be edited; any other instance keeps the current
			// value.
			SectionReport section = context.Instance as SectionReport;
			if(section == null)
				return value;
            IComponent comp = context.Instance as IComponent;
            if (comp == null)
                return value;

            var service = comp.Site != null ? comp.Site.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService : null;
            // The service is optional; the list is suppressed only when it exists and hides the
            // data-source icon.
            if (service != null && !service.ShowDataSourceIcon)
                return value;
			object theDS = null;
			theDS = section.DataSource;
			// Only DataSet sources are listed; any other source keeps the current value.
			if(!(theDS is DataSet))
				return value;

			DataMemberEditorControl lb = new DataMemberEditorControl();
			lb.Start(context, _edSvc, theDS as DataSet, value as string);
			
			// Choosing "none", or closing with nothing selected, clears the member to an empty
			// string rather than null.
			if(lb.SelectedItem != null)
			{
				string designnone = CommonResources.DESIGNNONE;
                string tmp = lb.SelectedItem.ToString();
                if (tmp.CompareTo(designnone) != 0)
                    return tmp;
                else return string.Empty;
			}
			else
                return string.Empty;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}
	}
}
