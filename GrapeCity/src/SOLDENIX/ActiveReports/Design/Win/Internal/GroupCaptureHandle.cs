/*
 * Takes mouse capture while a group header in the listbar is held down, so dragging and releasing
 * are tracked even outside the header. Show records the group and its bounds and presses the group
 * if it is enabled. Moving in and out of those bounds presses and releases it again. On mouse-up,
 * a click reaches the listbar only when the pointer is released over that same enabled group. Show
 * must precede the mouse handlers, since OnMouseUp reads the group without a null check.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms.Design;
using System.Runtime.Serialization.Formatters;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class GroupCaptureHandle: System.Windows.Forms.Control
	{
		private readonly GrapeCity.ActiveReports.Design.Toolbox.GroupListbar listBar;
		private GrapeCity.ActiveReports.Design.Toolbox.Group group = null;
		/// <summary>
		/// Group bounds copied at Show, in listbar client coordinates.
		/// </summary>
		private RectangleF tab;

		public GroupCaptureHandle( GrapeCity.ActiveReports.Design.Toolbox.GroupListbar owner )
		{
			listBar = owner;
			GroupCaptureHandle control1 = this;
			control1.SetStyle( System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true );
			control1.BackColor = System.Drawing.Color.Transparent;

			System.Windows.Forms.Control control2 = this;
			control2.CreateControl();
		}

		public void Show( GrapeCity.ActiveReports.Design.Toolbox.Group toolGroup )
		{
			this.Capture = true;
			group = toolGroup;
			if ( group.Enabled )
			{
				group.Pressed = true;
			}
			tab = group.Bounds;
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			Point point = new Point( e.X, e.Y );
			point = PointToScreen( point );
			// Converts from this control's coordinates through the screen into the listbar's,
			// matching the space tab was taken in.
			point = listBar.PointToClient( point );

			if ( group != null && group.Enabled )
			{
				if ( tab.Contains( point ) )
				{
					// we're still in the tab; make sure it's pressed
					if ( !group.Pressed )
					{
						group.Pressed = true;
					}
				}
				else
				{
					// we're not in the tab; make sure it's released
					if ( group.Pressed )
					{
						group.Pressed = false;
					}
				}
			}
		}

		protected override void OnMouseUp( System.Windows.Forms.MouseEventArgs e )
		{
			Point point = listBar.PointToClient( PointToScreen( new Point( e.X, e.Y ) ) );
			group.Pressed = false;
			object itemClicked = listBar.HitTest( point.X, point.Y );
			if ( itemClicked != null && itemClicked == group && ( (GrapeCity.ActiveReports.Design.Toolbox.Group)itemClicked ).Enabled )
			{
				listBar.GroupClicked((GrapeCity.ActiveReports.Design.Toolbox.Group)itemClicked );
			}
			
			this.Capture = false;
			this.Hide();
		}

		/// <summary>
		/// Escape only releases capture and hides; no click is raised.
		/// </summary>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			if ( Keys.Escape != e.KeyData )
			{
				return;
			}
			this.Capture = false;
			this.Hide();
		}
	}
}
