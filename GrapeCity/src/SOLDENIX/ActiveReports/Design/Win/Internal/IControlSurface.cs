/*
 * Members copied from the Windows Forms Control class: painting, coordinate mapping, focus,
 * layout, colors, font, parent, window handle and the Click event. The completion edit, hint and
 * list interfaces and the editor control all inherit it, so code holding only those interfaces can
 * still place, show and repaint the window. The names and signatures match
 * System.Windows.Forms.Control, so a Control subclass meets this contract through the public
 * members it inherits, without new code. The Invalidate overloads only mark areas for repainting,
 * while Refresh repaints at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IControlSurface
	{
		Graphics CreateGraphics();
		void Invalidate();
		void Invalidate(Rectangle rect);
		void Invalidate(Region region);
		void Invalidate(Region region, bool invalidateChildren);
		void Refresh();
		Point PointToClient(Point point);
		Point PointToScreen(Point point);
		bool Focus();
		Form FindForm();
		void BringToFront();
		bool CanFocus { get; }
		DockStyle Dock { get; set; }
		bool Visible { get; set; }
		Point Location { get; set; }
		int Left { get; set; }
		int Top { get; set; }
		int Width { get; set; }
		int Height { get; set; }
		Rectangle Bounds { get; set; }
		Rectangle ClientRectangle { get; }
		Color ForeColor { get; set; }
		Color BackColor { get; set; }
		Image BackgroundImage { get; set; }
		Font Font { get; set; }
		Control Parent { get; set; }
		bool Focused { get; }
		bool Enabled { get; set; }
		/// <summary>
		/// For a Control implementer, reading Handle creates the window handle if it does not exist
		/// yet, so check IsHandleCreated first when that side effect is unwanted.
		/// </summary>
		IntPtr Handle { get; }
		bool IsHandleCreated { get; }
		bool Created { get; }
		ContextMenuStrip ContextMenuStrip { get; set; }
		event EventHandler Click;
	}
}
