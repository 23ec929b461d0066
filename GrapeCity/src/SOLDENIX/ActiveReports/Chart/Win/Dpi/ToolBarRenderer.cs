#pragma warning disable

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi {
	internal class ToolBarRenderer : ToolStripProfessionalRenderer {
		/// <summary>
		/// This is the pixel width of the drop-down arrow strip, shared by the selected border and
		/// the arrow.
		/// </summary>
		private const int CDROPDOWN_WIDTH = 12;

		/// <summary>
		/// HotColorTable supplies the hot colors that the base class uses for the states this class
		/// does not paint itself.
		/// </summary>
		public ToolBarRenderer()
			: base(new HotColorTable()) {
		}

		/// <summary>Raises the <see cref="E:System.Windows.Forms.ToolStripRenderer.RenderToolStripBackground" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripRenderEventArgs" /> containing event data.</param>
		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
			System.Drawing.Graphics graphics = e.Graphics;
			Rectangle bounds = new Rectangle(Point.Empty, e.ToolStrip.Size);
			using (Brush brush = new LinearGradientBrush(bounds, normalStartColor, normalEndColor, LinearGradientMode.Vertical)) {
				graphics.FillRectangle(brush, bounds);
			}
		}

		/// <summary>Raises the <see cref="E:System.Windows.Forms.ToolStripRenderer.RenderButtonBackground" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripItemRenderEventArgs" /> that contains event data.</param>
		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
			// The base class paints the hot or pressed background first, and the item's own
			// drawing goes over it. Reversing the order would hide the custom drawing.
			base.OnRenderButtonBackground(e);
			ToolStripButton button = e.Item as ToolStripButton;
			// Items that are not buttons, and buttons that do not implement IPainter, keep the
			// base rendering only.
			if (button != null && button is IPainter) {
				System.Drawing.Graphics graphics = e.Graphics;
				// The item's graphics origin is its own top-left corner, so the bounds start at
				// (0,0) and not at the item's location.
				Rectangle bounds = new Rectangle(Point.Empty, button.Size);
				((IPainter)button).Draw(graphics, bounds, true, false, false);
			}
			// The other generation's buttons paint through IButtonPainter (enabled, pressed, hot).
			else if (button is Internal2.IButtonPainter) {
				((Internal2.IButtonPainter)button).Draw(e.Graphics, new Rectangle(Point.Empty, button.Size), button.Enabled, button.Pressed, button.Selected);
			}
		}

		/// <summary>Raises the <see cref="E:System.Windows.Forms.ToolStripRenderer.RenderDropDownButtonBackground" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripItemRenderEventArgs" /> that contains event data.</param>
		protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e) {
			System.Drawing.Graphics graphics = e.Graphics;
			Point location = Point.Empty;
			Size size = e.Item.Size;
			Rectangle bounds = new Rectangle(location, size);
			ToolStripDropDownButton dropDownButton = e.Item as ToolStripDropDownButton;
			if (dropDownButton != null) {
				if (dropDownButton.Selected) {
					using (Brush hotBrush = new LinearGradientBrush(bounds, ChartColors.HotStartColor, ChartColors.HotEndColor, LinearGradientMode.Vertical)) {
						graphics.FillRectangle(hotBrush, bounds);
					}
					using (Pen borderPen = new Pen(ColorTable.ButtonSelectedBorder)) {
						// Width and height are reduced by one so the one-pixel outline stays
						// inside the item. The second rectangle outlines the drop-down strip; on a
						// 40-pixel-wide button that strip starts at x = 28.
						graphics.DrawRectangles(borderPen, new[] {
							new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1),
							new Rectangle(bounds.X + (bounds.Width - CDROPDOWN_WIDTH), bounds.Y, CDROPDOWN_WIDTH, bounds.Height - 1)
						});
					}
				} else {
					// When the button is not selected, it is filled with the same gradient as the
					// strip and gets no border, so it blends into the bar.
					using (Brush normalBrush = new LinearGradientBrush(bounds, normalStartColor, normalEndColor, LinearGradientMode.Vertical)) {
						graphics.FillRectangle(normalBrush, bounds);
					}
				}

				// Every drop-down that implements IPainter draws itself over the background,
				// whether or not it also gets an arrow.
				// The other generation's pickers paint through IButtonPainter (enabled, pressed, hot).
				if (dropDownButton.DropDown is Internal2.IButtonPainter) {
					((Internal2.IButtonPainter)dropDownButton.DropDown).Draw(graphics, bounds, dropDownButton.Enabled, dropDownButton.Pressed, dropDownButton.Selected);
				}
				if (dropDownButton.DropDown is IPainter || dropDownButton.DropDown is Internal2.IButtonPainter) {
					if (dropDownButton.DropDown is IPainter)
						((IPainter)dropDownButton.DropDown).Draw(graphics, bounds, true, false, false);
					if (dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.PatternStyleToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseGradientTypeToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.StylePickerToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseFillStyleToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseColorToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.PictureAlignToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.AlphaToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.TextAlignToolBtn ||
						dropDownButton.DropDown is GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseShadowWeightToolBtn) {
						// The arrow goes in the same CDROPDOWN_WIDTH-pixel strip on the right that
						// the selected border outlines. It is drawn after the painter so it lands
						// on top of the painter's output. Only the picker types listed above get
						// an arrow.
						this.DrawArrow(new ToolStripArrowRenderEventArgs(graphics, e.Item, new Rectangle(bounds.Right - CDROPDOWN_WIDTH, bounds.Y, CDROPDOWN_WIDTH, bounds.Height), SystemColors.ControlText, ArrowDirection.Down));
					}
				}
			}
		}

		/// <summary>
		/// These colors are copied once per renderer instance. Color is a value type, so this
		/// instance keeps the values it read at construction.
		/// </summary>
		private Color normalStartColor = ChartColors.NormalStartColor;
		private Color normalEndColor = ChartColors.NormalEndColor;
	}

	/// <summary>
	/// Selected, checked and pressed buttons and selected menu items all use the same hot gradient.
	/// The base renderer therefore shows these states identically, matching the selected drop-down
	/// fill.
	/// </summary>
	internal class HotColorTable : ProfessionalColorTable {
		/// <summary>Gets the starting color of the gradient used when a top-level <see cref="T:System.Windows.Forms.ToolStripMenuItem" /> is selected.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the starting color of the gradient used when a top-level <see cref="T:System.Windows.Forms.ToolStripMenuItem" />  is selected.</returns>
		public override Color MenuItemSelectedGradientBegin {
			get {
				return ChartColors.HotStartColor;
			}
		}

		/// <summary>Gets the ending color of the gradient used when a top-level <see cref="T:System.Windows.Forms.ToolStripMenuItem" /> is selected.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the ending color of the gradient used when a top-level <see cref="T:System.Windows.Forms.ToolStripMenuItem" />  is selected.</returns>
		public override Color MenuItemSelectedGradientEnd {
			get {
				return ChartColors.HotEndColor;
			}
		}

		/// <summary>Gets the starting color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is selected.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the starting color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is selected.</returns>
		public override Color ButtonSelectedGradientBegin {
			get {
				return ChartColors.HotStartColor;
			}
		}

		/// <summary>Gets the ending color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is selected.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the ending color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is selected.</returns>
		public override Color ButtonSelectedGradientEnd {
			get {
				return ChartColors.HotEndColor;
			}
		}

		/// <summary>Gets the starting color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is checked.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the starting color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is checked.</returns>
		public override Color ButtonCheckedGradientBegin {
			get {
				return ChartColors.HotStartColor;
			}
		}

		/// <summary>Gets the ending color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is checked.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the ending color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is checked.</returns>
		public override Color ButtonCheckedGradientEnd {
			get {
				return ChartColors.HotEndColor;
			}
		}

		/// <summary>Gets the starting color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is pressed.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the starting color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is pressed.</returns>
		public override Color ButtonPressedGradientBegin {
			get {
				return ChartColors.HotStartColor;
			}
		}

		/// <summary>Gets the ending color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is pressed.</summary>
		/// <returns>The <see cref="T:System.Drawing.Color" /> that represents the ending color of the gradient used when the <see cref="T:System.Windows.Forms.ToolStripButton" /> is pressed.</returns>
		public override Color ButtonPressedGradientEnd {
			get {
				return ChartColors.HotEndColor;
			}
		}
	}
}
