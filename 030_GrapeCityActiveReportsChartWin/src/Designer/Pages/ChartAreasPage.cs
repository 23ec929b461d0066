/*
 * Edits one ChartArea at a time: its name, the view settings shown in a toolbar, and the
 * visibility and width of its three walls. The collection editor passes its selection to
 * OnSelectionChange, which copies the area's values into the controls and enables the page only
 * when a ChartArea is selected. After that, the control event handlers write each edit straight
 * back to that area. OnItemAddEvent builds new areas with unique names drawn from the editor
 * stored through CollMgr. ActivateItem pops a trailing ChartArea off a list and selects it in that
 * editor.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
    internal partial class ChartAreasPage : UserControl, IDesignerPane
    {
        private CollectionEditor collMgr;
        private ChartArea _currentArea;

        public ChartAreasPage()
        {
            this.InitializeComponent();
            this.textBoxName.BringToFront();
            Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();

            // The page stays disabled until a ChartArea is selected, because the edit handlers
            // below use _currentArea without a null check.
            Enabled = false;
        }

        private void LocalizeComponent()
        {
            labelName.Text = Globalization.ResourceStrings.WizardCommonName;
            panel2.Text = Globalization.ResourceStrings.WizardCommonDescription;
            label1.Text = Globalization.ResourceStrings.WizardChartXYWallDescription;
            label2.Text = Globalization.ResourceStrings.WizardChartXZWallDescription;
            label3.Text = Globalization.ResourceStrings.WizardChartZYWallDescription;
            checkBoxWallXZ.Text = Globalization.ResourceStrings.PageTreeProperties;
            checkBoxWallXY.Text = Globalization.ResourceStrings.PageGeneralProperties;
            checkBoxWallYZ.Text = Globalization.ResourceStrings.PageDataViewProperties;
            groupBox1.Text = Globalization.ResourceStrings.WizardChartXYWall;
            groupBox2.Text = Globalization.ResourceStrings.WizardChartXZWall;
            groupBox3.Text = Globalization.ResourceStrings.WizardChartZYWall;
            panelWallsProperties.Text = Globalization.ResourceStrings.WizardChartProperties;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                collMgr = null;
                _currentArea = null;
            }
            base.Dispose(disposing);
        }

        #region Additional methods
        /// <summary>
        /// Forwards the factory to the view-properties toolbar, the only control on this page that
        /// receives it.
        /// </summary>
        internal void SetCanvasFactory(Func<System.Drawing.Graphics, Canvas> canvasFactory)
        {
            toolBarViewProperties.SetCanvasFactory(canvasFactory);
        }
        #endregion Additional methods

        #region Implementation of IDesignerPane

        public CollectionEditor CollMgr { set => collMgr = value; }
        /// <summary>
        /// Both setters discard the value, since this page never uses the form or the chart
        /// control.
        /// </summary>
        public ChartDesignerForm Form { set { ; } }
        public SharpGraph Control { set { ; } }

        public void OnCollectionChange(CollectionType type) { }

        public void OnSelectionChange(object selectedItem)
        {
            // The check compares references, so selecting the same area again leaves any pending
            // control state alone.
            if (selectedItem == _currentArea)  // Do not reinit the page if selection has not changed
                return;

            // A null or non-ChartArea selection clears the area and disables the page, but the
            // controls keep showing the previous area's values.
            _currentArea = selectedItem as ChartArea;
            Enabled = _currentArea != null;
            if (_currentArea != null)
            {
                textBoxName.Text = _currentArea.Name;
                toolBarViewProperties.InitFrom(_currentArea);
                checkBoxWallXY.Checked = _currentArea.WallXY.Visible;
                checkBoxWallXZ.Checked = _currentArea.WallXZ.Visible;
                checkBoxWallYZ.Checked = _currentArea.WallYZ.Visible;
                // NumericUpDown throws ArgumentOutOfRangeException if a width lies outside the
                // control's Minimum..Maximum. Setting these values also raises the ValueChanged
                // handlers when they differ, which write the same width back.
                nudWallWidthXY.Value = (decimal)_currentArea.WallXY.Width;
                nudWallWidthXZ.Value = (decimal)_currentArea.WallXZ.Width;
                nudWallWidthYZ.Value = (decimal)_currentArea.WallYZ.Width;
            }
        }

        public void OnItemAddEvent(out object newItem)
        {
            var ch = new ChartArea(true);
            // The name is built from the prefix "Area" and made unique against the items the
            // editor holds.
            ch.Name = CollectionHelper.GenerateUniqCollectionItemName("Area", collMgr);
            newItem = ch;
        }

        /// <summary>
        /// The list is treated as a stack. With 3 items and a ChartArea last, that area is
        /// selected, index 2 is removed, and true is returned. An empty list returns true with
        /// nothing done. A last item of any other exact type, including a ChartArea subclass,
        /// returns false and leaves the list unchanged.
        /// </summary>
        public bool ActivateItem(System.Collections.ArrayList parentCollection)
        {
            int num = parentCollection.Count;

            if (num == 0)
                return true;

            if (parentCollection[num - 1].GetType() != typeof(ChartArea))
                return false;

            if (collMgr != null)
                collMgr.SelectedItem = parentCollection[num - 1];

            parentCollection.RemoveAt(--num);
            return true;
        }

        #endregion Implementation of IDesignerPane

        /// <summary>
        /// Validated runs once focus leaves the box, so the name is committed then, and the editor
        /// is told so it can refresh the displayed name.
        /// </summary>
        private void textBoxName_Validated(object sender, EventArgs e)
        {
            _currentArea.Name = (sender as TextBox).Text;
            if (collMgr != null)
                collMgr.UpdateItemName(_currentArea);
        }

        private void checkBoxWallYZ_CheckedChanged(object sender, EventArgs e)
        {
            _currentArea.WallYZ.Visible = (sender as CheckBox).Checked;
        }

        private void checkBoxWallXY_CheckedChanged(object sender, EventArgs e)
        {
            _currentArea.WallXY.Visible = (sender as CheckBox).Checked;
        }

        private void checkBoxWallXZ_CheckedChanged(object sender, EventArgs e)
        {
            _currentArea.WallXZ.Visible = (sender as CheckBox).Checked;
        }

        private void nudWallWidthYZ_ValueChanged(object sender, EventArgs e)
        {
            // Casting the decimal to int drops any fraction, so 2.7 is stored as 2.
            _currentArea.WallYZ.Width = (int)(sender as NumericUpDown).Value;
        }

        private void nudWallWidthXY_ValueChanged(object sender, EventArgs e)
        {
            _currentArea.WallXY.Width = (int)(sender as NumericUpDown).Value;
        }

        private void nudWallWidthXZ_ValueChanged(object sender, EventArgs e)
        {
            _currentArea.WallXZ.Width = (int)(sender as NumericUpDown).Value;
        }
    }
}
