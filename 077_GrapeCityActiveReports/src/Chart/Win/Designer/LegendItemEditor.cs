/*
 * Edits a single legend item from a chart in a designer panel. The host hands it a
 * CollectionEditor through CollMgr and forwards that editor's SelectionChange to
 * OnSelectionChange. OnSelectionChange loads the selected item into the text boxes, the marker
 * combo and the fill, line and border toolbars. When the text boxes pass validation or the combo
 * changes, the new values are written back to the item, and CollectionEditor.UpdateItemName
 * refreshes the list's display text. Adding items yields null here, so the collection editor adds
 * nothing.
 */
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    internal class LegendItemEditor : UserControl, IDesignerItemHost
    {
        #region Component Controls
        private ToolBarLineStyle toolBarCustomItemBorder;
        private Label label7;
        private Label label9;

        private ToolBarFillStyle toolBarFillStyleLegendItem;
        private ToolBarLineStyle toolBarLineStyleLegendItem;
        private Label label8;
        private FlatComboBox comboBoxLegendItemShapeStyle;
        private Label labelLegentItemText;
        private FlatTextBox textBoxLegendItemText;
        private FlatTextBox textBoxLegendItemName;
        private Label labelLegendItemName;
        private Label label10;

        private System.ComponentModel.Container components = null;
        #endregion

        private LegendItem _currentItem;
        private CollectionEditor _collectionMgr;
        /// <summary>
        /// True while attach fills the controls, so their change and validation events do not write
        /// the loaded values back to the item.
        /// </summary>
        bool _isSelectionChanging;

        public LegendItemEditor()
        {
            InitializeComponent();

            LocalizeComponent();

            // initialize the available list of legend markers in the shapestyle combo
            comboBoxLegendItemShapeStyle.Items.Clear();
            // Restricts the choices to these four markers; each is wrapped with its enum type so
            // the combo can show localized text.
            foreach (StdLegendMarker style in new object[] { StdLegendMarker.None, 
                    StdLegendMarker.Area, StdLegendMarker.Bar, StdLegendMarker.Line })
            {
                comboBoxLegendItemShapeStyle.Items.Add(new GridSelection.ChartCollectionHelper.LocalizableListItem(style, typeof(StdLegendMarker)));
            }
        }

        private void LocalizeComponent()
        {
            label7.Text = Globalization.strings.LegendItemEditorLabel7Text;
            label9.Text = Globalization.strings.LegendItemEditorLabel9Text;
            label8.Text = Globalization.strings.LegendItemEditorLabel8Text;
            labelLegendItemName.Text = Globalization.strings.LegendItemEditorLabelLegendItemNameText;
            labelLegentItemText.Text = Globalization.strings.LegendItemEditorLabelLegendItemTextText;
            label10.Text = Globalization.strings.LegendItemEditorLabel10Text;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegendItemEditor));
            this.toolBarCustomItemBorder = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.toolBarFillStyleLegendItem = new ToolBarFillStyle();
            this.toolBarLineStyleLegendItem = new ToolBarLineStyle();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxLegendItemShapeStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.labelLegentItemText = new System.Windows.Forms.Label();
            this.textBoxLegendItemText = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.textBoxLegendItemName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.labelLegendItemName = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // toolBarCustomItemBorder
            //
            resources.ApplyResources(this.toolBarCustomItemBorder, "toolBarCustomItemBorder");
            this.toolBarCustomItemBorder.IsStyleAvailable = true;
            this.toolBarCustomItemBorder.Name = "toolBarCustomItemBorder";
            //
            // label7
            //
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            //
            // label9
            //
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            //
            // toolBarFillStyleLegendItem
            //
            resources.ApplyResources(this.toolBarFillStyleLegendItem, "toolBarFillStyleLegendItem");
            this.toolBarFillStyleLegendItem.IsStyleAvailable = true;
            this.toolBarFillStyleLegendItem.Name = "toolBarFillStyleLegendItem";
            //
            // toolBarLineStyleLegendItem
            //
            resources.ApplyResources(this.toolBarLineStyleLegendItem, "toolBarLineStyleLegendItem");
            this.toolBarLineStyleLegendItem.IsStyleAvailable = true;
            this.toolBarLineStyleLegendItem.Name = "toolBarLineStyleLegendItem";
            //
            // label8
            //
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            //
            // comboBoxLegendItemShapeStyle
            //
            resources.ApplyResources(this.comboBoxLegendItemShapeStyle, "comboBoxLegendItemShapeStyle");
            this.comboBoxLegendItemShapeStyle.Name = "comboBoxLegendItemShapeStyle";
            this.comboBoxLegendItemShapeStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxLegendItemShapeStyle_SelectedIndexChanged);
            //
            // labelLegentItemText
            //
            resources.ApplyResources(this.labelLegentItemText, "labelLegentItemText");
            this.labelLegentItemText.Name = "labelLegentItemText";
            //
            // textBoxLegendItemText
            //
            resources.ApplyResources(this.textBoxLegendItemText, "textBoxLegendItemText");
            this.textBoxLegendItemText.Name = "textBoxLegendItemText";
            this.textBoxLegendItemText.Validated += new System.EventHandler(this.textBoxLegendItemText_Validated);
            //
            // textBoxLegendItemName
            //
            resources.ApplyResources(this.textBoxLegendItemName, "textBoxLegendItemName");
            this.textBoxLegendItemName.Name = "textBoxLegendItemName";
            this.textBoxLegendItemName.Validated += new System.EventHandler(this.textBoxLegendItemName_Validated);
            //
            // labelLegendItemName
            //
            resources.ApplyResources(this.labelLegendItemName, "labelLegendItemName");
            this.labelLegendItemName.Name = "labelLegendItemName";
            //
            // label10
            //
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            //
            // LegendItemEditor
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.label9);
            this.Controls.Add(this.toolBarFillStyleLegendItem);
            this.Controls.Add(this.toolBarLineStyleLegendItem);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.labelLegendItemName);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.textBoxLegendItemName);
            this.Controls.Add(this.labelLegentItemText);
            this.Controls.Add(this.textBoxLegendItemText);
            this.Controls.Add(this.toolBarCustomItemBorder);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.comboBoxLegendItemShapeStyle);
            this.Name = "LegendItemEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Re-attaching the same item does nothing. A null item disables the panel but leaves the
        /// previous values in the controls.
        /// </summary>
        private void attach(LegendItem selectedItem)
        {
            if (_currentItem == selectedItem)
            {
                return;
            }

            _isSelectionChanging = true;

            _currentItem = selectedItem;

            this.Enabled = _currentItem != null;
            if (_currentItem != null)
            {
                this.textBoxLegendItemName.Text = _currentItem.Name;
                this.textBoxLegendItemText.Text = _currentItem.Text;
                // Selects a newly built wrapper, so it only finds the entry added in the
                // constructor if the combo treats equal wrappers as the same item.
                this.comboBoxLegendItemShapeStyle.SelectedItem =
                    new GridSelection.ChartCollectionHelper.LocalizableListItem(_currentItem.Style, typeof(StdLegendMarker));
                this.toolBarFillStyleLegendItem.AttachObject(_currentItem.Backdrop);
                this.toolBarLineStyleLegendItem.AttachObject(_currentItem.Line);
                this.toolBarCustomItemBorder.AttachObject(_currentItem.Border.Line);
            }
            _isSelectionChanging = false;
        }

        private void textBoxLegendItemName_Validated(object sender, System.EventArgs e)
        {
            if (_isSelectionChanging)
            {
                return;
            }

            _currentItem.Name = this.textBoxLegendItemName.Text;
            // Refreshes the entry in the collection editor, since its list text can come from the
            // item's Name.
            _collectionMgr.UpdateItemName(_currentItem);
        }

        private void textBoxLegendItemText_Validated(object sender, System.EventArgs e)
        {
            if (_isSelectionChanging)
            {
                return;
            }

            // Text can affect the list entry through the item's type converter, so the entry is
            // refreshed here as well.
            _currentItem.Text = this.textBoxLegendItemText.Text;
            _collectionMgr.UpdateItemName(_currentItem);
        }

        private void comboBoxLegendItemShapeStyle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_isSelectionChanging)
            {
                return;
            }

            GridSelection.ChartCollectionHelper.LocalizableListItem item = (GridSelection.ChartCollectionHelper.LocalizableListItem)this.comboBoxLegendItemShapeStyle.SelectedItem;
            _currentItem.Style = (StdLegendMarker)item.Item;
        }

        #region IDesignerItemHost Members

        public ChartDesignerForm Form
        {
            set { ; }
        }

        public SharpGraph Control
        {
            set { ; }
        }

        /// <summary>
        /// Required before the Name or Text boxes validate, because their handlers call
        /// UpdateItemName on this editor.
        /// </summary>
        public CollectionEditor CollMgr
        {
            set { _collectionMgr = value; }
        }

        public void OnCollectionChange(CollectionType type)
        {
            ;
        }

        public bool ActivateItem(System.Collections.ArrayList parentCollection)
        {
            return false;
        }

        public void OnSelectionChange(object selectedItem)
        {
            attach(selectedItem as LegendItem);
        }

        /// <summary>
        /// Returning null makes CollectionEditor.AddItemToList ignore the add request.
        /// </summary>
        public void OnItemAddEvent(out object newItem)
        {
            //We have nothing to do since LegendItems already exsist in the LegendItemCollection 
            newItem = null;
        }

        #endregion
    }
}
