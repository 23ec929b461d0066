/*
 * Builds a smart-panel editor for the corner radii of a rounded rectangle item. The editor has a
 * preview drawn by its own SmartPanelBehaviorService, grab-handle glyphs, four corner checkboxes
 * and a choice between one shared radius and separate radii. The constructor first limits stored
 * radii to half the item's smaller side. It then builds the controls, ties each checkbox to its
 * corner glyph through Tag, and tells the RectangleRoundingsController which corners are enabled.
 * Dragging a handle raises RoundingChanged, which turns preview pixels back into report lengths.
 * Checkbox and radio changes push values the other way, and every write goes through
 * RectangleRoundingsEditorUtils.SetCornersRadius.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Controls;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    // custom editor for DesignRoundingRadius
    internal sealed class RectangleRoundingsEditor : DesignerActionContainer
    {
        #region private fields

        /// <summary>
        /// Pixel sizes for the layout; each is passed through DpiScaler before use.
        /// </summary>
        private const int DefaultCheckBoxSize = 15;
        private const int RoundingsEditorIndent = 5;
        private const int RoundingsEditorPanelHeight = 100;

        private readonly SmartPanelBehaviorService _behaviorService;
        private readonly ReportItemDesigner _rectangleDesigner;
        private LengthExpressionInfoConverter _lengthExpressionInfoConverter;
        private readonly RectangleRoundingsController _roundingsController;
        private readonly IRoundingRadiusHolder _roundedShapeDesigner;

        // Correct corner order is important for proper initialization of the "default rounding value" controls groups
        private readonly CornerType[] _corners = new CornerType[]
                                                                     {
                                                                         CornerType.TopLeft,
                                                                         CornerType.TopRight,
                                                                         CornerType.BottomLeft,
                                                                         CornerType.BottomRight
                                                                     };

        /// <summary>
        /// One glyph for each single corner plus the CornerType.All glyph; ManageGlyphs shows
        /// either the All glyph alone or the four single-corner glyphs.
        /// </summary>
        private readonly Dictionary<CornerType, GrabHandleGlyph> _grabHandles =
            new Dictionary<CornerType, GrabHandleGlyph>(5);

        /// <summary>
        /// Filled by InitializeComponent in _corners order; the constructor then stores the
        /// matching glyph in each box's Tag, which is how GetCornerType maps a box back to its
        /// corner.
        /// </summary>
        private readonly Dictionary<CornerType, CheckBoxEx> _cornerBoxes =
            new Dictionary<CornerType, CheckBoxEx>(4);

        /// <summary>
        /// When checked, only the All handle is shown and RadiusUsageChanged copies one enabled
        /// corner's radius to the other enabled corners.
        /// </summary>
        private RadioButtonEx _sameRadiusButton;
        private RadioButtonEx _differentRadiusButton;
        private Panel _roundingsEditorPanel;
        private Panel _rectanglePanel;

        #endregion private fields

        #region constructor

        public RectangleRoundingsEditor(IServiceProvider serviceProvider,
            ReportItemDesigner rectangleDesigner)
            : base(serviceProvider, false)
        {
            // With a null designer the constructor stops here, so no controls, glyphs or
            // controller are created and the editor stays empty.
            if (rectangleDesigner == null)
                return;
            _rectangleDesigner = rectangleDesigner;
            // The designer must also implement IRoundingRadiusHolder; otherwise this cast throws
            // InvalidCastException.
            _roundedShapeDesigner = (IRoundingRadiusHolder)rectangleDesigner;

            _behaviorService = new SmartPanelBehaviorService();
            _roundingsController = new RectangleRoundingsController(_behaviorService, _rectangleDesigner);
            _roundingsController.RoundingChanged += RoundingChanged;

            // Initialize the grab handles glyphs to allow the controller retrieve them.
            _grabHandles.Add(CornerType.All, new AllCornersHandleGlyph(_behaviorService, _roundingsController));
            _grabHandles.Add(CornerType.TopLeft, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.TopLeft));
            _grabHandles.Add(CornerType.TopRight, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.TopRight));
            _grabHandles.Add(CornerType.BottomLeft, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.BottomLeft));
            _grabHandles.Add(CornerType.BottomRight, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.BottomRight));
            // The border glyphs stay on the adorner for the editor's lifetime; RemoveAdorners
            // takes away only the grab handles.
            _behaviorService.AddToDefaultAdorner(new RectangleDashedBorderGlyph(_behaviorService, _roundingsController));
            _behaviorService.AddToDefaultAdorner(new RectangleSolidBorderGlyph(_behaviorService, _roundingsController));
            // Clamping runs before the controls exist, so the checkbox states set later are read
            // from the clamped values.
            AdjustRoundings();
            InitializeComponent();

            // Set all the corner boxes tags.
            foreach (var cornerBoxPair in _cornerBoxes)
            {
                // GetCornerType reads these tags in the loop below, so they must be assigned
                // first.
                cornerBoxPair.Value.Tag = _grabHandles[cornerBoxPair.Key];
            }
            // The boxes are checked here before CheckedChanged is subscribed, so restoring the
            // initial state does not run CornerBoxChanged and write values back to the item.
            InitializeCornerBoxes();
            foreach (var cornerBox in _cornerBoxes.Values)
            {
                _roundingsController.SetRoundingEnabled(GetCornerType(cornerBox), cornerBox.Checked);
                cornerBox.CheckedChanged += CornerBoxChanged;
            }
            // Only the same-radius button is subscribed; its CheckedChanged fires whenever its
            // Checked state flips, in either direction.
            _sameRadiusButton.CheckedChanged += RadiusUsageChanged;
        }

        /// <summary>
        /// No radius may exceed half the item's smaller side. For example, on a 2 in by 1 in item
        /// the limit is 0.5 in, so a stored default of 0.75 in is rewritten as 0.5 in in the
        /// culture's unit. The Default value and each corner are checked separately.
        /// </summary>
        private void AdjustRoundings()
        {
            var smallerLength = _rectangleDesigner.ComponentWidth;
            if (smallerLength > _rectangleDesigner.ComponentHeight)
                smallerLength = _rectangleDesigner.ComponentHeight;
            var maxRoundingForLength = Length.FromTwips(smallerLength.ToTwips() / 2, RectangleRoundingsEditorUtils.GetOriginalUnit());
            var defaultRadius = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All);
            if (_rectangleDesigner.Evaluator.EvaluateAsLength(defaultRadius) > maxRoundingForLength)
            {
                SetCornerValue(maxRoundingForLength, CornerType.All);
            }
            foreach (var cornerType in _corners)
            {
                var cornerExpression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, cornerType);
                if (_rectangleDesigner.Evaluator.EvaluateAsLength(cornerExpression) > maxRoundingForLength)
                {
                    SetCornerValue(maxRoundingForLength, cornerType);
                }
            }
        }

        #endregion constructor

        #region private methods
        /// <summary>
        /// ManageGlyphs runs first so the right handles are shown. When switching to a shared
        /// radius with two or more enabled corners, the first enabled corner in TopLeft, TopRight,
        /// BottomLeft order gives its radius to the enabled corners after it. For example, TopLeft
        /// off, TopRight 0.3 in and BottomRight 0.1 in leaves BottomRight at 0.3 in. In every other
        /// case only the controller is refreshed.
        /// </summary>
        private void RadiusUsageChanged(object sender, EventArgs e)
        {
            ManageGlyphs();
            if (_sameRadiusButton.Checked)
            {
                if (SelectedCornersCount >= 2)
                {
                    if (_roundingsController.IsEnabledRounding(CornerType.TopLeft))
                    {
                        SetRoundings(GetRoundingRadius(CornerType.TopLeft),
                            new[] { CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight });
                        return;
                    }
                    if (_roundingsController.IsEnabledRounding(CornerType.TopRight))
                    {
                        SetRoundings(GetRoundingRadius(CornerType.TopRight),
                            new[] { CornerType.BottomLeft, CornerType.BottomRight });
                        return;
                    }
                    if (_roundingsController.IsEnabledRounding(CornerType.BottomLeft))
                    {
                        SetRoundings(GetRoundingRadius(CornerType.BottomLeft),
                            new[] { CornerType.BottomRight });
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
        /// Corners in the list that are not enabled are skipped and keep their stored values; the
        /// controller and preview are refreshed once, after all writes.
        /// </summary>
        private void SetRoundings(Length roundingRadius, IEnumerable<CornerType> corners)
        {
            foreach (var cornerType in corners.Where(corner => _roundingsController.IsEnabledRounding(corner)))
            {
                SetCornerValue(roundingRadius, cornerType);
            }
            _roundingsController.UpdateRoundings();
            _behaviorService.Invalidate();
        }

        /// <summary>
        /// A single corner with an empty expression falls back to the Default expression. An empty
        /// Default yields zero in the culture's unit, so the result is never taken from an empty
        /// expression.
        /// </summary>
        private Length GetRoundingRadius(CornerType cornerType)
        {
            var originalUnit = RectangleRoundingsEditorUtils.GetOriginalUnit();
            var defaultRadius = Length.FromTwips(0, originalUnit);

            var radiusExpression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, cornerType);
            if (cornerType == CornerType.All)
            {
                return DesignerHelpers.IsEmptyExpression(radiusExpression)
                           ? defaultRadius
                           : _rectangleDesigner.Evaluator.EvaluateAsLength(radiusExpression);
            }
            if (DesignerHelpers.IsEmptyExpression(radiusExpression))
            {
                radiusExpression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All);
            }
            return DesignerHelpers.IsEmptyExpression(radiusExpression)
                           ? defaultRadius
                           : _rectangleDesigner.Evaluator.EvaluateAsLength(radiusExpression);
        }

        /// <summary>
        /// Counts corners the controller has enabled, not checkbox states; CornerBoxChanged keeps
        /// the two in step.
        /// </summary>
        private int SelectedCornersCount
        {
            get
            {
                var result = 0;
                foreach (var cornerType in _corners)
                {
                    if (_roundingsController.IsEnabledRounding(cornerType))
                        result++;
                }
                return result;
            }
        }
        #endregion

        #region private event handlers

        /// <summary>
        /// The controller reports radii in preview pixels, and each is converted back to a report
        /// length before it is stored. For an All event, every checked corner gets its own
        /// converted value. A single-corner event changes that corner only if its box is checked,
        /// and unchecked corners are never written.
        /// </summary>
        private void RoundingChanged(RoundingChangedEventArgs e)
        {
            if (e == null)
                return;

            if (e.CornerType == CornerType.All)
            {
                foreach (var box in _cornerBoxes.Values)
                {
                    if (box.Checked)
                    {
                        var intCornerRadius = e.RectangleRoundings.GetRounding(GetCornerType(box));
                        var cornerRadius = RectangleRoundingsEditorUtils.ToDesignCornerRadius(_behaviorService, _rectangleDesigner, intCornerRadius);
                        SetCornerValue(cornerRadius, GetCornerType(box));
                    }
                }
            }
            else
            {
                var checkBox = _cornerBoxes[e.CornerType];
                if (checkBox.Checked)
                {
                    var radius = e.RectangleRoundings.GetRounding(GetCornerType(checkBox));
                    var cornerRadius = RectangleRoundingsEditorUtils.ToDesignCornerRadius(_behaviorService, _rectangleDesigner, radius);
                    SetCornerValue(cornerRadius, GetCornerType(checkBox));
                }
            }
        }

        #endregion private event handlers

        #region initialization

        /// <summary>
        /// The different-radius button is checked first, then the same-radius button only when all
        /// four stored radii fall into one equal group. A positive Default radius checks all four
        /// boxes; otherwise a box is checked only for a corner whose own radius is positive.
        /// </summary>
        private void InitializeCornerBoxes()
        {
            var equalRadiuses = RectangleRoundingsEditorUtils.GetEqualCorners(_corners, _rectangleDesigner);
            _differentRadiusButton.Checked = true;
            if (equalRadiuses.Count == 1)
            {
                _sameRadiusButton.Checked = true;
            }

            foreach (var corner in _corners)
            {
                var expr = _rectangleDesigner.Evaluator.EvaluateAsLength(RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All));
                var cornerRadius = _rectangleDesigner.Evaluator.EvaluateAsLength(RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, corner));
                var defaultCornerRadius = Length.FromTwips(0, RectangleRoundingsEditorUtils.GetOriginalUnit());
                if (cornerRadius > Length.FromTwips(0, RectangleRoundingsEditorUtils.GetOriginalUnit()) && corner != CornerType.All || expr > defaultCornerRadius)
                {
                    SetCornerCheckBox(corner, true);
                }
            }
            // Runs after both radio states are final, so the glyphs shown match the chosen mode.
            ManageGlyphs();
        }

        /// <summary>
        /// Every handle is removed before the needed ones are added, so repeated calls never leave
        /// duplicate or stale handles on the adorner.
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
                foreach (var cornerType in _cornerBoxes.Keys)
                {
                    _behaviorService.AddToDefaultAdorner(_grabHandles[cornerType]);
                }
            }
            _behaviorService.Invalidate();
        }

        /// <summary>
        /// CornerType.All applies the state to every box; any other value must be a key of
        /// _cornerBoxes.
        /// </summary>
        private void SetCornerCheckBox(CornerType cornerType, bool isChecked)
        {
            if (cornerType == CornerType.All)
            {
                foreach (var box in _cornerBoxes.Values)
                {
                    box.Checked = isChecked;
                }
            }
            else
            {
                _cornerBoxes[cornerType].Checked = isChecked;
            }
        }

        #endregion initialization

        #region helpers

        /// <summary>
        /// Depends on Tag holding a GrabHandleGlyph, which the constructor assigns to every box.
        /// </summary>
        private static CornerType GetCornerType(CheckBoxEx checkBox)
        {
            return ((GrabHandleGlyph)checkBox.Tag).CornerType;
        }

        /// <summary>
        /// The length is formatted as text and parsed back by the converter into the ExpressionInfo
        /// form that SetCornersRadius stores.
        /// </summary>
        private void SetCornerValue(Length value, CornerType cornerType)
        {
            var roundingRadius = (ExpressionInfo)LengthConverter.ConvertFromString(value.ToString());
            SetCornerValue(roundingRadius, cornerType);
        }

        private void SetCornerValue(ExpressionInfo roundingRadius, CornerType cornerType)
        {
            RectangleRoundingsEditorUtils.SetCornersRadius(ServiceProvider, _behaviorService, _rectangleDesigner,
                cornerType, roundingRadius);
        }

        /// <summary>
        /// The converter is created on first use and then reused.
        /// </summary>
        private LengthExpressionInfoConverter LengthConverter
        {
            get
            {
                return _lengthExpressionInfoConverter ?? (_lengthExpressionInfoConverter = new LengthExpressionInfoConverter());
            }
        }
        #endregion helpers

        #region visual designer

        /// <summary>
        /// Lays the editor out as a 3x3 table: checkboxes sit in the four corner cells, and the
        /// preview panel, which hosts the adorner control, spans all three rows of the middle
        /// column. The middle column takes the remaining width. Both radio buttons and the table
        /// are grouped under one category.
        /// </summary>
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                AutoSize = true;
                Controls.Clear();

                _sameRadiusButton = new RadioButtonEx(ServiceProvider);
                _differentRadiusButton = new RadioButtonEx(ServiceProvider);

                _sameRadiusButton.Text = CommonSmartPanel.UseSameRadius;
                _sameRadiusButton.Indentions = 1;
                _differentRadiusButton.Text = CommonSmartPanel.UseDifferentRadius;
                _differentRadiusButton.Indentions = 1;

                _roundingsEditorPanel = new PanelEx()
                {
                    AutoSize = true,
                    Padding = Padding.Empty,
                    Margin = Padding.Empty,
                    Dock = DockStyle.Top
                };

                _rectanglePanel = new PanelEx()
                {
                    Padding = Padding.Empty,
                    Margin = Padding.Empty,
                    Dock = DockStyle.Top,
                    Height = DpiScaler.ScaleToCurrentDpiY(RoundingsEditorPanelHeight)
                };

                var container = new TableLayoutPanel()
                {
                    AutoSize = true,
                    Padding = Padding.Empty,
                    Margin = Padding.Empty,
                    Dock = DockStyle.Top,
                    ColumnCount = 3,
                    RowCount = 3
                };
                container.RowStyles.Add(new RowStyle());
                container.RowStyles.Add(new RowStyle());
                container.RowStyles.Add(new RowStyle());
                container.ColumnStyles.Add(new ColumnStyle());
                container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1));
                container.ColumnStyles.Add(new ColumnStyle());

                container.Controls.Add(_rectanglePanel, 1, 0);
                container.SetRowSpan(_rectanglePanel, 3);

                foreach (var corner in _corners)
                {
                    var cornerBox = new CheckBoxEx(ServiceProvider)
                    {
                        Size = DpiScaler.ScaleToCurrentDpi(new Size(DefaultCheckBoxSize, DefaultCheckBoxSize)),
                        Margin = new Padding(DpiScaler.ScaleToCurrentDpiX(RoundingsEditorIndent)),
                        Padding = Padding.Empty
                    };
                    _cornerBoxes.Add(corner, cornerBox);

                    switch (corner)
                    {
                        case CornerType.TopLeft:
                            container.Controls.Add(cornerBox, 0, 0);
                            break;

                        case CornerType.TopRight:
                            container.Controls.Add(cornerBox, 2, 0);
                            break;

                        case CornerType.BottomLeft:
                            container.Controls.Add(cornerBox, 0, 2);
                            break;

                        case CornerType.BottomRight:
                            container.Controls.Add(cornerBox, 2, 2);
                            break;
                    }
                }

                _roundingsEditorPanel.Controls.Add(container);

                _rectanglePanel.Controls.Add(_behaviorService.AdornerWindowControl);
                _behaviorService.AdornerWindowControl.Dock = DockStyle.Fill;
                _behaviorService.AdornerWindowControl.BackColor = Color.White;

                var category = Category(CommonSmartPanel.RoundedRectangle, new Control[] { _sameRadiusButton, _differentRadiusButton, _roundingsEditorPanel });

                Controls.Add(category);
            }
        }

        #endregion visual designer

        /// <summary>
        /// Checking a box in shared-radius mode gives that corner the shared radius from
        /// GetDefaultRadius (the first positive corner, else Default), unless the corner already
        /// holds that expression. In different-radius mode, checking leaves the stored value as it
        /// is. Unchecking writes zero. The controller is updated last so it sees the value just
        /// written.
        /// </summary>
        private void CornerBoxChanged(object sender, EventArgs e)
        {
            var checkBox = (CheckBoxEx)sender;
            if (checkBox.Checked)
            {
                if (_sameRadiusButton.Checked)
                {
                    var defaultRadius = RectangleRoundingsEditorUtils.GetDefaultRadius(_rectangleDesigner);

                    if (defaultRadius != RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, GetCornerType(checkBox)))
                    {
                        SetCornerValue(defaultRadius, GetCornerType(checkBox));
                    }
                }
            }
            else
            {
                var originalUnit = RectangleRoundingsEditorUtils.GetOriginalUnit();
                SetCornerValue(Length.FromTwips(0, originalUnit), GetCornerType(checkBox));
            }
            _roundingsController.SetRoundingEnabled(GetCornerType(checkBox), checkBox.Checked);
            _roundingsController.UpdateRoundings();
            _behaviorService.Invalidate();
        }

        /// <summary>
        /// Removes the four corner handles and the All handle, leaving the two border glyphs in
        /// place.
        /// </summary>
        private void RemoveAdorners()
        {
            foreach (var glyphPair in _corners)
            {
                _behaviorService.RemoveFromDefaultAdorner(_grabHandles[glyphPair]);
            }
            _behaviorService.RemoveFromDefaultAdorner(_grabHandles[CornerType.All]);
        }

        #region dispose

        /// <summary>
        /// The editor created the behavior service, so it disposes it; the service is null when the
        /// constructor returned early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_behaviorService != null)
                        _behaviorService.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
