/*
 * A Windows Forms user control that edits the page-handling print options: page scaling, page
 * order, pages per sheet, auto-rotate and print border. The constructor builds the child controls
 * and replaces their captions with strings from PageSetupResources. BindToModel then fills the
 * three combo boxes and, only after that, binds every input two-way to a PageSetupViewModel
 * property. It also ties the panel holding the page order and pages-per-sheet inputs to the
 * model's AdvancedLayoutControlsEnabled flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews.LayoutControls
{
    internal class PageHandlingControl: UserControl
    {
        private IContainer components;
        private GroupBox gbPageHandling;
        private Label lblPageScaling;
        private Panel pAdvancedProperties;
        private ComboBox cbPageScaling;
        private ComboBox cbPagesPerSheet;
        private Label lblPageOrder;
        private Label lblPagesPerSheet;
        private CheckBox cbAutoRotate;
        private CheckBox cbPrintBorder;
        private ComboBox cbPageOrder;

        public PageHandlingControl()
        {
            InitializeComponent();

            gbPageHandling.Text = PageSetupResources.PageHandlingControl_PageHandlingControl_Title;
            lblPageOrder.Text = PageSetupResources.PageHandlingControl_PageHandlingControl_Page_Order;
            lblPagesPerSheet.Text = PageSetupResources.PageHandlingControl_PageHandlingControl_PagesPerSheet;
            lblPageScaling.Text = PageSetupResources.PageHandlingControl_PageHandlingControl_PageScaling;
            cbAutoRotate.Text = PageSetupResources.PageHandlingControl_PageHandlingControl_AutoRotatePages;
            cbPrintBorder.Text = PageSetupResources.PageHandlingControl_PageHandlingControl_PrintPageBorder;
        }

        /// <summary>
        /// Yields the five scaling modes in display order; each item pairs the enum value, used as
        /// the combo box value, with the caption the user sees.
        /// </summary>
        private static IEnumerable<ComboboxItem<PageScalingMode>> GetPageScalings()
        {
            yield return new ComboboxItem<PageScalingMode>(PageScalingMode.None, PageSetupResources.PageHandlingControl_PageScalings_None);
            yield return new ComboboxItem<PageScalingMode>(PageScalingMode.FitToPrintableArea, PageSetupResources.PageHandlingControl_PageScalings_FitToPrintableArea);
            yield return new ComboboxItem<PageScalingMode>(PageScalingMode.ShrinkToPrintableArea, PageSetupResources.PageHandlingControl_PageScalings_ShrinkToPrintableArea);
            yield return new ComboboxItem<PageScalingMode>(PageScalingMode.MultiplePages, PageSetupResources.PageHandlingControl_PageScalings_MultiplePages);
            yield return new ComboboxItem<PageScalingMode>(PageScalingMode.Booklet, PageSetupResources.PageHandlingControl_PageScalings_Booklet);
        }

        /// <summary>
        /// Same pattern for the four page orders, so the combo box's selected value is a
        /// PagesOrder.
        /// </summary>
        private static IEnumerable<ComboboxItem<PagesOrder>> GetPageOrders()
        {
            yield return new ComboboxItem<PagesOrder>(PagesOrder.Horizontal, PageSetupResources.PageHandlingControl_PageOrders_Horizontal);
            yield return new ComboboxItem<PagesOrder>(PagesOrder.HorizontalReversed, PageSetupResources.PageHandlingControl_PageOrders_ReversedHorizontal);
            yield return new ComboboxItem<PagesOrder>(PagesOrder.Vertical, PageSetupResources.PageHandlingControl_PageOrders_Vertical);
            yield return new ComboboxItem<PagesOrder>(PagesOrder.VerticalReversed, PageSetupResources.PageHandlingControl_PageOrders_ReversedVertical);
        }

        public void BindToModel(PageSetupViewModel model)
        {
            // A null model throws ArgumentNullException before any combo box is touched.
            if (model == null)
            {
                throw new System.ArgumentNullException(nameof(model));
            }

            FillComboboxValues(cbPageOrder, GetPageOrders());
            FillComboboxValues(cbPageScaling, GetPageScalings());
            // Pages per sheet comes from the model as plain strings and goes through the string
            // overload, so it is bound with a ComboBoxValueAdapter<string> rather than the
            // selected-value adapters used for the two enum lists.
            FillComboboxValues(cbPagesPerSheet, model.PagesPerSheet);

            // Enabling or disabling the panel affects its child controls as a group: the page
            // order and pages-per-sheet labels and combo boxes.
            model.Bind(m => m.AdvancedLayoutControlsEnabled, pAdvancedProperties, SetEnabled);

            model.TwoWayBind(cbPageOrder, m => m.CurrentPageOrder, (m, s) => m.CurrentPageOrder = s, new ComboBoxSelectedValueAdapter<PagesOrder>(cbPageOrder));
            model.TwoWayBind(cbPageScaling, m => m.CurrentPageScale, (m, s) => m.CurrentPageScale = s, new ComboBoxSelectedValueAdapter<PageScalingMode>(cbPageScaling));
            model.TwoWayBind(cbPagesPerSheet, m => m.CurrentPagesPerSheet, (m, s) => m.CurrentPagesPerSheet = s, new ComboBoxValueAdapter<string>(cbPagesPerSheet));

            model.TwoWayBind(cbAutoRotate, m => m.AutoRotatePages, (m, v) => m.AutoRotatePages = v, new CheckBoxAdapter(cbAutoRotate));
            model.TwoWayBind(cbPrintBorder, m => m.PrintPageBorders, (m, v) => m.PrintPageBorders = v, new CheckBoxAdapter(cbPrintBorder));
        }

        private static void SetEnabled(System.Windows.Forms.Control control, bool enabled)
        {
            control.Enabled = enabled;
        }

        /// <summary>
        /// Points ValueMember at Key and DisplayMember at Value; the int type argument in nameof
        /// only names the property and works for any T. The sequence is copied into an array, so
        /// the iterator runs once and the data source is a fixed list.
        /// </summary>
        private static void FillComboboxValues<T>(ComboBox cb, IEnumerable<ComboboxItem<T>> items)
        {
            cb.BeginUpdate();
            cb.Items.Clear();
            cb.ValueMember = nameof(ComboboxItem<int>.Key);
            cb.DisplayMember = nameof(ComboboxItem<int>.Value);
            cb.DataSource = items.ToArray();
            cb.EndUpdate();
        }

        /// <summary>
        /// Adds the strings directly as items with no data source, so each item is its own
        /// displayed text and value.
        /// </summary>
        private static void FillComboboxValues(ComboBox cb, string[] items)
        {
            cb.BeginUpdate();
            cb.Items.Clear();
            cb.Items.AddRange(items);
            cb.EndUpdate();
        }

        /// <summary>
        /// Immutable pair of a value and its caption; Key and Value are the names the generic
        /// FillComboboxValues uses for ValueMember and DisplayMember.
        /// </summary>
        private class ComboboxItem<T>
        {
            public ComboboxItem(T key, string value)
            {
                Key = key;
                Value = value;
            }

            public T Key { get; }
            public string Value { get; }
        }

        /// <summary>
        /// Frees the designer component container only on an explicit dispose, then lets the base
        /// class dispose the child controls.
        /// </summary>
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

        /// <summary>
        /// Sizes, positions and other layout values come from the control's resource file through
        /// ApplyResources; layout is suspended while children are added and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PageHandlingControl));
            gbPageHandling = new GroupBox();
            cbAutoRotate = new CheckBox();
            cbPrintBorder = new CheckBox();
            pAdvancedProperties = new Panel();
            cbPageOrder = new ComboBox();
            cbPagesPerSheet = new ComboBox();
            lblPageOrder = new Label();
            lblPagesPerSheet = new Label();
            cbPageScaling = new ComboBox();
            lblPageScaling = new Label();
            gbPageHandling.SuspendLayout();
            pAdvancedProperties.SuspendLayout();
            SuspendLayout();
            // 
            // gbPageHandling
            // 
            gbPageHandling.Controls.Add(cbAutoRotate);
            gbPageHandling.Controls.Add(cbPrintBorder);
            gbPageHandling.Controls.Add(pAdvancedProperties);
            gbPageHandling.Controls.Add(cbPageScaling);
            gbPageHandling.Controls.Add(lblPageScaling);
            resources.ApplyResources(gbPageHandling, "gbPageHandling");
            gbPageHandling.Name = "gbPageHandling";
            gbPageHandling.TabStop = false;
            // 
            // cbAutoRotate
            // 
            resources.ApplyResources(cbAutoRotate, "cbAutoRotate");
            cbAutoRotate.Name = "cbAutoRotate";
            cbAutoRotate.UseVisualStyleBackColor = true;
            // 
            // cbPrintBorder
            // 
            resources.ApplyResources(cbPrintBorder, "cbPrintBorder");
            cbPrintBorder.Name = "cbPrintBorder";
            cbPrintBorder.UseVisualStyleBackColor = true;
            // 
            // pAdvancedProperties
            // 
            pAdvancedProperties.Controls.Add(cbPageOrder);
            pAdvancedProperties.Controls.Add(cbPagesPerSheet);
            pAdvancedProperties.Controls.Add(lblPageOrder);
            pAdvancedProperties.Controls.Add(lblPagesPerSheet);
            resources.ApplyResources(pAdvancedProperties, "pAdvancedProperties");
            pAdvancedProperties.Name = "pAdvancedProperties";
            // 
            // cbPageOrder
            // 
            cbPageOrder.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPageOrder.FormattingEnabled = true;
            resources.ApplyResources(cbPageOrder, "cbPageOrder");
            cbPageOrder.Name = "cbPageOrder";
            // 
            // cbPagesPerSheet
            // 
            cbPagesPerSheet.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPagesPerSheet.FormattingEnabled = true;
            resources.ApplyResources(cbPagesPerSheet, "cbPagesPerSheet");
            cbPagesPerSheet.Name = "cbPagesPerSheet";
            // 
            // lblPageOrder
            // 
            resources.ApplyResources(lblPageOrder, "lblPageOrder");
            lblPageOrder.Name = "lblPageOrder";
            // 
            // lblPagesPerSheet
            // 
            resources.ApplyResources(lblPagesPerSheet, "lblPagesPerSheet");
            lblPagesPerSheet.Name = "lblPagesPerSheet";
            // 
            // cbPageScaling
            // 
            cbPageScaling.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPageScaling.FormattingEnabled = true;
            resources.ApplyResources(cbPageScaling, "cbPageScaling");
            cbPageScaling.Name = "cbPageScaling";
            // 
            // lblPageScaling
            // 
            resources.ApplyResources(lblPageScaling, "lblPageScaling");
            lblPageScaling.Name = "lblPageScaling";
            // 
            // PageHandlingControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gbPageHandling);
            Name = "PageHandlingControl";
            gbPageHandling.ResumeLayout(false);
            gbPageHandling.PerformLayout();
            pAdvancedProperties.ResumeLayout(false);
            pAdvancedProperties.PerformLayout();
            ResumeLayout(false);
        }
    }
}
