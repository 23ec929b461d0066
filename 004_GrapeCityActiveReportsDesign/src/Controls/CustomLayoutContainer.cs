/*
 * Provides the report designer's toolbar as a user control, with buttons for the designer, script
 * and preview tabs, grid display mode, snap to grid and snap to lines, dimension lines and mouse
 * mode, plus a zoom slider. Clicks go through ExecuteAction, and checked states are read back
 * through QueryActionChecked and QueryActionValue. Both prefer the IDdrReport service from the
 * designer host and otherwise use the command processor of the designer object passed to the
 * constructor. The lazily built ButtonsInfo list is shared by the image list, theming children and
 * icon inversion. The constructor must run InitializeComponent before any of these helpers,
 * because they read the controls it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// Represents a custom layout container.
    /// </summary>
    internal partial class CustomLayoutContainer : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
    {
        /// <summary>
        /// Resolves the designer service from the host once and caches it. A missing service or one
        /// of another type yields null, and because null is not cached, every access asks the host
        /// again.
        /// </summary>
        private global::GrapeCity.ActiveReports.Design.Designer Designer => _designer ?? (_designer = _designerHost.GetService(typeof(global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as global::GrapeCity.ActiveReports.Design.Designer);
        /// <summary>
        /// Turns off WinForms' automatic child scaling, so child sizes change only through
        /// ScaleToHighDpi below.
        /// </summary>
        protected override bool ScaleChildren => false;

        private void ScaleToHighDpi()
        {
            // The first row's designed height gets one extra unit before it is converted to the
            // current vertical DPI.
            tableLayoutPanel1.RowStyles[0].Height = DpiScaler.ScaleToCurrentDpiY((int)tableLayoutPanel1.RowStyles[0].Height + 1);

            foreach (ColumnStyle styles in tableLayoutPanel1.ColumnStyles.Cast<ColumnStyle>())
            {
                // Only fixed-width columns are scaled; percent and auto-size columns already
                // follow the panel's size.
                if (styles.SizeType == SizeType.Absolute)
                {
                    styles.Width = DpiScaler.ScaleToCurrentDpiX((int)styles.Width);
                }
            }

            // Holds the same eleven buttons as ButtonsInfo, so a button added to one list must
            // also be added to the other to be both resized and given an icon.
            var flatButtons = new[]
            {
                _designerButton, _codeButton, _previewButton, _showDimensionLinesButton, _emptyButton, _dotsButton, _linesButton,
                _snapToLinesButton, _snapToGridButton, _selectModeButton, _panModeButton
            };
            foreach (FlatButton button in flatButtons)
                button.Size = DpiScaler.ScaleToCurrentDpi(button.Size);

            // Runs after InitializeImageList has captured _defaultImageSize in the constructor;
            // otherwise ScaleImages would return without doing anything.
            ScaleImages(DpiScaler.ScalingFactor);
        }

        /// <summary>
        /// Size.Empty means the designed image size has not been captured yet. InitializeImageList
        /// records it once, so repeated scaling always starts from the designed size rather than
        /// from an already scaled one.
        /// </summary>
        private Size _defaultImageSize = Size.Empty;

        private void ScaleImages(SizeF factor)
        {
            // Does nothing until both the image list exists and the designed size is known.
            if (_imageList is null || _defaultImageSize == Size.Empty)
                return;
            // Changing ImageSize can leave the image list without images, so the check below
            // refills it and reassigns every button's index.
            _imageList.ImageSize = DpiScaler.Scale(_defaultImageSize, factor);
            if (_imageList.Images.Count == 0)
                InitializeImageList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomLayoutContainer"/> class.
        /// </summary>
        public CustomLayoutContainer(DesignerTabController designerTabController, IDesignerHost designerHost) : this(designerTabController, designerHost, null)
        {

        }

        /// <summary>
        /// The designer argument may be null, in which case CommandProcessor is null and actions
        /// depend entirely on the IDdrReport service.
        /// </summary>
        public CustomLayoutContainer(DesignerTabController designerTabController, IDesignerHost designerHost, object designer)
        {
            _designerHost = designerHost;
            _designerTabController = designerTabController;
            _reportDesigner = designer;
            // Selects the first panel when any exist, so the tab buttons' checked state set below
            // reflects a real selection.
            if (_designerTabController.Panels.Count > 0)
            {
                _designerTabController.SelectedIndex = 0;
            }
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            // Must follow InitializeComponent, because ButtonsInfo and the image list refer to
            // controls created there.
            InitializeImageList();
            // On a theme color change, icons are re-inverted against the new BackColor and the
            // control is repainted.
            ColorsChanged += () =>
            {
                UpdateIcons();
                Refresh();
            };
            UpdateReportTabButtonsStates();
            UpdateControlsVisibility();
            // Without a designer service there is no subscription, and UpdateControlsVisibility
            // leaves every tool visible.
            if (Designer != null)
            {
                Designer.ToolPanelChanged += DesignerOnToolPanelChanged;
            }
            ScaleToHighDpi();
        }

        #region Buttons

        /// <summary>
        /// Built on first use and cached. The array order fixes each button's image index, and
        /// Invertible marks icons that UpdateIcons may recolor for the background.
        /// </summary>
        private IEnumerable<ButtonInfo> ButtonsInfo => _buttonsInfo ?? (_buttonsInfo = new[]
        {
            new ButtonInfo{Button = _previewButton, Bitmap = Images.CmdPreviewTab, Invertible = true},
            new ButtonInfo{Button = _codeButton, Bitmap = Images.CmdCodeTab, Invertible = true},
            new ButtonInfo{Button = _designerButton, Bitmap = Images.CmdDesignerTab, Invertible = true},
            new ButtonInfo{Button = _showDimensionLinesButton, Bitmap = CommonResources.ShowDimensionLinesIcon, Invertible = false},
            new ButtonInfo{Button = _emptyButton, Bitmap = CommonResources.GridEmptyIcon, Invertible = true},
            new ButtonInfo{Button = _linesButton, Bitmap = CommonResources.GridLinesIcon, Invertible = true},
            new ButtonInfo{Button = _dotsButton, Bitmap = CommonResources.GridDotIcon, Invertible = true},
            new ButtonInfo{Button = _snapToGridButton, Bitmap = CommonResources.SnapToGrid, Invertible = true},
            new ButtonInfo{Button = _snapToLinesButton, Bitmap = CommonResources.SnapToLines, Invertible = true},
            new ButtonInfo{Button = _panModeButton, Bitmap = Images.CmdMouseModePan, Invertible = false},
            new ButtonInfo{Button = _selectModeButton, Bitmap = Images.CmdMouseModeSelect, Invertible = false}
        });

        /// <summary>
        /// Clears and refills the list in ButtonsInfo order. Each button's index is the count after
        /// its own Add minus one, so the preview icon gets 0, code 1 and designer 2.
        /// </summary>
        private void InitializeImageList()
        {
            // Only the first call captures the size; later calls after rescaling keep the designed
            // one.
            if (_defaultImageSize == Size.Empty)
                _defaultImageSize = _imageList.ImageSize;

            _imageList.Images.Clear();

            foreach (var buttonInfo in ButtonsInfo)
            {
                _imageList.Images.Add(buttonInfo.Bitmap);
                buttonInfo.Button.ImageList = _imageList;
                buttonInfo.Button.ImageIndex = _imageList.Images.Count - 1;
            }
        }
        #endregion

        #region IColorableControl

        /// <summary>
        /// Exposes a single themable element: the toolbar background, applied by setting BackColor.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new[]
            {
                new ColorableElement
                {
                    ControlType=ControlType.ToolBar,
                    ElementType=ElementType.Background,
                    ApplyColor=a=>BackColor=a
                }
            };
        }

        /// <summary>
        /// Every button in ButtonsInfo must implement IColorableControl; otherwise Cast throws when
        /// ToArray enumerates it. Union appends the zoom slider and drops duplicates.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return ButtonsInfo.Select(a => a.Button).Cast<IColorableControl>().Union(new[] { _zoomSlider })
                .ToArray();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        /// <summary>
        /// With no InvertIcon delegate set, icons stay as loaded.
        /// </summary>
        private void UpdateIcons()
        {
            if (InvertIcon == null)
            {
                return;
            }

            foreach (var buttonInfo in ButtonsInfo)
            {
                if (!buttonInfo.Invertible)
                {
                    continue;
                }

                // Skips buttons without a Bitmap image, including those whose Image is null.
                if (!(buttonInfo.Button?.Image is Bitmap bitmap))
                {
                    continue;
                }

                buttonInfo.Button.Image = InvertIcon(bitmap, BackColor);

            }
        }

        #endregion IColorableControl

        private void DesignerOnToolPanelChanged(object sender, EventArgs e)
        {
            UpdateControlsVisibility();
        }

        #region ButtonsVisibility

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DesignerTabButtonVisible
        {
            get => _designerButton.Visible;
            set
            {
                // The separator before the script button is shown only when this button is visible
                // and at least one of the script or preview buttons is also visible.
                _designerScriptSeparationPanel.Visible = value && (ScriptTabButtonVisible || PreviewTabButtonVisible);
                _designerButton.Visible = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ScriptTabButtonVisible
        {
            get => _codeButton.Visible;
            set
            {
                // An unchanged value returns early, so layout is not suspended and resumed for
                // nothing.
                if (value == _codeButton.Visible)
                    return;
                // Both visibility changes are made while layout is suspended, and
                // ResumeLayout(false) restores layout without forcing an immediate pass.
                SuspendLayout();
                _designerScriptSeparationPanel.Visible = value;
                _codeButton.Visible = value;
                ResumeLayout(false);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool PreviewTabButtonVisible
        {
            get => _previewButton.Visible;
            set
            {
                // The separator next to the preview button simply follows that button's
                // visibility.
                _scriptPreviewSeparationPanel.Visible = value;
                _previewButton.Visible = value;
            }
        }

        #endregion ButtonsVisibility

        #region Slider
        /// <summary>
        /// Updates the slider to reflect the specified zoom value.
        /// </summary>
        /// <param name="zoomValue">The zoom value to display on the slider</param>
        internal void UpdateZoomSliderValue(float zoomValue)
        {
            if (_zoomSlider == null)
                return;
            // Converts a zoom factor to the slider's whole percent: 1.25 becomes 125, and 0.333
            // rounds to 33.
            _zoomSlider.Value = (int)Math.Round(zoomValue * 100f);
        }

        /// <summary>
        /// Re-reads every toggle's state from the designer, for use after designer state changes
        /// outside this toolbar.
        /// </summary>
        internal void UpdateButtonStates()
        {
            UpdateDimensionLinesButtonsState();
            UpdateReportTabButtonsStates();
            UpdateGridModeButtonsState();
            UpdateSnapToGridButtonsStates();
            UpdateMouseModeButtonsStates();
        }

        /// <summary>
        /// The report tab buttons are left unaffected, so tab switching stays available while the
        /// other tools are disabled.
        /// </summary>
        internal void SetEnabled(bool enabled)
        {
            _zoomSlider.Enabled = enabled;
            _gridModeButtonsGroup.Enabled = enabled;
            _showDimensionLinesButton.Enabled = enabled;
            _snapModeButtonsGroup.Enabled = enabled;
            _mouseModeButtonGroup.Enabled = enabled;
        }

        internal ZoomSlider ZoomSlider => _zoomSlider;
        #endregion Slider

        /// <summary>
        /// Hides each tool whose flag is missing from Designer.ToolPanel. Nothing here makes a tool
        /// visible again, so a flag set later does not bring back a tool hidden earlier.
        /// </summary>
        private void UpdateControlsVisibility()
        {
            if (Designer == null)
            {
                return;
            }

            var designerButtons = Designer.ToolPanel;

            if ((designerButtons & ToolPanelButton.DimensionLines) == 0)
            {
                _showDimensionLinesButton.Visible = false;
            }

            if ((designerButtons & ToolPanelButton.GridMode) == 0)
            {
                _gridModeButtonsGroup.Visible = false;
            }

            if ((designerButtons & ToolPanelButton.SnapGrid) == 0)
            {
                _snapToGridButton.Visible = false;
            }

            if ((designerButtons & ToolPanelButton.SnapLines) == 0)
            {
                _snapToLinesButton.Visible = false;
            }

            if ((designerButtons & ToolPanelButton.MouseMode) == 0)
            {
                _mouseModeButtonGroup.Visible = false;
            }

            if ((designerButtons & ToolPanelButton.ZoomSlider) == 0)
            {
                _zoomSlider.Visible = false;
            }
        }

        #region ButtonEvents

        #region ShowDimensionLinesButton

        /// <summary>
        /// Turns the slider's percent back into a factor (125 becomes 1.25) before handing it to
        /// the designer.
        /// </summary>
        private void ZoomSliderOnValueChanged(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.ZoomValue, PercentConverter.FloatToPercent(_zoomSlider.Value / 100f));
        }

        private void ShowDimensionLinesButtonOnClick(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.ToggleDimensionLines);
        }
        /// <summary>
        /// Both snap buttons are refreshed after either toggle, so each reflects the designer's
        /// current state.
        /// </summary>
        private void SnapToGridButtonClick(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.ToggleSnapToGrid);
            UpdateSnapToGridButtonsStates();
        }

        private void SnapToLinesButtonClick(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.ToggleSnapToLines);
            UpdateSnapToGridButtonsStates();
        }

        private void UpdateDimensionLinesButtonsState()
        {
            QueryActionChecked(_showDimensionLinesButton, DesignerAction.ToggleDimensionLines);
        }

        #endregion


        #region SnapButtons

        private void UpdateSnapToGridButtonsStates()
        {
            QueryActionChecked(_snapToGridButton, DesignerAction.ToggleSnapToGrid);
            QueryActionChecked(_snapToLinesButton, DesignerAction.ToggleSnapToLines);
        }

        #endregion

        #region GridModeButton
        /// <summary>
        /// Selecting a grid mode also makes sure the grid is shown, then refreshes the three grid
        /// buttons.
        /// </summary>
        private void DotsButtonClicked(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.GridMode, GridMode.Dots);
            ToggleViewGrid();
        }

        private void LinesButtonClicked(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.GridMode, GridMode.Lines);
            ToggleViewGrid();
        }

        /// <summary>
        /// If the grid is known to be shown, it is toggled off and the method returns without
        /// refreshing the grid buttons. If the state is unknown or the grid is already hidden, the
        /// buttons are only refreshed.
        /// </summary>
        private void EmptyButtonClicked(object sender, EventArgs e)
        {
            var isViewGrid = QueryActionChecked(DesignerAction.ToggleViewGrid);
            if (isViewGrid != null)
            {
                if (isViewGrid.Value)
                {
                    ExecuteAction(DesignerAction.ToggleViewGrid);
                    return;
                }
            }
            UpdateGridModeButtonsState();
        }

        /// <summary>
        /// Turns the grid on only when it is known to be off; an unknown (null) state leaves it
        /// unchanged.
        /// </summary>
        private void ToggleViewGrid()
        {
            var isViewGrid = QueryActionChecked(DesignerAction.ToggleViewGrid);
            if (isViewGrid != null)
            {
                if (!isViewGrid.Value)
                {
                    ExecuteAction(DesignerAction.ToggleViewGrid);
                }
            }
            UpdateGridModeButtonsState();
        }

        /// <summary>
        /// Defaults to a hidden grid in Dots mode when a query returns null. For example, a visible
        /// grid in Lines mode checks only the lines button, while a hidden grid checks only the
        /// empty button whatever the mode.
        /// </summary>
        private void UpdateGridModeButtonsState()
        {
            var viewGrid = false;
            var gridMode = GridMode.Dots;

            var res1 = QueryActionChecked(DesignerAction.ToggleViewGrid);
            if (res1 != null)
            {
                viewGrid = res1.Value;
            }

            var res2 = QueryActionValue(DesignerAction.GridMode);
            if (res2 != null)
            {
                // The returned value must be a boxed GridMode, or the unboxing cast throws.
                gridMode = (GridMode)res2;
            }

            if (viewGrid)
            {
                // A visible grid in a mode other than Dots or Lines leaves all three buttons as
                // they were.
                switch (gridMode)
                {
                    case GridMode.Dots:
                        _emptyButton.Checked = false;
                        _dotsButton.Checked = true;
                        _linesButton.Checked = false;
                        break;
                    case GridMode.Lines:
                        _emptyButton.Checked = false;
                        _dotsButton.Checked = false;
                        _linesButton.Checked = true;
                        break;
                }
                return;
            }

            _emptyButton.Checked = true;
            _dotsButton.Checked = false;
            _linesButton.Checked = false;
        }
        #endregion

        #region Report tab buttons
        /// <summary>
        /// Each tab button switches the tab controller and then re-checks the three buttons from
        /// the controller's actual selection.
        /// </summary>
        private void DesignerButtonClick(object sender, EventArgs e)
        {
            _designerTabController.SelectedDesignerTab = DesignerTab.Designer;
            UpdateReportTabButtonsStates();
        }

        private void CodeButtonClick(object sender, EventArgs e)
        {
            _designerTabController.SelectedDesignerTab = DesignerTab.Script;
            UpdateReportTabButtonsStates();
        }

        private void PreviewButtonClick(object sender, EventArgs e)
        {
            _designerTabController.SelectedDesignerTab = DesignerTab.Preview;
            UpdateReportTabButtonsStates();
        }

        /// <summary>
        /// Exactly one button is checked when the selected tab is one of these three, and none
        /// otherwise.
        /// </summary>
        private void UpdateReportTabButtonsStates()
        {
            _designerButton.Checked = _designerTabController.SelectedDesignerTab == DesignerTab.Designer;
            _codeButton.Checked = _designerTabController.SelectedDesignerTab == DesignerTab.Script;
            _previewButton.Checked = _designerTabController.SelectedDesignerTab == DesignerTab.Preview;
        }

        #endregion
        #region Mouse mode buttons
        private void SelectModeButtonClick(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.MouseModeSelect);
            UpdateMouseModeButtonsStates();
        }

        private void PanModeButtonClick(object sender, EventArgs e)
        {
            ExecuteAction(DesignerAction.MouseModePan);
            UpdateMouseModeButtonsStates();
        }

        private void UpdateMouseModeButtonsStates()
        {
            QueryActionChecked(_selectModeButton, DesignerAction.MouseModeSelect);
            QueryActionChecked(_panModeButton, DesignerAction.MouseModePan);
        }

        #endregion
        #endregion

        #region ReportDesignerImpl
        /// <summary>
        /// Resolved from the designer host on first use and cached. A null result is not cached, so
        /// the host is asked again on the next access.
        /// </summary>
        private IDdrReport ReportDesignerImpl
        {
            get
            {
                if (_reportDesignerImpl == null)
                {
                    if (_designerHost != null!)
                    {
                        _reportDesignerImpl = _designerHost.GetService(typeof(IDdrReport)) as IDdrReport;
                    }
                }
                return _reportDesignerImpl;
            }
        }
        #endregion

        #region DesingerAction

        /// <summary>
        /// Null unless the constructor's designer argument is a ReportDesigner.
        /// </summary>
        private GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.ICommandProcessor CommandProcessor =>
            (_reportDesigner as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)?.CommandProcessor;

        /// <summary>
        /// The IDdrReport service takes priority. Otherwise the action is mapped to a menu command
        /// and sent to the command processor, with the argument wrapped in a one-element array even
        /// when it is null.
        /// </summary>
        private void ExecuteAction(DesignerAction action, object argument = null)
        {
            if (this.ReportDesignerImpl != null)
            {
                ReportDesignerImpl.ExecuteAction(action, argument);
                return;
            }

            var commandProcessor = CommandProcessor;
            commandProcessor?.ProcessMenuCommand(Designer.Map(action), new[] { argument });
        }

        /// <summary>
        /// Returns null when neither route yields a boolean, which callers treat as unknown state.
        /// </summary>
        private bool? QueryActionChecked(DesignerAction action)
        {
            if (ReportDesignerImpl != null)
            {
                return ReportDesignerImpl.QueryActionChecked(action);
            }

            var commandProcessor = CommandProcessor;
            if (commandProcessor != null)
            {
                var res = commandProcessor.GetCommandState(Designer.Map(action)).Value;
                if (res is bool b)
                {
                    return b;
                }
            }

            return null;
        }

        /// <summary>
        /// Both routes run when both are available, so a boolean from the command processor is the
        /// value that stays. If neither gives a boolean, the button keeps its previous Checked
        /// value.
        /// </summary>
        private void QueryActionChecked(FlatButton button, DesignerAction action)
        {
            if (ReportDesignerImpl != null)
            {
                button.Checked = ReportDesignerImpl.QueryActionChecked(action);
            }

            var commandProcessor = CommandProcessor;
            if (commandProcessor != null)
            {
                var res = commandProcessor.GetCommandState(Designer.Map(action)).Value;
                if (res is bool b)
                {
                    button.Checked = b;
                }
            }
        }

        /// <summary>
        /// Returns the raw state value, or null when no route is available.
        /// </summary>
        private object QueryActionValue(DesignerAction action)
        {
            if (ReportDesignerImpl != null)
            {
                return ReportDesignerImpl.QueryActionValue(action);
            }

            var commandProcessor = CommandProcessor;
            return commandProcessor?.GetCommandState(Designer.Map(action)).Value;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Unsubscribes from the designer's tool panel event and clears the tab controller's
        /// selection by setting it to -1. Reading Designer here may still query the host if it was
        /// never resolved.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (Designer != null!)
                {
                    Designer.ToolPanelChanged -= DesignerOnToolPanelChanged;
                }

                if (_designerTabController != null!)
                {
                    _designerTabController.SelectedIndex = -1;
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Pairs a toolbar button with its icon and whether UpdateIcons may recolor that icon.
        /// </summary>
        private class ButtonInfo
        {
            public ButtonBase Button { get; set; }
            public Bitmap Bitmap { get; set; }
            public bool Invertible { get; set; }
        }
    }
}
