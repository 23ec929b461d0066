/*
 * Renders the smart panel in a flat document style. No title area is reserved, a fixed 24-pixel
 * navigation bar sits at the top, and the panel body fills the rest of the client area. The same
 * object also acts as its own toolbar renderer. It paints the toolbar's layered gradient
 * background and each button's state fill, border and centered image, and draws nothing for
 * separators. Backgrounds use the panel's control rendering brushes, while toolbar drawing takes
 * colors and brushes from the render arguments.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	internal sealed class SmartPanelControlDocumentStyleRenderer : ISmartPanelControlRenderer, IToolbarExRenderer
	{
		/// <summary>
		/// Height of the strip at the top of the client area; PanelBounds begins directly below it.
		/// </summary>
		private const int NavigationBarHeight = 24;
		private const int PanelPadding = 0;

		private readonly SmartPanelControl _smartPanel;

		public SmartPanelControlDocumentStyleRenderer(SmartPanelControl smartPanel)
		{
			_smartPanel = smartPanel;
		}

		private SmartPanelControl SmartPanel
		{
			get { return _smartPanel; }
		}

		/// <summary>
		/// Gets the title bounds.
		/// </summary>
		public Rectangle TitleBounds
		{
			get
			{
				// Empty bounds mean no space is set aside for a title, matching RenderTitle doing
				// nothing.
				return Rectangle.Empty;
			}
		}

		/// <summary>
		/// Gets the navigation bar bounds.
		/// </summary>
		public Rectangle NavigationBarBounds
		{
			get
			{
				return new Rectangle(0, 0, SmartPanel.ClientSize.Width, NavigationBarHeight);
			}
		}

		/// <summary>
		/// Gets the panel bounds.
		/// </summary>
		public Rectangle PanelBounds
		{
			get
			{
				int navigationBarBottom = NavigationBarBounds.Bottom;
				// The panel takes the height below the bar. For a 300x200 client area this gives
				// (0, 24, 300, 176).
				return new Rectangle(0, navigationBarBottom, SmartPanel.ClientSize.Width, SmartPanel.ClientSize.Height - navigationBarBottom);
			}
		}

		/// <summary>
		/// Renders the title.
		/// </summary>
		/// <param name="graphics">The graphics.</param>
		public void RenderTitle(Graphics graphics)
		{
			return;
		}

		/// <summary>
		/// Renders the control background.
		/// </summary>
		/// <param name="g">The graphics.</param>
		/// <param name="bounds">The bounds.</param>
		public void RenderControlBackground(Graphics g, Rectangle bounds)
		{
			g.FillRectangle(SmartPanel.ControlRendering.Brushes.ControlBackground, bounds);
		}

		/// <summary>
		/// Renders the panel background.
		/// </summary>
		/// <param name="e">The instance containing the event data.</param>
		public void RenderPanelBackground(PaintEventArgs e)
		{
			// Only the clip rectangle of the paint event is filled, not the whole panel.
			e.Graphics.FillRectangle(SmartPanel.ControlRendering.Brushes.ControlBackground, e.ClipRectangle);
		}

		#region IToolbarExRenderer Members

		public IToolbarExRenderer GetToolbarRenderer()
		{
			// The renderer returns itself, so the toolbar callbacks below belong to the same
			// instance.
			return this;
		}

		public void RenderToolbarBackground(ToolbarExRenderArgs e)
		{
			Rectangle toolbarBounds = e.Bounds;

			Rectangle gradientRectangle = new Rectangle(
				toolbarBounds.X,
				toolbarBounds.Y,
				toolbarBounds.Width,
				toolbarBounds.Height
			);

			// The dark color pair fills the full bounds as a top-to-bottom gradient. The lighter
			// pair is then drawn one pixel in from the top and left, which leaves a dark edge on
			// those two sides.
			using (LinearGradientBrush brush = new LinearGradientBrush(
				gradientRectangle,
				e.ControlRendering.Colors.ControlStartDark,
				e.ControlRendering.Colors.ControlEndDark,
				90f
				))
			{

				e.Graphics.FillRectangle(brush, gradientRectangle);
			}

			Rectangle innerRectangle = new Rectangle(
				toolbarBounds.X + 1,
				toolbarBounds.Y + 1,
				toolbarBounds.Width - 1,
				toolbarBounds.Height - 1
			);

			using (LinearGradientBrush brush = new LinearGradientBrush(
				innerRectangle,
				e.ControlRendering.Colors.ControlStart,
				e.ControlRendering.Colors.ControlEnd,
				90f
				))
			{

				e.Graphics.FillRectangle(brush, innerRectangle);
			}

			using (Pen pen = new Pen(e.ControlRendering.Colors.ControlEndDark, 1))
			{
				// Width and height are reduced by one so Right and Bottom fall on the last pixel
				// inside e.Bounds. Only the top, left and right lines are drawn; the bottom edge
				// gets no line.
				Rectangle bounds = new Rectangle(
					e.Bounds.Left,
					e.Bounds.Top,
					e.Bounds.Width - 1,
					e.Bounds.Height - 1
				);

				e.Graphics.DrawLine(pen,
					bounds.Left,
					bounds.Top,
					bounds.Right,
					bounds.Top
				);

				e.Graphics.DrawLine(pen,
					bounds.Left,
					bounds.Top,
					bounds.Left,
					bounds.Bottom
				);

				e.Graphics.DrawLine(pen,
					bounds.Right,
					bounds.Top,
					bounds.Right,
					bounds.Bottom
				);
			}
		}

		public void RenderToolbarButton(ToolbarExItemRenderArgs e)
		{
			#region Create color
			// Selected buttons get a control gradient, lighter when hovered and enabled. Hovered
			// unselected enabled buttons get a flat light fill, and all others reuse the normal
			// toolbar gradient.
			if (e.Item.Selected)
			{
				Brush brush;

				if (e.IsMouseOver && e.Item.Enabled)
				{
					brush = e.ControlRendering.Brushes.CreateControlLightBrush(e.Item.Bounds, 90f);
				}
				else
				{
					brush = e.ControlRendering.Brushes.CreateControlBrush(e.Item.Bounds, 90f);
				}
				e.Graphics.FillRectangle(brush, e.Bounds);
				// The brush is created for this call only, so it is disposed right after filling.
				if (brush != null)
				{
					brush.Dispose();
				}
			}
			else if (e.IsMouseOver && e.Item.Enabled)
			{
				using (Brush brush = new SolidBrush(e.ControlRendering.Colors.ContentLight))
				{
					e.Graphics.FillRectangle(brush, e.Bounds);
				}
			}
			else
			{
				using (LinearGradientBrush brush = new LinearGradientBrush(
					e.Bounds,
					e.ControlRendering.Colors.ControlStart,
					e.ControlRendering.Colors.ControlEnd,
					90f
					))
				{

					e.Graphics.FillRectangle(brush, e.Bounds);
				}
			}

			if (e.Item.Enabled)
			{
				// A border is drawn only for enabled items that are hovered or selected. It uses
				// the item bounds shrunk by one so DrawRectangle's right and bottom lines stay
				// inside.
				if (e.IsMouseOver || e.Item.Selected)
				{
					using (Pen pen = new Pen(e.ControlRendering.Colors.ControlDark))
					{
						Rectangle innerRectangle = e.Item.Bounds;

						innerRectangle.Width -= 1;
						innerRectangle.Height -= 1;

						e.Graphics.DrawRectangle(pen, innerRectangle);
					}
				}
			}
			#endregion
			#region Draw image
			// Every item rendered here must be a ToolbarButton, or this cast throws.
			Image img = ((ToolbarButton)e.Item).Image;

			if (img != null)
			{
				// This centers the image within the bounds. A 16-pixel image in 24-pixel bounds is
				// offset by 4. A 30-pixel image gives a negative difference, which Max clamps to
				// 0, pinning it to the left or top edge.
				int x = e.Bounds.Left + System.Math.Max(0, (e.Bounds.Width - img.Width) / 2);
				int y = e.Bounds.Top + System.Math.Max(0, (e.Bounds.Height - img.Height) / 2);

				Rectangle bounds = new Rectangle(x, y, img.Width, img.Height);

				if (e.Item.Enabled)
				{
					e.ControlRendering.DrawImage(e.Graphics, img, bounds);
				}
				else
				{
					e.ControlRendering.DrawImageDisabled(e.Graphics, img, bounds);
				}
			}
			#endregion
			#region Draw focus rectangle
			if (e.Focused)
			{
				Rectangle innerRectangle = e.Bounds;

				// The focus rectangle is shrunk one pixel per side so it sits inside the button.
				innerRectangle.Inflate(-1, -1);

				ControlPaint.DrawFocusRectangle(e.Graphics, innerRectangle);
			}
			#endregion
		}

		public void RenderSeparator(ToolbarExItemRenderArgs e)
		{
		}

		public int ItemSpacing
		{
			get
			{
				// Toolbar items are always spaced by a fixed 2.
				return 2;
			}
		}

		#endregion
	}
}
