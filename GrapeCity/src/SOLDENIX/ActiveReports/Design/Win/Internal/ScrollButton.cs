/*
 * Draws a non-selectable scroll arrow and turns a left press into repeated ButtonClick events. A
 * press marks the button pressed and hands off to its ScrollButtonCapture. The capture raises one
 * click at once and another on every tick of the button's timer until release or Escape. Hiding or
 * disabling the button stops the timer. Pressed and ScrollDirection repaint only when their value
 * actually changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ToolboxItem( false )]
	internal class ScrollButton: System.Windows.Forms.Control
	{
		private System.ComponentModel.IContainer components = null;
		private bool pressed = false;
		/// <summary>
		/// Created in InitializeComponent inside the components container, so it is disposed
		/// together with that container.
		/// </summary>
		private Timer scrollTimer = null;
		private ScrollButtonCapture buttonCapture = null;

		public event EventHandler ButtonClick;
		private GrapeCity.ActiveReports.Design.Toolbox.ScrollDirection direction = GrapeCity.ActiveReports.Design.Toolbox.ScrollDirection.Bottom;

		public ScrollButton( GrapeCity.ActiveReports.Design.Toolbox.ScrollDirection scrollDirection )
		{
			this.SetStyle( System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true );
			this.SetStyle( System.Windows.Forms.ControlStyles.Selectable, false );

			// Must run before the capture helper is built, because the capture's constructor
			// subscribes to this timer's Tick.
			InitializeComponent();

			buttonCapture = new ScrollButtonCapture(this);
			direction = scrollDirection;

		}

		/// <summary>
		/// Called by the capture helper on press and on each timer tick; does nothing when no
		/// handler is subscribed.
		/// </summary>
		internal void RaiseButton()
		{
			if ( ButtonClick != null )
			{
				ButtonClick( this, EventArgs.Empty );
			}
		}

		public GrapeCity.ActiveReports.Design.Toolbox.ScrollDirection ScrollDirection
		{
			get
			{
				return direction;
			}
			set
			{
				if ( direction != value )
				{
					direction = value;
					Invalidate();
				}
			}
		}

		public bool Pressed
		{
			get
			{
				return pressed;
			}
			set
			{
				if ( pressed != value )
				{
					pressed = value;
					Invalidate();
				}
			}
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			if ( !this.Visible )
			{
				scrollTimer.Enabled = false;
			}
		}

		protected override void OnEnabledChanged( EventArgs e )
		{
			if ( !this.Enabled )
			{
				scrollTimer.Enabled = false ;
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return ButtonRenderer.ScrollButton.ToSize();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		internal Timer ScrollTimer
		{
			get
			{
				return scrollTimer;
			}
		}

		/// <summary>
		/// Only the left button starts a press. The client rectangle is the area the pointer must
		/// stay within to keep the button looking pressed.
		/// </summary>
		protected override void OnMouseDown( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left)
			{
				Pressed = true;
				buttonCapture.Show(this.ClientRectangle);
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );
			System.Drawing.Rectangle rect = this.ClientRectangle;
			ButtonRenderer.DrawScrollButton( e.Graphics, rect, direction, pressed );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			scrollTimer = new Timer( components );
		}
		#endregion
	}
}
