/*
 * Provides a drop-down color editor for report designer properties and an 8 by 8 swatch palette
 * control. EditValue works out whether a property stores its color as a string expression
 * (sometimes wrapped in a BorderColorDesigner) or as a Color. It seeds a start color from a
 * constant expression and opens ColorDropDown. The Choice returned decides the result: an HTML
 * color string, the text from an expression or data visualizer dialog, a theme color, or the old
 * value. PaintValue draws the preview swatch, and CustomColorsPalette keeps its colors in mpc with
 * a 1-based selected slot, moved by mouse or ProcessKey, raising SelectedColorChanged after
 * changes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorDropDown;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor
{
    /// <summary>
    /// Color editor
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ColorTypeEditor : UITypeEditor
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ColorTypeEditor() : this(false)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="supportsTransparent"></param>
        protected ColorTypeEditor(bool supportsTransparent)
        {
            // Stored for EditValue, which passes it to ColorDropDown.DropDown so the drop-down can
            // offer transparency; the public constructor passes false and the derived transparent
            // editor passes true.
            _supportsTransparent = supportsTransparent;
        }

        /// <summary>
        /// Returns whether the method of editing the value switched is based on a floating window with a list or a modal dialog window
        /// </summary>
        /// <param name="context">Implementation of the ContextInterface containing context information about the ToolBox.</param>
        /// <returns>Enumeration of the style of the offset operation</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Always a drop-down, so the property grid shows an arrow button and calls EditValue
            // when it is pressed.
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Returns the editing value 
        /// </summary>
        /// <param name="context">Implementation of the ContextInterface containing context information about the ToolBox.</param>
        /// <param name="provider">Service provider</param>
        /// <param name="value">Editable value</param>
        /// <returns>Containing the result of editing the value</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context or provider there is no property descriptor or editor service to
            // work with, so the base behaviour is used.
            if (context == null || provider == null)
                return base.EditValue(context, provider, value);

            // The field keeps the service for the drop-down call below; if the host offers none,
            // editing falls back to the base class.
            _winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (_winFormsEditorService == null)
                return base.EditValue(context, provider, value);

            // borderDesigner makes results be wrapped back into a BorderColorDesigner; isString
            // says the property stores its color as a string expression rather than a Color.
            var borderDesigner = false;
            var isString = true;
            ExpressionInfo exInfo = null;
            if (context.PropertyDescriptor.PropertyType == typeof(BorderColorDesigner))
                borderDesigner = true;
            // The value decides the mode: an ExpressionInfo is used as is, a BorderColorDesigner
            // contributes its Default expression, null falls through to a type test, a Color
            // switches to Color mode, and any other type returns the property's current value
            // without showing the drop-down.
            if (value is ExpressionInfo)
                exInfo = value as ExpressionInfo;
            else if (value is BorderColorDesigner)
                exInfo = ((BorderColorDesigner)value).Default;
            else if (value == null)
            {
                // A multi-selection gives an enumerable instance; a single instance is wrapped in
                // a one-item array so both are checked the same way.
                var instances = context.Instance as IEnumerable<object> ?? new[] { context.Instance };
                // A null value counts as a string expression when the property type is
                // ExpressionInfo or any selected object is a report item or a table or matrix row
                // or column.
                isString = typeof(ExpressionInfo) == context.PropertyDescriptor.PropertyType || instances.FirstOrDefault(a => a is ReportItem || a is TableColumn || a is TableRow || a is MatrixColumn || a is MatrixRow) is not null;
            }
            else if (value is Color)
                isString = false;
            else
                return context.PropertyDescriptor.GetValue(context.Instance);

            // Color.Empty tells the drop-down there is no current color to highlight.
            var startColor = Color.Empty;

            // Only a constant string expression can be turned into a start color; other
            // expressions, such as field references, have no fixed value here and leave the start
            // color empty.
            if (exInfo != null && exInfo.IsConstant && exInfo.ResultType == ExpressionResultType.String)
            {
                var es = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                if (es != null && !exInfo.IsEmptyExpression())
                {
                    // Evaluate returns an object; Convert.ToString turns null into an empty
                    // string, which the next check skips.
                    var str = Convert.ToString(es.Evaluate(exInfo));
                    if (!string.IsNullOrEmpty(str))
                    {
                        try
                        {
                            // FromHtml accepts both "#rrggbb" text and known color names; text it
                            // cannot parse leaves the start color empty rather than failing the
                            // edit.
                            startColor = ColorTranslator.FromHtml(str);
                        }
                        catch
                        {
                            startColor = Color.Empty;
                        }
                        // The parsed color goes through CheckKnownColors, the same step applied to
                        // the chosen color below, so both ends of the edit pass through it.
                        startColor = startColor.CheckKnownColors();
                    }
                }
            }
            else if (!isString)
                startColor = value is Color ? (Color)value : Color.Empty;

            // isVisualizer enables the data visualizer choice in the drop-down, only for
            // properties marked with ColorVisualizerAttribute and only when the edited item is a
            // text item.
            var isVisualizer = false;
            if (context.PropertyDescriptor.Attributes[typeof(ColorVisualizerAttribute)] is ColorVisualizerAttribute)
            {
                isVisualizer = IsTextItem(context);
            }

            // The theme may be null; it is passed through so the drop-down can list theme colors.
            var theme = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme;

            // themeColor is filled by the drop-down when the user picks a theme color, and is
            // converted in the Theme branch below.
            string themeColor = null;
            // DropDown returns once the list closes; startColor and themeColor come back through
            // ref, and the returned Choice says which branch applies.
            var result = ColorDropDown.DropDown(_winFormsEditorService, theme, ref startColor, _supportsTransparent,
                ref themeColor, provider, isString, isVisualizer);

            // With no change the value goes back in its original shape: the expression rewrapped
            // in a new BorderColorDesigner for border properties, the expression itself for other
            // string properties, or the untouched Color otherwise.
            if (result == Choice.NoChange)
                return isString ? borderDesigner ? new BorderColorDesigner(exInfo) : (object)exInfo : value;

            if (result == Choice.Color)
            {
                string str = null;
                // Color-typed properties get the Color directly; only string-backed ones go on to
                // build an HTML string.
                startColor = startColor.CheckKnownColors();
                if (!isString)
                    return startColor;

                // ToHtml yields a name for named colors and "#RRGGBB" otherwise; for example
                // Color.FromArgb(255, 128, 0) gives "#FF8000", which the lower-casing step turns
                // into "#ff8000".
                str = ColorTranslator.ToHtml(startColor);
                // ToHtml writes this one system color with the "Grey" spelling; it is rewritten to
                // the "LightGray" spelling of the color name.
                if (str == "LightGrey")
                    str = "LightGray";

                // Transparent is stored as an empty string expression, so the property ends up
                // with no color text.
                if (startColor == Color.Transparent)
                    str = "";

                // Named colors keep their casing; hex strings are lower-cased with the invariant
                // culture so the result does not depend on the user's locale.
                if (!startColor.IsKnownColor)
                    str = str.ToLower(CultureInfo.InvariantCulture);

                return borderDesigner ? new BorderColorDesigner(ExpressionInfo.FromString(str)) : (object)ExpressionInfo.FromString(str);
            }

            if (result == Choice.Expression)
            {
                // The dialog starts from the current value as text from the property's own
                // converter, or from an empty string when there is no value; Cancel keeps the
                // value, otherwise the text is parsed back with the same converter.
                var dialog = new ExpressionForm(context, provider);
                dialog.Expression = value == null ? string.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value);

                var uiService = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService;
                if (uiService.ShowDialog(dialog) == DialogResult.Cancel)
                    return value;
                return context.PropertyDescriptor.Converter.ConvertFromString(context, dialog.Expression);

            }

            if (result == Choice.DataVisualizer)
            {
                // The data visualizer dialog gets the designer host and is asked for a color
                // result; its text round-trips through the property converter the same way as the
                // expression dialog.
                var dialog = new DataVisualizerForm(
                    DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost,
                    DataVisualizerReturnType.Color);

                dialog.Expression = value == null ? string.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value);

                var uiService = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService;
                if (uiService.ShowDialog(dialog) == DialogResult.Cancel)
                    return value;
                return context.PropertyDescriptor.Converter.ConvertFromString(context, dialog.Expression);
            }

            // The theme color text is turned into the property's own type by its converter.
            if (result == Choice.Theme)
                return context.PropertyDescriptor.Converter.ConvertFromString(context, themeColor);

            // Any other choice leaves the property as it was by reading its current value back.
            return context.PropertyDescriptor.GetValue(context.Instance);
        }

        /// <summary>
        /// Returns whether the value is drawn using a value editor.
        /// </summary>
        /// <param name="context">Implementation of the ContextInterface containing context information about the ToolBox.</param>
        /// <returns>true if the interface is supported; false if not</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Only ExpressionInfo and Color properties get a swatch beside the value; a
            // BorderColorDesigner or any other type shows none.
            Type pType = context.PropertyDescriptor.PropertyType;
            if (pType == typeof(ExpressionInfo) || pType == typeof(Color))
                return true;
            return false;
        }

        /// <summary>
        /// Visualizes or edits values.
        /// </summary>
        /// <param name="e">Object that containing information about the object that should be visualized</param>
        public override void PaintValue(PaintValueEventArgs e)
        {
            Color startColor;

            // An expression is evaluated and parsed as an HTML color; an empty expression, a
            // missing evaluator or an empty result paints nothing, leaving the preview box blank.
            if (e.Value is ExpressionInfo)
            {
                var exInfo = e.Value as ExpressionInfo;
                var es = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), e.Context) as IExpressionEvaluatorService;
                if (es != null && !exInfo.IsEmptyExpression())
                {
                    var str = (string)es.Evaluate(exInfo);
                    if (!string.IsNullOrEmpty(str))
                    {
                        try
                        {
                            // Unparseable text falls back to Color.Empty, whose alpha is zero, so
                            // the fill draws nothing visible.
                            startColor = ColorTranslator.FromHtml(str);
                        }
                        catch (Exception)
                        {
                            startColor = Color.Empty;
                        }

                        // The brush is disposed in finally so a failing draw does not leak the
                        // GDI+ brush.
                        Brush br = new SolidBrush(startColor);
                        try
                        {
                            e.Graphics.FillRectangle(br, e.Bounds);
                        }
                        finally
                        {
                            br?.Dispose();
                        }
                    }
                }
            }
            else if (e.Value is Color)
            {
                // Color values are painted directly, with no evaluation step.
                startColor = (Color)e.Value;
                Brush br = new SolidBrush(startColor);
                try
                {
                    e.Graphics.FillRectangle(br, e.Bounds);
                }
                finally
                {
                    br?.Dispose();
                }
            }
        }

        // Get report item from context or selection and check that it is a text item
        private static bool IsTextItem(ITypeDescriptorContext a)
        {
            // Looks at the context instance first, then the designer's primary selection; in both
            // places an IReportItemChild is replaced by its Parent report item.
            ReportItem reportItem = null;
            // if context instance type is reportitem
            if (a.Instance != null)
            {
                reportItem = a.Instance as ReportItem;
                if (reportItem == null)
                {
                    var temp = a.Instance as IReportItemChild;
                    if (temp != null)
                    {
                        reportItem = temp.Parent;
                    }
                }
            }

            // if context instance type isn't reportitem but designerhost service exists
            if (reportItem == null)
            {
                // Falls back to the designer's selection when the context instance yields no
                // report item.
                var host = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), a) as IDesignerHost;
                if (host != null)
                {
                    var s = host.GetService(typeof(ISelectionService)) as ISelectionService;
                    if (s == null)
                    {
                        // Without a selection service there is nothing more to inspect, so the
                        // answer is false.
                        return false;
                    }
                    reportItem = s.PrimarySelection as ReportItem;

                    // if context instance type isn't reportitem but selected object is a report item child
                    if (reportItem == null)
                    {
                        var temp = s.PrimarySelection as IReportItemChild;
                        if (temp != null)
                        {
                            reportItem = temp.Parent;
                        }
                    }
                }
            }

            // Check is text item
            return reportItem != null && (reportItem as TextItem) != null;
        }

    }

    /// <summary>
    /// Control that gives the user a palette of custom colors to choose from
    /// </summary>
    internal partial class CustomColorsPalette : Control
    {
        /// <summary>
        /// The grid holds 64 swatches, 8 by 8. Slots 1 to 48 hold fixed colors and slots 49 to 64
        /// are custom. mSelectedColor is 1-based.
        /// </summary>
        public CustomColorsPalette(IWindowsFormsEditorService srv)
        {
            // Selection starts at slot 1; the zero-size selection rectangle means no dotted frame
            // is drawn until ChangeSelectionRectangle runs.
            mSelectedColor = 1;
            mSelectionRect = new Rectangle(0, 0, 0, 0);
            mpc = new Color[64];

            _winFormsEditorService = srv;
            
            BackColor = SystemColors.Control;
            // Double buffering with user painting lets OnPaint redraw the whole grid without
            // flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);

            InitCustomColors();
        }

        /// <summary>
        /// Same setup without an editor service, leaving the field null.
        /// </summary>
        public CustomColorsPalette()
        {
            mSelectedColor = 1;
            mSelectionRect = new Rectangle(0, 0, 0, 0);
            mpc = new Color[64];
            _winFormsEditorService = null;
            
            BackColor = SystemColors.Control;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);

            InitCustomColors();
        }

        private void InitCustomColors()
        {
            // 48 RGB triples in row order fill the fixed slots, eight per grid row.
            int[,] aStandardColors =
            {
                {255, 255, 255},
                {255, 192, 192},
                {255, 224, 192},
                {255, 255, 192},
                {192, 255, 192},
                {192, 255, 255},
                {192, 192, 255},
                {255, 192, 255},
                {224, 224, 224},
                {255, 128, 128},
                {255, 192, 128},
                {255, 255, 128},
                {128, 255, 128},
                {128, 255, 255},
                {128, 128, 255},
                {255, 128, 255},
                {192, 192, 192},
                {255, 0, 0},
                {255, 128, 0},
                {255, 255, 0},
                {0, 255, 0},
                {0, 255, 255},
                {0, 0, 255},
                {255, 0, 255},
                {128, 128, 128},
                {192, 0, 0},
                {192, 64, 0},
                {192, 192, 0},
                {0, 192, 0},
                {0, 192, 192},
                {0, 0, 192},
                {192, 0, 192},
                {64, 64, 64},
                {128, 0, 0},
                {128, 64, 0},
                {128, 128, 0},
                {0, 128, 0},
                {0, 128, 128},
                {0, 0, 128},
                {128, 0, 128},
                {0, 0, 0},
                {64, 0, 0},
                {128, 64, 64},
                {64, 64, 0},
                {0, 64, 0},
                {0, 64, 64},
                {0, 0, 64},
                {64, 0, 64}
            };

            // GetUpperBound(0) of the table is 47, so array indices 0 to 47 get the fixed colors
            // and the rest start empty.
            for (int i = 0; i <= aStandardColors.GetUpperBound(0); i++)
                mpc[i] = Color.FromArgb(aStandardColors[i, 0], aStandardColors[i, 1], aStandardColors[i, 2]);

            //Fill Custom Colors with Empty
            for (int i = aStandardColors.GetUpperBound(0) + 1; i <= mpc.GetUpperBound(0); i++)
                mpc[i] = Color.Empty;
        }

        /// <summary>
        /// Maps a column and row to a 20 by 20 swatch on a 24-pixel pitch, offset by 3 and 2
        /// pixels; for example column 2, row 1 gives x 51, y 26.
        /// </summary>
        private Rectangle GetColorRectangle(int left, int top)
        {
            return new Rectangle(left * 24 + 3, top * 24 + 2, 20, 20);
        }

        /// <summary>
        /// Returns the bottom-left, bottom-right and top-right corners, used to draw a light edge
        /// along the bottom and right of a swatch.
        /// </summary>
        private Point[] GetLowerPointsFromRect(Rectangle r)
        {
            Point[] p = new Point[3] { new Point(r.Left, r.Bottom), new Point(r.Right, r.Bottom), new Point(r.Right, r.Top) };
            return p;
        }

        /// <summary>
        /// Converts a 1-based slot to its rectangle; for example slot 10 becomes index 9, column 1,
        /// row 1, rectangle (27, 26, 20, 20), inflated by one pixel to (26, 25, 22, 22).
        /// </summary>
        private Rectangle GetRectangleFromIndex(int ind)
        {
            ind -= 1;
            var left = ind % 8;
            var top = ind / 8;

            var rect = GetColorRectangle(left, top);

            rect.Inflate(1, 1);

            return rect;
        }

        /// <summary>
        /// Scans the custom slots (array indices 48 to 63) for the first Color.Empty and returns
        /// its 1-based number, 49 to 64; when all are filled it returns FIRST_CUSTOM_COLOR, so that
        /// slot gets overwritten.
        /// </summary>
        private int GetFirstFreeCustomColor()
        {
            for (int i = 48; i <= mpc.GetUpperBound(0); i++)
                if (mpc[i] == Color.Empty)
                    return i + 1;

            return FIRST_CUSTOM_COLOR;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawStandardPalette(e.Graphics);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Down moves one row while the target stays at 64 or less; for example slot 57 stays
            // put because 65 is out of range.
            if (e.KeyCode == Keys.Down)
            {
                if (mSelectedColor + 8 < 65)
                {
                    mSelectedColor += 8;
                    ChangeSelectionRectangle();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The hit test grows each swatch by 2 pixels per side, so clicks in the 4-pixel gaps
            // still land on a swatch; i is the row and j the column.
            for (int i = 0; i < 8; ++i)
            {
                for (int j = 0; j < 8; ++j)
                {
                    var rect = GetColorRectangle(j, i);
                    rect.Inflate(2, 2);
                    if (rect.Contains(e.X, e.Y))
                    {
                        mSelectedColor = i * 8 + j + 1;
                        // A right click on a custom slot opens the color dialog for that slot; any
                        // other click just moves the selection.
                        if (mSelectedColor > 48 && e.Button == MouseButtons.Right)
                        {
                            OnOpenColorDialog(mpc[mSelectedColor - 1]);
                        }
                        else
                            ChangeSelectionRectangle();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the slot under the pointer in mHoverColor, where 0 means none, and invalidates
        /// the old and new areas; leaving the grid clears it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            for (int i = 0; i < 8; ++i)
            {
                for (int j = 0; j < 8; ++j)
                {
                    var rect = GetColorRectangle(j, i);
                    rect.Inflate(2, 2);
                    if (rect.Contains(e.X, e.Y))
                    {
                        var hoverColor = i * 8 + j + 1;
                        if (hoverColor != mHoverColor)
                        {
                            if (mHoverColor != 0)
                            {
                                InvalidateHoverRect(mHoverColor);
                            }
                            mHoverColor = hoverColor;
                            InvalidateHoverRect(mHoverColor);
                        }
                        return;
                    }
                }
            }
            if (mHoverColor != 0)
            {
                InvalidateHoverRect(mHoverColor);
            }
            mHoverColor = 0;
        }

        private void InvalidateHoverRect(int hoverColor)
        {
            // Repaints the hovered slot's area grown by 5 pixels, so the dotted selection frame
            // around it is redrawn too.
            var rect = GetRectangleFromIndex(mHoverColor);
            rect.Inflate(5, 5);
            Invalidate(rect);
        }

        /// <summary>
        /// Redraws the whole grid each time: empty slots are drawn white, each swatch gets a dark
        /// outer frame, a grey inner frame and light bottom and right edges, and the dotted frame
        /// marks the selection once mSelectionRect has width.
        /// </summary>
        private void DrawStandardPalette(Graphics g)
        {
            Brush br;
            var drawingPen = new Pen(Color.Black, 1);
            var hoverPen = new Pen(ControlPaint.Dark(BackColor));
            var selectPen = new Pen(ControlPaint.DarkDark(BackColor));
            var lightPen = new Pen(ControlPaint.LightLight(BackColor));
            int nPaletteIndex = 0;

            g.Clear(BackColor);

            for (int row = 0; row < 8; row++)
            {
                for (int col = 0; col < 8; col++)
                {
                    Rectangle r = GetColorRectangle(col, row);

                    // nPaletteIndex walks the array in the same row-major order as the loops, so
                    // index row*8+col is slot row*8+col+1.
                    br = new SolidBrush(mpc[nPaletteIndex] == Color.Empty ? Color.White : mpc[nPaletteIndex]);
                    nPaletteIndex++;

                    g.FillRectangle(br, r);
                    g.DrawRectangle(selectPen, r);
                    g.DrawLines(lightPen, GetLowerPointsFromRect(r));
                    //Grey Inner Frame
                    r.Inflate(-1, -1);
                    g.DrawRectangle(hoverPen, r);
                    g.DrawLines(lightPen, GetLowerPointsFromRect(r));
                    br.Dispose();
                }
            }

            if (mSelectionRect.Width > 0)
            {
                drawingPen.DashStyle = DashStyle.Dot;
                g.DrawRectangle(drawingPen, mSelectionRect);
                drawingPen.Dispose();
            }

            hoverPen.Dispose();
            selectPen.Dispose();
            lightPen.Dispose();
        }

        private void ChangeSelectionRectangle()
        {
            // Called after mSelectedColor changes; it invalidates the old and new frame areas,
            // each grown by 5 pixels, then either raises the event or, for a filled slot, stores
            // the color through OnColorChanged.
            Rectangle r;
            r = mSelectionRect;
            int colorIndex = mSelectedColor - 1;

            // An index outside 1 to 64 leaves the selection and the color untouched.
            if (colorIndex < mpc.GetLowerBound(0) || colorIndex > mpc.GetUpperBound(0))
                return;

            r.Inflate(5, 5);
            // Skipped on the first selection, when there is no old frame to erase.
            if (mSelectionRect.Width != 0) Invalidate(r);
            mSelectionRect = GetRectangleFromIndex(mSelectedColor);
            r = mSelectionRect;
            r.Inflate(5, 5);
            Invalidate(r);

            // An empty custom slot keeps its selection and reads as White through SelectedColor.
            if (mpc[colorIndex] == Color.Empty)
            {
                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, EventArgs.Empty);
            }
            else
                OnColorChanged(mpc[colorIndex]);
        }

        protected virtual void OnColorChanged(Color selectedColor)
        {
            // The setter searches the palette again; for a color already in the grid it selects
            // the first slot with the same RGB before the event is raised.
            SelectedColor = selectedColor;
            if (SelectedColorChanged != null)
                SelectedColorChanged(this, EventArgs.Empty);
             
        }

        protected virtual void OnOpenColorDialog(Color selectedColor)
        {
            // The dialog opens on the slot's color with custom mixing expanded; its Color then
            // goes to OnColorChanged, whose setter either selects an existing swatch with that RGB
            // or stores it in the current slot.
            var dialog = new ColorDialog();
            dialog.Color = selectedColor;
            dialog.FullOpen = true;
            dialog.ShowDialog();
            OnColorChanged(dialog.Color);
        }

        public Color SelectedColor
        {
            get
            {
                // mSelectedColor - 1 turns the 1-based slot into an array index.
                var color = mpc[mSelectedColor - 1];
                return (color == Color.Empty ? Color.White : color).CheckKnownColors();
            }
            set
            {
                var selectedColor = value;
                // Matching compares only R, G and B, ignoring alpha, so the first slot with equal
                // components wins; empty custom slots compare as zero in all three.
                for (int i = 0; i <= mpc.GetUpperBound(0); i++)
                {
                    if (mpc[i].R == selectedColor.R && mpc[i].G == selectedColor.G &&
                        mpc[i].B == selectedColor.B)
                    {
                        mSelectedColor = i + 1;
                        return;
                    }
                }

                // A new color goes into the current slot if it is already custom, otherwise into
                // the first free custom slot; for example picking a new color while slot 5 is
                // selected writes it to slot 49 when that is empty.
                if (mSelectedColor < FIRST_CUSTOM_COLOR)
                {
                    mSelectedColor = GetFirstFreeCustomColor();
                }

                mpc[mSelectedColor - 1] = selectedColor;

                // The slot is now filled, so ChangeSelectionRectangle calls OnColorChanged, which
                // sets SelectedColor again; that second pass finds the slot just written and
                // stops.
                ChangeSelectionRectangle();
            }
        }

        public bool ProcessKey(Keys key)
        {
            // Returns true for all four arrow keys, even when the move is blocked at an edge, so
            // the caller treats them as handled; other keys return false.
            switch (key)
            {
                case Keys.Down:
                    if (mSelectedColor + 8 >= 65)
                        return true;

                    mSelectedColor += 8;
                    ChangeSelectionRectangle();
                    return true;
                case Keys.Up:
                    // Up stops when the target would be 0 or below, for example from slot 5.
                    if (mSelectedColor - 8 <= 0)
                        return true;

                    mSelectedColor -= 8;
                    ChangeSelectionRectangle();
                    return true;
                case Keys.Left:
                    // Left and Right wrap across rows and stop only at slots 1 and 64; for example
                    // Right from slot 8 goes to slot 9.
                    if (mSelectedColor == 1)
                        return true;
                    mSelectedColor--;
                    ChangeSelectionRectangle();
                    return true;
                case Keys.Right:
                    if (mSelectedColor == 64)
                        return true;
                    mSelectedColor++;
                    ChangeSelectionRectangle();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Raised after selection changes made through ChangeSelectionRectangle or OnColorChanged;
        /// handlers read SelectedColor for the value.
        /// </summary>
        internal event EventHandler SelectedColorChanged;
    }
}
