/*
 * Builds two wizard panels in WinForms: a base page-settings editor that draws a scaled paper
 * preview with dashed margin lines, and a report-colors panel tied to a theme preview view model.
 * PageSettingsEditorBase owns a picture box and a PaperPreviewRenderer whose delegates read width,
 * height and margins from the view model only when a paint happens, so each repaint shows the
 * current values. Subclasses must call SubscribeOnModelChanges to hook Paint, and call
 * UpdatePreview to force a repaint. Draw turns points into pixels, gets a shrink divisor from
 * AspectRatioHelper, centres the paper, then scales margins by the same divisor through
 * MarginDrawing. ReportColorsPanel builds its layout first, then loads the combo boxes and sets up
 * one-way and two-way bindings.
 */
using DesignMetrics = GrapeCity.ActiveReports.Design.Win.Internal.LayoutConstants;
#pragma warning disable 1591 // "Missing XML comment for publicly visible type or member"

using System.Windows.Forms;
using System.Drawing;

using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using CheckBox = System.Windows.Forms.CheckBox;
    #region Wizard 
    #region PageSettings

    /// <summary>
    /// Base for page-settings editors: subclasses supply the controls and the bindings, and this
    /// class supplies the paper preview group and the paint wiring around it.
    /// </summary>
    internal abstract class PageSettingsEditorBase : PanelBase
    {
        private PictureBox pictureBox;
        private PaperPreviewRenderer previewRenderer;
        private PageSettingsModel2 pageSettingsViewModel;

        protected abstract void BindToModel();

        protected abstract void InitializeComponent();

        protected abstract void SetTabIndexes();

        public PageSettingsEditorBase(PageSettingsModel2 viewModel, ControlFactory winFormsFactory) : base(winFormsFactory)
        {
            pageSettingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            // The picture box must exist before CreatePreviewRenderer runs, because the renderer
            // receives the box itself at construction, while the view model is read later through
            // closures.
            pictureBox = ControlFactory.PictureBox();
            previewRenderer = CreatePreviewRenderer();
        }

        protected PageSettingsModel2 ViewModel => pageSettingsViewModel;

        /// <summary>
        /// Nothing is painted until a subclass calls this; calling it twice would attach
        /// PreviewOnPaint twice and draw each frame twice.
        /// </summary>
        protected virtual void SubscribeOnModelChanges()
        {
            pictureBox.Paint += PreviewOnPaint;
        }

        private PaperPreviewRenderer CreatePreviewRenderer()
        {
            return new PaperPreviewRenderer(
                () =>
                {
                    // An invalid width falls back to the points value of Length.Empty, so the
                    // renderer never reads an invalid Length.
                    if (!pageSettingsViewModel.Width.IsValid)
                        return Length.Empty.ToPoints();

                    return pageSettingsViewModel.Width.ToPoints();
                },
                () =>
                {
                    if (!pageSettingsViewModel.Height.IsValid)
                        return Length.Empty.ToPoints();

                    return pageSettingsViewModel.Height.ToPoints();
                },
                () =>
                {
                    // Margins are passed through unchanged; MarginDrawing.GetPixelsMargins later
                    // multiplies each side by dpi.
                    return pageSettingsViewModel.MarginValue;
                },
                pictureBox);
        }

        protected void PreviewOnPaint(object sender, PaintEventArgs e)
        {
            if (pictureBox == null)
                return;

            // Drawing goes straight onto the paint Graphics instead of into an Image, so the
            // preview is rebuilt on every paint.
            previewRenderer.Draw(e.Graphics);
        }

        protected void UpdatePreview()
        {
            // Refresh invalidates the box and repaints it at once, which raises Paint and so runs
            // PreviewOnPaint with the latest model values.
            pictureBox.Refresh();
        }

        protected string CreateLengthRepresents(Length length)
        {
            return length.ToString();
        }

        /// <summary>
        /// Keeps the control's left, top and right margins and replaces only the bottom with
        /// ControlFactory.DefaultMarginValue.
        /// </summary>
        protected Padding CreateInternalMargin(Control control)
        {
            return new Padding(control.Margin.Left, control.Margin.Top, control.Margin.Right, ControlFactory.DefaultMarginValue);
        }

        protected GroupBox CreatePreviewLayout()
        {
            var group = CreatePreviewGroup();

            // The bottom margin is reset after creation, because CreatePreviewGroup only sets the
            // docking.
            group.Margin = CreateInternalMargin(group);

            return group;
        }

        private GroupBox CreatePreviewGroup()
        {
            var group = ControlFactory.Group(
                DataBindingWizardResources.PreviewGroupTitlePageSettings,
                pictureBox);

            group.Dock = DockStyle.Fill;

            return group;
        }
    }

    /// <summary>
    /// Draws a centred paper rectangle with dashed margin lines into a picture box, reading sizes
    /// through delegates so each Draw uses the values current at that moment.
    /// </summary>
    internal class PaperPreviewRenderer
    {
        private PictureBox pictureBox;
        private Func<float> getPaperWidth;
        private Func<float> getPaperHeight;
        private Func<GrapeCity.Viewer.Common.Margin> getMargins;
        private Color backgroundColor = Color.LightGray;
        /// <summary>
        /// Pixels taken off both client dimensions before fitting, so a page that has to be shrunk
        /// keeps about 40 pixels of background on each side.
        /// </summary>
        private int internalPadding = 80;

        public PaperPreviewRenderer(Func<float> paperWidth, Func<float> paperHeight, Func<GrapeCity.Viewer.Common.Margin> margins, PictureBox picture)
        {
            getPaperWidth = paperWidth;
            getPaperHeight = paperHeight;
            getMargins = margins;
            pictureBox = picture;
        }

        private void ClearPreview(Graphics graphics)
        {
            if (pictureBox.Image != null)
                pictureBox.Image.Dispose();

            // Fills the whole surface with the background colour, which wipes both the paper and
            // the margins drawn earlier in the same paint.
            graphics.Clear(backgroundColor);
        }

        /// <summary>
        /// Returns false with size 0 when the float is outside the int range; otherwise
        /// Convert.ToInt32 rounds to the nearest integer, with halves going to the even value, so
        /// 612.5 becomes 612.
        /// </summary>
        private bool TryGetPaperSize(Func<float> func, out int paperSize)
        {
            var value = func.Invoke();
            if (value < int.MinValue)
            {
                paperSize = 0;
                return false;
            }

            if (value > int.MaxValue)
            {
                paperSize = 0;
                return false;
            }

            paperSize = Convert.ToInt32(value);
            return true;
        }

        public void Draw(Graphics graphics)
        {
            // Pixel units make the pixel sizes computed below match device coordinates; DpiX is
            // used for both axes.
            graphics.PageUnit = GraphicsUnit.Pixel;
            var dpi = graphics.DpiX;

            ClearPreview(graphics);
            pictureBox.BackColor = backgroundColor;

            // If a dimension can't be converted to int, the preview is left as a blank background.
            if (!TryGetPaperSize(getPaperHeight, out var paperHeightPt))
            {
                ClearPreview(graphics);
                return;
            }

            if (!TryGetPaperSize(getPaperWidth, out var paperWidthPt))
            {
                ClearPreview(graphics);
                return;
            }

            var paperSize = PaperDrawing.GetPixelsPaperSize(new Size(Convert.ToInt32(paperWidthPt), Convert.ToInt32(paperHeightPt)), dpi);
            // Example: Letter 612x792 pt at 96 dpi gives 816x1056 px; with a 400x400 client the
            // available space is 320x320, so the divisor is max(2.55, 3.3) = 3.3.
            var paperPreviewAspectRatio = AspectRatioHelper.CalculateAspectRation(new Size(pictureBox.ClientSize.Width - internalPadding, pictureBox.ClientSize.Height - internalPadding), paperSize);
            var paperUnscaledSize = PaperDrawing.CalculatePaperAreaSize(paperSize, paperPreviewAspectRatio);
            // Continuing the example, 816/3.3 and 1056/3.3 round to 247x320, so the rectangle
            // starts at X = 200 - 123 = 77 and Y = 200 - 160 = 40.
            var paperScaledRectangle = new Rectangle(pictureBox.ClientSize.Width / 2 - paperUnscaledSize.Width / 2, pictureBox.ClientSize.Height / 2 - paperUnscaledSize.Height / 2, paperUnscaledSize.Width, paperUnscaledSize.Height);
            // A zero paper dimension scales to a zero-sized rectangle; in that case only the
            // background stays visible.
            if (PaperDrawing.IsInvalidPaperSize(paperScaledRectangle))
                return;
            PaperDrawing.DrawPaper(graphics, paperScaledRectangle);

            var paddingMargin = MarginDrawing.GetPixelsMargins(getMargins.Invoke(), dpi);
            // If no side has a positive pixel margin, the paper is shown without margin lines.
            if (paddingMargin.Bottom <= 0 && paddingMargin.Top <= 0 && paddingMargin.Right <= 0 && paddingMargin.Left <= 0)
                return;

            // Margins that meet or cross at this scale clear the whole preview, including the
            // paper already drawn, instead of drawing lines that overlap.
            if (MarginDrawing.IsInvalidMargins(paddingMargin, paperScaledRectangle, paperPreviewAspectRatio))
            {
                ClearPreview(graphics);
                return;
            }

            MarginDrawing.DrawMargins(graphics, paperScaledRectangle, paddingMargin, paperPreviewAspectRatio);
        }
    }

    /// <summary>
    /// Returns a divisor that shrinks drawingSpace to fit inside availableSpace and never enlarges
    /// it: 1 when both ratios are below 1, otherwise the larger ratio, so the tighter dimension
    /// decides. Example: ratios 0.8 and 1.5 give 1.5.
    /// </summary>
    internal static class AspectRatioHelper
    {
        internal static double CalculateAspectRation(Size availableSpace, Size drawingSpace)
        {
            double aspectRatioWidth = Convert.ToDouble(drawingSpace.Width) / availableSpace.Width;
            double aspectRatioHeight = Convert.ToDouble(drawingSpace.Height) / availableSpace.Height;
            if (aspectRatioWidth < 1 && aspectRatioHeight < 1)
                return 1;

            if (aspectRatioWidth > aspectRatioHeight)
                return aspectRatioWidth;

            return aspectRatioHeight;
        }
    }

    /// <summary>
    /// Paper helpers: converts points to pixels, scales by the shared divisor, and fills the page
    /// white with a black border.
    /// </summary>
    internal static class PaperDrawing
    {
        private static Color paperColor = Color.White;
        private static Color paperBorderColor = Color.Black;

        internal static bool IsInvalidPaperSize(Rectangle rectangle)
        {
            // True when either side is zero or negative, which the renderer treats as nothing to
            // draw.
            return rectangle.Width <= 0 || rectangle.Height <= 0;
        }

        internal static Size GetPixelsPaperSize(Size paperSizePt, float dpi)
        {
            var width = PointsToPixels(paperSizePt.Width, dpi);
            var height = PointsToPixels(paperSizePt.Height, dpi);

            return new Size(width, height);
        }

        private static Pen CreateBorderPen()
        {
            return new Pen(paperBorderColor);
        }

        private static Brush CreatePaperBrush()
        {
            return new SolidBrush(paperColor);
        }

        internal static void DrawPaper(Graphics graphics, Rectangle scaledRectangle)
        {
            // Pens and brushes wrap GDI handles, so each one is created per call and disposed by
            // using.
            using (var paperPen = CreateBorderPen())
            {
                using (var paperBrush = CreatePaperBrush())
                {
                    // The fill comes before the outline so the border is drawn on top of the white
                    // area.
                    graphics.FillRectangle(paperBrush, scaledRectangle);
                    graphics.DrawRectangle(paperPen, scaledRectangle);
                }
            }
        }

        private static int PointsToPixels(float value, float dpi)
        {
            // Uses 72 points per inch and truncates toward zero: 612 pt at 96 dpi gives 612 / 72 *
            // 96 = 816 px.
            return (int)(value / 72 * dpi);
        }

        /// <summary>
        /// Divides both sides by the same divisor so the page proportions stay the same, with each
        /// side rounded by Convert.ToInt32.
        /// </summary>
        internal static Size CalculatePaperAreaSize(Size paperSize, double aspectRatio)
        {
            int areaHeight = Convert.ToInt32(paperSize.Height / aspectRatio);
            return new Size(Convert.ToInt32(paperSize.Width / aspectRatio), areaHeight);
        }
    }

    /// <summary>
    /// Margin helpers: convert margins to pixels, check that they fit the scaled page, and draw one
    /// dashed line per side.
    /// </summary>
    internal static class MarginDrawing
    {
        private static Color marginColor = Color.DarkGray;
        /// <summary>
        /// Used for both dash and gap length in the pen's DashPattern, which gives evenly spaced
        /// dashes.
        /// </summary>
        private static float marginDashLenght = 4f;

        /// <summary>
        /// Invalid when the scaled left plus right margin is at least the rectangle width, or the
        /// scaled top plus bottom is at least its height. Example: 96+96 px / 3.3 = 58.2 is less
        /// than 247, so the margins are valid.
        /// </summary>
        internal static bool IsInvalidMargins(GrapeCity.Viewer.Common.Margin paperMargins, Rectangle paperRectangle, double aspectRatio)
        {
            return (paperRectangle.Width <= GetScaledMargin((paperMargins.Left + paperMargins.Right), aspectRatio)) ||
                (paperRectangle.Height <= GetScaledMargin(paperMargins.Top + paperMargins.Bottom, aspectRatio));
        }

        /// <summary>
        /// Each line spans the full paper, vertical lines from top edge to bottom edge and
        /// horizontal ones from left edge to right edge, so they cross near the corners.
        /// </summary>
        internal static void DrawMargins(Graphics graphics, Rectangle paperScaledRectangle, GrapeCity.Viewer.Common.Margin paddingMargin, double paperPreviewAspectRatio)
        {
            var marginLeft = CalculateLeftMarginPoints(paperScaledRectangle, paddingMargin, paperPreviewAspectRatio);
            DrawMargin(graphics, marginLeft.Item1, marginLeft.Item2);

            var marginRight = CalculateRightMarginPoints(paperScaledRectangle, paddingMargin, paperPreviewAspectRatio);
            DrawMargin(graphics, marginRight.Item1, marginRight.Item2);

            var marginTop = CalculateTopMarginPoints(paperScaledRectangle, paddingMargin, paperPreviewAspectRatio);
            DrawMargin(graphics, marginTop.Item1, marginTop.Item2);

            var marginBottom = CalculateBottomMarginPoints(paperScaledRectangle, paddingMargin, paperPreviewAspectRatio);
            DrawMargin(graphics, marginBottom.Item1, marginBottom.Item2);
        }

        private static Pen CreateMarginPen()
        {
            var marginPen = new Pen(marginColor);
            marginPen.DashPattern = new[] { marginDashLenght, marginDashLenght };

            return marginPen;
        }

        internal static void DrawMargin(Graphics graphics, Point pointFrom, Point pointTo)
        {
            using (var marginPen = CreateMarginPen())
                graphics.DrawLine(marginPen, pointFrom, pointTo);
        }

        /// <summary>
        /// Each side is multiplied by dpi, so the incoming values are treated as inches; the sides
        /// are passed in Left, Right, Top, Bottom order.
        /// </summary>
        internal static GrapeCity.Viewer.Common.Margin GetPixelsMargins(GrapeCity.Viewer.Common.Margin marginInches, float dpi)
        {
            return new GrapeCity.Viewer.Common.Margin(
                InchesToPixels(marginInches.Left, dpi),
                InchesToPixels(marginInches.Right, dpi),
                InchesToPixels(marginInches.Top, dpi),
                InchesToPixels(marginInches.Bottom, dpi));
        }

        private static int InchesToPixels(float value, float dpi)
        {
            // Rounds to the nearest pixel; 0.5 in at 96 dpi gives 48.
            return Convert.ToInt32(value * dpi);
        }

        internal static double GetScaledMargin(float marginValue, double aspectRatio)
        {
            // The same divisor as the paper keeps margin lines in proportion to the shrunk page.
            return marginValue / aspectRatio;
        }

        /// <summary>
        /// Vertical line inset from the left edge: with X = 77, a 96 px margin and divisor 3.3, the
        /// line sits at x = 77 + 29.09, which rounds to 106.
        /// </summary>
        private static (Point, Point) CalculateLeftMarginPoints(Rectangle paperScaledRectangle, GrapeCity.Viewer.Common.Margin paddingMargin, double paperPreviewAspectRatio)
        {
            var fromX = Convert.ToInt32(paperScaledRectangle.X + GetScaledMargin(paddingMargin.Left, paperPreviewAspectRatio));
            var fromY = paperScaledRectangle.Y;

            var toX = Convert.ToInt32(paperScaledRectangle.X + GetScaledMargin(paddingMargin.Left, paperPreviewAspectRatio));
            var toY = Convert.ToInt32(paperScaledRectangle.Y + paperScaledRectangle.Height);

            var pointFrom = new Point(fromX, fromY);
            var pointTo = new Point(toX, toY);
            return (pointFrom, pointTo);
        }

        /// <summary>
        /// Measured inward from the right edge X + Width, so a larger right margin moves the line
        /// left.
        /// </summary>
        private static (Point, Point) CalculateRightMarginPoints(Rectangle paperScaledRectangle, GrapeCity.Viewer.Common.Margin paddingMargin, double paperPreviewAspectRatio)
        {
            var fromX = Convert.ToInt32(paperScaledRectangle.X + paperScaledRectangle.Width - GetScaledMargin(paddingMargin.Right, paperPreviewAspectRatio));
            var fromY = paperScaledRectangle.Y;

            var toX = Convert.ToInt32(paperScaledRectangle.X + paperScaledRectangle.Width - GetScaledMargin(paddingMargin.Right, paperPreviewAspectRatio));
            var toY = Convert.ToInt32(paperScaledRectangle.Y + paperScaledRectangle.Height);

            var pointFrom = new Point(fromX, fromY);
            var pointTo = new Point(toX, toY);

            return (pointFrom, pointTo);
        }

        /// <summary>
        /// Horizontal line inset from the top edge by the scaled top margin, running across the
        /// full paper width.
        /// </summary>
        private static (Point, Point) CalculateTopMarginPoints(Rectangle paperScaledRectangle, GrapeCity.Viewer.Common.Margin paddingMargin, double paperPreviewAspectRatio)
        {
            var fromX = paperScaledRectangle.X;
            var fromY = Convert.ToInt32(paperScaledRectangle.Y + GetScaledMargin(paddingMargin.Top, paperPreviewAspectRatio));

            var toX = Convert.ToInt32(paperScaledRectangle.X + paperScaledRectangle.Width);
            var toY = fromY;
            var pointFrom = new Point(fromX, fromY);

            var pointTo = new Point(toX, toY);
            return (pointFrom, pointTo);
        }

        /// <summary>
        /// Measured upward from the bottom edge Y + Height by the scaled bottom margin.
        /// </summary>
        private static (Point, Point) CalculateBottomMarginPoints(Rectangle paperScaledRectangle, GrapeCity.Viewer.Common.Margin paddingMargin, double paperPreviewAspectRatio)
        {
            var fromX = paperScaledRectangle.X;
            var fromY = Convert.ToInt32(paperScaledRectangle.Y + paperScaledRectangle.Height - GetScaledMargin(paddingMargin.Bottom, paperPreviewAspectRatio));

            var toX = Convert.ToInt32(paperScaledRectangle.X + paperScaledRectangle.Width);
            var toY = fromY;
            var pointFrom = new Point(fromX, fromY);

            var pointTo = new Point(toX, toY);
            return (pointFrom, pointTo);
        }
    }

    #endregion
    
    #region Reports colors

    /// <summary>
    /// Wizard page for choosing a report theme and style sheet, or none, with a live preview image
    /// that comes from the view model.
    /// </summary>
    internal class ReportColorsPanel : PanelBase
    {
        private ThemePreviewViewModel _viewModel;
        private ComboBox _themeSelector;
        private ComboBox _styleSelector;
        private PictureBox _preview;
        private CheckBox _ignoreAll;

        public ReportColorsPanel(ThemePreviewViewModel viewModel, ControlFactory winFormsFactory) : base(winFormsFactory)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            // The controls must exist before BindToModel fills and binds them.
            InitializeComponent();
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            var controls = CreateLayout();
            Controls.Add(ControlFactory.VStack(ControlFactory.Header(DataBindingWizardResources.ChooseReportColors), controls));
            ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            var themeSelectorLabel = ControlFactory.Label(DataBindingWizardResources.ReportColorsThemeTitle);
            themeSelectorLabel.Margin = new Padding(themeSelectorLabel.Margin.Left, themeSelectorLabel.Margin.Top, themeSelectorLabel.Margin.Right, ControlFactory.DefaultMarginValue);
            _themeSelector = ControlFactory.ComboBox(false, false);
            _themeSelector.Name = "DefaultFocus";
            // The combo boxes show each item's Name property instead of its ToString.
            _themeSelector.DisplayMember = "Name";
            _themeSelector.Margin = new Padding(_themeSelector.Margin.Left, ControlFactory.DefaultMarginValue, _themeSelector.Margin.Right, 6);
            var styleSelectorLabel = ControlFactory.Label(DataBindingWizardResources.ReportColorsStyleTitle);
            styleSelectorLabel.Margin = new Padding(styleSelectorLabel.Margin.Left, 6, styleSelectorLabel.Margin.Right, ControlFactory.DefaultMarginValue);
            _styleSelector = ControlFactory.ComboBox(false, false);
            _styleSelector.DisplayMember = "Name";
            _styleSelector.Margin = new Padding(_styleSelector.Margin.Left, ControlFactory.DefaultMarginValue, _styleSelector.Margin.Right, ControlFactory.DefaultMarginValue);
            _ignoreAll = Ui.CheckBox(DataBindingWizardResources.WithoutStyleAndTheme);
            _ignoreAll.Margin = new Padding(_ignoreAll.Margin.Left, 16, _ignoreAll.Margin.Right, ControlFactory.DefaultMarginValue);

            _preview = ControlFactory.PictureBox();
            _preview.BackColor = DesignMetrics.DefaultPreviewBackgroundColor;
            // CenterImage shows the preview at its own size in the middle of the box, without
            // scaling it.
            _preview.SizeMode = PictureBoxSizeMode.CenterImage;
            var previewGroup = ControlFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, _preview);
            previewGroup.Dock = DockStyle.Fill;
            previewGroup.Margin = new Padding(previewGroup.Margin.Left, previewGroup.Margin.Top, previewGroup.Margin.Right, ControlFactory.DefaultMarginValue);

            var optionsLayout = ControlFactory.VStack(themeSelectorLabel, _themeSelector, styleSelectorLabel, _styleSelector, _ignoreAll);
            optionsLayout.Margin = new Padding(optionsLayout.Margin.Left, optionsLayout.Margin.Top, ControlFactory.DefaultMargin.Bottom, optionsLayout.Margin.Bottom);
            optionsLayout.Dock = DockStyle.Fill;
            // Every row except the last gets a default RowStyle, which is AutoSize, so the option
            // controls take only the height they need.
            for (int i = 0; i < optionsLayout.RowStyles.Count - 1; i++)
                optionsLayout.RowStyles[i] = new RowStyle();

            // Two equal 50% columns: the options stack goes in column 0 and the preview group in
            // column 1, both in row 0.
            var groupsLayout = ControlFactory.DefaultTableLayout(2, () => ControlFactory.DefaultRowStyle,
                            ss =>
                            {
                                ss.Add(ControlFactory.ColumnPercent(50));
                                ss.Add(ControlFactory.ColumnPercent(50));
                            }, (optionsLayout, 0, 0), (previewGroup, 1, 0));
            groupsLayout.Controls.Add(optionsLayout, 0, 0);
            groupsLayout.Controls.Add(previewGroup, 1, 0);

            return groupsLayout;
        }

        private void BindToModel()
        {
            // Existing bindings are cleared first so a repeated call doesn't stack duplicate
            // handlers; the item lists are loaded before the bindings that select among them.
            ClearBindings();
            _themeSelector.Items.AddRange(_viewModel.Themes.ToArray());
            _styleSelector.Items.AddRange(_viewModel.Styles.ToArray());

            // The preview image binding is one-way, from the model to the control; the theme,
            // style and ignore-all bindings are two-way through their control adapters.
            AddBindings(_viewModel.Bind(vm => vm.PreviewImage, _preview, (v, o) => v.Image = o),
                _viewModel.TwoWayBind(_themeSelector, m => m.SelectedTheme, (m, v) => m.SelectedTheme = v, new ComboBoxValueAdapter<ThemeDescriptor>(_themeSelector)),
                _viewModel.TwoWayBind(_styleSelector, m => m.SelectedStyle, (m, v) => m.SelectedStyle = v, new ComboBoxValueAdapter<StyleSheetDescriptor>(_styleSelector)),
                _viewModel.TwoWayBind(_ignoreAll, vm => vm.IgnoreAll, (vm, v) =>
                {
                    vm.IgnoreAll = v;
                    // Checking ignore-all disables both selectors, and unchecking it enables them
                    // again; the value still reaches the model first.
                    if (v == true)
                    {
                        _themeSelector.Enabled = false;
                        _styleSelector.Enabled = false;
                    }
                    else
                    {
                        _themeSelector.Enabled = true;
                        _styleSelector.Enabled = true;
                    }
                }, new CheckBoxAdapter(_ignoreAll)));
            // Asks the view model to rebuild the preview once all bindings exist, so the bound
            // PreviewImage can reach the picture box.
            _viewModel.UpdatePreview();
        }
    }
    #endregion
    #endregion
}

#pragma warning restore 1591 // "Missing XML comment for publicly visible type or member"
