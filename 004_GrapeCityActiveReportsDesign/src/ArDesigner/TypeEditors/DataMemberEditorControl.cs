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
		private IWindowsFormsEditorService _edSvc;
		private string _currentSelectedItem;
		private readonly string noneString;
		private System.ComponentModel.Container components = null;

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
}
