/*
 * Builds one section of a chart gallery: a title bar above a wrapped grid of clickable buttons,
 * with one button per chart type or per chart type and subtype pair. A builder object passed to
 * the constructor decides which header and button panel are created. The button panel creates its
 * buttons while it is still being constructed, and lays them out again whenever its bounds change.
 * Clicking a button, or pressing Enter on it, writes its chart type (and, for pair buttons, its
 * subtype) through the button panel and this panel up to the gallery panel that holds the current
 * selection. The gallery can push a selection back down through UpdateSelectedItem, which marks
 * the matching button and clears the others.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ChartGalleryInfo;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using ImageHelper2 = GrapeCity.ActiveReports.Design.Win.Internal.ImageExtensions;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Stacks a header over a button panel and sizes itself to their combined height. It keeps no
    /// selection state of its own and forwards ChartType and ChartSubtype to the owning gallery
    /// panel.
    /// </summary>
    internal sealed class ChartTypePanel : Panel, IPanelEx
    {
        /// <summary>
        /// The owner that actually stores the selected chart type and subtype; both properties
        /// below read and write it.
        /// </summary>
        private readonly BaseChartGalleryPanel _parent;
        private BaseChartGalleryItemsHeader _header;
        private BaseChartGallerySubtypePanel _subtypePanel;
        /// <summary>
        /// Chart types this section shows. They are passed unchanged to the builder, which hands
        /// them to both the header and the button panel.
        /// </summary>
        private readonly ChartType[] _assignedChartTypes;

        /// <summary>
        /// subTypeFactory picks the concrete header and button panel. assignedSubtypes may be null,
        /// in which case the advanced button panel falls back to each chart type's default subtype
        /// list.
        /// </summary>
        public ChartTypePanel(BaseChartGalleryPanel parent, ChartType[] assignedChartTypes, ChartSubtype[] assignedSubtypes, BaseSubtypePanelBuilder subTypeFactory)
        {
            _parent = parent;
            _assignedChartTypes = assignedChartTypes;
            // Runs after both fields are set because the builder receives this panel and reads the
            // stored chart types through it.
            InitializeComponent(subTypeFactory, assignedSubtypes);
        }

        /// <summary>
        /// Both children are created before this panel's size is set, so they are first sized from
        /// the panel's default client width. OnLayout later gives them the real width, which makes
        /// the button panel wrap its buttons again.
        /// </summary>
        private void InitializeComponent(BaseSubtypePanelBuilder subTypeFactory, ChartSubtype[] assignedSubtypes)
        {
            _header = subTypeFactory.BuildHeader(this, _assignedChartTypes);
            _subtypePanel = subTypeFactory.BuildSubtypePanel(this, _assignedChartTypes, assignedSubtypes);

            SuspendLayout();
            _header.TabStop = false;
            _subtypePanel.TabStop = false;

            Controls.Add(_header);
            Controls.Add(_subtypePanel);

            ResumeLayout(false);
            Size = new Size(ClientSize.Width, BaseChartGalleryPanel.ChartTypePanelHeight);
            BackColor = BaseChartGalleryPanel.ControlRendering.Colors.Window;
      }

        /// <summary>
        /// The selection lives in the gallery panel; these properties forward to it so the header
        /// and buttons share a single source.
        /// </summary>
        internal ChartSubtype ChartSubtype
        {
            get { return _parent.ChartSubtype; }
            set { _parent.ChartSubtype = value; }
        }

        internal ChartType ChartType
        {
            get { return _parent.ChartType; }
            set { _parent.ChartType = value; }
        }

        /// <summary>
        /// Forwarded so the gallery can highlight the button that matches a selection made
        /// elsewhere.
        /// </summary>
        internal void UpdateSelectedItem(ChartType chartType, ChartSubtype chartSubtype)
        {
            _subtypePanel.UpdateSelectedItem(chartType, chartSubtype);
        }

        /// <summary>
        /// The header fills the top at its fixed title-bar height, and the button panel goes
        /// directly below it at full width. The height passed for the button panel is ignored,
        /// because its SetBoundsCore recomputes the height from the new width. This panel then
        /// grows or shrinks to end exactly at the recomputed bottom of the button panel.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            _header.SetBounds(0, 0, ClientSize.Width, _header.Height);
            _subtypePanel.SetBounds(0, _header.Bottom, ClientSize.Width, _subtypePanel.Height);
            Height = _subtypePanel.Bottom;
        }

        /// <summary>
        /// Strategy that pairs a header with a button panel. The three builders below differ only
        /// in which two controls they create.
        /// </summary>
        internal abstract class BaseSubtypePanelBuilder
        {
            internal abstract BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes);
            internal abstract BaseChartGallerySubtypePanel BuildSubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] assignedSubtypes);
        }

        /// <summary>
        /// Type-level section: a fixed type caption and one image button per chart type, with no
        /// subtype buttons.
        /// </summary>
        internal sealed class SimpleTypePanelBuilder : BaseSubtypePanelBuilder
        {
            internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
            {
                return new SimpleChartGalleryItemsHeader(parent, SimpleChartGalleryItemsHeader.ItemsEnum.Type);
            }

            internal override BaseChartGallerySubtypePanel BuildSubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] assignedSubtypes)
            {
                return new SimpleChartGallerySubtypePanel(parent, assignedChartTypes, assignedSubtypes);
            }
        }

        /// <summary>
        /// Subtype-level section captioned with the name of the first assigned chart type, with one
        /// button per chart type and subtype pair.
        /// </summary>
        internal class AdvancedSubtypePanelBuilder : BaseSubtypePanelBuilder
        {
            internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
            {
                return new AdvancedChartGalleryItemsHeader(parent, assignedChartTypes);
            }

            internal override BaseChartGallerySubtypePanel BuildSubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] assignedSubtypes)
            {
                return new AdvancedChartGallerySubtypePanel(parent, assignedChartTypes, assignedSubtypes);
            }
        }

        /// <summary>
        /// Reuses the advanced button panel (one button per type and subtype pair) but swaps in the
        /// fixed subtype caption in place of the chart type name.
        /// </summary>
        internal sealed class SimpleSubypePanelBuilder : AdvancedSubtypePanelBuilder
        {
            internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
            {
                return new SimpleChartGalleryItemsHeader(parent, SimpleChartGalleryItemsHeader.ItemsEnum.Subtype);
            }
        }


        /// <summary>
        /// Title bar drawn entirely in OnPaint; derived headers only supply the caption text.
        /// </summary>
        internal abstract class BaseChartGalleryItemsHeader : Panel, IPanelEx
        {
            private readonly ChartTypePanel _parent;
            private readonly ChartAreaTitleBarInfo _chartAreaTitleInfo;

            protected BaseChartGalleryItemsHeader(ChartTypePanel parent)
            {
                _parent = parent;
                _chartAreaTitleInfo = BaseChartGalleryPanel.ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartAreaTitleBarInfo;
                BackColor = BaseChartGalleryPanel.ControlRendering.Colors.Window;
                // Width comes from the owning ChartTypePanel at construction time; OnLayout later
                // stretches it to the panel's current width.
                Size = new Size(_parent.ClientSize.Width, _chartAreaTitleInfo.ChartAreaTitleBarHeight);
            }

            protected abstract string GetItemCaption();

            /// <summary>
            /// Paints a vertical gradient (at 90 degrees, start color at the top), then a one-pixel
            /// border, then the caption.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // One pixel is taken off the width and height so that the right and bottom edges
                // drawn by DrawRectangle land inside the control. The width follows the parent
                // panel rather than this control.
                var bounds = new Rectangle(0, 0, _parent.ClientSize.Width - 1, _chartAreaTitleInfo.ChartAreaTitleBarHeight - 1);
                using (var b = new LinearGradientBrush(bounds, BaseChartGalleryPanel.ControlRendering.Colors.InactiveCaptionStart, BaseChartGalleryPanel.ControlRendering.Colors.InactiveCaptionEnd, 90))
                {
                    e.Graphics.FillRectangle(b, bounds);
                }
                using (var pen = new Pen(BaseChartGalleryPanel.ControlRendering.Colors.InactiveBorder))
                {
                    e.Graphics.DrawRectangle(pen, bounds);
                }
                // The caption box starts after the left padding and spans the full bar height, so
                // center line alignment puts the text in the vertical middle of the bar.
                var boundsToPaint = new Rectangle(_chartAreaTitleInfo.ChartAreaPaddingLeft,
                    0,
                    _parent.ClientSize.Width - _chartAreaTitleInfo.ChartAreaPaddingLeft,
                    _chartAreaTitleInfo.ChartAreaTitleBarHeight);
                using (var sf = new StringFormat())
                {
                    sf.LineAlignment = StringAlignment.Center;
                    // Right-to-left reading order follows the owning ChartTypePanel's RightToLeft
                    // setting.
                    if (_parent.RightToLeft == RightToLeft.Yes)
                    {
                        sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    }
                    // The caption stays on a single line, and one too long for the bar is cut with
                    // an ellipsis; hotkey prefixes are hidden.
                    sf.FormatFlags |= StringFormatFlags.NoWrap;
                    sf.Trimming = StringTrimming.EllipsisCharacter;
                    sf.HotkeyPrefix = HotkeyPrefix.Hide;
                    BaseChartGalleryPanel.ControlRendering.DrawString(e.Graphics, GetItemCaption(), _chartAreaTitleInfo.TitleFont, BaseChartGalleryPanel.ControlRendering.Brushes.ActiveCaptionText,
                        boundsToPaint, sf);
                }
            }
        }

        internal sealed class AdvancedChartGalleryItemsHeader : BaseChartGalleryItemsHeader
        {
            private ChartType[] _assignedChartTypes;

            internal AdvancedChartGalleryItemsHeader(ChartTypePanel parent, ChartType[] assignedChartTypes) : base(parent)
            {
                _assignedChartTypes = assignedChartTypes;
            }

            /// <summary>
            /// Takes the caption from the first assigned chart type only. An empty array makes this
            /// throw IndexOutOfRangeException on the first paint.
            /// </summary>
            protected override string GetItemCaption()
            {
                return AdvancedChartGalleryButtonCaptionHelper.GetItemCaption(_assignedChartTypes[0]);
            }
        }

        internal sealed class SimpleChartGalleryItemsHeader : BaseChartGalleryItemsHeader
        {
            internal enum ItemsEnum
            {
                Type,
                Subtype
            }

            private ItemsEnum _type;

            internal SimpleChartGalleryItemsHeader(ChartTypePanel parent, ItemsEnum type) : base(parent)
            {
                _type = type;
            }

            /// <summary>
            /// Returns fixed resource strings for the two modes. The default branch only covers an
            /// enum value outside the two declared members.
            /// </summary>
            protected override string GetItemCaption()
            {
                switch (_type)
                {
                    case ItemsEnum.Type:
                        return ChartHomeSmartPanel.ChartPanelTypeTitle;
                    case ItemsEnum.Subtype:
                        return ChartHomeSmartPanel.ChartPanelSubtypeTitle;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Lays out its buttons in left-to-right rows that wrap at its width. It recomputes its own
        /// height from the number of rows whenever its bounds change.
        /// </summary>
        internal abstract class BaseChartGallerySubtypePanel : Panel, IPanelEx
        {
            private readonly ChartTypePanel _parent;
            protected readonly ChartType[] _assignedChartTypes;
            /// <summary>
            /// When not null, this one subtype list is shared by every assigned chart type. When
            /// null, the advanced panel uses per-type defaults.
            /// </summary>
            protected readonly ChartSubtype[] _selectedSubtypes;
            private readonly ChartTypeSectionInfo _chartTypeSectionInfo;

            /// <summary>
            /// The base constructor builds the buttons itself through the abstract
            /// GetChartGalleryButtons. Derived constructors therefore run only after the buttons
            /// already exist.
            /// </summary>
            protected BaseChartGallerySubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes,
        ChartSubtype[] selectedSubtypes)
            {
                _parent = parent;
                _assignedChartTypes = assignedChartTypes;
                _selectedSubtypes = selectedSubtypes;
                _chartTypeSectionInfo = BaseChartGalleryPanel.ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
                Size = new Size(_parent.ClientSize.Width, _chartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight);
                BackColor = BaseChartGalleryPanel.ControlRendering.Colors.Window;
                // Must come last: the override reads _assignedChartTypes and _selectedSubtypes,
                // and wrapping uses the ClientSize set above.
                InitializeChartSubtypes();
            }

            /// <summary>
            /// Pass-throughs to the ChartTypePanel, which forwards again to the gallery panel, so
            /// buttons can set the shared selection without a reference to the gallery.
            /// </summary>
            public ChartSubtype ChartSubtype
            {
                get { return _parent.ChartSubtype; }
                set { _parent.ChartSubtype = value; }
            }

            public ChartType ChartType
            {
                get { return _parent.ChartType; }
                set { _parent.ChartType = value; }
            }

            /// <summary>
            /// Marks exactly the buttons whose type and subtype both equal the arguments and clears
            /// all the rest. Every child control is cast to BaseChartGalleryButton, so this panel
            /// must hold nothing but buttons.
            /// </summary>
            public void UpdateSelectedItem(ChartType chartType, ChartSubtype chartSubtype)
            {
                foreach (BaseChartGalleryButton button in Controls)
                {
                    // For a simple button, ChartSubtype is the current selected subtype. Its match
                    // therefore turns on chartType, as long as chartSubtype equals that current
                    // subtype.
                    bool selected = button.ChartType == chartType && button.ChartSubtype == chartSubtype;
                    // Unchanged buttons are skipped, so they are neither repainted nor made to
                    // write their values back through SetSelectedChartType.
                    if (selected == button.Selected)
                        continue;

                    // Setting true also calls SetSelectedChartType, which writes this same type
                    // (and subtype) back to the gallery panel.
                    button.Selected = selected;
                }
            }

            /// <summary>
            /// Must return the buttons in display order and add any new ones to Controls. Both
            /// implementations reuse buttons already in Controls, because this runs again on every
            /// bounds change.
            /// </summary>
            protected abstract List<BaseChartGalleryButton> GetChartGalleryButtons();

            private void InitializeChartSubtypes()
            {
                // The height is the total of all wrapped rows at the width available during
                // construction.
                Height = CreateChartSubtypeButtons(ClientSize.Width);
            }

            /// <summary>
            /// Places each button left to right from the left and top padding, and starts a new row
            /// when the next button would pass width. It returns rows times the row height, where
            /// the row height is the last button's height plus the top and bottom padding. Example:
            /// padding 4, width 200, buttons 60 by 50. The lefts are 4, 64 and 124; then 184 + 60
            /// &gt; 200, so the fourth button wraps to left 4, top 58. That gives 2 rows with a row
            /// height of 58, so the result is 116.
            /// </summary>
            private int CreateChartSubtypeButtons(int width)
            {
                // Tab order follows placement order and restarts at zero on each call.
                int tabIndex = 0;
                int rows = 1;
                // Reassigned for every button, so only the last button's height counts. With no
                // buttons it stays 0, and the panel height becomes 0.
                int maxHeight = 0;
                int left = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft;
                int top = _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
                SuspendLayout();
                foreach (BaseChartGalleryButton chartSubtype in GetChartGalleryButtons())
                {
                    // This check also runs for the first button, so a button wider than the whole
                    // width moves straight to a second row.
                    if (left + chartSubtype.Width > width)
                    {
                        left = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft;
                        top += chartSubtype.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
                        rows++;
                    }
                    chartSubtype.Location = new Point(left, top);
                    chartSubtype.TabStop = true;
                    chartSubtype.TabIndex = tabIndex;
                    left += chartSubtype.Width;
                    tabIndex++;
                    maxHeight = chartSubtype.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingBottom + _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
                }
                // Passing false skips an immediate layout pass; the locations set above are
                // already final.
                ResumeLayout(false);
                return rows * maxHeight;
            }

            /// <summary>
            /// Any resize wraps the buttons again for the new width and replaces the requested
            /// height with the wrapped height. Adding BoundsSpecified.Height makes the base treat
            /// that height as given, even when only the width or location changed.
            /// </summary>
            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                height = CreateChartSubtypeButtons(width);
                base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.Height);
            }
            
            /// <summary>
            /// Owner-drawn button showing an optional image with its caption below. Concrete
            /// buttons supply the caption, the type and subtype they stand for, and what selecting
            /// them writes to the gallery.
            /// </summary>
            internal abstract class BaseChartGalleryButton : Control
            {
                protected readonly BaseChartGallerySubtypePanel _parent;
                /// <summary>
                /// Owned by the button and disposed with it. The panels in this file pass either a
                /// fresh transparent copy or null.
                /// </summary>
                private readonly Image _image;
                protected readonly ChartTypeSectionInfo _chartTypeSectionInfo;
                private bool _selected;
                private bool _isMouseOver;

                protected abstract void SetSelectedChartType();

                internal abstract ChartType ChartType { get; }
                
                internal abstract ChartSubtype ChartSubtype { get; }

                internal BaseChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image)
                {
                    _parent = parent;
                    _image = image;
                    _chartTypeSectionInfo = BaseChartGalleryPanel.ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;

                    InitializeComponent();
                }

                /// <summary>
                /// Releases the image only on explicit disposal, not from a finalizer.
                /// </summary>
                protected override void Dispose(Boolean disposing)
                {
                    if (disposing)
                    {
                        if (_image != null)
                        {
                            _image.Dispose();
                        }
                    }
                    base.Dispose(disposing);
                }

                private void InitializeComponent()
                {
                    Size = new Size(GetMinWidth(), _chartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight);
                }

                /// <summary>
                /// The width is the larger of the configured initial width and the measured caption
                /// width. Captions containing a space keep the initial width and wrap when painted.
                /// Example: with an initial width of 60, a caption measuring 72.4 gives 72, and one
                /// measuring 45 gives 60.
                /// </summary>
                private int GetMinWidth()
                {
                    // A Graphics created from this control is used to measure the caption with the
                    // chart type font; the using block releases it.
                    using (Graphics g = CreateGraphics())
                    {
                        string caption = GetCaption();
                        if (caption.IndexOfAny(new char[] { ' ' }) > -1)
                        {
                            return _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth;
                        }

                        SizeF textSize = g.MeasureString(caption, _chartTypeSectionInfo.ChartTypeFont);
                        return (Convert.ToInt32(textSize.Width) > _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth - 1) ? Convert.ToInt32(textSize.Width) : _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth;
                    }
                }

                protected abstract string GetCaption();

                /// <summary>
                /// Setting true pushes this button's type (and subtype) to the gallery through
                /// SetSelectedChartType; setting false only repaints. Nothing here clears sibling
                /// buttons; only UpdateSelectedItem changes several buttons at once.
                /// </summary>
                internal bool Selected
                {
                    get { return _selected; }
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
                /// Selects the button, takes focus so keyboard use continues from it, then repaints
                /// to show the new focus state as well as the selection.
                /// </summary>
                protected override void OnClick(EventArgs e)
                {
                    base.OnClick(e);
                    Selected = true;
                    Focus();
                    Invalidate();
                }

                /// <summary>
                /// Hover sets the same flag as entering does; only leaving clears it, which removes
                /// the hover fill on the next paint.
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
                /// Repaints on focus changes so the focus rectangle appears and disappears.
                /// </summary>
                protected override void OnGotFocus(EventArgs e)
                {
                    base.OnGotFocus(e);
                    Invalidate();
                }

                protected override void OnLostFocus(EventArgs e)
                {
                    base.OnLostFocus(e);
                    Invalidate();
                }

                /// <summary>
                /// Enter runs the same path as a mouse click, and returning true stops any further
                /// handling of the key.
                /// </summary>
                protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
                {
                    if (keyData == Keys.Return)
                    {
                        OnClick(EventArgs.Empty);
                        return true;
                    }
                    return base.ProcessCmdKey(ref msg, keyData);
                }

                /// <summary>
                /// Drawing order is selection fill, focus rectangle, hover fill with border, image,
                /// then caption. While hovered, the hover fill is drawn over the selection fill, in
                /// the highlight color if selected and in the plain selection color if not.
                /// </summary>
                protected override void OnPaint(PaintEventArgs e)
                {
                    base.OnPaint(e);
                    var bounds = new Rectangle(0, 0, Width - 1, Height - 1);
                    if (Selected)
                    {
                        using (Brush selectBrush = new SolidBrush(BaseChartGalleryPanel.ControlRendering.Colors.Selected))
                        {
                            e.Graphics.FillRectangle(selectBrush, bounds);
                        }
                    }
                    if (Focused && ShowFocusCues)
                    {
                        // Offset one pixel from the top-left corner of the control.
                        var bounds1 = new Rectangle(1, 1, Width - 1, Height - 1);
                        ControlPaint.DrawFocusRectangle(e.Graphics, bounds1);
                    }
                    if (_isMouseOver)
                    {
                        Color colorToFill = BaseChartGalleryPanel.ControlRendering.Colors.Selected;
                        if (Selected)
                        {
                            colorToFill = BaseChartGalleryPanel.ControlRendering.Colors.SelectedHighlight;
                        }
                        using (Brush pb = new SolidBrush(colorToFill))
                        {
                            e.Graphics.FillRectangle(pb, bounds);
                        }

                        using (Pen pen = new Pen(BaseChartGalleryPanel.ControlRendering.Colors.ActiveCaptionStart, 1))
                        {
                            var rect = new Rectangle(0, 0, bounds.Width - 1, bounds.Height - 1);
                            e.Graphics.DrawRectangle(pen, rect);
                        }
                    }
                    if (_image != null)
                        e.Graphics.DrawImage(_image, Width / 2 - _image.Width / 2, 0);
                    // The caption area starts below the image plus the text spacing and fills the
                    // remaining height. Without an image, it starts at the spacing alone.
                    int imageVerticalMove = (_image == null ? 0 : _image.Height) + _chartTypeSectionInfo.ChartTypeButtonInfo.TextSpacing;
                    var captionBounds = new Rectangle(0, imageVerticalMove, Width, Height - imageVerticalMove);
                    using(var sf=new StringFormat())
                    {
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        if (_parent.RightToLeft == RightToLeft.Yes)
                        {
                            sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        }
                        // Centered both ways, and unlike the header there is no NoWrap flag.
                        // Captions with spaces therefore wrap onto several lines before being
                        // trimmed with an ellipsis.
                        sf.Trimming = StringTrimming.EllipsisCharacter;
                        sf.HotkeyPrefix = HotkeyPrefix.Hide;
                        BaseChartGalleryPanel.ControlRendering.DrawString(e.Graphics, GetCaption(), _chartTypeSectionInfo.ChartTypeFont,
                          BaseChartGalleryPanel.ControlRendering.Brushes.WindowText, captionBounds, sf);
                    }
                }
            }

            /// <summary>
            /// Button for one chart type and subtype pair; its caption is built from both values.
            /// </summary>
            internal sealed class AdvancedChartGalleryButton : BaseChartGalleryButton
            {
                private readonly ChartSubtype _chartSubtype;
                private readonly ChartType _chartType;

                internal AdvancedChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image, ChartSubtype subSubType, ChartType chartType)
                    : base(parent, image)
                {
                    _chartType = chartType;
                    _chartSubtype = subSubType;
                }

                protected override string GetCaption()
                {
                    return AdvancedChartGalleryButtonCaptionHelper.GetCaption(_chartType, _chartSubtype);
                }

                internal override ChartType ChartType
                {
                    get { return _chartType; }
                }

                internal override ChartSubtype ChartSubtype
                {
                    get { return _chartSubtype; }
                }

                /// <summary>
                /// Writes the type first and then the subtype to the gallery, through the button
                /// panel.
                /// </summary>
                protected override void SetSelectedChartType()
                {
                    _parent.ChartType = _chartType;
                    _parent.ChartSubtype = _chartSubtype;
                }
            }

            /// <summary>
            /// Button for a chart type alone, using the taller simple-button height.
            /// </summary>
            internal sealed class SimpleChartGalleryButton : BaseChartGalleryButton
            {
                private readonly ChartType _chartType;

                internal SimpleChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image, ChartType chartType)
                    : base(parent, image)
                {
                    _chartType = chartType;
                    // Replaces the height set by the base constructor; the width keeps the
                    // measured minimum.
                    Height = _chartTypeSectionInfo.ChartTypeButtonInfo.InitialSimpleButtonHeight;
                }

                /// <summary>
                /// Pie and any type not listed here get an empty caption.
                /// </summary>
                protected override string GetCaption()
                {
                    switch (_chartType)
                    {
                        case ChartType.Bar:
                            return ChartTypesIcons.BarChartType;
                        case ChartType.Column:
                            return ChartTypesIcons.ColumnChartType;
                        case ChartType.Scatter:
                            return ChartTypesIcons.ScatterChartType;
                        case ChartType.Line:
                            return ChartTypesIcons.LineChartType;
                        case ChartType.DotPlot:
                            return ChartTypesIcons.DotPlotChartType;
                        case ChartType.Pie:
                        default:
                            return string.Empty;
                    }
                }

                internal override ChartType ChartType
                {
                    get { return _chartType; }
                }

                /// <summary>
                /// Has no subtype of its own, so it reports whatever subtype is currently selected.
                /// </summary>
                internal override ChartSubtype ChartSubtype
                {
                    get { return _parent.ChartSubtype; }
                }

                /// <summary>
                /// Writes only the type; the selected subtype is left unchanged.
                /// </summary>
                protected override void SetSelectedChartType()
                {
                    _parent.ChartType = _chartType;
                }
            }
        }

        internal sealed class SimpleChartGallerySubtypePanel : BaseChartGallerySubtypePanel
        {
            internal SimpleChartGallerySubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes,
        ChartSubtype[] selectedSubtypes) : base(parent, assignedChartTypes, selectedSubtypes)
            {
            }

            /// <summary>
            /// Returns one button per assigned chart type, in array order. An existing button for
            /// the type is reused; otherwise a new one is created and added to Controls, so
            /// wrapping again after a resize moves buttons rather than creating them. A repeated
            /// type yields the same button twice in the list, so it ends up at its second position.
            /// </summary>
            protected override List<BaseChartGalleryButton> GetChartGalleryButtons()
            {
                var buttons = new List<BaseChartGalleryButton>();
                foreach (ChartType chartType in _assignedChartTypes)
                {
                    bool found = false;
                    BaseChartGalleryButton btn = null;
                    foreach (object o in Controls)
                    {
                        // btn may hold a non-matching button after the loop ends; it is replaced
                        // below whenever nothing was found.
                        btn = o as SimpleChartGalleryButton;
                        if (btn != null && btn.ChartType == chartType)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        switch (chartType)
                        {
                            // Each listed type gets a transparent copy of its selector image,
                            // which the button owns and disposes. Any other type gets no image.
                            case ChartType.Bar:
                                btn = new SimpleChartGalleryButton(this, ImageHelper2.MakeTransparentCopy(CommonResources.BarChartSelector), chartType);
                                break;
                            case ChartType.Column:
                                btn = new SimpleChartGalleryButton(this, ImageHelper2.MakeTransparentCopy(CommonResources.ColumnChartSelector), chartType);
                                break;
                            case ChartType.Scatter:
                                btn = new SimpleChartGalleryButton(this, ImageHelper2.MakeTransparentCopy(CommonResources.ScatterChartSelector), chartType);
                                break;
                            case ChartType.Line:
                                btn = new SimpleChartGalleryButton(this, ImageHelper2.MakeTransparentCopy(CommonResources.LineChartSelector), chartType);
                                break;
                            case ChartType.DotPlot:
                                btn = new SimpleChartGalleryButton(this, ImageHelper2.MakeTransparentCopy(CommonResources.DotPlotChartSelector), chartType);
                                break;
                            default:
                                btn = new SimpleChartGalleryButton(this, null, chartType);
                                break;
                        }
                        Controls.Add(btn);
                    }
                    buttons.Add(btn);
                }
                return buttons;
            }
        }

        internal sealed class AdvancedChartGallerySubtypePanel : BaseChartGallerySubtypePanel
        {
            internal AdvancedChartGallerySubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes,
        ChartSubtype[] selectedSubtypes) : base(parent, assignedChartTypes, selectedSubtypes)
            {
            }

            /// <summary>
            /// Returns one button per chart type and subtype pair, grouped by chart type in array
            /// order. Buttons already in Controls for the same pair are reused, so a resize only
            /// moves them. Example: types Line and Pie with null subtypes give four buttons: Line
            /// Plain, Line Smooth, Pie Plain, Pie Exploded.
            /// </summary>
            protected override List<BaseChartGalleryButton> GetChartGalleryButtons()
            {
                var buttons = new List<BaseChartGalleryButton>();
                foreach (ChartType chartType in _assignedChartTypes)
                {
                    // When _selectedSubtypes is set, that same list applies to every chart type;
                    // otherwise each chart type gets its own default list.
                    foreach (ChartSubtype chartSubtype in (_selectedSubtypes ?? GetChartSubtypes(chartType)))
                    {
                        bool found = false;
                        AdvancedChartGalleryButton btn = null;
                        foreach (object o in Controls)
                        {
                            btn = o as AdvancedChartGalleryButton;
                            if (btn != null && btn.ChartType == chartType && btn.ChartSubtype == chartSubtype)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            Image image = Get3DChartSubtypeImage(chartType, chartSubtype);
                            btn = new AdvancedChartGalleryButton(this, image, chartSubtype, chartType);
                            Controls.Add(btn);
                        }
                        buttons.Add(btn);
                    }
                }
                return buttons;
            }

            /// <summary>
            /// The resource name is the type name followed by the subtype name, for example
            /// ColumnStacked for Column and Stacked, looked up for the icons' culture. The result
            /// is a new transparent copy that the button owns.
            /// </summary>
            public Image Get3DChartSubtypeImage(ChartType type, ChartSubtype subtype)
            {
                return ImageHelper2.MakeTransparentCopy((Bitmap)ChartTypesIcons.ResourceManager.GetObject($"{type}{subtype}", ChartTypesIcons.Culture));
            }

            /// <summary>
            /// Default subtypes per chart type. Stock is the only listed type without Plain, and
            /// any type not listed gets Plain alone.
            /// </summary>
            private static ChartSubtype[] GetChartSubtypes(ChartType chartType)
            {
                switch (chartType)
                {
                    case ChartType.Area:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Stacked, ChartSubtype.PercentStacked };
                    case ChartType.Bar:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Stacked, ChartSubtype.PercentStacked };
                    case ChartType.Bubble:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Column:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Stacked, ChartSubtype.PercentStacked };
                    case ChartType.Doughnut:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Exploded };
                    case ChartType.Funnel:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Gantt:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Kagi:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Line:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Smooth };
                    case ChartType.Pie:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Exploded };
                    case ChartType.PointAndFigure:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Pyramid:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Renko:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.Scatter:
                        return new[] { ChartSubtype.Plain, ChartSubtype.Line, ChartSubtype.SmoothLine };
                    case ChartType.Stock:
                        return new[] { ChartSubtype.HighLowClose, ChartSubtype.OpenHighLowClose, ChartSubtype.Candlestick };
                    case ChartType.ThreeLineBreak:
                        return new[] { ChartSubtype.Plain };
                    case ChartType.DotPlot:
                        return new[] { ChartSubtype.Plain };
                    default:
                        return new[] { ChartSubtype.Plain };
                }
            }
        }
    }
}
