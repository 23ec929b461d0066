/*
 * Edits an axis title: caption, position, text orientation and font, plus the name, location and
 * offset of axes that have a Name. On category axis pages, InitializeComponent places the title
 * editors directly on the page. For a named axis, InitializeComponentEx builds a stacked layout
 * once, on first need. OnSelectedAxisChanged rebinds the existing editors to each new axis. Name
 * and offset edits are checked when their controls raise Validated. The outcome goes to the
 * IUserMessageProvider service.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Res = GrapeCity.ActiveReports.Design.Resources.ChartAxesSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    internal class ChartAxisTitlePage : ChartAxisPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;

        private TypedValueEditor _typedValueAxisName;
        private TypedValueEditor _typedValueAxisLocation;
        private TypedValueEditor _typedValueAxisTitle;
        private TypedValueEditor _typedValueAxisTextAlignment;
        private TypedValueEditor _typedValueAxisTextOrientation;

        private StyleFontEditor _styleFontEditor;
        /// <summary>
        /// Used only to check name uniqueness in OnNameChanged, where it is not null-checked. A
        /// page whose axis has a name therefore needs a list page.
        /// </summary>
        private readonly ChartYAxesListPage _listOwner;
        /// <summary>
        /// Null when the service is absent. Both validation handlers then return at once, and the
        /// offset is not written to the axis.
        /// </summary>
        private readonly IUserMessageProvider _userMessageProvider;
        /// <summary>
        /// Created only by GetOffsetControl, so it is null until the named-axis layout exists.
        /// </summary>
        private LengthUpDownEx _lengthUpDownOffset;

        public ChartAxisTitlePage(ChartDesigner chartDesigner, bool xAxis, ChartYAxesListPage listPage)
            : base(chartDesigner, xAxis, "Title_Panel")
        {
            _listOwner = listPage;
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            InitializeComponent();
        }


        /// <summary>
        /// The title editors are created for both axis kinds. OnSelectedAxisChanged rebinds them
        /// without a check, and InitializeComponentEx places them inside its category group.
        /// </summary>
        private void InitializeComponent()
        {
            var styleDesigner = new StyleDesigner(SelectedAxis.Title.Style, Chart) { Site = Chart.Site };
            _styleFontEditor = new StyleFontEditor(ServiceProvider, styleDesigner, Chart);

            _typedValueAxisTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, AxisTitleLabel, SelectedAxis.Title, "Caption");
            _typedValueAxisTextAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.ChartAxisTextAlignmentLabel, SelectedAxis.Title, "Position");
            _typedValueAxisTextOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.ChartAxisTextOrientationLabel, SelectedAxis.Title, "TextOrientation");
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                if (IsXAxis)
                {
                    _headingLabel.Text = Res.AxisTitleTitle;
                    Controls.Add(_headingLabel);
                    Controls.Add(_typedValueAxisTitle);
                    Controls.Add(_typedValueAxisTextAlignment);
                    Controls.Add(_typedValueAxisTextOrientation);
                    Controls.Add(_styleFontEditor);
                }
            }

            InitializeComponentEx();
        }

        public override Guid UserContext => IsXAxis ? SmartPanelContexts.ChartXAxisSPTitleContext : SmartPanelContexts.ChartYAxisSPTitleContext;

        /// <summary>
        /// Needs the name and location editors from InitializeComponentEx. Calling it before they
        /// exist throws.
        /// </summary>
        internal void UpdateUi()
        {
            _typedValueAxisName.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Name");
            _typedValueAxisLocation.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Location");
        }

        protected override void OnSelectedAxisChanged()
        {
            InitializeComponentEx();
            // An unnamed axis has no name, location or offset section to update. The offset is
            // copied by hand because the spin box has no ComponentProperty binding.
            if (SelectedAxis.Name != null)
            {
                UpdateUi();
                _lengthUpDownOffset.Value = SelectedAxis.Offset;
            }

            // The title editors exist for every axis, so they are rebound without a condition.
            _typedValueAxisTitle.ComponentProperty = ComponentProperty.Create(SelectedAxis.Title, "Caption");
            _typedValueAxisTextAlignment.ComponentProperty = ComponentProperty.Create(SelectedAxis.Title, "Position");
            _typedValueAxisTextOrientation.ComponentProperty = ComponentProperty.Create(SelectedAxis.Title, "TextOrientation");
            var styleDesigner = new StyleDesigner(SelectedAxis.Title.Style, Chart) { Site = Chart.Site };
            _styleFontEditor.RebindStyle(styleDesigner);
        }

        /// <summary>
        /// The first guard skips unnamed axes. The second guard uses a non-null name editor as a
        /// marker that the layout is already built, so later axis changes never add a second stack.
        /// Those later changes reach the existing editors through UpdateUi.
        /// </summary>
        private void InitializeComponentEx()
        {
            if (SelectedAxis.Name == null)
                return;

            if (_typedValueAxisName != null)
                return;

            using (new SuspendLayoutTransaction(this, true))
            {
                _headingLabel.Text = Res.YAxisTitle;
                _headingLabel.Margin = Padding.Empty;
                _typedValueAxisName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.AxisNameLabel, SelectedAxis, "Name");
                _typedValueAxisName.Validated += OnNameChanged;
                _typedValueAxisLocation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.AxisLocationLabel, SelectedAxis, "Location");
                // Order from the top: heading, name, a row with location and offset, a titled
                // group holding the caption and a row with alignment and orientation, then the
                // font editor.
                var stack = Stack(true,
                    _headingLabel,
                    _typedValueAxisName,
                  TableLayoutContainer.Create(ServiceProvider, new Control[,] { { _typedValueAxisLocation, GetOffsetControl() } }),
                  Category(Res.AxisTitleTitle, _typedValueAxisTitle,
                    TableLayoutContainer.Create(ServiceProvider, new[,] { { _typedValueAxisTextAlignment, _typedValueAxisTextOrientation } })),
                  _styleFontEditor);
                Controls.Add(stack);
            }
        }

        /// <summary>
        /// As a side effect this assigns _lengthUpDownOffset and hooks its validation, so it must
        /// run before that field is used.
        /// </summary>
        private Control GetOffsetControl()
        {
            var label = new LabelEx(ServiceProvider, null);
            label.Text = Res.AxisMarginLabel;
            _lengthUpDownOffset = new LengthUpDownEx(ServiceProvider);
            _lengthUpDownOffset.Validated += OnOffsetChanged;
            return new AssociatedControlGroup(label, _lengthUpDownOffset, ServiceProvider) { AutoSize = true, CausesValidation = true };
        }

        /// <summary>
        /// Text that Length.TryParse rejects never reaches the axis and raises the invalid-length
        /// error. A parsed value is assigned to Offset, and any exception from that setter becomes
        /// the error text. A message is always sent, with kind None and empty text on success.
        /// </summary>
        private void OnOffsetChanged(object sender, EventArgs e)
        {
            if (_userMessageProvider == null)
                return;
            var message = MessageKind.None;
            var text = string.Empty;

            Length length;
            if (!Length.TryParse(((LengthUpDownEx)sender).Text, out length))
            {
                message = MessageKind.Error;
                text = Design.Resources.CommonResources.InvalidExpressionLength;
            }
            else
            {
                try
                {
                    this.SelectedAxis.Offset = length;
                }
                catch (Exception ex)
                {
                    message = MessageKind.Error;
                    text = ex.Message;
                }
            }
            var userMessage = new UserMessage(message, text, sender as Control);
            _userMessageProvider.SetMessage(userMessage);
        }

        /// <summary>
        /// Uniqueness is decided by the owning list page. This handler only reports the result and
        /// does not change the stored name.
        /// </summary>
        private void OnNameChanged(object sender, EventArgs e)
        {
            if (_userMessageProvider == null)
                return;

            var message = MessageKind.None;
            var text = string.Empty;

            var name = ((TypedValueEditor)sender).Value.ToString();

            if (!_listOwner.IsUniqueName(name))
            {
                message = MessageKind.Error;
                text = Design.Resources.CommonSmartPanel.NonUniqueAxisNameMessage;
            }

            var userMessage = new UserMessage(message, text, sender as Control);

            _userMessageProvider.SetMessage(userMessage);
        }

        /// <summary>
        /// Lays its children out in pairs, side by side, in two equal columns to the right of the
        /// first control's indention, stacking the rows downward.
        /// </summary>
        private class TwoColumnPanel : DesignerActionContainer
        {
            private Size _cachedLayoutSize = Size.Empty;

            public TwoColumnPanel(IServiceProvider serviceProvider)
                : base(serviceProvider, false)
            {
            }

            public bool Initialized { get; set; }

            /// <summary>
            /// Returns the size cached by DoLayout and computes it when the cache is empty.
            /// </summary>
            public override Size GetDesiredSize(Size proposedSize)
            {
                return DoLayout();
            }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                // Clearing the cache forces DoLayout to recompute the positions.
                _cachedLayoutSize = Size.Empty;
                DoLayout();
            }

            private Size DoLayout()
            {
                // Until Initialized is set, no layout runs and Size.Empty is returned.
                if (Initialized && _cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        var controls = Controls.OfType<Control>().ToArray();
                        var y = 0;
                        // The condition i + 1 < Length leaves a trailing unpaired control
                        // unpositioned.
                        for (int i = 0; i + 1 < controls.Length; i += 2)
                        {
                            var control1 = controls[i];
                            var control2 = controls[i + 1];

                            var size = control1.GetPreferredSize(Size);
                            var indention = LayoutUtils.GetIndention(ControlRendering, control1);
                            var gutter = LayoutUtils.GetGutter(ControlRendering, control1, control2);
                            // With a client width of 300, an indention of 10 and a gutter of 8,
                            // each column is 290 / 2 - 4 = 141. The first control sits at x 10,
                            // the second at 159, and the second ends at 300.
                            var width = (ClientSize.Width - indention) / 2 - gutter / 2;
                            control1.SetBounds(indention, y, width, size.Height);
                            // Only X, Y and Width are applied, so the second control keeps its own
                            // height.
                            control2.SetBounds(control1.Right + gutter, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                            // The next row starts below the taller control of the pair, plus the
                            // larger of the two gaps to the next control.
                            if (i + 2 < controls.Length)
                                y = Math.Max(control1.Bottom, control2.Bottom) + Math.Max(LayoutUtils.GetGap(ControlRendering, control1, controls[i + 2]),
                                    LayoutUtils.GetGap(ControlRendering, control2, controls[i + 2]));
                            else
                                y = Math.Max(control1.Bottom, control2.Bottom);
                        }

                        // The cached width is the panel's current Width, and the height is the
                        // bottom of the last row.
                        _cachedLayoutSize = new Size(Width, y);
                    }
                }

                return _cachedLayoutSize;
            }

        }
    }
}
