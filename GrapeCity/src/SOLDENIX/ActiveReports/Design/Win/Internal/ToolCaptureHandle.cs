/*
 * Holds mouse capture while a tool in the listbar is pressed. Show records the tool and its
 * hit-test bounds and presses it if it is enabled. Mouse moves press or release the tool depending
 * on whether the pointer is inside those bounds. On mouse-up, it clears the listbar's IsMouseDown
 * and may toggle a Button's Checked. If the release lands on the same tool, it either opens a
 * LinkButton's Url or raises the listbar's tool click with the click count. Escape drops capture
 * without any click.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms.Design;
using System.Diagnostics;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ToolCaptureHandle: System.Windows.Forms.Control
		{
			private readonly GrapeCity.ActiveReports.Design.Toolbox.GroupListbar listBar;
			private GrapeCity.ActiveReports.Design.Toolbox.Tool m_theTool = null;
			/// <summary>
			/// Hit-test bounds copied at Show, compared with the pointer after conversion into
			/// listbar client coordinates.
			/// </summary>
			private RectangleF m_rcTool;

			public ToolCaptureHandle( GrapeCity.ActiveReports.Design.Toolbox.GroupListbar owner )
			{
				listBar = owner;
				ToolCaptureHandle control1 = this;
				control1.SetStyle( System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true );
				control1.BackColor = System.Drawing.Color.Transparent;

				System.Windows.Forms.Control control2 = this;
				control2.CreateControl();
			}

			/// <summary>
			/// Must be called before mouse events reach this control, since OnMouseUp uses the tool
			/// without a null check.
			/// </summary>
			public void Show( GrapeCity.ActiveReports.Design.Toolbox.Tool tool )
			{
				this.Capture = true;
				m_theTool = tool;
				if ( m_theTool.Enabled )
				{
					m_theTool.Pressed = true;
				}
				m_rcTool = m_theTool.HitTestBounds;
			}

			protected override void OnMouseMove( MouseEventArgs e )
			{
				Point point = new Point( e.X, e.Y );
				point = PointToScreen( point );
				point = listBar.PointToClient( point );

				if ( m_theTool != null )
				{
					if ( m_rcTool.Contains( point ) )
					{
						// we're still in the tool; make sure it's pressed
						if ( !m_theTool.Pressed )
						{
							m_theTool.Pressed = true;
						}
					}
					else
					{
						// we're not in the tool; make sure it's released
						if ( m_theTool.Pressed )
						{
							m_theTool.Pressed = false;
						}
					}
				}
			}

			protected override void OnMouseUp( System.Windows.Forms.MouseEventArgs e )
			{
				Point point = listBar.PointToClient( PointToScreen( new Point( e.X, e.Y ) ) );
				// A Button's Checked flips only when an enabled tool is released over itself.
				m_theTool.Pressed = false;

				if (m_theTool is GrapeCity.ActiveReports.Design.Toolbox.Button && m_theTool.Enabled && listBar.HitTest( point.X, point.Y ) == (object)m_theTool)
					((GrapeCity.ActiveReports.Design.Toolbox.Button)m_theTool).Checked = !((GrapeCity.ActiveReports.Design.Toolbox.Button)m_theTool).Checked;

				listBar.IsMouseDown = false;
				// Hit-tests again so the click goes out only when the release point lies on the
				// tool that was pressed.
				object itemClicked = listBar.HitTest( point.X, point.Y );
				if ( itemClicked != null && itemClicked == m_theTool )
				{
					if ( itemClicked is GrapeCity.ActiveReports.Design.Toolbox.LinkButton )
					{
						GrapeCity.ActiveReports.Design.Toolbox.LinkButton lb = (GrapeCity.ActiveReports.Design.Toolbox.LinkButton)itemClicked;
						// A non-empty Url is handed to the shell with the Open verb, letting the
						// system pick the handler. A LinkButton without a Url behaves like any
						// other tool and raises the click.
						if ( !String.IsNullOrEmpty( lb.Url ) )
						{
							System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo()
							{
								Verb = "Open",
								FileName = lb.Url,
								UseShellExecute = true
							};
							System.Diagnostics.Process.Start( processStartInfo );
						}
						else
						{
							listBar.RaiseToolClick( (GrapeCity.ActiveReports.Design.Toolbox.Tool)itemClicked, e.Clicks );
						}
					}
					else
					{
						listBar.RaiseToolClick( (GrapeCity.ActiveReports.Design.Toolbox.Tool)itemClicked, e.Clicks );
					}
				}
				
				this.Capture = false;
				this.Hide();
			}

			protected override void OnKeyDown( KeyEventArgs e )
			{
				if ( Keys.Escape != e.KeyData )
				{
					return;
				}
				listBar.IsMouseDown = false;
				this.Capture = false;
				this.Hide();
			}
		}
}
