/*
 * Builds one section of a chart gallery: a painted title bar stacked above a wrapping grid of
 * owner-drawn buttons, one per chart type or per chart type and subtype pair. A builder object
 * chooses which header and which grid the section gets. The grid creates its buttons on its first
 * layout and finds them again in its Controls on every later resize, so the buttons are reused.
 * Selection travels upward: a clicked button, or one that gets Enter, writes its chart type (and
 * for pair buttons also its subtype) through the grid and the section into the
 * BaseChartGalleryPanel, which holds the ChartType and ChartSubtype these classes read and write.
 * UpdateSelectedItem travels the other way and sets each button's Selected flag from a type and
 * subtype passed down from the section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Design.Paginated;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ChartGalleryInfo;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel.BaseChartGalleryPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Hosts one header above one subtype grid and stacks them on each layout. Its own height
    /// follows the grid, and the grid's height depends on the width it is given. Both children come
    /// from the builder passed to the constructor, so the builder alone decides the header caption
    /// and the kind of buttons.
    /// </summary>
    internal sealed class ChartTypePanel : Panel, IPanelEx
    {
        /// <summary>
        /// Gallery panel that stores the selected chart type and subtype; the ChartType and
        /// ChartSubtype properties below only forward to it.
        /// </summary>
        private readonly BaseChartGalleryPanel _parent;
        private BaseChartGalleryItemsHeader _header;
        private BaseChartGallerySubtypePanel _subtypePanel;
        /// <summary>
        /// The chart types this section shows. The same array instance is handed to the builder, so
        /// the header and the grid share it.
        /// </summary>
        private readonly PageReportModel.ChartType[] _assignedChartTypes;

        public ChartTypePanel(
            BaseChartGalleryPanel parent,
            PageReportModel.ChartType[] chartTypes,
            PageReportModel.ChartSubtype[] selectedSubtypes,
            BaseSubtypePanelBuilder builder)
        {
            _parent = parent;
            _assignedChartTypes = chartTypes;
            // _assignedChartTypes has to be set before this call, because the builder receives the
            // array from the field and not from the parameter.
            InitializeComponent(builder, selectedSubtypes);
        }

        /// <summary>
        /// Both children are built while this panel still has its default width, so their first
        /// sizes come from that width; OnLayout later gives them the full client width. TabStop is
        /// turned off on the two containers, and the grid sets TabStop on each button during
        /// layout. ResumeLayout(false) skips an immediate layout pass. The height set from
        /// ChartTypePanelHeight is only a starting value, because OnLayout replaces it with the
        /// grid's bottom.
        /// </summary>
        private void InitializeComponent(BaseSubtypePanelBuilder builder, PageReportModel.ChartSubtype[] selectedSubtypes)
        {
            _header = builder.BuildHeader(this, _assignedChartTypes);
            _subtypePanel = builder.BuildSubtypePanel(this, _assignedChartTypes, selectedSubtypes);
            SuspendLayout();
            _header.TabStop = false;
            _subtypePanel.TabStop = false;
            Controls.Add(_header);
            Controls.Add(_subtypePanel);
            ResumeLayout(false);
            Size = new Size(ClientSize.Width, ChartTypePanelHeight);
            BackColor = ControlRendering.Colors.Window;
        }

        /// <summary>
        /// Has no storage of its own: reads and writes go straight to the gallery panel, so any
        /// code holding that panel sees a change at once.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal PageReportModel.ChartSubtype ChartSubtype
        {
            get { return _parent.ChartSubtype; }
            set { _parent.ChartSubtype = value; }
        }

        /// <summary>
        /// Forwards to the gallery panel like ChartSubtype. Buttons reach this through their grid
        /// when they are selected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal PageReportModel.ChartType ChartType 
        {
            get { return _parent.ChartType; }
            set { _parent.ChartType = value; }
        }

        /// <summary>
        /// Only the grid holds selectable buttons, so the call goes straight there; the header has
        /// no selection state.
        /// </summary>
        internal void UpdateSelectedItem(PageReportModel.ChartType selectedChartType, PageReportModel.ChartSubtype selectedChartSubType)
        {
            _subtypePanel.UpdateSelectedItem(selectedChartType, selectedChartSubType);
        }

        /// <summary>
        /// Puts the header at the top and the grid directly below it, both at full client width.
        /// Calling SetBounds on the grid runs its SetBoundsCore, which recomputes the grid's height
        /// for the new width and ignores the height passed here. Reading the grid's Bottom
        /// afterwards therefore picks up the new height. Example: a header 24 px tall and a grid
        /// recomputed to 180 px make this panel 204 px tall.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _header.SetBounds(0, 0, ClientSize.Width, _header.Height);
            _subtypePanel.SetBounds(0, _header.Bottom, ClientSize.Width, _subtypePanel.Height);
            this.Height = _subtypePanel.Bottom;
        }

        /// <summary>
        /// Decides which header and grid a section gets. The ChartTypePanel constructor calls
        /// BuildHeader first and BuildSubtypePanel second, passing the section itself as the parent
        /// to both.
        /// </summary>
        internal abstract class BaseSubtypePanelBuilder
        {
            internal abstract BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes);

            internal abstract BaseChartGallerySubtypePanel BuildSubtypePanel(
                ChartTypePanel parent,
                PageReportModel.ChartType[] assignedChartTypes,
                PageReportModel.ChartSubtype[] selectedSubtypes);
        }

        /// <summary>
        /// Produces a fixed "type" title and a grid with one button per chart type.
        /// selectedSubtypes is passed through, but the simple grid builds its buttons from the
        /// chart types only.
        /// </summary>
        internal sealed class SimpleTypePanelBuilder : BaseSubtypePanelBuilder
        {
            internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes)
            {
                return new SimpleChartGalleryItemsHeader(parent, SimpleChartGalleryItemsHeader.ItemsEnum.Type);
            }

            internal override BaseChartGallerySubtypePanel BuildSubtypePanel(
                ChartTypePanel parent,
                PageReportModel.ChartType[] assignedChartTypes,
                PageReportModel.ChartSubtype[] selectedSubtypes)
            {
                return new SimpleChartGallerySubtypePanel(parent, assignedChartTypes, selectedSubtypes);
            }
        }

        /// <summary>
        /// Titles the section with the caption of its first chart type and fills it with one button
        /// per chart type and subtype pair.
        /// </summary>
        internal class AdvancedSubtypePanelBuilder : BaseSubtypePanelBuilder
        {
            internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes)
            {
                return new AdvancedChartGalleryItemsHeader(parent, assignedChartTypes);
            }

            internal override BaseChartGallerySubtypePanel BuildSubtypePanel(
                ChartTypePanel parent,
                PageReportModel.ChartType[] assignedChartTypes,
                PageReportModel.ChartSubtype[] selectedSubtypes)
            {
                return new AdvancedChartGallerySubtypePanel(parent, assignedChartTypes, selectedSubtypes);
            }
        }

        /// <summary>
        /// Keeps the advanced grid of type and subtype buttons but swaps in the fixed "subtype"
        /// title, because only BuildHeader is overridden.
        /// </summary>
        internal sealed class SimpleSubypePanelBuilder : AdvancedSubtypePanelBuilder
        {
            internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes)
            {
                return new SimpleChartGalleryItemsHeader(parent, SimpleChartGalleryItemsHeader.ItemsEnum.Subtype);
            }
        }

        /// <summary>
        /// Draws a gradient title bar with a border and a one-line caption; subclasses supply only
        /// the caption text.
        /// </summary>
        internal abstract class BaseChartGalleryItemsHeader : Panel, IPanelEx
        {
            /// <summary>
            /// Bar height, left padding and title font, read once from the shared rendering
            /// settings when the header is built.
            /// </summary>
            private readonly ChartAreaTitleBarInfo _chartAreaTitleInfo;
            private readonly ChartTypePanel _parent;

            protected BaseChartGalleryItemsHeader(ChartTypePanel parent)
            {
                _parent = parent;
                _chartAreaTitleInfo = ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartAreaTitleBarInfo;
                BackColor = ControlRendering.Colors.Window;
                // Uses the section's width at construction time; ChartTypePanel.OnLayout later
                // resizes the header to the section's full client width.
                Size = new Size(_parent.ClientSize.Width, _chartAreaTitleInfo.ChartAreaTitleBarHeight);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // Width and height are one less than the bar because DrawRectangle strokes the
                // right and bottom edges on the pixel just past the width and height. The smaller
                // rectangle keeps the border inside the header. The width comes from the section,
                // not from this header.
                Rectangle rectTitleBar = new Rectangle(0, 0, _parent.ClientSize.Width - 1, _chartAreaTitleInfo.ChartAreaTitleBarHeight - 1);
                // An angle of 90 degrees makes the gradient run from top to bottom, from the start
                // colour to the end colour.
                using (LinearGradientBrush titleBarBrush = new LinearGradientBrush(rectTitleBar, ControlRendering.Colors.InactiveCaptionStart, ControlRendering.Colors.InactiveCaptionEnd, 90f))
                {
                    e.Graphics.FillRectangle(titleBarBrush, rectTitleBar);
                }

                using (Pen borderPen = new Pen(ControlRendering.Colors.InactiveBorder))
                {
                    e.Graphics.DrawRectangle(borderPen, rectTitleBar);
                }

                // The caption area starts after the left padding and spans the full bar height, so
                // the vertically centred text sits in the middle of the bar.
                var rectTitle = new Rectangle(_chartAreaTitleInfo.ChartAreaPaddingLeft, 0, _parent.ClientSize.Width - _chartAreaTitleInfo.ChartAreaPaddingLeft, _chartAreaTitleInfo.ChartAreaTitleBarHeight);
                using (StringFormat titleBarFormat = new StringFormat())
                {
                    titleBarFormat.LineAlignment = StringAlignment.Center;
                    // Right-to-left is read from the owning section, not from this control.
                    if (_parent.RightToLeft == RightToLeft.Yes)
                    {
                        titleBarFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    }

                    // NoWrap together with ellipsis trimming keeps a long caption on one line and
                    // cuts it at the end. HotkeyPrefix.Show underlines a letter marked with an
                    // ampersand instead of printing the ampersand.
                    titleBarFormat.FormatFlags |= StringFormatFlags.NoWrap;
                    titleBarFormat.Trimming = StringTrimming.EllipsisCharacter;
                    titleBarFormat.HotkeyPrefix = HotkeyPrefix.Show;
                    ControlRendering.DrawString(e.Graphics, GetItemCaption(), _chartAreaTitleInfo.TitleFont, ControlRendering.Brushes.ActiveCaptionText, rectTitle, titleBarFormat);
                }
            }

            protected abstract string GetItemCaption();
        }

        internal sealed class AdvancedChartGalleryItemsHeader : BaseChartGalleryItemsHeader
        {
            private PageReportModel.ChartType[] _assignedChartTypes;

            internal AdvancedChartGalleryItemsHeader(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes)
                : base(parent)
            {
                _assignedChartTypes = assignedChartTypes;
            }

            protected override string GetItemCaption()
            {
                // Only the first assigned chart type names the header, so the array must hold at
                // least one element by the time the header paints. Any further types do not change
                // the caption.
                return AdvancedChartGalleryButtonCaptionHelper.GetItemCaption(_assignedChartTypes[0]);
            }
        }

        internal sealed class SimpleChartGalleryItemsHeader : BaseChartGalleryItemsHeader
        {
            private readonly ItemsEnum _type;

            internal enum ItemsEnum { Type, Subtype }

            internal SimpleChartGalleryItemsHeader(ChartTypePanel parent, ItemsEnum type)
                : base(parent)
            {
                _type = type;
            }

            /// <summary>
            /// Type and Subtype each pick one of two fixed resource titles. Any other enum value
            /// gives an empty caption, and the bar then paints with no text.
            /// </summary>
            protected override string GetItemCaption()
            {
                switch (_type)
                {
                    case ItemsEnum.Type:
                        return Resources.SmartPanels.ChartHome.ChartPanelTypeTitle;

                    case ItemsEnum.Subtype:
                        return Resources.SmartPanels.ChartHome.ChartPanelSubtypeTitle;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Lays its buttons out left to right, starting a new row when a button would pass the
        /// right edge. It recomputes the positions and its own height whenever its bounds are set.
        /// Subclasses decide which buttons exist by overriding GetChartGalleryButtons.
        /// </summary>
        internal abstract class BaseChartGallerySubtypePanel : Panel, IPanelEx
        {
            private readonly ChartTypePanel _parent;
            
            /// <summary>
            /// Read by the subclasses' GetChartGalleryButtons. Both arrays must be assigned before
            /// any layout runs, because layout calls that method.
            /// </summary>
            protected readonly PageReportModel.ChartType[] _assignedChartTypes;
            protected readonly PageReportModel.ChartSubtype[] _selectedSubtypes;
            private readonly ChartTypeSectionInfo _chartTypeSectionInfo;
            /// <summary>
            /// Must return the buttons in display order and reuse buttons already in Controls. It
            /// runs on every layout, so creating new buttons each time would stack duplicates into
            /// Controls.
            /// </summary>
            protected abstract List<BaseChartGalleryButton> GetChartGalleryButtons();

            /// <summary>
            /// Runs the subclasses' GetChartGalleryButtons before their constructor bodies run.
            /// Both subclass constructors are empty, so nothing a subclass sets is missing at that
            /// point.
            /// </summary>
            protected BaseChartGallerySubtypePanel(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes, PageReportModel.ChartSubtype[] selectedSubtypes)
            {
                _parent = parent;
                _assignedChartTypes = assignedChartTypes;
                _selectedSubtypes = selectedSubtypes;
                // The layout reads the padding and button sizes from this object, so it must be
                // assigned before Size is set on the next line.
                _chartTypeSectionInfo = ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
                // Setting Size can already go through SetBoundsCore, which builds and places the
                // buttons. That is why the three fields above have to be assigned before this
                // line.
                Size = new Size(_parent.ClientSize.Width, _chartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight);
                this.BackColor = ControlRendering.Colors.Window;
                // Runs a layout pass explicitly, so Height reflects the buttons even when the Size
                // assignment left the bounds unchanged and SetBoundsCore did not run.
                InitializeChartSubtypes();
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public PageReportModel.ChartSubtype ChartSubtype
            {
                get { return _parent.ChartSubtype; }
                set { _parent.ChartSubtype = value; }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public PageReportModel.ChartType ChartType 
            {
                get { return _parent.ChartType; }
                set { _parent.ChartType = value; }
            }

            /// <summary>
            /// Every control in the grid is cast to BaseChartGalleryButton, so the grid must hold
            /// nothing else. Selected is written only when it changes, because setting it to true
            /// pushes the button's type back into the gallery panel and every write repaints. A
            /// simple button's ChartSubtype reads the gallery's current subtype, so a simple button
            /// matches when its type equals the passed type and the passed subtype equals the
            /// gallery's current one.
            /// </summary>
            public void UpdateSelectedItem(PageReportModel.ChartType selectedChartType, PageReportModel.ChartSubtype selectedChartSubType)
            {
                foreach (BaseChartGalleryButton button in Controls)
                {
                    var selected = button.ChartType == selectedChartType && button.ChartSubtype == selectedChartSubType;
                    if (selected != button.Selected)
                    {
                        button.Selected = selected;
                    }
                }
            }

            private void InitializeChartSubtypes()
            {
                Height = CreateChartSubtypeButtons(ClientSize.Width);
            }

            /// <summary>
            /// Places every button for the given width and returns the grid height. counter counts
            /// the rows and starts at 1 for the first row. margin is the height of one row
            /// including the top and bottom padding. Buttons sit side by side with no horizontal
            /// gap; only the left padding is added at the start of each row.
            /// </summary>
            private int CreateChartSubtypeButtons(int width)
            {
                // With no buttons the loop never runs, margin stays 0, and the method returns 0
                // whatever counter holds.
                int margin = 0;
                int counter = 1;
                int j = 0;

                int positionX = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft;
                int positionY = _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
                SuspendLayout();

                foreach (BaseChartGalleryButton button in GetChartGalleryButtons())
                {
                    // Starts a new row when the button's right edge would pass the given width.
                    // Example: width 200, left padding 4 and buttons 60 wide place buttons at x 4,
                    // 64 and 124; the fourth starts a new row because 184 + 60 > 200.
                    if (positionX + button.Width > width)
                    {
                        positionX = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft;
                        positionY += button.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
                        counter++;
                    }

                    button.Location = new Point(positionX, positionY);
                    button.TabStop = true;
                    // Tab order follows the placement order: left to right, then row by row.
                    button.TabIndex = j;
                    positionX += button.Width;
                    j++;
                    // Recomputed on every pass from the current button, so the last button's
                    // height sets the row height for the whole grid. The result is right only
                    // while all buttons share one height.
                    margin = button.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingBottom + _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
                }

                ResumeLayout(false);
                // Continuing the example, seven buttons make three rows. With buttons 50 tall and
                // padding of 5 above and below, margin is 60 and the grid is 3 * 60 = 180 px tall.
                return counter * margin;
            }

            /// <summary>
            /// Every bounds change, including a change of width alone, lays the buttons out again
            /// for the new width, and the requested height is replaced by the computed one. Adding
            /// Height to specified makes the base class apply that height even when the caller set
            /// only the location or the width.
            /// </summary>
            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                height = CreateChartSubtypeButtons(width);
                base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.Height);
            }

            /// <summary>
            /// Owner-drawn button that shows an optional image above a caption. Subclasses supply
            /// the chart type and subtype it stands for and what selecting it writes to the
            /// gallery.
            /// </summary>
            internal abstract class BaseChartGalleryButton : Control
            {
                /// <summary>
                /// The grid that owns the button; SetSelectedChartType writes the selection through
                /// the grid's ChartType and ChartSubtype properties.
                /// </summary>
                protected readonly BaseChartGallerySubtypePanel _parent;
                
                /// <summary>
                /// Owned by the button and disposed with it, so the image passed in must not be
                /// shared with another control.
                /// </summary>
                private readonly Image _image;
                protected readonly ChartTypeSectionInfo _chartTypeSectionInfo;
                /// <summary>
                /// Set through Selected. When set to true it also writes this button's choice to
                /// the gallery.
                /// </summary>
                private bool _selected;
                /// <summary>
                /// Drives only the hover highlight in OnPaint; the enter and hover handlers set it
                /// and the leave handler clears it.
                /// </summary>
                private bool _isMouseOver;
                /// <summary>
                /// Called only when Selected is set to true; writes this button's choice through
                /// the grid into the gallery panel.
                /// </summary>
                protected abstract void SetSelectedChartType();
                /// <summary>
                /// Compared by UpdateSelectedItem and by the grids when they look for an existing
                /// button to reuse.
                /// </summary>
                internal abstract PageReportModel.ChartType ChartType { get; }
                internal abstract PageReportModel.ChartSubtype ChartSubtype { get; }

                protected abstract string GetCaption();

                internal BaseChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image)
                {
                    _parent = parent;
                    _image = image;
                    _chartTypeSectionInfo = ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
                    InitializeComponent();
                }

                /// <summary>
                /// The image is released only on explicit disposal, before the base class releases
                /// the control.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                    if (disposing)
                    {
                        if (!ReferenceEquals(_image, null))
                        {
                            _image.Dispose();
                        }
                    }

                    base.Dispose(disposing);
                }

                /// <summary>
                /// The width comes from the caption and the height from the shared initial button
                /// height; SimpleChartGalleryButton replaces the height after this runs.
                /// </summary>
                private void InitializeComponent()
                {
                    Size = new Size(GetMinWidth(), _chartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight);
                }

                /// <summary>
                /// CreateGraphics creates the window handle if it does not exist yet, so measuring
                /// here makes the button's handle during construction. The Graphics object is
                /// disposed when the method returns.
                /// </summary>
                private int GetMinWidth()
                {
                    using Graphics g = CreateGraphics();
                    var caption = GetCaption();
                    // A caption containing a space keeps the fixed initial width. The paint format
                    // does not set NoWrap, so such text can wrap inside the button.
                    if (caption.IndexOfAny(new char[] { ' ' }) > -1)
                    {
                        return _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth;
                    }

                    // Measures the caption with the button font. The wider of the measured width
                    // and the initial width is used. Example: an initial width of 70 and a
                    // measured 82.4 px give 82; a measured 50 px gives 70.
                    var size = g.MeasureString(caption, _chartTypeSectionInfo.ChartTypeFont);
                    // Comparing against InitialWidth - 1 sends a measured width equal to
                    // InitialWidth into the first branch, which returns the same number as the
                    // second.
                    return Convert.ToInt32(size.Width) > _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth - 1
                               ? Convert.ToInt32(size.Width)
                               : _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth;
                }

                /// <summary>
                /// Setting true pushes the button's type, and for pair buttons its subtype, into
                /// the gallery panel. Setting false only repaints and leaves the gallery's values
                /// unchanged.
                /// </summary>
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
                internal bool Selected
                {
                    get
                    {
                        return _selected;
                    }

                    set
                    {
                        _selected = value;
                        if (_selected)
                        {
                            SetSelectedChartType();
                        }

                        Invalidate();
                    }
                }

                /// <summary>
                /// Clicking marks only this button as selected; within this grid, other buttons are
                /// cleared only by UpdateSelectedItem. Focus gives the button the focus cue that
                /// OnPaint draws.
                /// </summary>
                protected override void OnClick(EventArgs e)
                {
                    base.OnClick(e);
                    Selected = true;
                    Focus();
                    Invalidate();
                }

                /// <summary>
                /// Hover and enter set the same flag and leave clears it; each handler repaints so
                /// the hover highlight appears or disappears.
                /// </summary>
                protected override void OnMouseHover(EventArgs e)
                {
                    base.OnMouseHover(e);
                    _isMouseOver = true;
                    Invalidate();
                }

                protected override void OnMouseEnter(EventArgs e)
                {
                    base.OnMouseEnter(e);
                    _isMouseOver = true;
                    Invalidate();
                }

                protected override void OnMouseLeave(EventArgs e)
                {
                    base.OnMouseLeave(e);
                    _isMouseOver = false;
                    Invalidate();
                }

                /// <summary>
                /// Repaints so the focus rectangle drawn in OnPaint appears.
                /// </summary>
                protected override void OnGotFocus(EventArgs e)
                {
                    base.OnGotFocus(e);
                    Invalidate();
                }

                /// <summary>
                /// Repaints so the focus rectangle is removed.
                /// </summary>
                protected override void OnLostFocus(EventArgs e)
                {
                    base.OnLostFocus(e);
                    Invalidate();
                }

                /// <summary>
                /// Enter runs the same path as a click, so the keyboard can select and focus a
                /// button. Returning true marks the key as handled, so no further key processing
                /// sees it.
                /// </summary>
                protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
                {
                    if (keyData == Keys.Enter)
                    {
                        OnClick(EventArgs.Empty);
                        return true;
                    }

                    return base.ProcessCmdKey(ref msg, keyData);
                }

                /// <summary>
                /// Paints in this order: selection fill, focus rectangle, hover fill and border,
                /// image, caption. The hover fill therefore covers both the selection fill and the
                /// focus rectangle.
                /// </summary>
                protected override void OnPaint(PaintEventArgs e)
                {
                    base.OnPaint(e);
                    // One pixel smaller than the control on the right and bottom, so fills and
                    // outlines based on it stay inside the control.
                    var rectButton = new Rectangle(0, 0, Width - 1, Height - 1);
                    if (Selected)
                    {
                        using Brush selectedBrush = new SolidBrush(ControlRendering.Colors.Selected);
                        e.Graphics.FillRectangle(selectedBrush, rectButton);
                    }

                    if (Focused && ShowFocusCues)
                    {
                        Rectangle rectangle = new Rectangle(1, 1, Width - 1, Height - 1);
                        ControlPaint.DrawFocusRectangle(e.Graphics, rectangle);
                    }

                    if (_isMouseOver)
                    {
                        // Hovering over a selected button uses SelectedHighlight instead of the
                        // plain selection colour, so a selected button under the mouse looks
                        // different from an unselected one under the mouse.
                        Color colorHighlight = ControlRendering.Colors.Selected;
                        if (Selected)
                        {
                            colorHighlight = ControlRendering.Colors.SelectedHighlight;
                        }

                        using (Brush selectedBrushOver = new SolidBrush(colorHighlight))
                        {
                            e.Graphics.FillRectangle(selectedBrushOver, rectButton);
                        }

                        using (Pen selectedPenOver = new Pen(ControlRendering.Colors.ActiveCaptionStart, 1))
                        {
                            // The hover border sits one more pixel in from the right and bottom
                            // than rectButton.
                            var rectangle = new Rectangle(0, 0, rectButton.Width - 1, rectButton.Height - 1);
                            e.Graphics.DrawRectangle(selectedPenOver, rectangle);
                        }
                    }

                    if (!ReferenceEquals(_image, null))
                    {
                        // Centres the image horizontally at the top. Integer division drops the
                        // half pixel when the difference is odd. Example: a width of 80 and an
                        // image 48 wide put the image at x 16.
                        e.Graphics.DrawImage(_image, (Width / 2) - (_image.Width / 2), 0);
                    }

                    // The caption starts below the image plus TextSpacing, or at TextSpacing alone
                    // when there is no image. Example: an image 48 tall, spacing 4 and a button 80
                    // tall leave a text area from y 52 that is 28 px high.
                    int heigthUntilText = (ReferenceEquals(_image, null) ? 0 : _image.Height) + _chartTypeSectionInfo.ChartTypeButtonInfo.TextSpacing;
                    Rectangle textRectButton = new Rectangle(0, heigthUntilText, Width, Height - heigthUntilText);

                    // Unlike the header, this format has no NoWrap flag, so captions can wrap onto
                    // more lines and are cut with an ellipsis when they still overflow.
                    using (StringFormat textFormat = new StringFormat())
                    {
                        textFormat.LineAlignment = StringAlignment.Center;
                        textFormat.Alignment = StringAlignment.Center;
                        if (_parent.RightToLeft == RightToLeft.Yes)
                        {
                            textFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        }

                        textFormat.Trimming = StringTrimming.EllipsisCharacter;
                        textFormat.HotkeyPrefix = HotkeyPrefix.Show;
                        ControlRendering.DrawString(e.Graphics, GetCaption(), _chartTypeSectionInfo.ChartTypeFont, ControlRendering.Brushes.WindowText, textRectButton, textFormat);
                    }
                }
            }

            /// <summary>
            /// Stands for one fixed chart type and subtype pair. Selecting it sets both on the
            /// gallery panel, the type first.
            /// </summary>
            internal sealed class AdvancedChartGalleryButton : BaseChartGalleryButton
            {
                private readonly PageReportModel.ChartSubtype _chartSubtype;
                private readonly PageReportModel.ChartType _chartType;

                internal AdvancedChartGalleryButton(BaseChartGallerySubtypePanel parent, Image subTypeImage, PageReportModel.ChartSubtype chartSubtype, PageReportModel.ChartType chartType)
                    : base(parent, subTypeImage)
                {
                    _chartType = chartType;
                    _chartSubtype = chartSubtype;
                }

                protected override string GetCaption()
                {
                    // Both values are assigned in the constructor body, which runs after the base
                    // constructor has already asked for the caption to size the button.
                    return AdvancedChartGalleryButtonCaptionHelper.GetCaption(_chartType, _chartSubtype);
                }

                internal override PageReportModel.ChartType ChartType
                {
                    get { return _chartType; }
                }

                internal override PageReportModel.ChartSubtype ChartSubtype
                {
                    get { return _chartSubtype; }
                }

                protected override void SetSelectedChartType()
                {
                    _parent.ChartType = _chartType;
                    _parent.ChartSubtype = _chartSubtype;
                }
            }

            /// <summary>
            /// Stands for a chart type only. Its subtype is whatever the gallery holds, and
            /// selecting it changes the type without touching the subtype.
            /// </summary>
            internal sealed class SimpleChartGalleryButton : BaseChartGalleryButton
            {
                private readonly PageReportModel.ChartType _chartType;

                internal SimpleChartGalleryButton(BaseChartGallerySubtypePanel parent, Image subTypeImage, PageReportModel.ChartType chartType)
                    : base(parent, subTypeImage)
                {
                    _chartType = chartType;
                    // Replaces the height the base constructor set. The grid height assumes all
                    // buttons share one height, which holds because each grid creates only one
                    // kind of button.
                    Height = _chartTypeSectionInfo.ChartTypeButtonInfo.InitialSimpleButtonHeight;
                }

                /// <summary>
                /// Five chart types have captions. Any other type gets an empty caption, which
                /// GetMinWidth turns into the initial width.
                /// </summary>
                protected override string GetCaption()
                {
                    switch (_chartType)
                    {
                        case PageReportModel.ChartType.Bar:
                            return Resources.ChartTypesIcons.BarChartType;
                        case PageReportModel.ChartType.Column:
                            return Resources.ChartTypesIcons.ColumnChartType;
                        case PageReportModel.ChartType.DotPlot:
                            return Resources.ChartTypesIcons.DotPlotChartType;
                        case PageReportModel.ChartType.Scatter:
                            return Resources.ChartTypesIcons.ScatterChartType;
                        case PageReportModel.ChartType.Line:
                            return Resources.ChartTypesIcons.LineChartType;
                        default:
                            return string.Empty;
                    }
                }

                internal override PageReportModel.ChartType ChartType
                {
                    get { return _chartType; }
                }

                /// <summary>
                /// Reads the gallery's current subtype, so this value changes whenever another
                /// button or other code changes it.
                /// </summary>
                internal override PageReportModel.ChartSubtype ChartSubtype
                {
                    get { return _parent.ChartSubtype; }
                }

                protected override void SetSelectedChartType()
                {
#pragma warning disable SA1100 // Do not prefix calls with base 
                    // base._parent refers to the grid field inherited from BaseChartGalleryButton.
                    // Only the type is written here.
                    base._parent.ChartType = _chartType;
#pragma warning restore SA1100 // Do not prefix calls with base 
                }
            }
        }

        internal sealed class SimpleChartGallerySubtypePanel : BaseChartGallerySubtypePanel
        {
            internal SimpleChartGallerySubtypePanel(ChartTypePanel parent, PageReportModel.ChartType[] assignedChartTypes, PageReportModel.ChartSubtype[] selectedSubtypes)
                : base(parent, assignedChartTypes, selectedSubtypes)
            {
            }

            /// <summary>
            /// One button per assigned chart type, in array order. A button already among Controls
            /// with the same type is reused, so repeated layouts keep the same instances. A type
            /// listed twice yields the same button twice in the result; it takes two layout slots
            /// and ends at the later position.
            /// </summary>
            protected override List<BaseChartGalleryButton> GetChartGalleryButtons()
            {
                var result = new List<BaseChartGalleryButton>();
                foreach (var chartType in _assignedChartTypes)
                {
                    SimpleChartGalleryButton button = Controls.OfType<SimpleChartGalleryButton>().FirstOrDefault(btn => btn.ChartType == chartType);
                    if (button is null)
                    {
                        // Five chart types have a selector image. Any other type gets null, and
                        // its button draws its caption at the top.
                        Image image = chartType switch
                        {
                            PageReportModel.ChartType.Bar => Resources.SmartPanels.ChartAppearance.BarChartSelector,
                            PageReportModel.ChartType.Column => Resources.SmartPanels.ChartAppearance.ColumnChartSelector,
                            PageReportModel.ChartType.Scatter => Resources.SmartPanels.ChartAppearance.ScatterChartSelector,
                            PageReportModel.ChartType.Line => Resources.SmartPanels.ChartAppearance.LineChartSelector,
                            PageReportModel.ChartType.DotPlot => Resources.SmartPanels.ChartAppearance.DotPlotChartSelector,
                            _ => null,
                        };

                        button = new SimpleChartGalleryButton(this, image, chartType);
                        Controls.Add(button);
                    }

                    result.Add(button);
                }

                return result;
            }
        }

        internal sealed class AdvancedChartGallerySubtypePanel : BaseChartGallerySubtypePanel
        {
            internal AdvancedChartGallerySubtypePanel(
                ChartTypePanel parent,
                PageReportModel.ChartType[] assignedChartTypes,
                PageReportModel.ChartSubtype[] selectedSubtypes)
                : base(parent, assignedChartTypes, selectedSubtypes)
            {
            }

            /// <summary>
            /// For each assigned type, builds one button per subtype. The subtypes are the caller's
            /// selectedSubtypes, applied to every type alike, or the type's default list from
            /// GetChartSubtypes when selectedSubtypes is null. Example: the types Pie and Line with
            /// null subtypes give Pie Plain, Pie Exploded, Line Plain, Line Smooth, in that order.
            /// </summary>
            protected override List<BaseChartGalleryButton> GetChartGalleryButtons()
            {
                var result = new List<BaseChartGalleryButton>();
                foreach (PageReportModel.ChartType chartType in _assignedChartTypes)
                {
                    foreach (PageReportModel.ChartSubtype subType in _selectedSubtypes ?? GetChartSubtypes(chartType))
                    {
                        var foundButton = false;
                        AdvancedChartGalleryButton button = null;
                        // Scans Controls for an existing button with the same type and subtype and
                        // reuses it, so a new layout does not add duplicates. When nothing
                        // matches, button may still hold the last control scanned, but it is
                        // replaced below.
                        foreach (Control ctrl in Controls)
                        {
                            button = ctrl as AdvancedChartGalleryButton;
                            if (!ReferenceEquals(button, null)
                             && button.ChartType == chartType
                             && button.ChartSubtype == subType)
                            {
                                foundButton = true;
                                break;
                            }
                        }

                        if (!foundButton)
                        {
                            // A pair without an icon gets a null image, and its button draws only
                            // the caption.
                            var image = Get3DChartSubtypeImage(chartType, subType);
                            button = new AdvancedChartGalleryButton(this, image, subType, chartType);
                            Controls.Add(button);
                        }

                        result.Add(button);
                    }
                }

                return result;
            }

            /// <summary>
            /// Maps a type and subtype pair to its icon. Any pair not listed, such as Line with
            /// Stacked or Stock with Plain, falls through to null.
            /// </summary>
            public Image Get3DChartSubtypeImage(PageReportModel.ChartType chartType, PageReportModel.ChartSubtype chartSubtype)
            {
                switch (chartType)
                {
                    case PageReportModel.ChartType.Area:
                        switch (chartSubtype)
                        {
                            case PageReportModel.ChartSubtype.Stacked:
                                return Resources.ChartTypesIcons.AreaStacked;
                            case PageReportModel.ChartSubtype.PercentStacked:
                                return Resources.ChartTypesIcons.AreaPercentStacked;
                            case PageReportModel.ChartSubtype.Plain:
                                return Resources.ChartTypesIcons.AreaPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Bar:
                        switch (chartSubtype)
                        {
                            case PageReportModel.ChartSubtype.Stacked:
                                return Resources.ChartTypesIcons.BarStacked;
                            case PageReportModel.ChartSubtype.PercentStacked:
                                return Resources.ChartTypesIcons.BarPercentStacked;
                            case PageReportModel.ChartSubtype.Plain:
                                return Resources.ChartTypesIcons.BarPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Bubble:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.BubblePlain;
                        }

                        break;

                    case PageReportModel.ChartType.Column:
                        switch (chartSubtype)
                        {
                            case PageReportModel.ChartSubtype.Stacked:
                                return Resources.ChartTypesIcons.ColumnStacked;
                            case PageReportModel.ChartSubtype.PercentStacked:
                                return Resources.ChartTypesIcons.ColumnPercentStacked;
                            case PageReportModel.ChartSubtype.Plain:
                                return Resources.ChartTypesIcons.ColumnPlain;
                        }

                        break;

                    case PageReportModel.ChartType.DotPlot:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.DotPlotPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Doughnut:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.DoughnutPlain;
                        }
                        else if (chartSubtype == PageReportModel.ChartSubtype.Exploded)
                        {
                            return Resources.ChartTypesIcons.DoughnutExploded;
                        }

                        break;

                    case PageReportModel.ChartType.Funnel:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.FunnelPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Gantt:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.GanttPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Kagi:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.KagiPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Line:
                        switch (chartSubtype)
                        {
                            case PageReportModel.ChartSubtype.Plain:
                                return Resources.ChartTypesIcons.LinePlain;
                            case PageReportModel.ChartSubtype.Smooth:
                                return Resources.ChartTypesIcons.LineSmooth;
                        }

                        break;

                    case PageReportModel.ChartType.Pie:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.PiePlain;
                        }
                        else if (chartSubtype == PageReportModel.ChartSubtype.Exploded)
                        {
                            return Resources.ChartTypesIcons.PieExploded;
                        }

                        break;

                    case PageReportModel.ChartType.PointAndFigure:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.PointAndFigurePlain;
                        }

                        break;

                    case PageReportModel.ChartType.Pyramid:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.PyramidPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Renko:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.RenkoPlain;
                        }

                        break;

                    case PageReportModel.ChartType.Scatter:
                        switch (chartSubtype)
                        {
                            case PageReportModel.ChartSubtype.Plain:
                                return Resources.ChartTypesIcons.ScatterPlain;
                            case PageReportModel.ChartSubtype.PlainLine:
                                return Resources.ChartTypesIcons.ScatterLine;
                            case PageReportModel.ChartSubtype.SmoothLine:
                                return Resources.ChartTypesIcons.ScatterSmoothLine;
                        }

                        break;

                    case PageReportModel.ChartType.Stock:
                        switch (chartSubtype)
                        {
                            case PageReportModel.ChartSubtype.Candlestick:
                                return Resources.ChartTypesIcons.StockCandlestick;
                            case PageReportModel.ChartSubtype.HighLowClose:
                                return Resources.ChartTypesIcons.StockHighLowClose;
                            case PageReportModel.ChartSubtype.OpenHighLowClose:
                                return Resources.ChartTypesIcons.StockOpenHighLowClose;
                        }

                        break;

                    case PageReportModel.ChartType.ThreeLineBreak:
                        if (chartSubtype == PageReportModel.ChartSubtype.Plain)
                        {
                            return Resources.ChartTypesIcons.ThreeLineBreakPlain;
                        }

                        break;
                }

                return null;
            }

            /// <summary>
            /// Default subtype list for each chart type, in button order. Every pair returned for a
            /// listed type has an icon in Get3DChartSubtypeImage.
            /// </summary>
            private static PageReportModel.ChartSubtype[] GetChartSubtypes(PageReportModel.ChartType chartType)
            {
                switch (chartType)
                {
                    case PageReportModel.ChartType.Area:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.Stacked, PageReportModel.ChartSubtype.PercentStacked };
                    case PageReportModel.ChartType.Bar:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.Stacked, PageReportModel.ChartSubtype.PercentStacked };
                    case PageReportModel.ChartType.Bubble:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Column:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.Stacked, PageReportModel.ChartSubtype.PercentStacked };
                    case PageReportModel.ChartType.Doughnut:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.Exploded };
                    case PageReportModel.ChartType.Funnel:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Gantt:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Kagi:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Line:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.Smooth };
                    case PageReportModel.ChartType.Pie:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.Exploded };
                    case PageReportModel.ChartType.PointAndFigure:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Pyramid:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Renko:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.Scatter:
                        return new[] { PageReportModel.ChartSubtype.Plain, PageReportModel.ChartSubtype.PlainLine, PageReportModel.ChartSubtype.SmoothLine };
                    case PageReportModel.ChartType.Stock:
                        // Stock is the only listed type without Plain. Its order puts HighLowClose
                        // first, which differs from the order of the icon switch.
                        return new[] { PageReportModel.ChartSubtype.HighLowClose, PageReportModel.ChartSubtype.OpenHighLowClose, PageReportModel.ChartSubtype.Candlestick };
                    case PageReportModel.ChartType.ThreeLineBreak:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    case PageReportModel.ChartType.DotPlot:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                    // Any chart type not listed above gets Plain alone, and Get3DChartSubtypeImage
                    // returns null for such a pair, so its button has no image.
                    default:
                        return new[] { PageReportModel.ChartSubtype.Plain };
                }
            }
        }
    }
}
