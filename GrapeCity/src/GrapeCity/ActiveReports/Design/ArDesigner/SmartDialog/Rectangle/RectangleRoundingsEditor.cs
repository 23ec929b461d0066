/*
 * Builds the smart-panel section for choosing rounded corners on a rectangle control: two radio
 * buttons pick one shared radius or separate radii, four corner check boxes enable each corner,
 * and a small preview hosts draggable grab handles. The controller raises RoundingChanged when a
 * handle is dragged, and the editor writes the new radius back through the designer and refreshes
 * the property grid. Checking, unchecking or switching modes also writes radii and tells the
 * controller which corners are enabled. Layout is computed once per OnLayout and cached for
 * GetDesiredSize.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using ClassResources = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
    internal sealed class RectangleRoundingsEditor : DesignerActionContainer
    {
        /// <summary>
        /// False while InitializeComponent builds the controls, so DoLayout does nothing until the
        /// controls exist.
        /// </summary>
        private bool _isInitialized;
        private RadioButtonEx _sameRadiusButton;
        private RadioButtonEx _differentRadiusButton;
        private Panel _roundingsEditorPanel;
        private Panel _rectanglePanel;

        /// <summary>
        /// Size.Empty marks the layout as stale; any other value is the last result of DoLayout.
        /// </summary>
        private Size _cachedLayoutSize;

        private const int RoundingsEditorIndent = 5;
        private const int RoundingsEditorPanelHeight = 150;

        private readonly SmartPanelBehaviorService _behaviorService;
        private readonly ReportControlDesigner _rectangleDesigner;
        private IComponentChangeService _componentChangeService;
        private LengthExpressionInfoConverter _lengthExpressionInfoConverter;

        private readonly RectangleRoundingsController _roundingsController;
        private readonly CornersRadius _cornersRadius;

        /// <summary>
        /// Holds five handles: the shared CornerType.All handle plus one for each corner.
        /// </summary>
        private readonly Dictionary<CornerType, GrabHandleGlyph> _grabHandles =
            new Dictionary<CornerType, GrabHandleGlyph>(5);

        private readonly Dictionary<CornerType, CheckBoxEx> _cornerBoxes = new Dictionary<CornerType, CheckBoxEx>(4);

        private readonly CornerType[] _corners =
        {
            CornerType.TopLeft, CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight
        };

        /// <summary>
        /// A null designer returns at once, before any controller, glyph or child control is
        /// created.
        /// </summary>
        public RectangleRoundingsEditor(IServiceProvider serviceProvider, ReportControlDesigner rectangle)
            : base(serviceProvider, true)
        {
            if (rectangle == null)
            {
                return;
            }

            _rectangleDesigner = rectangle;
            // Snapshot of the radii when the editor opens; only InitializeCornerBoxes reads it.
            _cornersRadius = RectangleRoundingsEditorUtils.GetCornersRadius(rectangle);

            _behaviorService = new SmartPanelBehaviorService();
            _roundingsController = new RectangleRoundingsController(ServiceProvider, _behaviorService,
                _rectangleDesigner);
            _roundingsController.RoundingChanged += RoundingChanged;

            _grabHandles.Add(CornerType.All, new AllCornersHandleGlyph(_behaviorService, _roundingsController));
            _grabHandles.Add(CornerType.TopLeft,
                new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.TopLeft));
            _grabHandles.Add(CornerType.TopRight,
                new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.TopRight));
            _grabHandles.Add(CornerType.BottomLeft,
                new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.BottomLeft));
            _grabHandles.Add(CornerType.BottomRight,
                new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.BottomRight));

            _behaviorService.AddToDefaultAdorner(new RectangleDashedBorderGlyph(_behaviorService,
                _roundingsController));
            _behaviorService.AddToDefaultAdorner(new RectangleSolidBorderGlyph(_behaviorService, _roundingsController));

            InitializeComponent();

            // Each box's Tag holds its corner's glyph, and GetCornerType reads the corner back
            // from it, so this must run before anything calls GetCornerType.
            foreach (KeyValuePair<CornerType, CheckBoxEx> cb in _cornerBoxes)
            {
                cb.Value.Tag = _grabHandles[cb.Key];
            }

            // Check states are set before CheckedChanged is subscribed, so the initial checks
            // write no radius.
            InitializeCornerBoxes();

            foreach (CheckBoxEx chb in _cornerBoxes.Values)
            {
                _roundingsController.SetRoundingEnabled(GetCornerType(chb), chb.Checked);
                chb.CheckedChanged += CornerBoxChanged;
            }

            // Subscribed after InitializeCornerBoxes, so choosing the starting mode does not run
            // RadiusUsageChanged.
            _sameRadiusButton.CheckedChanged += RadiusUsageChanged;
        }

        /// <summary>
        /// Runs whenever the same-radius button's checked state changes in either direction. It
        /// first swaps the visible handles. On entering shared mode with two or more enabled
        /// corners, it copies the radius of the first enabled corner, checked in the order
        /// top-left, top-right, bottom-left, to every enabled corner. For example, with top-left
        /// off, top-right at 10 and bottom-right at 4, both end at 10. With fewer than two enabled
        /// corners, it only refreshes the controller.
        /// </summary>
        private void RadiusUsageChanged(object sender, EventArgs e)
        {
            ManageGlyphs();
            if (_sameRadiusButton.Checked)
            {
                // If the top-left, top-right and bottom-left corners are all disabled, at most one
                // corner is enabled, so one of the three branches below always matches.
                if (SelectedCornersCount >= 2)
                {
                    // Reads the radii as they are now, not the snapshot taken in the constructor.
                    var cr = RectangleRoundingsEditorUtils.GetCornersRadius(_rectangleDesigner);
                    if (_roundingsController.IsEnabledRounding(CornerType.TopLeft))
                    {
                        SetRoundings(RectangleRoundingsEditorUtils.GetRadius(cr, CornerType.TopLeft), new[]
                        {
                            CornerType.TopLeft, CornerType.TopRight,
                            CornerType.BottomLeft, CornerType.BottomRight
                        });
                        return;
                    }

                    if (_roundingsController.IsEnabledRounding(CornerType.TopRight))
                    {
                        SetRoundings(RectangleRoundingsEditorUtils.GetRadius(cr, CornerType.TopRight), new[]
                        {
                            CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight
                        });
                        return;
                    }

                    if (_roundingsController.IsEnabledRounding(CornerType.BottomLeft))
                    {
                        SetRoundings(RectangleRoundingsEditorUtils.GetRadius(cr, CornerType.BottomLeft), new[]
                        {
                            CornerType.BottomLeft, CornerType.BottomRight
                        });
                        return;
                    }
                }
                else
                {
                    _roundingsController.UpdateRoundings();
                    return;
                }
            }
            else
            {
                _roundingsController.UpdateRoundings();
            }
        }

        /// <summary>
        /// Writes the value only to the listed corners that are enabled, without a registered
        /// transaction, then refreshes the controller and redraws the preview.
        /// </summary>
        private void SetRoundings(float roundingValue, IEnumerable<CornerType> roundingCorners)
        {
            foreach (CornerType crnr in roundingCorners.Where(cc => _roundingsController.IsEnabledRounding(cc)))
            {
                SetCornerValue(roundingValue, crnr, false);
            }

            _roundingsController.UpdateRoundings();
            _behaviorService.Invalidate();
        }

        private int SelectedCornersCount =>
            _corners.Count<CornerType>(cr => _roundingsController.IsEnabledRounding(cr));

        /// <summary>
        /// Handles a handle drag from the controller. For the shared handle, every checked corner
        /// gets its own value from the event's roundings. For a single handle, only that corner is
        /// written, and only if its box is checked. These writes register a transaction, unlike the
        /// writes made from the check boxes and radio buttons.
        /// </summary>
        private void RoundingChanged(RoundingChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.CornerType == CornerType.All)
            {
                foreach (CheckBoxEx chb in _cornerBoxes.Values)
                {
                    if (chb.Checked)
                    {
                        var val = e.RectangleRoundings.GetRounding(GetCornerType(chb));
                        SetCornerValue(val, GetCornerType(chb), true);
                    }
                }

                return;
            }

            CheckBoxEx checkBox = _cornerBoxes[e.CornerType];
            if (checkBox.Checked)
            {
                var val = e.RectangleRoundings.GetRounding(GetCornerType(checkBox));
                SetCornerValue(val, GetCornerType(checkBox), true);
            }
        }

        /// <summary>
        /// Per-corner mode is the default. The editor starts in shared mode only when
        /// GetEqualCorners returns exactly one entry. A corner starts checked when its own radius
        /// or the CornerType.All radius is positive, so an All radius above zero checks all four.
        /// </summary>
        private void InitializeCornerBoxes()
        {
            var eqRadCorners = RectangleRoundingsEditorUtils.GetEqualCorners(_corners, _rectangleDesigner);
            _differentRadiusButton.Checked = true;
            if (eqRadCorners.Count == 1)
            {
                _sameRadiusButton.Checked = true;
            }

            CornerType[] corners = _corners;
            if (corners != null)
            {
                float allCorners = RectangleRoundingsEditorUtils.GetRadius(_cornersRadius, CornerType.All);
                foreach (CornerType corner in corners)
                {
                    if (RectangleRoundingsEditorUtils.GetRadius(_cornersRadius, corner) > 0 || allCorners > 0)
                    {
                        SetCornerCheckBox(corner, true);
                    }
                }
            }

            ManageGlyphs();
        }

        /// <summary>
        /// Removes all five handles first, so switching modes never adds a handle twice. Then it
        /// adds either the shared handle or the four corner handles and redraws.
        /// </summary>
        private void ManageGlyphs()
        {
            RemoveAdorners();
            if (_sameRadiusButton.Checked)
            {
                _behaviorService.AddToDefaultAdorner(_grabHandles[CornerType.All]);
            }
            else
            {
                foreach (CornerType crnr in _cornerBoxes.Keys)
                {
                    _behaviorService.AddToDefaultAdorner(_grabHandles[crnr]);
                }
            }

            _behaviorService.Invalidate();
        }

        /// <summary>
        /// CornerType.All sets all four boxes; any other value sets the single box for that corner.
        /// </summary>
        private void SetCornerCheckBox(CornerType cornerType, bool value)
        {
            if (cornerType == CornerType.All)
            {
                foreach (CheckBoxEx chbx in _cornerBoxes.Values)
                {
                    chbx.Checked = value;
                }

                return;
            }

            _cornerBoxes[cornerType].Checked = value;
        }

        /// <summary>
        /// Throws if the box's Tag is not a GrabHandleGlyph, so it relies on the tags set in the
        /// constructor.
        /// </summary>
        private static CornerType GetCornerType(CheckBoxEx checkBoxEx)
        {
            return ((GrabHandleGlyph)checkBoxEx.Tag).CornerType;
        }

        /// <summary>
        /// Every radius change goes through here, so the property grid reflects each write.
        /// </summary>
        private void SetCornerValue(float value, CornerType cornerType, bool registerTransaction)
        {
            RectangleRoundingsEditorUtils.SetCornersRadius(ServiceProvider, _behaviorService, _rectangleDesigner,
                cornerType, value, registerTransaction);

            UpdatePropertyGrid();
        }

        /// <summary>
        /// Assigning SelectedObject again makes the grid reload its values. Nothing happens when
        /// the service provider has no PropertyGrid.
        /// </summary>
        private void UpdatePropertyGrid()
        {
            if (ServiceProvider.GetService(typeof(PropertyGrid)) is PropertyGrid pg)
            {
                pg.SelectedObject = _rectangleDesigner.Control;
                pg.Update();
            }
        }

        private void InitializeComponent()
        {
            _isInitialized = false;
            var gbHeader = new ControlGroupHeadingLabel(ServiceProvider);
            _sameRadiusButton = new RadioButtonEx(ServiceProvider);
            _differentRadiusButton = new RadioButtonEx(ServiceProvider);
            _roundingsEditorPanel = new PanelEx();
            _rectanglePanel = new PanelEx();

            _cornerBoxes.Add(CornerType.TopLeft, new CheckBoxEx(ServiceProvider));
            _cornerBoxes.Add(CornerType.TopRight, new CheckBoxEx(ServiceProvider));
            _cornerBoxes.Add(CornerType.BottomLeft, new CheckBoxEx(ServiceProvider));
            _cornerBoxes.Add(CornerType.BottomRight, new CheckBoxEx(ServiceProvider));

            using (new SuspendLayoutTransaction(this))
            {
                using (new SuspendLayoutTransaction(_roundingsEditorPanel))
                {
                    Controls.Clear();
                    _roundingsEditorPanel.Controls.Clear();

                    gbHeader.Text = ClassResources.RoundedRectangle;
                    gbHeader.TabStop = false;

                    _sameRadiusButton.Text = ClassResources.UseSameRadius;
                    _sameRadiusButton.Indentions = 1;
                    _differentRadiusButton.Text = ClassResources.UseDifferentRadius;
                    _differentRadiusButton.Indentions = 1;

                    _roundingsEditorPanel.Margin = new Padding(0);
                    _roundingsEditorPanel.Padding = new Padding(0);
                    _roundingsEditorPanel.Height = RoundingsEditorPanelHeight;
                    _roundingsEditorPanel.Controls.Add(_rectanglePanel);
                    _rectanglePanel.Controls.Add(_behaviorService.AdornerWindowControl);
                    _behaviorService.AdornerWindowControl.Dock = DockStyle.Fill;
                    _behaviorService.AdornerWindowControl.BackColor = Color.White;
                    foreach (CheckBoxEx checkBox in _cornerBoxes.Values)
                    {
                        _roundingsEditorPanel.Controls.Add(checkBox);
                        checkBox.Margin = new Padding(0);
                        checkBox.Padding = new Padding(0);
                    }

                    Controls.Add(gbHeader);
                    Controls.Add(_sameRadiusButton);
                    Controls.Add(_differentRadiusButton);
                    Controls.Add(_roundingsEditorPanel);

                    ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
                }
            }

            _isInitialized = true;
        }

        /// <summary>
        /// When a corner is checked in the shared mode, it takes the radius of another checked
        /// corner. If no other corner is checked, it takes the designer default. The write happens
        /// only if the value differs by more than 0.001 from the corner's current radius.
        /// Unchecking a corner always writes 0 for it.
        /// </summary>
        private void CornerBoxChanged(object sender, EventArgs e)
        {
            // Unchecking writes 0 in either mode. Checking in per-corner mode writes nothing, and
            // the corner keeps its stored radius.
            CheckBoxEx chb = (CheckBoxEx)sender;
            if (chb.Checked)
            {
                if (_sameRadiusButton.Checked)
                {
                    var cr = GetSameCheckedRadius(chb);
                    var value = cr ?? RectangleRoundingsEditorUtils.GetDefaultRadius(_rectangleDesigner);
                    if (Math.Abs(value - RectangleRoundingsEditorUtils.GetRadius(
                        RectangleRoundingsEditorUtils.GetCornersRadius(_rectangleDesigner),
                        GetCornerType(chb))) > 0.001f)
                    {
                        SetCornerValue(value, GetCornerType(chb), false);
                    }
                }
            }
            else
            {
                SetCornerValue(0, GetCornerType(chb), false);
            }

            // The controller is told the new enabled state only after the radius is written, so
            // UpdateRoundings sees the final values.
            _roundingsController.SetRoundingEnabled(GetCornerType(chb), chb.Checked);
            _roundingsController.UpdateRoundings();
            _behaviorService.Invalidate();
        }

        /// <summary>
        /// Takes the first checked box, other than the one given, in the panel's control order, and
        /// reads its radius from the designer. Returns null when no other box is checked, so the
        /// caller falls back to the default radius.
        /// </summary>
        private float? GetSameCheckedRadius(CheckBoxEx exceptCheckBox)
        {
            CheckBoxEx checkedCheckBox = _roundingsEditorPanel.Controls.OfType<CheckBoxEx>()
                .FirstOrDefault(chb => chb != exceptCheckBox && chb.Checked);
            if (checkedCheckBox == null)
            {
                return null;
            }

            CornerType cornerType = GetCornerType(checkedCheckBox);
            return RectangleRoundingsEditorUtils.GetRadius(RectangleRoundingsEditorUtils.GetCornersRadius(_rectangleDesigner), cornerType);
        }

        /// <summary>
        /// Removes every handle whichever mode added them; ManageGlyphs depends on this.
        /// </summary>
        private void RemoveAdorners()
        {
            foreach (CornerType crnr in _corners)
            {
                _behaviorService.RemoveFromDefaultAdorner(_grabHandles[crnr]);
            }

            _behaviorService.RemoveFromDefaultAdorner(_grabHandles[CornerType.All]);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_behaviorService != null)
                    {
                        // The behavior service owns the adorner window shown in the preview and
                        // the glyphs added to it.
                        _behaviorService.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Clears the cache so DoLayout measures again with the current width.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Returns the cached size when one exists. Before initialization it returns Size.Empty
        /// without doing any layout.
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    CheckBoxEx tl = _cornerBoxes[CornerType.TopLeft];
                    CheckBoxEx tr = _cornerBoxes[CornerType.TopRight];
                    CheckBoxEx bl = _cornerBoxes[CornerType.BottomLeft];
                    CheckBoxEx br = _cornerBoxes[CornerType.BottomRight];

                    using (new SuspendLayoutTransaction(this, true))
                    {
                        using (new SuspendLayoutTransaction(_roundingsEditorPanel, true))
                        {
                            _roundingsEditorPanel.Top = _differentRadiusButton.Bottom;
                            _roundingsEditorPanel.Height = RoundingsEditorPanelHeight;
                            _roundingsEditorPanel.Width = Width;

                            // The boxes are 15 pixels square at 96 DPI, scaled by the screen DPI
                            // and truncated. At 144 DPI each side is 22.
                            bl.Size =
                                br.Size =
                                    tr.Size = tl.Size = new Size((int)(15f * GridSettings2.dpiX / 96.0f), (int)(15f * GridSettings2.dpiY / 96.0f));
                            tl.Location = new Point(RoundingsEditorIndent, 21);
                            tr.Location = new Point(_roundingsEditorPanel.Width - RoundingsEditorIndent - tr.Width, 21);
                            bl.Location = new Point(RoundingsEditorIndent,
                                _roundingsEditorPanel.Height - bl.Height - RoundingsEditorIndent - 12);
                            br.Location = new Point(_roundingsEditorPanel.Width - RoundingsEditorIndent - bl.Width,
                                _roundingsEditorPanel.Height - bl.Height - RoundingsEditorIndent - 12);

                            // The preview fills the gap between the top boxes. At a width of 200
                            // with 15-pixel boxes, the top-left box spans x 5 to 20 and the
                            // top-right box starts at 180, so the preview sits at x 20 and is 160
                            // wide and 145 tall.
                            _rectanglePanel.Location =
                                new Point(RoundingsEditorIndent + tl.Size.Width, RoundingsEditorIndent);
                            _rectanglePanel.Size = new Size(tr.Left - tl.Right,
                                _roundingsEditorPanel.Height - RoundingsEditorIndent);

                            // The reported height ends at the bottom of the corners panel, which
                            // sits directly below the per-corner radio button.
                            _cachedLayoutSize = new Size(Width, _roundingsEditorPanel.Bottom);
                        }
                    }
                }
            }

            return _cachedLayoutSize;
        }

        /// <summary>
        /// Ignores the proposed size and returns the width-based layout from DoLayout.
        /// </summary>
        public override Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }
    }
}
