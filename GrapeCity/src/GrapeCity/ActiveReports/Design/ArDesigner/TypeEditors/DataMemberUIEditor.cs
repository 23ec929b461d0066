using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed class DataMemberEditorControl : ListBox
	{
		private IWindowsFormsEditorService _edSvc;
		private string _currentSelectedItem;
		private readonly string noneString;
		private System.ComponentModel.Container components = null;

		public DataMemberEditorControl()
		{
			// This call is required by the designer.
			InitializeComponent();
			// The None entry is a resource string. It is compared by text, so a table with that
			// same name cannot be told apart from None.
			noneString = CommonResources.DESIGNNONE;
		}

		public void Start(ITypeDescriptorContext context, IWindowsFormsEditorService editorService, DataSet dataSet, string currentValue)
		{
			//Managers the drop down
			_edSvc = editorService;
			_currentSelectedItem = currentValue;

			//fill the available textboxes
			int count = dataSet.Tables.Count;
			for (int loop = 0; loop < count; loop++)
			{
				Items.Add(dataSet.Tables[loop].TableName);
			}

			//Add None to the box
			Items.Add(noneString);
			// One row per table plus the None row, so the list fits without scrolling.
			this.Height = (count + 1) * this.ItemHeight;


			//Select the last selected item from the designer
			if (_currentSelectedItem != null && _currentSelectedItem.CompareTo(noneString) != 0)
			{
				SelectedItem = _currentSelectedItem;
			}
			else
			{
				SelectedItem = noneString;
			}

			// This call returns only after the drop-down closes, so the caller can read
			// SelectedItem afterwards.
			_edSvc.DropDownControl(this);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Size = new System.Drawing.Size(100, 200);
		}
		#endregion

		protected override bool IsInputKey(Keys keyData)
		{
			// Enter is claimed as an input key so that it reaches OnKeyUp and closes the list with
			// the current selection.
			if (keyData == Keys.Return)
				return true;
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (e.KeyData == Keys.Return)
			{
				if (SelectedItem != null)
				{
					_edSvc.CloseDropDown();
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 513) //0x0201 WM_LBUTTONDOWN
			{
				// Base handling comes first so the click updates SelectedItem before the drop-down
				// is closed.
				base.WndProc(ref m);
				if (SelectedItem != null)
				{
					//If an item was clicked we need to call close in drop down
					_edSvc.CloseDropDown();
				}
			}
			else
			{
				base.WndProc(ref m);
			}

		}
	}


	/// <summary>
	/// TypeEditor to a property that holds a value for Datamember.
	/// Tableechange event of DataControl class provided the values in dropdown.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DataMemberUIEditor : UITypeEditor
	{
		IWindowsFormsEditorService _edSvc = null;

		/// <summary>
		/// Gives the values of datamember to the selected editor.
		/// </summary>
		/// <param name="context">The TypeDescriptor of the Selected object from design time.</param>
		/// <param name="provider">To find the Selected object it contain Service function.</param>
		/// <param name="value">The Default String Value.</param>
		/// <returns>Returns Datamemeber string if report.datasource is provided otherwise returns default string.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			_edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

			// The value is returned unchanged when there is no drop-down service, the instance is
			// not a sited SectionReport, the designer hides the data source, or the data source is
			// not a DataSet.
			if (_edSvc == null)
			{
				return value;
			}

			if (!(context.Instance is SectionReport report))
				return value;

			var component = context.Instance as IComponent;
			if (component == null || component.Site == null)
				return value;
			var service = component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (service != null && !service.ShowDataSourceIcon)
				return value;
			object src = report.DataSource;
			if (!(src is DataSet dss))
			{
				return value;
			}

			DataMemberEditorControl listBox = new DataMemberEditorControl();

			listBox.Start(context, _edSvc, dss, value as string);

			//Check if any item is selected then return the selected item from designtime
			if (listBox.SelectedItem != null)
			{
				string noneString = CommonResources.DESIGNNONE;
				string selectedItem = listBox.SelectedItem.ToString();

				if (selectedItem.CompareTo(noneString) != 0)
					return selectedItem;
				return string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the edit style which will show the Drop down .
		/// </summary>
		/// <param name="context">The TypeDescriptor of the Selected Object from the design time.</param>
		/// <returns>Enum value to use the dropdown button.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
