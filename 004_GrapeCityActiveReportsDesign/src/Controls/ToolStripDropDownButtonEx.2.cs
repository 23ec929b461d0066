/*
 * Hosts a UITypeEditor's drop-down control under a tool strip button. It does this by acting as
 * the IWindowsFormsEditorService returned from its own GetService. When the drop-down opens, the
 * subclass's SelectValue passes this button to its editor's EditValue. The editor then calls
 * DropDownControl, which shows the control in a DropDownForm and pumps messages until the form is
 * hidden. CloseDropDown hides the form, either from the editor or from the form's mouse, close or
 * deactivate handlers. That ends the loop, EditValue returns the new value, and
 * SelectedValueChanged is raised.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal abstract partial class ToolStripDropDownButtonEx : ToolStripDropDownButton, IServiceProvider,IWindowsFormsEditorService
	{
		#region SelectedValueChanged Event
		private EventHandler valueChangedHandler;

		public event EventHandler SelectedValueChanged
		{
			add
			{
				valueChangedHandler += value;
			}
			remove
			{
				valueChangedHandler -= value;
			}
		}
		#endregion

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Focus moves to the owning strip before the base button handles the press.
			this.Parent?.Focus();
			base.OnMouseDown(e);
		}

		private void OnDropDownOpening(object sender, EventArgs e)
		{
			Value = SelectValue();
			if (valueChangedHandler != null)
			{
				// Raised after every opening, whether or not the editor changed the value.
				valueChangedHandler( this, EventArgs.Empty);
			}
		}

		public override  bool HasDropDownItems 
		{
			// Reporting true makes the base button behave as if it has a drop-down even though it
			// holds no items.
			get
			{
				return true;
			}
		}

		public void CloseDropDown()
		{
			// Hiding the form can deactivate it, and its handlers call CloseDropDown again. The
			// flag turns those nested calls into no-ops, and the finally block clears it even if
			// hiding throws.
			if (_closingDropDown) 
				return;
			try
			{
				_closingDropDown = true;
				if ( _dropDownForm != null &&  _dropDownForm.Visible)
				{
					// Detaching the control first leaves the form empty and disabled before it is
					// hidden.
					_dropDownForm.Component = null;
					_dropDownForm.Visible = false;
				}
				base.HideDropDown();
			}
			finally { _closingDropDown = false; }
		}

		public void DropDownControl(Control control)
		{
			if (this._dropDownForm == null)
			{
				this._dropDownForm = new DropDownForm(this);
			}
			// Hiding before the swap keeps the old content from showing while the new control is
			// placed and the form is moved.
			this._dropDownForm.Visible = false;
			this._dropDownForm.Component = control;
			this._dropDownForm.Location = this.DropDownLocation;
			this._dropDownForm.Visible = true;
			control.Focus();
			// Blocks the caller, normally EditValue, while still processing UI messages, so the
			// editor sees its value only after the form is hidden.
			while (this._dropDownForm.Visible)
			{
				Application.DoEvents();
				UnsafeNativeMethods.MsgWaitForMultipleObjects(0, 0, true, 250, 255);
			}
		}

		public DialogResult ShowDialog(Form dialog)
		{
			throw new NotSupportedException();
		}
		public object GetService( Type serviceType)
		{
			if (serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
			{
				return this;
			}
			return base.GetService( serviceType);
		}

		internal sealed partial class DropDownForm : Form
		{
			/// <summary>
			/// The service is the owning button, and every close path routes through its
			/// CloseDropDown.
			/// </summary>
			public DropDownForm(IWindowsFormsEditorService service)
			{
				AutoScaleMode = AutoScaleMode.Dpi;
				AutoScaleDimensions = new SizeF( 96, 96);
				this.service = service;
				InitializeComponent();
			}

			private void InitializeComponent()
			{
				this.StartPosition = FormStartPosition.Manual;
				currentControl = null;
				this.ShowInTaskbar = false;
				this.ControlBox = false;
				this.MinimizeBox = false;
				this.MaximizeBox = false;
				this.Text = "";
				this.BackColor = Color.White;
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				this.Visible = false;
			}

			protected override bool ShowWithoutActivation 
			{ 
				get 
				{ 
					// The form appears without taking activation, so the strip and the editor
					// control keep focus handling.
					return true; 
				} 
			} 

			protected override void OnMouseDown(MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Left)
				{
					this.service.CloseDropDown();
				}
				base.OnMouseDown(e);
			}

			protected override void OnClosed(EventArgs e)
			{
				if (this.Visible)
				{
					this.service.CloseDropDown();
				}
				base.OnClosed(e);
			}

			protected override void OnDeactivate(EventArgs e)
			{
				if (this.Visible)
				{
					this.service.CloseDropDown();
				}
				base.OnDeactivate(e);
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public Control Component
			{
				set
				{
					if (this.currentControl != null)
					{
						this.currentControl.Resize -= new EventHandler(this.OnCurrentControlResize);
						this.Controls.Remove(this.currentControl);
						this.currentControl = null;
					}
					if (value != null)
					{
						this.currentControl = value;
						this.Controls.Add(this.currentControl);
						// The form is 2 pixels larger than the hosted control in each direction,
						// so a 100x50 control gives a 102x52 form.
						this.Size = new System.Drawing.Size(2+currentControl.Width, 2+currentControl.Height);
						this.currentControl.Location = new System.Drawing.Point(0,0);
						this.currentControl.Visible = true;
						this.currentControl.Resize += new EventHandler(this.OnCurrentControlResize);
					}
					this.Enabled = this.currentControl != null;
				}
			}
			private void OnCurrentControlResize(object sender, EventArgs e)
			{
				if (this.currentControl != null)
				{
					int oldWidth = this.Width;
					this.Size = new System.Drawing.Size(2+currentControl.Width, 2+currentControl.Height);
					// Keeps the right edge fixed while the width changes: growing from 100 to 120
					// moves Left 20 pixels to the left.
					this.Left = this.Left - (this.Width-oldWidth);
				}
			}
			
			protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
			{
				if (currentControl != null)
				{
					// The requested size minus the 2-pixel frame goes to the control first. The
					// form then adopts whatever size the control actually took.
					currentControl.SetBounds(0, 0, width-2, height-2);
					width = currentControl.Width + 2;
					height = currentControl.Height;
					// A ListBox can end up with zero height. Using one item's height keeps at
					// least one row visible.
					if (height == 0)
					{
						ListBox ctl = currentControl as ListBox;
						if (ctl != null)
						{
							height = ctl.ItemHeight;
							currentControl.Height = height;
						}
					}
					height += 2;
				}
				base.SetBoundsCore(x, y, width, height, specified);
			}
		}
	}
}
