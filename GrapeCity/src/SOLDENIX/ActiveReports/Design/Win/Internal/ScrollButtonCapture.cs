/*
 * Acts as the transparent mouse-capture helper for one ScrollButton. Show takes capture, raises
 * one click and starts the button's timer, whose ticks raise further clicks through
 * TimerEventProcessor. Moving outside the recorded rectangle only changes the button's pressed
 * look; the timer keeps ticking. Mouse-up and Escape both release the button, drop capture, stop
 * the timer and hide this control.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ScrollButtonCapture: System.Windows.Forms.Control
	{
		ScrollButton m_theButton = null;
		// scrolling over the button
		private RectangleF m_rcButton;

		public ScrollButtonCapture( ScrollButton button )
		{
			m_theButton = button;
			ScrollButtonCapture control1 = this;
			control1.SetStyle( System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true );
			control1.BackColor = System.Drawing.Color.Transparent;

			// Subscribing here requires the button's timer to exist already, so the button builds
			// it before creating this helper.
			m_theButton.ScrollTimer.Tick += new System.EventHandler( TimerEventProcessor );
			System.Windows.Forms.Control control2 = this;
			control2.CreateControl();
		}

		public void Show( RectangleF bounds )
		{
			m_rcButton = bounds;
			this.Show();
			this.Capture = true;
			// on mouse down, raise event
			m_theButton.RaiseButton();
			// and turn on timer
			m_theButton.ScrollTimer.Enabled = true;
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			Point point = new Point( e.X, e.Y );
			point = PointToScreen( point );
			// Converted into the button's client coordinates, the space its ClientRectangle was
			// recorded in.
			point = m_theButton.PointToClient( point );

			if ( m_theButton != null )
			{
				if ( m_rcButton.Contains( point ) )
				{
					// we're still in the button; make sure it's pressed
					if ( !m_theButton.Pressed )
					{
						m_theButton.Pressed = true;
					}
				}
				else
				{
					// we're not in the button; make sure it's released
					if ( m_theButton.Pressed )
					{
						m_theButton.Pressed = false;
					}
				}
			}
		}

		/// <summary>
		/// Release raises no extra click; the clicks already came from Show and the timer.
		/// </summary>
		protected override void OnMouseUp( System.Windows.Forms.MouseEventArgs e )
		{
			Point point = m_theButton.PointToClient( PointToScreen( new Point( e.X, e.Y ) ) );
			m_theButton.Pressed = false;
			this.Capture = false;
			// turn off timer
			m_theButton.ScrollTimer.Enabled = false;
			this.Hide();
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			if ( Keys.Escape == e.KeyData )
			{
				m_theButton.Pressed = false;
				this.Capture = false;
				m_theButton.ScrollTimer.Enabled = false;
				this.Hide();
			}
		}

		private void TimerEventProcessor( object sender, EventArgs e )
		{
			m_theButton.RaiseButton();
		}
	}
}
