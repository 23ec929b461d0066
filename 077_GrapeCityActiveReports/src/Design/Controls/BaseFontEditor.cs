/*
 * Base property-grid editor that lets a value be picked from a drop-down list whose choices a
 * subclass supplies through DropDownObjects. EditValue opens the list through the editor service,
 * closes it on a click or Enter, and returns the picked item or else the old value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal abstract class BaseFontEditor : UITypeEditor
	{
		protected BaseFontEditor()
		{
			_width = 0;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Without a service provider or an editor service, the value is returned unchanged.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider servProv, object value)
		{
			if (servProv != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)servProv.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc == null) { return value; }

				ListBox listbox = new ListBox();
				// Uses the Width property, which stays 0 until a caller sets it.
				listbox.Width = _width;
				listbox.BorderStyle = BorderStyle.None;
				listbox.Height = listbox.Height.ScaleToCurrentDpiY();
				listbox.Items.AddRange(DropDownObjects);
				// The value is matched by its string form. If no item matches, nothing is selected
				// and the original value is kept unless an item is picked.
				listbox.SelectedItem = value == null ? string.Empty : value.ToString();
				listbox.Click += delegate (object sender, EventArgs e) { edSvc.CloseDropDown(); };
				listbox.KeyDown += delegate (object sender, KeyEventArgs e)
				{
					if (e.KeyCode == Keys.Return)
					{
						edSvc.CloseDropDown();
					}
				};
				// DropDownControl blocks until the drop-down closes, so SelectedItem below holds
				// the user's choice.
				edSvc.DropDownControl(listbox);
				return listbox.SelectedItem ?? value;
			}

			return value;
		}

		protected abstract object[] DropDownObjects
		{
			get;
		}

		private int _width;

		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}
	}
}
