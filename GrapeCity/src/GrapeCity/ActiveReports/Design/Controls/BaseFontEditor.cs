using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// BaseFontEditor allows a component with a font type property to be edited at design time.
	/// </summary>
    internal abstract class BaseFontEditor : UITypeEditor
	{
		/// <summary>
		/// Width given to the drop-down list; 0 until set through Width.
		/// </summary>
		private int _width;
		
		/// <summary>
		/// BaseFontEditor constructor method.
		/// </summary>
		protected BaseFontEditor()
		{
			_width = 0;
		}

		/// <summary>
		/// Indicates whether the UITypeEditor provides a form-based (modal) dialog, drop down dialog, or no UI outside of the properties window.
		/// </summary>
		/// <param name="context">Type of context in which to edit.</param>
		/// <returns></returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Edits the specified object's value using the editor style indicated by the GetEditStyle method.
		/// </summary>
		/// <param name="context">Type of context in which to edit.</param>
		/// <param name="provider">Provider of the control to display the edit UI.</param>
		/// <param name="value">List Data.</param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a provider or an editor service, the value is returned unchanged.
			if (provider != null)
			{
                var edSvc = (IWindowsFormsEditorService)provider.GetService(
                                typeof(IWindowsFormsEditorService));
                if (edSvc == null)return value;

                var listBox = new ListBox {Width = _width, BorderStyle = BorderStyle.None};
				// Only the height is DPI-scaled; Width is used as given.
				listBox.Height = DpiScaler.ScaleToCurrentDpiY(listBox.Height);
                //Fill the listbox with the drop-down objects
                listBox.Items.AddRange(DropDownObjects);

	            //Select the current value in the listbox
	            listBox.SelectedItem = value == null ? string.Empty : value.ToString();

	            listBox.Click += (sender, ex) => edSvc.CloseDropDown();
				listBox.KeyDown += (sender, ex) => {
					if (ex.KeyCode == Keys.Return) edSvc.CloseDropDown();
                };
                
                // Blocks until CloseDropDown is called by the click or Return handlers, or the
                // drop-down is dismissed.
                edSvc.DropDownControl(listBox);

                // Returns the list selection, or the current value if no item matched it and none
                // was picked.
                return listBox.SelectedItem ?? value;
            }
			return value;

		}

		/// <summary>
		/// Gets or sets width property.
		/// </summary>
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}

		/// <summary>
		/// Gets list data.
		/// </summary>
		protected abstract object[] DropDownObjects { get; }
	}
}
