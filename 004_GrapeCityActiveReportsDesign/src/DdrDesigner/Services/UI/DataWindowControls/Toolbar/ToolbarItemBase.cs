/*
 * Keeps a toolbar item and its hosted Control in step. Moving the item to another toolbar moves
 * the Control between the toolbars' Controls collections, and the item's bounds, tab index,
 * visibility and validation settings are copied to the Control. Clicks and painting are handed
 * back to the parent toolbar, which runs the command and draws the button through its renderer.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar
{
	using System.Windows.Forms;
	using System.Drawing;
	using GrapeCity.ActiveReports.Design.Controls;
	using System.ComponentModel;

	internal class ToolbarItemBase : ToolbarExItem
	{
		private delegate void SetVisibilityDelegate(bool value);
		private Image _image;
		private bool _forceFocus;
		protected const int ItemSize = 20;

		public ToolbarItemBase()
		{
			_image = null;
		}

		internal bool ForceFocus
		{
			set
			{
				_forceFocus = value;
			}
			get
			{
				return _forceFocus;
			}
		}

		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
			}
		}

		public bool IsScaledImage { get; set; }

		protected override void OnParentChanging(ToolbarEx oldParent, ToolbarEx newParent)
		{
			base.OnParentChanging(oldParent, newParent);
			// A null old or new parent means the item is being attached for the first time or
			// detached, so only one side changes.
			if (oldParent != null)
				oldParent.Controls.Remove(Control);

			if (newParent != null)
				newParent.Controls.Add(Control);
		}

		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();
			// The Control is placed over exactly the rectangle the toolbar assigned to the item.
			Control.SetBounds(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
		}

		internal void OnClick()
		{
			// Does nothing when the item has no parent toolbar or is disabled.
			if (Parent != null)
			{
				if (this.Enabled)
				{
					this.Parent.OnItemCommand(this);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			ToolbarExItemRenderArgs args = new ToolbarExItemRenderArgs(Parent, e.ClipRectangle, e.Graphics, this);
			// Drawing is left to the parent toolbar's renderer, which gets the paint event's clip
			// rectangle and Graphics.
			this.Parent.Renderer.RenderToolbarButton(args);
		}

		override public bool Focused
		{
			get
			{
				// Focus is read from the hosted Control, not from the item.
				return Control.Focused;
			}
		}

		public override int TabIndex
		{
			get
			{
				return base.TabIndex;
			}
			set
			{
				base.TabIndex = value;
				// The tab order is kept the same on the item and its Control.
				Control.TabIndex = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				SetVisibilitySafely(value);
			}
		}

		private void SetVisibilitySafely(bool value)
		{
			// Windows Forms controls must be changed on the thread that created them. From another
			// thread, the method calls itself again through Invoke, and that second call takes the
			// else branch on the UI thread.
			if (Control.InvokeRequired)
			{
				SetVisibilityDelegate setVisibilityDelegate = new SetVisibilityDelegate(SetVisibilitySafely);
				Control.Invoke(setVisibilityDelegate, new object[] { value });
			}
			else
			{
				Control.Visible = value;
			}
		}

		public bool CausesValidation
		{
			set { Control.CausesValidation = value; }
			get { return Control.CausesValidation; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The image is set to null after disposal, so the getter returns null afterwards
				// instead of a disposed image.
				if (_image != null)
				{
					_image.Dispose();
					_image = null;
				}
				if (Control != null)
				{
					Control.Dispose();
				}
			}

			base.Dispose(disposing);
		}

	}
}
