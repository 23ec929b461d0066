// Page printer for a DataGridView (written from its callers in this part): DrawDataGridView
// draws the title, the column headers and as many rows as fit on the page, and returns true
// while rows are left for another page. With m_bIsImage the cells of column m_nImageCol show
// the image of their row from m_aImageList (each entry a list whose first item is the image
// file's bytes).
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class DataGridViewPrinter
	{
		private readonly DataGridView m_Grid;
		private readonly PrintDocument m_Document;
		private readonly bool m_bCenterOnPage;
		private readonly bool m_bWithTitle;
		private readonly string m_sTitle;
		private readonly Font m_TitleFont;
		private readonly Color m_TitleColor;
		private readonly bool m_bWithPaging;
		private int m_nNextRow;
		private int m_nPage;

		public bool m_bIsImage;
		public ArrayList m_aImageList;
		public int m_nImageCol = -1;

		public DataGridViewPrinter(DataGridView grid, PrintDocument document, bool bCenterOnPage,
			bool bWithTitle, string sTitle, Font titleFont, Color titleColor, bool bWithPaging)
		{
			m_Grid = grid;
			m_Document = document;
			m_bCenterOnPage = bCenterOnPage;
			m_bWithTitle = bWithTitle;
			m_sTitle = sTitle;
			m_TitleFont = titleFont;
			m_TitleColor = titleColor;
			m_bWithPaging = bWithPaging;
		}

		/// <summary>Draws the next page; returns true when rows remain for another page.</summary>
		public bool DrawDataGridView(Graphics g)
		{
			Rectangle margins = m_Document.DefaultPageSettings.Bounds;
			Margins m = m_Document.DefaultPageSettings.Margins;
			RectangleF area = new RectangleF(margins.Left + m.Left, margins.Top + m.Top,
				margins.Width - m.Left - m.Right, margins.Height - m.Top - m.Bottom);
			m_nPage++;
			float y = area.Top;

			if (m_bWithTitle && !string.IsNullOrEmpty(m_sTitle))
			{
				using (Brush brush = new SolidBrush(m_TitleColor))
				{
					SizeF size = g.MeasureString(m_sTitle, m_TitleFont, (int)area.Width);
					StringFormat format = new StringFormat { Alignment = StringAlignment.Center };
					g.DrawString(m_sTitle, m_TitleFont, brush, new RectangleF(area.Left, y, area.Width, size.Height), format);
					y += size.Height + 10;
				}
			}

			ArrayList columns = new ArrayList();
			float totalWidth = 0;
			foreach (DataGridViewColumn column in m_Grid.Columns)
			{
				if (!column.Visible) continue;
				columns.Add(column);
				totalWidth += column.Width;
			}
			if (columns.Count == 0) return false;
			float scale = totalWidth > area.Width ? area.Width / totalWidth : 1f;
			float left = m_bCenterOnPage ? area.Left + (area.Width - totalWidth * scale) / 2 : area.Left;

			Font font = m_Grid.Font;
			float headerHeight = m_Grid.ColumnHeadersHeight;
			float x = left;
			foreach (DataGridViewColumn column in columns)
			{
				RectangleF cell = new RectangleF(x, y, column.Width * scale, headerHeight);
				g.FillRectangle(Brushes.LightGray, cell);
				g.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
				g.DrawString(column.HeaderText, font, Brushes.Black, cell);
				x += cell.Width;
			}
			y += headerHeight;

			float bottom = area.Bottom - (m_bWithPaging ? font.Height + 4 : 0);
			int nRowsOnPage = 0;
			while (m_nNextRow < m_Grid.Rows.Count)
			{
				DataGridViewRow row = m_Grid.Rows[m_nNextRow];
				if (row.IsNewRow) { m_nNextRow++; continue; }
				float rowHeight = row.Height;
				if (y + rowHeight > bottom && nRowsOnPage > 0) break;
				x = left;
				foreach (DataGridViewColumn column in columns)
				{
					RectangleF cell = new RectangleF(x, y, column.Width * scale, rowHeight);
					g.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
					Image image = (m_bIsImage && column.Index == m_nImageCol) ? RowImage(m_nNextRow) : null;
					if (image != null)
					{
						using (image)
						{
							float fit = Math.Min(1f, Math.Min(cell.Width / image.Width, cell.Height / image.Height));
							g.DrawImage(image, cell.X + (cell.Width - image.Width * fit) / 2, cell.Y + (cell.Height - image.Height * fit) / 2,
								image.Width * fit, image.Height * fit);
						}
					}
					else
					{
						object value = row.Cells[column.Index].FormattedValue;
						if (!(value is Image)) g.DrawString(Convert.ToString(value), font, Brushes.Black, cell);
					}
					x += cell.Width;
				}
				y += rowHeight;
				m_nNextRow++;
				nRowsOnPage++;
			}

			if (m_bWithPaging)
			{
				string sPage = m_nPage.ToString();
				SizeF size = g.MeasureString(sPage, font);
				g.DrawString(sPage, font, Brushes.Black, area.Left + (area.Width - size.Width) / 2, area.Bottom - size.Height);
			}

			if (m_nNextRow < m_Grid.Rows.Count && !(m_nNextRow == m_Grid.Rows.Count - 1 && m_Grid.Rows[m_nNextRow].IsNewRow))
				return true;
			// Printing is done: a later print starts again from the first row.
			m_nNextRow = 0;
			m_nPage = 0;
			return false;
		}

		private Image RowImage(int nRow)
		{
			if (m_aImageList == null || nRow >= m_aImageList.Count) return null;
			ArrayList entry = m_aImageList[nRow] as ArrayList;
			if (entry == null || entry.Count == 0 || !(entry[0] is byte[] bytes)) return null;
			using (MemoryStream stream = new MemoryStream(bytes))
				return new Bitmap(Image.FromStream(stream));
		}
	}
}
