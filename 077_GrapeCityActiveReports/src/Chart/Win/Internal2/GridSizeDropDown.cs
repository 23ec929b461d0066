/*
 * Shows a borderless pop-up grid of cells next to a docking rectangle and lets the user pick a
 * columns-by-rows size with the mouse or arrow keys. On activation, PrepareLayout measures the
 * title band and places the form beside dockRect, switching to grow left or up when a screen edge
 * is near. It then caps how far the table may grow. Mouse and key handlers work out a candidate
 * table size and selection and pass them to SetSizes or SetGridSize, which check them, raise
 * GridSizeChanged and repaint. Clicks, Return or Escape set DialogResult and close the form, and
 * deactivation then raises the OK or Cancel event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


#nullable disable

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
  // Сводка:
  //     Задает поведение раскрывающегося окна элементов управления, предназначенных
  //     для выбора размера сетки.
  internal class GridSizeDropDown : System.Windows.Forms.Form
  {
    /// <summary>
    /// Set by any arrow key and never cleared in this class, so after the first key press all mouse
    /// moves and mouse leaves are ignored.
    /// </summary>
    private bool keyboardMode;
    /// <summary>
    /// Height of the caption band, equal to the font height plus two CellSpacing; it stays 0 until
    /// PrepareLayout runs on activation.
    /// </summary>
    private int titleHeight;
    /// <summary>
    /// Rectangle the pop-up attaches to, used as a screen point for Screen.FromPoint and for
    /// placing the form.
    /// </summary>
    private Rectangle dockRect;
    private System.ComponentModel.Container components;
    /// <summary>
    /// Cleared by UpdateLocation when the form would pass the screen's right edge; after that the
    /// table grows leftward and the selection is anchored to the right. Only ever set to false
    /// here.
    /// </summary>
    private bool expandRight = true;
    /// <summary>
    /// Same as expandRight but vertical; when false, the title band is drawn above the grid and the
    /// selection is anchored to the bottom.
    /// </summary>
    private bool expandDown = true;
    private Point formLocation = new Point(0, 0);
    /// <summary>
    /// Starts at -1 so IsDisplaySizeValid rejects every growth until CalculateMaxDisplaySize has
    /// run.
    /// </summary>
    private Size maxDisplaySize = new Size(-1, -1);
    private int cellSpacing = 4;
    private int displayCellSize = 20;
    /// <summary>
    /// Number of cells currently drawn; the form size is always derived from it through
    /// GetFormWidth and GetFormHeight.
    /// </summary>
    private Size tableSize = new Size(4, 4);
    /// <summary>
    /// Number of selected cells; zero in either dimension counts as no selection, and Return or a
    /// title click then give Cancel.
    /// </summary>
    private Size selectedSize = new Size(0, 0);
    /// <summary>
    /// An all-zero value (Size.IsEmpty) means only the free screen space limits the table.
    /// </summary>
    private Size maxGridSize = new Size(0, 0);
    private Color selectedRectColor = SystemColors.Highlight;
    private Color textColor = SystemColors.WindowText;
    private Color outlineRectColor = SystemColors.WindowText;

    // Сводка:
    //     Создает новый экземпляр класса GridSizeDropDown.
    //
    // Параметры:
    //   dockRect:
    //     Прямоугольник, к которому привязана форма.
    public GridSizeDropDown(Rectangle dockRect)
    {
      this.dockRect = dockRect;
      InitializeComponent();
      BackColor = FlatColors.NormalStartColor;
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.DoubleBuffer, true);
    }

    public event ItemPickedHandler GridSizeChanged;

    public event ItemActionHandler GridSizeSelectedOK;

    public event SimpleEventHandler GridSizeSelectedCancel;

    private void InitializeComponent()
    {
      AutoScale = false;
      AutoScaleBaseSize = new Size(5, 13);
      BackColor = System.Drawing.SystemColors.Window;
      ClientSize = new Size(50, 47);
      ForeColor = System.Drawing.SystemColors.Control;
      FormBorderStyle = FormBorderStyle.None;
      MaximizeBox = false;
      MinimizeBox = false;
      this.Name = "GridSizeDropDown";
      ShowInTaskbar = false;
      SizeGripStyle = SizeGripStyle.Hide;
      StartPosition = FormStartPosition.Manual;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        System.ComponentModel.Container container = components;
        if (container != null) { container.Dispose(); }
      }
      base.Dispose(disposing);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      this.Capture = false;
    }

    protected override void OnActivated(EventArgs e)
    {
      // Layout runs before the base raises Activated, so titleHeight, the position and
      // maxDisplaySize are set before any handler sees the form.
      PrepareLayout();
      base.OnActivated(e);
      // Capturing the mouse sends moves and releases outside the form here, so a drag can grow the
      // table past its edge; OnClosed releases the capture.
      this.Capture = true;
    }

    protected override void OnDeactivate(EventArgs e)
    {
      Close();
      // DialogResult was set by a click or a key just before Close; any other way of losing focus
      // leaves it at None, which is turned into Cancel below.
      if (DialogResult == DialogResult.OK)
        OnGridSizeSelectedOK();
      else
      {
        if (DialogResult == DialogResult.None)
          DialogResult = DialogResult.Cancel;
        OnGridSizeSelectedCancel();
      }
      base.OnDeactivate(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      if (keyboardMode)
        return;
      SetGridSize(new Size(0, 0));
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (keyboardMode)
        return;
      // size1 is the proposed table size and size2 the proposed selection; SetSizes validates
      // both.
      Size size1 = tableSize;
      // The table only grows while a button is held and the pointer sits at or past the edge the
      // grid expands toward.
      if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
      {
        if (expandRight)
        {
          if (e.X >= tableSize.Width * (DisplayCellSize + CellSpacing))
            ++size1.Width;
        }
        else if (e.X <= CellSpacing)
          ++size1.Width;
        if (expandDown)
        {
          if (e.Y >= tableSize.Height * (DisplayCellSize + CellSpacing))
            ++size1.Height;
        }
        else if (!IsInTitleArea(e.Y) && e.Y <= titleHeight + CellSpacing)
          ++size1.Height;
      }
      Size size2 = new Size(0, 0);
      if (!IsInTitleArea(e.Y))
      {
        // Converts the pointer offset into a cell count. Example with CellSpacing 4 and
        // DisplayCellSize 20 (pitch 24): X=30 gives 30/24=1, remainder 6, and 6-4>0 adds one, so 2
        // columns; X=27 leaves remainder 3, inside the gap, so 1 column. When mirrored, the offset
        // is measured from the right edge.
        if (expandRight)
          size2.Width = e.X / (CellSpacing + DisplayCellSize) + ((e.X % (CellSpacing + DisplayCellSize)) - CellSpacing > 0 ? 1 : 0);
        else
          size2.Width = (ClientRectangle.Width - e.X) / (CellSpacing + DisplayCellSize) + ((ClientRectangle.Width - e.X) % (CellSpacing + DisplayCellSize) - CellSpacing > 0 ? 1 : 0);
        // Rows use the same rule. In the upward case the remainder is compared with 0 rather than
        // CellSpacing, so a pointer in a gap already counts the next row.
        if (expandDown)
          size2.Height = e.Y / (CellSpacing + DisplayCellSize) + ((e.Y % (CellSpacing + DisplayCellSize)) - CellSpacing > 0 ? 1 : 0);
        else
          size2.Height = (ClientRectangle.Bottom - e.Y) / (CellSpacing + DisplayCellSize) + ((ClientRectangle.Bottom - e.Y) % (CellSpacing + DisplayCellSize) > 0 ? 1 : 0);
      }
      SetSizes(size1, size2);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (IsInTitleArea(e.Y))
      {
        // A release over the title band confirms only a non-empty selection; otherwise it cancels.
        DialogResult = GridSize.Height == 0 || GridSize.Width == 0 ? DialogResult.Cancel : DialogResult.OK;
        Close();
      }
      else
      {
        // A right-button release over the grid keeps the pop-up open, so the right button can drag
        // to size the table without confirming.
        if (e.Button == MouseButtons.Right)
          return;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (tableSize.Width <= 0 || tableSize.Height <= 0)
        return;
      Pen outlineRectColorPen = new Pen(OutlineRectColor);
      SolidBrush selectedRectColorBrush = new SolidBrush(SelectedRectColor);
      SolidBrush textBrush = new SolidBrush(textColor);
      System.Drawing.Graphics screenGraphics = e.Graphics;
      // Everything is drawn into an off-screen bitmap and copied to the screen in one DrawImage
      // call.
      Bitmap image = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
      System.Drawing.Graphics bufferGraphics = System.Drawing.Graphics.FromImage(image);
      bufferGraphics.Clear(this.BackColor);
      Rectangle rect1 = this.ClientRectangle;
      Rectangle rect2 = new Rectangle(rect1.X, rect1.Y, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
      bufferGraphics.DrawRectangle(outlineRectColorPen, rect2);
      rect2.X = 0;
      rect2.Y = 0;
      rect2.Width = rect2.Height = this.DisplayCellSize;
      // The selection hugs the corner nearest dockRect. Example: table 4 wide, GridSize width 2,
      // expandRight false gives columns 2 and 3 filled; with expandRight true it gives columns 0
      // and 1.
      int firstSelectedColumn = expandRight ? 0 : tableSize.Width - GridSize.Width;
      int endSelectedColumn = expandRight ? GridSize.Width : tableSize.Width;
      int firstSelectedRow = expandDown ? 0 : tableSize.Height - GridSize.Height;
      int endSelectedRow = expandDown ? GridSize.Height : tableSize.Height;
      rect2.X = CellSpacing;
      // When the grid grows upward the title sits on top, so the first row starts below
      // titleHeight.
      rect2.Y = CellSpacing + (expandDown ? 0 : titleHeight);
      int row = 0;
      while (row < this.DisplaySize.Height)
      {
        for (int index = 0; index < tableSize.Width; ++index)
        {
          if (row >= firstSelectedRow && row < endSelectedRow && index >= firstSelectedColumn && index < endSelectedColumn)
            bufferGraphics.FillRectangle(selectedRectColorBrush, rect2);
          bufferGraphics.DrawRectangle(outlineRectColorPen, rect2);
          rect2.Offset(this.DisplayCellSize + this.CellSpacing, 0);
        }
        rect2.X = this.CellSpacing;
        rect2.Y += this.CellSpacing + this.DisplayCellSize;
        ++row;
      }
      rect2.X = 0;
      rect2.Width = this.ClientRectangle.Width;
      if (expandDown)
      {
        // This matches the boundary IsInTitleArea tests, so the band drawn is the band that counts
        // as title for clicks.
        rect2.Y = (this.CellSpacing + this.DisplayCellSize) * this.tableSize.Height + this.CellSpacing;
        rect2.Height = this.titleHeight;
        bufferGraphics.DrawLine(outlineRectColorPen, 0, rect2.Top, rect2.Width, rect2.Top);
        ++rect2.Y;
      }
      else
      {
        rect2.Y = 0;
        rect2.Height = this.titleHeight;
        bufferGraphics.DrawLine(outlineRectColorPen, 0, this.titleHeight, this.ClientRectangle.Width, this.titleHeight);
      }
      StringFormat frmt = new StringFormat()
      {
        LineAlignment = StringAlignment.Center,
        Alignment = StringAlignment.Center
      };
      // The caption is a localized format string filled with the selected width and height.
      bufferGraphics.DrawString(GetTitleText(), this.Font, textBrush, rect2, frmt);
      screenGraphics.DrawImage(image, 0, 0);
      bufferGraphics.Dispose();
      outlineRectColorPen.Dispose();
      selectedRectColorBrush.Dispose();
      textBrush.Dispose();
      image.Dispose();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      Size gridSize = GridSize;
      Size displaySize = tableSize;
      switch (keyData)
      {
        case Keys.Down:
        case Keys.Up:
          // The arrow pointing away from dockRect grows the selection. When the selection already
          // fills the table, the table grows by one row as well; SetSizes may refuse that if
          // maxDisplaySize is reached, and then the selection no longer fits and nothing changes.
          if (keyData == Keys.Down && expandDown || keyData == Keys.Up && !expandDown)
          {
            if (gridSize.Height == displaySize.Height)
            {
              ++displaySize.Height;
              ++gridSize.Height;
              // Starting from an empty selection, the other dimension becomes 1 so the result is a
              // real one-cell-wide area.
              if (gridSize.Width == 0)
                gridSize.Width = 1;
              SetSizes(displaySize, gridSize);
            }
            else
            {
              ++gridSize.Height;
              if (gridSize.Width == 0)
                gridSize.Width = 1;
              SetGridSize(gridSize);
            }
          }
          else if (gridSize.Height > 0)
          {
            --gridSize.Height;
            // Shrinking one dimension to zero clears the other too, keeping the selection either
            // empty or at least 1x1.
            if (gridSize.Height == 0)
              gridSize.Width = 0;
            SetGridSize(gridSize);
          }
          keyboardMode = true;
          break;
        case Keys.Left:
        case Keys.Right:
          if (keyData == Keys.Right && expandRight || keyData == Keys.Left && !expandRight)
          {
            if (gridSize.Width == displaySize.Width)
              ++displaySize.Width;
            ++gridSize.Width;
            if (gridSize.Height == 0)
              gridSize.Height = 1;
            // Unlike the vertical case this always goes through SetSizes; an unchanged table size
            // is still accepted by IsDisplaySizeValid, so the call just updates the selection.
            SetSizes(displaySize, gridSize);
          }
          else if (gridSize.Width > 0)
          {
            --gridSize.Width;
            if (gridSize.Width == 0)
              gridSize.Height = 0;
            SetGridSize(gridSize);
          }
          keyboardMode = true;
          break;
        case Keys.Return:
          DialogResult = GridSize.Height == 0 || GridSize.Width == 0 ? DialogResult.Cancel : DialogResult.OK;
          Close();
          break;
        case Keys.Escape:
          DialogResult = DialogResult.Cancel;
          Close();
          break;
      }
      // Keys always reach the base as well, so this form does not swallow them.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void SetBoundsCore(
      int x,
      int y,
      int width,
      int height,
      BoundsSpecified specified)
    {
      // The requested width and height are ignored; the form's size always follows tableSize, so
      // Size only changes when tableSize changes.
      base.SetBoundsCore(x, y, GetFormWidth(), GetFormHeight(), specified);
    }

    // Сводка:
    //     Возвращает или задает ширину интервала между ячейками таблицы.
    //
    // Возврация:
    //     Значение, указывающее ширину интервала между ячейками таблицы, в пикселях.
    public int CellSpacing
    {
      get { return cellSpacing; }
      set { cellSpacing = value; }
    }

    // Сводка:
    //     Возвращает или задает размер каждой ячейки таблицы.
    //
    // Возврация:
    //     Значение, указывающее размеры ячейки, в пикселях.
    public int DisplayCellSize
    {
      get { return displayCellSize; }
      set { displayCellSize = value; }
    }

    // Сводка:
    //     Возвращает или задает размер таблицы.
    //
    // Возврация:
    //     Размер таблицы (ширину и высоту), в ячейках.
    public Size DisplaySize
    {
      get { return tableSize; }
      set { tableSize = value; }
    }

    // Сводка:
    //     Возвращает размер сетки.
    //
    // Возврация:
    //     Значение, представляющее размер сетки в ячейках.
    public Size GridSize
    {
      get
      {
        return selectedSize;
      }
    }

    // Сводка:
    //     Возвращает или задает максимальный размер сетки.
    //
    // Возврация:
    //     Значение, представляющее максимальный размер сетки в ячейках.
    public Size MaxGridSize
    {
      get { return maxGridSize; }
      set { maxGridSize = value; }
    }

    // Сводка:
    //     Возвращает или задает цвет, применяемый для отображения выделенных ячеек.
    //
    // Возврация:
    //     Цвет выделения. По умолчанию — Highlight.
    public Color SelectedRectColor
    {
      get { return selectedRectColor; }
      set { selectedRectColor = value; }
    }

    // Сводка:
    //     Возвращает или задает цвет, применяемый для отображения текста.
    //
    // Возврация:
    //     Цвет, применяемый для отображения текста. По умолчанию — SystemColors.WindowText.
    public Color TextColor
    {
      get { return textColor; }
      set { textColor = value; }
    }

    // Сводка:
    //     Возвращает или задает цвет контура объекта.
    //
    // Возврация:
    //     Цвет контура. По умолчанию — SystemColors.WindowText.
    public Color OutlineRectColor
    {
      get { return outlineRectColor; }
      set { outlineRectColor = value; }
    }

    private void CalculateMaxDisplaySize()
    {
      // The free area is measured on the screen that holds dockRect's bottom-left corner, in the
      // direction set by the expand flags, which makes PrepareLayout call UpdateLocation first.
      Screen screen = Screen.FromPoint(new Point(dockRect.X, dockRect.Bottom));
      Rectangle rectangle = this.RectangleToScreen(this.ClientRectangle);
      int freeWidth = this.expandRight ? Math.Abs(screen.WorkingArea.Right - rectangle.Left) : Math.Abs(rectangle.Left + rectangle.Width - screen.WorkingArea.X);
      // Example: working-area right 1920, form left 1000 gives 920 free pixels, and (920-4)/24
      // gives 38 columns.
      this.maxDisplaySize.Width = (freeWidth - this.CellSpacing) / (this.DisplayCellSize + this.CellSpacing);
      int freeHeight = this.expandDown ? Math.Abs(screen.WorkingArea.Bottom - rectangle.Top) : Math.Abs(rectangle.Bottom - screen.WorkingArea.Y);
      this.maxDisplaySize.Height = (freeHeight - this.titleHeight) / (this.DisplayCellSize + this.CellSpacing);
      // A non-empty MaxGridSize then lowers each limit to its own value if the screen allows more.
      if (this.maxGridSize.IsEmpty)
        return;
      if (this.maxDisplaySize.Width > this.maxGridSize.Width)
        this.maxDisplaySize.Width = this.MaxGridSize.Width;
      if (this.maxDisplaySize.Height <= this.maxGridSize.Height)
        return;
      this.maxDisplaySize.Height = this.MaxGridSize.Height;
    }

    private bool IsDisplaySizeValid(Size a)
    {
      // A size is accepted only if both dimensions are positive and within maxDisplaySize.
      if (a.Width <= this.maxDisplaySize.Width && a.Height <= this.maxDisplaySize.Height && a.Height > 0)
        return a.Width > 0;
      return false;
    }

    private int GetFormHeight()
    {
      // Rows with a gap before each, one trailing gap and the title band. Example: 4 rows at 4 and
      // 20 with a 21-pixel title give 24*4+4+21=121.
      return (this.CellSpacing + this.DisplayCellSize) * this.tableSize.Height + this.CellSpacing + this.titleHeight;
    }

    private void UpdateLocation()
    {
      Screen screen = Screen.FromPoint(new Point(this.dockRect.X, this.dockRect.Bottom));
      int x = screen.Bounds.X;
      int screenRight = screen.Bounds.X + screen.Bounds.Width;
      int screenBottom = screen.Bounds.Y + screen.Bounds.Height;
      int formWidth = this.GetFormWidth();
      int formHeight = this.GetFormHeight();
      // The form is left-aligned with dockRect and clamped to the screen's left edge. When it does
      // not fit on the right, it is right-aligned with dockRect, or with the screen edge if
      // dockRect's right end lies on another screen.
      if (this.dockRect.X + formWidth <= screenRight)
      {
        if (this.dockRect.X < x)
          this.formLocation.X = x;
        else
          this.formLocation.X = this.dockRect.X;
      }
      else
      {
        this.expandRight = false;
        if (Screen.FromPoint(new Point(this.dockRect.X + this.dockRect.Width, 0)) == screen)
          this.formLocation.X = this.dockRect.Right - formWidth;
        else
          this.formLocation.X = screenRight - formWidth;
      }
      // The form opens below dockRect, or ends at dockRect's top when there is not enough room
      // below.
      if (this.dockRect.Bottom + formHeight <= screenBottom)
        this.formLocation.Y = this.dockRect.Bottom;
      else
      {
        this.expandDown = false;
        this.formLocation.Y = this.dockRect.Y - formHeight;
      }
      this.Location = this.formLocation;
    }

    private int GetFormWidth()
    {
      // The extra pixel makes room for the one-pixel outline drawn at ClientRectangle.Width-1.
      // Example: 4 columns at 4 and 20 give 24*4+4+1=101.
      return (this.CellSpacing + this.DisplayCellSize) * this.tableSize.Width + this.CellSpacing + 1;
    }

    private string GetTitleText()
    {
      return string.Format(Globalization.strings.ControlGridLayoutTitle, this.GridSize.Width, this.GridSize.Height);
    }

    private bool IsInTitleArea(int a)
    {
      if (!this.expandDown)
        return a <= this.titleHeight;
      // With a downward grid the title starts one pixel below the last row's trailing gap;
      // example: 4 rows at 4 and 20 give Y from 101.
      return a >= (this.CellSpacing + this.DisplayCellSize) * this.tableSize.Height + this.CellSpacing + 1;
    }

    private void SetSizes(Size gdsz, Size gsz)
    {
      // The selection proposed here is never smaller than 1x1, so mouse moves over the grid always
      // select at least one cell; only SetGridSize can set an empty selection.
      gsz.Width = Math.Max(1, gsz.Width);
      gsz.Height = Math.Max(1, gsz.Height);
      bool flag = false;
      if (this.IsDisplaySizeValid(gdsz))
      {
        flag = true;
        this.tableSize = gdsz;
        // Resizing while growing left or up would move the far edge away from dockRect, so
        // UpdateLocation re-anchors the form.
        this.Size = new Size(this.GetFormWidth(), this.GetFormHeight());
        if (!this.expandRight || !this.expandDown)
          this.UpdateLocation();
      }
      // The selection is checked against the table size that may just have been enlarged above, so
      // growing both together works in one call.
      if (gsz != this.GridSize && gsz.Width <= this.tableSize.Width && gsz.Height <= this.tableSize.Height)
      {
        flag = true;
        this.selectedSize = gsz;
        this.OnGridSizeChanged();
      }
      if (!flag)
        return;
      this.Invalidate();
    }

    private void PrepareLayout()
    {
      // Needs the font and CellSpacing as they are at activation; every size and hit test that
      // follows uses titleHeight.
      this.titleHeight = (int) this.Font.GetHeight() + this.CellSpacing * 2;
      this.UpdateLocation();
      this.CalculateMaxDisplaySize();
    }

    private void SetGridSize(Size gsz)
    {
      // Rejects an unchanged selection or one larger than the table, so GridSizeChanged fires only
      // on a real change. A zero size is allowed, which is how OnMouseLeave clears the selection.
      if (!(gsz != this.GridSize) || gsz.Width > this.tableSize.Width || gsz.Height > this.tableSize.Height)
        return;
      this.selectedSize = gsz;
      this.OnGridSizeChanged();
      this.Invalidate();
    }

    protected virtual void OnGridSizeChanged()
    {
      ItemPickedHandler sizeChanged = this.GridSizeChanged;
      if (sizeChanged == null)
        return;
      // Listeners receive a GridSizeEventArgs holding the current selection in cells.
      sizeChanged(this, new GridSizeEventArgs(this.selectedSize));
    }

    protected virtual void OnGridSizeSelectedOK()
    {
      ItemActionHandler gridSizeSelected = this.GridSizeSelectedOK;
      if (gridSizeSelected == null)
        return;
      gridSizeSelected(this, new GridSizeEventArgs(this.selectedSize));
    }

    protected virtual void OnGridSizeSelectedCancel()
    {
      SimpleEventHandler gridSizeSelectedCancel = this.GridSizeSelectedCancel;
      if (gridSizeSelectedCancel == null)
        return;
      gridSizeSelectedCancel(this, EventArgs.Empty);
    }
  }
}
