/*
 * Runs a smart-panel editor for the corner roundings of a rectangle. Four corner check boxes
 * surround a preview hosted in the behavior service's adorner window, and two radio buttons choose
 * between one shared radius and a radius per corner. Checking or clearing a box writes the radius
 * through RectangleRoundingsEditorUtils.SetCornersRadius and refreshes the PropertyGrid. The
 * roundings controller tracks which corners are enabled and redraws the preview.
 * InitializeComponent must finish before layout, because DoLayout does nothing until
 * _isInitialized is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
    internal sealed partial class RectangleRoundingsEditor : DesignerActionContainer
    {
        /// <summary>
        /// Switching to the same-radius mode copies one radius to all enabled corners when at least
        /// two are enabled. The radius comes from the first enabled corner in the order TopLeft,
        /// TopRight, BottomLeft. For example, if TopRight is 10 and BottomRight is 20, both become
        /// 10. With two or more enabled corners, one of the three branches always matches.
        /// </summary>
        private void RadiusUsageChanged(object sender, EventArgs e)
        {
            // Swaps grab handles to the new mode before any radius is rewritten.
            this.ManageGlyphs();
            if (this._sameRadiusButton.Checked)
            {
                if (this.SelectedCornersCount >= 2)
                {
                    var cornersRadius = RectangleRoundingsEditorUtils.GetCornersRadius(this._rectangleDesigner);
                    if (_roundingsController.IsEnabledRounding(CornerType.TopLeft))
                        this.SetRoundings(RectangleRoundingsEditorUtils.GetRadius(cornersRadius, CornerType.TopLeft), new[] { CornerType.TopLeft, CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight });
                    else if (_roundingsController.IsEnabledRounding(CornerType.TopRight))
                        this.SetRoundings(RectangleRoundingsEditorUtils.GetRadius(cornersRadius, CornerType.TopRight), new[] { CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight });
                    else if (_roundingsController.IsEnabledRounding(CornerType.BottomLeft))
                        this.SetRoundings(RectangleRoundingsEditorUtils.GetRadius(cornersRadius, CornerType.BottomLeft), new[] { CornerType.BottomLeft, CornerType.BottomRight });
                }
                else
                    this._roundingsController.UpdateRoundings();
            }
            else
                this._roundingsController.UpdateRoundings();
        }

        /// <summary>
        /// Only corners the controller reports as enabled receive the radius, so disabled corners
        /// listed in the array keep their value.
        /// </summary>
        private void SetRoundings(float radius, IEnumerable<CornerType> corners)
        {
            foreach (CornerType cornerType in corners.Where(corner => this._roundingsController.IsEnabledRounding(corner)))
                this.SetCornerValue(radius, cornerType, false);
            this._roundingsController.UpdateRoundings();
            this._behaviorService.Invalidate();
        }

        /// <summary>
        /// Counts enabled state from the roundings controller, not from the check boxes.
        /// </summary>
        private int SelectedCornersCount => this._corners.Count(corner => this._roundingsController.IsEnabledRounding(corner));

        /// <summary>
        /// Applies a rounding reported in args, but only to corners whose box is checked, and
        /// passes true to preserve the selection. For CornerType.All, each checked box gets its own
        /// corner's value from args.RectangleRoundings.
        /// </summary>
        private void RoundingChanged(RoundingChangedEventArgs args)
        {
            if (args == null)
                return;
            if (args.CornerType == CornerType.All)
            {
                foreach (CheckBoxEx checkBoxEx in this._cornerBoxes.Values)
                {
                    if (!checkBoxEx.Checked)
                        continue;
                    int rounding = args.RectangleRoundings.GetRounding(RectangleRoundingsEditor.GetCornerType(checkBoxEx));
                    this.SetCornerValue((float)rounding, RectangleRoundingsEditor.GetCornerType(checkBoxEx), true);
                }
            }
            else
            {
                // The dictionary holds only the four single corners; All is handled above.
                CheckBoxEx cornerBox = this._cornerBoxes[args.CornerType];
                if (!cornerBox.Checked)
                    return;
                int rounding = args.RectangleRoundings.GetRounding(RectangleRoundingsEditor.GetCornerType(cornerBox));
                this.SetCornerValue((float)rounding, RectangleRoundingsEditor.GetCornerType(cornerBox), true);
            }
        }

        /// <summary>
        /// The "different radius" button is the default. "Same radius" is chosen only when
        /// GetEqualCorners yields exactly one group.
        /// </summary>
        private void InitializeCornerBoxes()
        {
            var cornersRadiumRepresentation = RectangleRoundingsEditorUtils.GetEqualCorners(this._corners, this._rectangleDesigner);
            this._differentRadiusButton.Checked = true;
            if (cornersRadiumRepresentation.Count == 1)
                this._sameRadiusButton.Checked = true;
            var corners = this._corners;
            if (corners != null)
            {
                float num = RectangleRoundingsEditorUtils.GetRadius(this._cornersRadius, CornerType.All);
                foreach (var cornerType in corners)
                {
                    // A box is checked if its own radius or the All radius is above zero. For
                    // example, with All at 0 and TopLeft at 8, only TopLeft is checked.
                    if (RectangleRoundingsEditorUtils.GetRadius(this._cornersRadius, cornerType) > 0.0f || num > 0.0f)
                        this.SetCornerCheckBox(cornerType, true);
                }
            }
            this.ManageGlyphs();
        }

        /// <summary>
        /// Removes every handle first, so repeated calls never add a glyph twice. Same-radius mode
        /// shows the single All handle; otherwise there is one handle per corner box.
        /// </summary>
        private void ManageGlyphs()
        {
            this.RemoveAdorners();
            if (this._sameRadiusButton.Checked)
                this._behaviorService.AddToDefaultAdorner(_grabHandles[CornerType.All]);
            else
            {
                foreach (CornerType key in this._cornerBoxes.Keys)
                    this._behaviorService.AddToDefaultAdorner(this._grabHandles[key]);
            }
            this._behaviorService.Invalidate();
        }

        private void SetCornerCheckBox(CornerType cornerType, bool value)
        {
            if (cornerType == CornerType.All)
            {
                foreach (CheckBoxEx checkBoxEx in this._cornerBoxes.Values)
                    checkBoxEx.Checked = value;
            }
            else
                this._cornerBoxes[cornerType].Checked = value;
        }

        /// <summary>
        /// Each box's Tag must hold a GrabHandleGlyph, or this cast throws.
        /// </summary>
        private static CornerType GetCornerType(CheckBoxEx checkBoxEx)
        {
            return ((GrabHandleGlyph)checkBoxEx.Tag).CornerType;
        }

        private void SetCornerValue(float value, CornerType cornerType, bool preserveSelection)
        {
            RectangleRoundingsEditorUtils.SetCornersRadius(this.ServiceProvider, this._behaviorService, this._rectangleDesigner, cornerType, value, preserveSelection);
            this.UpdatePropertyGrid();
        }

        /// <summary>
        /// Resetting SelectedObject makes the grid re-read the rectangle's values. If no
        /// PropertyGrid service exists, nothing happens.
        /// </summary>
        private void UpdatePropertyGrid()
        {
            if (this.ServiceProvider.GetService(typeof(PropertyGrid)) is not PropertyGrid service)
                return;
            service.SelectedObject = this._rectangleDesigner.Control;
            service.Update();
        }

        /// <summary>
        /// _isInitialized stays false while controls are created, so layout passes triggered here
        /// skip DoLayout. The adorner window is docked inside _rectanglePanel and becomes the
        /// preview. Corner boxes are added to _roundingsEditorPanel, where GetSameCheckedRadius
        /// searches for them. Calling this twice would throw, because of duplicate keys in
        /// _cornerBoxes.
        /// </summary>
        private void InitializeComponent()
        {
            this._isInitialized = false;
            var controlGroupHeadingLabel = new ControlGroupHeadingLabel(ServiceProvider);
            this._sameRadiusButton = new RadioButtonEx(ServiceProvider);
            this._differentRadiusButton = new RadioButtonEx(ServiceProvider);
            this._roundingsEditorPanel = new PanelEx();
            this._rectanglePanel = new PanelEx();
            this._cornerBoxes.Add(CornerType.TopLeft, new CheckBoxEx(ServiceProvider));
            this._cornerBoxes.Add(CornerType.TopRight, new CheckBoxEx(ServiceProvider));
            this._cornerBoxes.Add(CornerType.BottomLeft, new CheckBoxEx(ServiceProvider));
            this._cornerBoxes.Add(CornerType.BottomRight, new CheckBoxEx(ServiceProvider));
            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this))
            {
                using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this._roundingsEditorPanel))
                {
                    Controls.Clear();
                    this._roundingsEditorPanel.Controls.Clear();
                    controlGroupHeadingLabel.Text = Resources.CommonSmartPanel.RoundedRectangle;
                    controlGroupHeadingLabel.TabStop = false;
                    this._sameRadiusButton.Text = Resources.CommonSmartPanel.UseSameRadius;
                    this._sameRadiusButton.Indentions = 1;
                    this._differentRadiusButton.Text = Resources.CommonSmartPanel.UseDifferentRadius;
                    this._differentRadiusButton.Indentions = 1;
                    this._roundingsEditorPanel.Margin = new Padding(0);
                    this._roundingsEditorPanel.Padding = new Padding(0);
                    this._roundingsEditorPanel.Height = RoundingsEditorPanelHeight;
                    this._roundingsEditorPanel.Controls.Add((Control)this._rectanglePanel);
                    this._rectanglePanel.Controls.Add((Control)this._behaviorService.AdornerWindowControl);
                    this._behaviorService.AdornerWindowControl.Dock = DockStyle.Fill;
                    this._behaviorService.AdornerWindowControl.BackColor = Color.White;
                    foreach (CheckBoxEx checkBoxEx in this._cornerBoxes.Values)
                    {
                        this._roundingsEditorPanel.Controls.Add((Control)checkBoxEx);
                        checkBoxEx.Margin = new Padding(0);
                        checkBoxEx.Padding = new Padding(0);
                    }
                    Controls.Add((Control)controlGroupHeadingLabel);
                    Controls.Add((Control)this._sameRadiusButton);
                    Controls.Add((Control)this._differentRadiusButton);
                    Controls.Add((Control)this._roundingsEditorPanel);
                    this.ComponentsToDispose.Add((IComponent)new GrapeCity.ActiveReports.Design.Controls.StackLayoutManager((Control)this, this.ServiceProvider));
                }
            }
            this._isInitialized = true;
        }

        /// <summary>
        /// When a box is checked in same-radius mode, it adopts the radius of another checked box,
        /// or the designer's default if none is checked. It writes only when that radius differs
        /// from the corner's current value by more than 0.001. Clearing a box writes 0 in either
        /// mode. Checking in different-radius mode writes nothing.
        /// </summary>
        private void CornerBoxChanged(object sender, EventArgs e)
        {
            var checkBoxEx = (CheckBoxEx)sender;
            if (checkBoxEx.Checked)
            {
                if (this._sameRadiusButton.Checked)
                {
                    float num = this.GetSameCheckedRadius(checkBoxEx) ?? RectangleRoundingsEditorUtils.GetDefaultRadius(this._rectangleDesigner);
                    // Compares against the _cornersRadius field, while GetSameCheckedRadius reads
                    // fresh values from the designer.
                    if (Math.Abs(num - RectangleRoundingsEditorUtils.GetRadius(this._cornersRadius, RectangleRoundingsEditor.GetCornerType(checkBoxEx))) > 1.0f / 1000.0f)
                        this.SetCornerValue(num, RectangleRoundingsEditor.GetCornerType(checkBoxEx), false);
                }
            }
            else
                this.SetCornerValue(0.0f, RectangleRoundingsEditor.GetCornerType(checkBoxEx), false);
            // The controller's enabled state is synced after the radius write so the redraw
            // reflects both.
            this._roundingsController.SetRoundingEnabled(RectangleRoundingsEditor.GetCornerType(checkBoxEx), checkBoxEx.Checked);
            this._roundingsController.UpdateRoundings();
            this._behaviorService.Invalidate();
        }

        /// <summary>
        /// Returns null when no other box is checked. Otherwise it uses the first checked box in
        /// panel order, which is the order the boxes were added: TopLeft, TopRight, BottomLeft,
        /// BottomRight.
        /// </summary>
        private float? GetSameCheckedRadius(CheckBoxEx exceptControl)
        {
            CheckBoxEx checkBoxEx = this._roundingsEditorPanel.Controls.OfType<CheckBoxEx>().FirstOrDefault((CheckBoxEx b) => b != exceptControl && b.Checked);
            if (checkBoxEx == null)
                return new float?();
            var cornerType = RectangleRoundingsEditor.GetCornerType(checkBoxEx);
            return new float?(RectangleRoundingsEditorUtils.GetRadius(RectangleRoundingsEditorUtils.GetCornersRadius(this._rectangleDesigner), cornerType));
        }

        /// <summary>
        /// Removes the per-corner handles and the All handle regardless of which ones are currently
        /// shown.
        /// </summary>
        private void RemoveAdorners()
        {
            foreach (CornerType corner in this._corners)
                this._behaviorService.RemoveFromDefaultAdorner(this._grabHandles[corner]);
            this._behaviorService.RemoveFromDefaultAdorner(this._grabHandles[CornerType.All]);
        }

        /// <summary>
        /// base.Dispose sits in finally so it runs even if disposing the behavior service throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (this._behaviorService != null)
                        _behaviorService.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Clearing the cache forces DoLayout to recompute instead of returning the old size.
            this._cachedLayoutSize = Size.Empty;
            this.DoLayout();
        }

        /// <summary>
        /// Before initialization, returns the cached size without computing anything. Afterwards it
        /// lays out the panel only when the cache is empty, and returns the panel's full width and
        /// bottom.
        /// </summary>
        private Size DoLayout()
        {
            if (this._isInitialized)
            {
                if (this._cachedLayoutSize.IsEmpty)
                {
                    var checkBoxEx1 = this._cornerBoxes[CornerType.TopLeft];
                    var checkBoxEx2 = this._cornerBoxes[CornerType.TopRight];
                    var checkBoxEx3 = this._cornerBoxes[CornerType.BottomLeft];
                    var checkBoxEx4 = this._cornerBoxes[CornerType.BottomRight];
                    using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this, true))
                    {
                        using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction((Control)this._roundingsEditorPanel, true))
                        {
                            this._roundingsEditorPanel.Top = this._differentRadiusButton.Bottom;
                            this._roundingsEditorPanel.Height = RoundingsEditorPanelHeight;
                            this._roundingsEditorPanel.Width = this.Width;
                            // Each box is 15 pixels at 96 DPI, scaled per axis and truncated. At
                            // 144 DPI, 15 × 1.5 = 22.5, which becomes 22.
                            var size2 = checkBoxEx3.Size = checkBoxEx4.Size = new Size((int)(15.0f * GrapeCity.ActiveReports.Design.Win.Internal.DesignerOptions.dpiX / 96.0f), (int)(15.0f * GrapeCity.ActiveReports.Design.Win.Internal.DesignerOptions.dpiY / 96.0f));
                            Size size3;
                            checkBoxEx2.Size = size3 = size2;
                            Size size4;
                            checkBoxEx1.Size = size4 = size3;
                            // Boxes sit 5 pixels from the side edges. The top row is at y 21, and
                            // the bottom row sits 5 + 12 pixels above the panel's bottom.
                            checkBoxEx1.Location = new Point(5, 21);
                            checkBoxEx2.Location = new Point(this._roundingsEditorPanel.Width - 5 - checkBoxEx2.Width, 21);
                            checkBoxEx3.Location = new Point(5, this._roundingsEditorPanel.Height - checkBoxEx3.Height - 5 - 12);
                            checkBoxEx4.Location = new Point(this._roundingsEditorPanel.Width - 5 - checkBoxEx3.Width, this._roundingsEditorPanel.Height - checkBoxEx3.Height - 5 - 12);
                            this._rectanglePanel.Location = new Point(5 + checkBoxEx1.Size.Width, 5);
                            // The preview spans the gap between the left and right boxes. For
                            // example, with a 200-pixel panel and 15-pixel boxes, TopRight is at x
                            // 180, the preview starts at x 20, and its width is 160.
                            this._rectanglePanel.Size = new Size(checkBoxEx2.Left - checkBoxEx1.Right, this._roundingsEditorPanel.Height - 5);
                            this._cachedLayoutSize = new Size(this.Width, this._roundingsEditorPanel.Bottom);
                        }
                    }
                }
            }
            return this._cachedLayoutSize;
        }

        /// <summary>
        /// Ignores proposedSize and reports the cached or freshly computed layout size.
        /// </summary>
        public override Size GetDesiredSize(Size proposedSize)
        {
            return this.DoLayout();
        }
    }
}
