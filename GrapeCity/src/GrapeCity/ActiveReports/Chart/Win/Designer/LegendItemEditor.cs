/*
 * A user control that edits one legend item at a time for a collection editor host. The host
 * passes the selected object to OnSelectionChange, and attach loads the item's name, text and
 * marker style into the fields and hands its backdrop, line and border line to three style
 * toolbars. While attach runs, _isSelectionChanging makes the event handlers skip writing values
 * back. After that, validated text edits and combo picks write directly to the current item. Name
 * and text changes also go to the collection editor set through CollMgr, so it must be set before
 * either text box is validated.
 */
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    /// <summary>
    /// The editor for a legend item collection.
    /// </summary>
    internal class LegendItemEditor : UserControl, Internal2.IDesignerItemHost
    {
        #region Fields

        /// <summary>
        /// True only while attach is loading an item, so that the combo box's SelectedIndexChanged,
        /// raised by setting SelectedItem, does not write the loaded value back to the item.
        /// </summary>
        private bool _isSelectionChanging;

        /// <summary>
        /// Receives UpdateItemName after a name or text edit; set by the host through CollMgr and
        /// otherwise null.
        /// </summary>
        private CollectionEditor _collectionMgr;

        #endregion

        /// <summary>
        /// Creates a new LegendItemEditor.
        /// </summary>
        public LegendItemEditor()
        {
            InitializeComponent();
            LocalizeComponent();
            // The combo box ends up with exactly four entries: None, Area, Bar and Line. Each is
            // wrapped in a LocalizableListItem with the enum type, because the selection handler
            // casts SelectedItem back to that wrapper and reads its Item.
            comboBoxLegendItemShapeStyle.Items.Clear();
            var objs = new object[] { StdLegendMarker.None, StdLegendMarker.Area, StdLegendMarker.Bar, StdLegendMarker.Line };
            foreach (StdLegendMarker lMarker in objs)
            {
                comboBoxLegendItemShapeStyle.Items.Add(new GridSelection.ChartCollectionHelper.LocalizableListItem(lMarker, typeof(StdLegendMarker)));
            }
        }

        /// <summary>
        /// Runs after InitializeComponent, so these strings replace whatever label text was applied
        /// from resources.
        /// </summary>
        private void LocalizeComponent()
        {
            label7.Text = strings.LegendItemBorderLabel;
            label8.Text = strings.LegendItemShapeStyleLabel;
            label9.Text = strings.LegendItemFillStyleLabel;
            labelLegendItemName.Text = strings.LegendItemNameLabel;
            labelLegentItemText.Text = strings.LegendItemTextLabel;
            label10.Text = strings.LegendItemShapeLineStyleLabel;

        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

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
			this.toolBarFillStyleLegendItem = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFillStyle();
			this.toolBarLineStyleLegendItem = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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

        #endregion

        #region Private members

        // Current item being edited.
        private LegendItem _currentItem;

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
        private System.ComponentModel.Container components;

        private void attach(LegendItem selectedItem)
        {
            // Selecting the same item again, or null twice, returns here without reloading the
            // fields.
            if (_currentItem == selectedItem)
                return;

            _isSelectionChanging = true;
            _currentItem = selectedItem;
            // A null item disables the whole control; its fields keep showing the previous item's
            // values.
            Enabled = _currentItem!=null;
            if (_currentItem != null)
            {
                textBoxLegendItemName.Text = _currentItem.Name;
                textBoxLegendItemText.Text = _currentItem.Text;
                // A new wrapper is built around the item's Style instead of reusing one of the
                // four entries added in the constructor.
                comboBoxLegendItemShapeStyle.SelectedItem =
                    new GridSelection.ChartCollectionHelper.LocalizableListItem(_currentItem.Style, typeof(StdLegendMarker));
                // Fill edits target Backdrop, the marker line toolbar targets Line, and the border
                // toolbar targets Border.Line.
                toolBarFillStyleLegendItem.AttachObject(_currentItem.Backdrop);
                toolBarLineStyleLegendItem.AttachObject(_currentItem.Line);
                toolBarCustomItemBorder.AttachObject(_currentItem.Border.Line);
            }
            _isSelectionChanging = false;
        }

        private void textBoxLegendItemName_Validated(object sender, System.EventArgs e)
        {
            if (_isSelectionChanging)
                return;
            // Validated fires only after the text box loses focus with valid input, so typing
            // alone does not change the item. The collection editor is then told to refresh how it
            // shows this item; the Text handler makes the same call.
            _currentItem.Name = textBoxLegendItemName.Text;
            _collectionMgr.UpdateItemName(_currentItem);
        }

        private void textBoxLegendItemText_Validated(object sender, System.EventArgs e)
        {
            if (_isSelectionChanging)
                return;
            _currentItem.Text = textBoxLegendItemText.Text;
            _collectionMgr.UpdateItemName(_currentItem);
        }

        private void comboBoxLegendItemShapeStyle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_isSelectionChanging)
                return;
            GridSelection.ChartCollectionHelper.LocalizableListItem ems = (GridSelection.ChartCollectionHelper.LocalizableListItem)comboBoxLegendItemShapeStyle.SelectedItem;
            // The cast holds for the four wrapped StdLegendMarker entries the constructor puts in
            // the list.
            _currentItem.Style = (StdLegendMarker)ems.Item;
        }
        #endregion private members

        #region Public

        #region IDesignerHost2 Implementation

        /// <summary>
        /// Sets the form property.
        /// </summary>
        public ChartDesignerForm Form { set { } }

        /// <summary>
        /// Sets the control property.
        /// </summary>
        public SharpGraph Control { set { } }

        /// <summary>
        /// Sets the collection manager property.
        /// </summary>
        public CollectionEditor CollMgr { set { _collectionMgr = value; } }

        /// <summary>
        /// Handles the collection change.
        /// </summary>
        public void OnCollectionChange(CollectionType type)
        {
        }

        /// <summary>
        /// Activates the item.
        /// </summary>
        public bool ActivateItem(ArrayList parentCollection)
        {
            // Always reports that no item was activated.
            return false;
        }

        /// <summary>
        /// Called when the selection has changed.
        /// </summary>
        public void OnSelectionChange(object selectedItem)
        {
            // The as cast turns any selection that is not a LegendItem into null, so attach
            // disables the editor.
            attach(selectedItem as LegendItem);
        }

        /// <summary>
        /// Called when an item is added to the collection.
        /// </summary>
        public void OnItemAddEvent(out object newItem)
        {
            // This editor never creates items, so the host always gets null.
            newItem = null;
        }

        #endregion

        #endregion Public
    }
}
