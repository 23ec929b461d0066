/*
 * Owner-drawn list box that shows each item as an optional picture followed by its text, laid out
 * in as many columns as fit. Items that are ChartTypeListItem pick their picture by index from
 * ImageList; any other item is drawn as text only. RecalcItemWidth measures the widest item text
 * and uses it with ImageSize to switch MultiColumn on or off and set ColumnWidth. The measured
 * width is cached, so resizing only re-lays out columns, and changed items are measured again only
 * when it is called with textChanged true.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

internal sealed class ImageListBox : ListBox
{
    private const int IMAGE_GAPS = 4;

    private IList imageList;

    private Size imageSize = Size.Empty;

    /// <summary>
    /// Cached width in pixels of the widest item text; zero means not measured yet, which makes
    /// RecalcItemWidth measure again.
    /// </summary>
    private int _maxItemWidth;

    public Size ImageSize
    {
        get
        {
            return imageSize;
        }
        set
        {
            imageSize = value;
            // Row height is the image height plus 4 pixels above and below; e.g. 32 gives 40.
            base.ItemHeight = imageSize.Height + 8;
        }
    }

    [TypeConverter(typeof(ReferenceConverter))]
    public IList ImageList
    {
        get
        {
            return imageList;
        }
        set
        {
            imageList = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Returns null when the index is out of range, the item is not a ChartTypeListItem, ImageList
    /// is unset, the ImageIndex is negative or past the list end, or the entry is not an Image.
    /// </summary>
    private Image getImage(int index)
    {
        int imageIndex = -1;
        if (0 <= index && index < base.Items.Count)
        {
            if (base.Items[index] is ChartTypeListItem)
            {
                imageIndex = (base.Items[index] as ChartTypeListItem).ImageIndex;
            }
        }
        if (imageList != null && 0 <= imageIndex)
        {
            if (imageIndex < imageList.Count)
            {
                return imageList[imageIndex] as Image;
            }
        }
        return null;
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        // The background is drawn before the index check, so a row is cleared even when there is
        // no item to draw in it.
        e.DrawBackground();
        if (e.Index < 0 || e.Index >= base.Items.Count)
        {
            return;
        }
        Rectangle imageRect = Rectangle.Empty;
        Image image = getImage(e.Index);
        if (image != null)
        {
            // The picture sits 4 pixels in from the row's top-left corner at ImageSize; with no
            // picture imageRect stays empty and the text starts 4 pixels from the left edge.
            imageRect = new Rectangle(e.Bounds.Location, imageSize);
            imageRect.Offset(4, 4);
            e.Graphics.DrawImage(image, imageRect);
        }
        Rectangle rect = e.Bounds;
        // The text box starts after the picture plus a 4-pixel gap and loses 4 more pixels on the
        // right; e.g. a 100-wide row with a 16-wide picture gives text from x+20, 76 wide.
        rect.X += imageRect.Width + 4;
        rect.Width -= imageRect.Width + 8;
        StringFormat format = new StringFormat(StringFormat.GenericDefault);
        format.Alignment = StringAlignment.Near;
        format.LineAlignment = StringAlignment.Center;
        format.FormatFlags |= StringFormatFlags.NoWrap;
        // ToString is used for the text, so a ChartTypeListItem shows its wrapped item's text.
        e.Graphics.DrawString(base.Items[e.Index].ToString(), e.Font, SystemBrushes.WindowText, rect, format);
        e.DrawFocusRectangle();
    }

    [Browsable(false)]
    public override DrawMode DrawMode
    {
        get
        {
            return base.DrawMode;
        }
        // The value is ignored and OwnerDrawFixed is kept, because OnDrawItem does all the drawing
        // and ItemHeight comes from ImageSize.
        set
        {
            base.DrawMode = DrawMode.OwnerDrawFixed;
        }
    }

    public ImageListBox()
    {
        base.DrawMode = DrawMode.OwnerDrawFixed;
        SetStyle(ControlStyles.DoubleBuffer, value: true);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Size alone does not change text widths, so the cached width is reused and only the
        // columns are recomputed.
        RecalcItemWidth(textChanged: false);
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        // A new font changes every text width, so all items are measured again.
        RecalcItemWidth(textChanged: true);
    }

    public void RecalcItemWidth(bool textChanged)
    {
        // With no items the width stays 0, so every later call tries to measure again.
        if (textChanged || _maxItemWidth == 0)
        {
            _maxItemWidth = 0;
            if (base.Items.Count > 0)
            {
                try
                {
                    Bitmap bitmap = null;
                    System.Drawing.Graphics graphics = null;
                    try
                    {
                        // The control's own Graphics is used once its handle exists; before that,
                        // or if creating it throws, a 1x1 bitmap supplies a Graphics for measuring
                        // with the same font.
                        if (IsHandleCreated)
                        {
                            graphics = CreateGraphics();
                        }
                    }
                    catch
                    {
                    }
                    if (graphics == null)
                    {
                        graphics = System.Drawing.Graphics.FromImage(bitmap = new Bitmap(1, 1));
                    }
                    foreach (object o in base.Items)
                    {
                        // The wrapped Item is measured, which gives the same text that
                        // ChartTypeListItem.ToString returns.
                        object obj = ((!(o is ChartTypeListItem)) ? o : (o as ChartTypeListItem).Item);
                        SizeF sizeF = graphics.MeasureString(obj.ToString(), Font);
                        _maxItemWidth = Math.Max(_maxItemWidth, (int)sizeF.Width);
                    }
                    graphics.Dispose();
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // A measuring failure is written to the console, and the layout below still
                    // runs with the width reached so far.
                    Console.WriteLine(ex.ToString());
                }
            }
        }
        // Space one column needs: text plus 12 pixels of gaps plus the picture width; e.g. 80-wide
        // text with 32-wide pictures needs 124.
        int newWidth = _maxItemWidth + 12 + imageSize.Width;
        Size clientSize = base.ClientSize;
        int newColumns = (int)Math.Floor((double)clientSize.Width / (double)newWidth);
        // Clamped to between 1 and 10 columns; e.g. a 400-wide client area at 124 per column gives
        // floor(3.22) = 3.
        newColumns = Math.Min(Math.Max(1, newColumns), 10);
        bool flag = newColumns > 1;
        if (MultiColumn != flag)
        {
            MultiColumn = flag;
        }
        if (MultiColumn)
        {
            clientSize = base.ClientSize;
            // Columns share the client width evenly, one pixel less each; e.g. 400 / 3 - 1 = 132.
            int cw = clientSize.Width / newColumns - 1;
            ColumnWidth = cw;
        }
    }
}
