/*
 * Edits the corner rounding radii of a rectangle from a smart panel. Two radio buttons choose
 * between one shared radius and separate radii. Check boxes at the corners of a preview switch
 * single corners on or off, and grab-handle glyphs in the behavior service's adorner window let
 * the user drag a radius. Radii are read by evaluating each corner's radius expression with the
 * rectangle designer's evaluator. They are written back through
 * RectangleRoundingsEditorUtils.SetCornersRadius, and after each change the roundings controller
 * is refreshed and the preview invalidated. InitializeComponent fills _cornerBoxes, and
 * InitializeCornerBoxes and the handlers index into that dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class RectangleRoundingsEditor : DesignerActionContainer
    {
        #region Private methods

        /// <summary>
        /// Caps every radius at half the shorter side of the component. The shared (All) expression
        /// is checked first, then each corner. Example: a 2in by 1in rectangle gives a maximum of
        /// 0.5in, so a stored radius of 0.8in is rewritten as 0.5in, while 0.3in is left as it is.
        /// </summary>
        private void AdjustRoundings()
        {
            // Starts as the width and ends as the smaller of width and height.
            var height = _rectangleDesigner.ComponentWidth;
            if (height > _rectangleDesigner.ComponentHeight)
                height = _rectangleDesigner.ComponentHeight;
            // Halved in twips, then expressed in the unit returned by GetOriginalUnit.
            var maxRounding = Length.FromTwips((float)height.ToTwips() / 2, RectangleRoundingsEditorUtils.GetOriginalUnit());
            if (_rectangleDesigner.Evaluator.EvaluateAsLength(RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All)) > maxRounding)
                SetCornerValue(maxRounding, CornerType.All);
            foreach (CornerType type in _corners)
            {
                ExpressionInfo radiusExpression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, type);
                if (_rectangleDesigner.Evaluator.EvaluateAsLength(radiusExpression) > maxRounding)
                    SetCornerValue(maxRounding, type);
            }
        }

        /// <summary>
        /// Swaps the handles first so they match the chosen mode. In shared mode with at least two
        /// enabled corners, the first enabled corner in the order TopLeft, TopRight, BottomLeft
        /// supplies the radius for the enabled corners after it. Example: with only TopRight and
        /// BottomRight enabled, BottomRight takes TopRight's radius. Otherwise the controller is
        /// only refreshed.
        /// </summary>
        private void RadiusUsageChanged(object sender, EventArgs e)
        {
            ManageGlyphs();
            if (_sameRadiusButton.Checked)
            {
                if (SelectedCornersCount >= 2)
                {
                    if (_roundingsController.IsEnabledRounding(CornerType.TopLeft))
                        SetRoundings(GetRoundingRadius(CornerType.TopLeft),
                            new[] { CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight });
                    else if (_roundingsController.IsEnabledRounding(CornerType.TopRight))
                        SetRoundings(GetRoundingRadius(CornerType.TopRight),
                            new[] { CornerType.BottomLeft, CornerType.BottomRight });
                    else if (_roundingsController.IsEnabledRounding(CornerType.BottomLeft))
                        SetRoundings(GetRoundingRadius(CornerType.BottomLeft), new[] { CornerType.BottomRight });
                }
                else _roundingsController.UpdateRoundings();
            }
            else _roundingsController.UpdateRoundings();
        }

        /// <summary>
        /// Corners in types that the controller reports as disabled are skipped and keep their
        /// value.
        /// </summary>
        private void SetRoundings(Length length, IEnumerable<CornerType> types)
        {
            foreach (CornerType type in types.Where(_ => _roundingsController.IsEnabledRounding(_)))
                SetCornerValue(length, type);
            _roundingsController.UpdateRoundings();

            _behaviorService.Invalidate();
        }

        /// <summary>
        /// A corner with an empty expression falls back to the shared All expression. If that is
        /// empty too, or if All was asked for and is empty, zero in the original unit is returned.
        /// </summary>
        private Length GetRoundingRadius(CornerType type)
        {
            Length.Unit unit = RectangleRoundingsEditorUtils.GetOriginalUnit();
            Length defaultRadius = Length.FromTwips(0, unit);
            ExpressionInfo expression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, type);
            if (type == CornerType.All)
                return DesignerHelper.IsEmptyExpression(expression) ? defaultRadius : _rectangleDesigner.Evaluator.EvaluateAsLength(expression);
            if (DesignerHelper.IsEmptyExpression(expression))
                expression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All);
            return DesignerHelper.IsEmptyExpression(expression) ? defaultRadius : _rectangleDesigner.Evaluator.EvaluateAsLength(expression);
        }

        /// <summary>
        /// Ranges from 0 to the number of entries in _corners.
        /// </summary>
        private int SelectedCornersCount
        {
            get
            {
                int res = 0;
                foreach (CornerType type in _corners)
                    if (_roundingsController.IsEnabledRounding(type)) res++;
                return res;
            }
        }

        /// <summary>
        /// Turns the integer roundings reported in e into design lengths and stores them. For All,
        /// each checked box gets its own corner's value. For a single corner, the value is stored
        /// only if that corner's box is checked. Unchecked corners are never written, and a null
        /// argument is ignored.
        /// </summary>
        private void RoundingChanged(RoundingChangedEventArgs e)
        {
            if (e == null) return;
            if (e.CornerType == CornerType.All)
            {
                foreach (CheckBoxEx checkBox in _cornerBoxes.Values)
                    if (checkBox.Checked)
                    {
                        int value = e.RectangleRoundings.GetRounding(GetCornerType(checkBox));
                        var length = RectangleRoundingsEditorUtils.ToDesignCornerRadius(_behaviorService, _rectangleDesigner, value);
                        SetCornerValue(length, GetCornerType(checkBox));
                    }
            }
            else
            {
                // The indexer throws KeyNotFoundException if this corner type has no box.
                CheckBoxEx checkBox = _cornerBoxes[e.CornerType];
                if (checkBox.Checked)
                {
                    int value = e.RectangleRoundings.GetRounding(GetCornerType(checkBox));
                    var length = RectangleRoundingsEditorUtils.ToDesignCornerRadius(_behaviorService, _rectangleDesigner, value);
                    SetCornerValue(length, GetCornerType(checkBox));
                }
            }
        }

        /// <summary>
        /// Sets "different" first and switches to "same" only when GetEqualCorners returns a single
        /// group. A box is checked when its own radius or the shared radius is above zero, so a
        /// positive shared radius checks every corner.
        /// </summary>
        private void InitializeCornerBoxes()
        {
            List<CornerType[]> equalCorners = RectangleRoundingsEditorUtils.GetEqualCorners(_corners, _rectangleDesigner);
            _differentRadiusButton.Checked = true;
            if (equalCorners.Count == 1)
                _sameRadiusButton.Checked = true;
            if (_corners != null)
            {
                Length defaultRadius = _rectangleDesigner.Evaluator.EvaluateAsLength(
                    RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All));
                foreach (CornerType type in _corners)
                {
                    Length nullRounding = _rectangleDesigner.Evaluator.EvaluateAsLength(
                        RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, type));
                    Length zeroRounding = Length.FromTwips(0, RectangleRoundingsEditorUtils.GetOriginalUnit());
                    if (nullRounding > Length.FromTwips(0, RectangleRoundingsEditorUtils.GetOriginalUnit()) || defaultRadius > zeroRounding)
                        SetCornerCheckBox(type, true);
                }
            }
            ManageGlyphs();
        }

        /// <summary>
        /// Every handle is removed first so that only the set for the current mode is shown: the
        /// single All handle in shared mode, or one handle per corner box otherwise.
        /// </summary>
        private void ManageGlyphs()
        {
            RemoveAdorners();
            if (_sameRadiusButton.Checked)
                _behaviorService.AddToDefaultAdorner(_grabHandles[CornerType.All]);
            else
                foreach (CornerType key in _cornerBoxes.Keys)
                    _behaviorService.AddToDefaultAdorner(_grabHandles[key]);
            _behaviorService.Invalidate();
        }

        private void SetCornerCheckBox(CornerType cornerType, bool value)
        {
            if (cornerType == CornerType.All)
                foreach (CheckBoxEx cb in _cornerBoxes.Values)
                    cb.Checked = value;
            else _cornerBoxes[cornerType].Checked = value;
        }

        /// <summary>
        /// The box's Tag must hold a GrabHandleGlyph. A null Tag makes the member access throw, and
        /// any other type makes the cast throw.
        /// </summary>
        private static CornerType GetCornerType(CheckBoxEx checkBox)
        {
            return ((GrabHandleGlyph)checkBox.Tag).CornerType;
        }

        /// <summary>
        /// The Length is rendered as text and parsed by the length converter into an
        /// ExpressionInfo. The radius is therefore stored as an expression rather than as a raw
        /// number.
        /// </summary>
        private void SetCornerValue(Length value, CornerType type)
        {
            var converter = LengthConverter;
            ExpressionInfo expInfo = (ExpressionInfo)converter.ConvertFromString(value.ToString());
            SetCornerValue(expInfo, type);
        }

        private void SetCornerValue(ExpressionInfo cornerValue, CornerType type)
        {
            RectangleRoundingsEditorUtils.SetCornersRadius(ServiceProvider, _behaviorService, _rectangleDesigner, type, cornerValue);
        }

        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        private LengthExpressionInfoConverter LengthConverter => _lengthExpressionInfoConverter ??= new();

        #endregion

        #region Components

        /// <summary>
        /// Runs inside a layout suspension. It builds a 3x3 table whose middle column takes the
        /// spare width and holds the preview panel across all three rows, with the four corner
        /// boxes in the corner cells. Every entry of _corners gets a box in _cornerBoxes, but All
        /// is never placed in the table. A repeated corner type makes Add throw.
        /// </summary>
        private void InitializeComponent()
        {

            using (new SuspendLayoutTransaction(this, true))
            {
                AutoSize = true;
                Controls.Clear();

                // Initializing RadioButtons
                _sameRadiusButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = CommonSmartPanel.UseSameRadius,
                    Indentions = 1
                };
                _differentRadiusButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = CommonSmartPanel.UseDifferentRadius,
                    Indentions = 1
                };

                // Initializing panels to hold line editor and rectangle.
                _roundingsEditorPanel = new PanelEx
                {
                    AutoSize = true,
                    Padding = Padding.Empty,
                    Margin = Padding.Empty,
                    Dock = DockStyle.Top
                };

                _rectanglePanel = new PanelEx
                {
                    Padding = Padding.Empty,
                    Margin = Padding.Empty,
                    Dock = DockStyle.Top,
                    Height = DpiScaler.ScaleToCurrentDpiY(RoundingsEditorPanelHeight),
                };

                // Creating layout for panels to arrange items correctly with centering.
                var layoutPanel = new TableLayoutPanel()
                {
                    AutoSize = true,
                    Padding = Padding.Empty,
                    Margin = Padding.Empty,
                    Dock = DockStyle.Top,
                    ColumnCount = 3,
                    RowCount = 3
                };

                layoutPanel.RowStyles.Add(new());
                layoutPanel.RowStyles.Add(new());
                layoutPanel.RowStyles.Add(new());

                layoutPanel.ColumnStyles.Add(new());
                layoutPanel.ColumnStyles.Add(new(SizeType.Percent, 1));
                layoutPanel.ColumnStyles.Add(new());

                layoutPanel.Controls.Add(_rectanglePanel, 1, 0);
                layoutPanel.SetRowSpan(_rectanglePanel, 3);

                // Creating corner boxes
                foreach (CornerType rounding in _corners)
                {
                    var checkBox = new CheckBoxEx(ServiceProvider)
                    {
                        Size = DpiScaler.ScaleToCurrentDpi(new Size(DefaultCheckBoxSize, DefaultCheckBoxSize)),
                        Margin = new Padding(DpiScaler.ScaleToCurrentDpiX(5)),
                        Padding = Padding.Empty
                    };

                    _cornerBoxes.Add(rounding, checkBox);
                    switch (rounding)
                    {
                        case CornerType.TopLeft:
                            layoutPanel.Controls.Add(checkBox, 0, 0);
                            break;
                        case CornerType.TopRight:
                            layoutPanel.Controls.Add(checkBox, 2, 0);
                            break;
                        case CornerType.BottomLeft:
                            layoutPanel.Controls.Add(checkBox, 0, 2);
                            break;
                        case CornerType.BottomRight:
                            layoutPanel.Controls.Add(checkBox, 2, 2);
                            break;
                        case CornerType.All:
                        default:
                            break;
                    }
                }

                // Adding all controls to the editor panel.
                _roundingsEditorPanel.Controls.Add(layoutPanel);
                _rectanglePanel.Controls.Add(_behaviorService.AdornerWindowControl);
                _behaviorService.AdornerWindowControl.Dock = DockStyle.Fill;
                _behaviorService.AdornerWindowControl.BackColor = Color.White;

                Control separator = Category(CommonSmartPanel.RoundedRectangle,
                    _sameRadiusButton, _differentRadiusButton, _roundingsEditorPanel);
                Controls.Add(separator);
            }
        }

        /// <summary>
        /// Checking a box in shared mode gives that corner the default radius expression when it
        /// differs. Checking in separate mode keeps the stored value, and unchecking writes zero.
        /// The controller's enabled flag then follows the box before the refresh.
        /// </summary>
        private void CornerBoxChanged(object sender, EventArgs e)
        {
            var checkBox = (CheckBoxEx)sender;
            if (checkBox.Checked)
            {
                if (_sameRadiusButton.Checked)
                {
                    ExpressionInfo defaultRadius = RectangleRoundingsEditorUtils.GetDefaultRadius(_rectangleDesigner);
                    ExpressionInfo radiusExpression = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, GetCornerType(checkBox));
                    if (defaultRadius != radiusExpression)
                        SetCornerValue(defaultRadius, GetCornerType(checkBox));
                }
            }
            else
            {
                Length.Unit originalUnit = RectangleRoundingsEditorUtils.GetOriginalUnit();
                SetCornerValue(Length.FromTwips(0, originalUnit), GetCornerType(checkBox));
            }
            _roundingsController.SetRoundingEnabled(GetCornerType(checkBox), checkBox.Checked);
            _roundingsController.UpdateRoundings();
            _behaviorService.Invalidate();
        }

        /// <summary>
        /// Removes the per-corner handles and the shared handle whichever mode added them.
        /// </summary>
        private void RemoveAdorners()
        {
            foreach (CornerType key in _corners)
                _behaviorService.RemoveFromDefaultAdorner(_grabHandles[key]);
            _behaviorService.RemoveFromDefaultAdorner(_grabHandles[CornerType.All]);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The behavior service is disposed only on an explicit Dispose. base.Dispose sits in
        /// finally so the control is torn down even if that call throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && _behaviorService != null) _behaviorService.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
