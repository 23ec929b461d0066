using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Controls
{
	/// <summary>
	/// The page setup's watermark colour list: a combo box of the named colours, each drawn as a swatch with its
	/// name. Written from WatermarkControl's calls (SelectedColor, SelectedValueChanged, owner drawing).
	/// </summary>
	[ToolboxItem(false)]
	internal class ColorBox : ComboBox
	{
		public ColorBox(IContainer container)
		{
			container?.Add(this);
			Items.AddRange(typeof(Color).GetProperties().Where(p => p.PropertyType == typeof(Color))
				.Select(p => (Color)p.GetValue(null)).Where(c => c.A == 255).Cast<object>().ToArray());
		}

		/// <summary>The chosen colour; a colour not in the list is added to it.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectedColor
		{
			get => SelectedItem is Color color ? color : Color.Empty;
			set
			{
				if (value.IsEmpty)
				{
					SelectedIndex = -1;
					return;
				}
				int index = Items.Cast<Color>().ToList().FindIndex(c => c.ToArgb() == value.ToArgb());
				SelectedIndex = index >= 0 ? index : Items.Add(value);
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				var color = (Color)Items[e.Index];
				var swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 20, e.Bounds.Height - 4);
				using (var brush = new SolidBrush(color))
					e.Graphics.FillRectangle(brush, swatch);
				e.Graphics.DrawRectangle(SystemPens.WindowText, swatch);
				TextRenderer.DrawText(e.Graphics, color.Name, e.Font, new Point(swatch.Right + 4, e.Bounds.Top + 1), e.ForeColor);
			}
			e.DrawFocusRectangle();
		}
	}
}
