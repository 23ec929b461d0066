using System.Windows.Forms;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides methods for manual drawing of tree view item choice.
	/// </summary>
	internal sealed class NodeTextPainter : System.IDisposable
	{
		private readonly SolidBrush _brush = new SolidBrush(Color.Black);
		/// <summary>
		/// NoPrefix draws '&amp;' literally instead of as a mnemonic underline.
		/// </summary>
		private const TextFormatFlags TextFlags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

		/// <summary>
		/// Draws text region using selected node color and manual colors setting.
		/// Can be used to draw colored items only.
		/// </summary>
		public void DrawNodeText(DrawTreeNodeEventArgs e, GrapeCity.ActiveReports.Design.Controls.CustomTreeView treeView)
		{
			var node = e.Node;
			var font = treeView.Font;
			// Clip text is incorrect for RTL direction. Thus, the text width should be manually calculated.
			int textWidth = TextRenderer.MeasureText(e.Graphics, node.Text, font, Size.Empty, TextFlags).Width;
			var location = e.Bounds.Location;
			if (treeView.RightToLeft == RightToLeft.Yes)
			{
				// Mirrors X from the right edge. For example, client width 200, bounds X 30 and
				// text width 50 give X 120.
				location.X = treeView.ClientSize.Width - e.Bounds.X - textWidth;
			}
			// The width comes from the measured text, so the fill covers only the text and not the
			// full row.
			var itemBounds = new Rectangle(location, new Size(textWidth, node.Bounds.Height));
			var backColor = node.IsSelected == true ? treeView.SelectedColor : treeView.BackColor;
			var foreColor = node.IsSelected == true ? treeView.SelectedTextColor : treeView.ForeColor;
			// One brush is recolored on every call, so a painter must not draw two nodes at once.
			_brush.Color = backColor;
			e.Graphics.FillRectangle(_brush, itemBounds);
			TextRenderer.DrawText(e.Graphics, node.Text, font, itemBounds, foreColor, backColor, TextFlags);
		}

		public void Dispose()
		{
			_brush.Dispose();
		}
	}
}
