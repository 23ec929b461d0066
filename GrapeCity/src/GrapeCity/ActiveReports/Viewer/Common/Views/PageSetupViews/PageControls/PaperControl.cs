/*
 * Lets the user pick a paper size and source from drop-down lists and edit the width and height,
 * all tied to a PageSetupViewModel. After construction, BindToModel fills both lists through Fill,
 * binds the selected names and both dimensions in both directions, and copies the unit name into
 * the two unit labels. Captions come only from the resources applied in InitializeComponent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews.PageControls
{
    /// <summary>
    /// Paper size, paper source and custom width and height, with unit labels beside the two
    /// dimensions.
    /// </summary>
    internal class PaperControl : UserControl
    {
        private IContainer components;
        private GroupBox gbPaper;
        private Label lblSource;
        private Label lblHeight;
        private Label lblWidth;
        private Label lblSize;
        private NumericUpDown nudHeight;
        private NumericUpDown nudWidth;
        private ComboBox cbSource;
        private ComboBox cbPaperSize;
        private Label lblWidthUnits;
        private Label lblHeightUnits;

        public PaperControl()
        {
            this.InitializeComponent();
        }

        public void BindToModel(PageSetupViewModel model)
        {
            // The lists are filled before the two-way bindings, since a DropDownList combo can
            // only select a name already in its items.
            Fill(this.cbPaperSize, model.PaperSizes);
            Fill(this.cbSource, model.PaperSourceNames);
            // Selection is bound by string, and the ComboBoxValueAdapter<string> wraps the same
            // combo that the model's current name is matched against.
            model.TwoWayBind(cbPaperSize, m => m.CurrentPaperSizeName, (m, v) => m.CurrentPaperSizeName = v, new ComboBoxValueAdapter<string>(cbPaperSize));
            model.TwoWayBind(cbSource, m => m.CurrentPaperSourceName, (m, v) => m.CurrentPaperSourceName = v, new ComboBoxValueAdapter<string>(cbSource));
            // Height and width are bound both ways within the designer range of 0.01 to 100000,
            // with two decimal places.
            model.TwoWayBind(nudHeight, m => m.PaperHeight, (m, v) => m.PaperHeight = v, new NumericUpDownAdapter(nudHeight));
            model.TwoWayBind(nudWidth, m => m.PaperWidth, (m, v) => m.PaperWidth = v, new NumericUpDownAdapter(nudWidth));
            // Unit text is set once here, not bound, so later UnitsName changes do not reach these
            // labels.
            this.lblWidthUnits.Text = this.lblHeightUnits.Text = model.UnitsName;

        }

        /// <summary>
        /// Replaces all items, and BeginUpdate/EndUpdate hold repainting until the list is
        /// complete. An empty sequence leaves the list empty.
        /// </summary>
        private static void Fill(ComboBox cb, IEnumerable<string> items)
        {
            cb.BeginUpdate();
            cb.Items.Clear();
            // Items are added in sequence order, and duplicate strings become separate entries.
            foreach (var item in items)
            {
                cb.Items.Add(item);
            }
            cb.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only when disposing is true.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each dimension box gets a Minimum of 0.01 (bits 1 with scale 2), a Maximum of 100000 and
        /// a Value of 1. Both combos use DropDownList, so no free text can be typed.
        /// BeginInit/EndInit defer range checks until all three are set.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PaperControl));
            this.gbPaper = new GroupBox();
            this.lblHeightUnits = new Label();
            this.lblWidthUnits = new Label();
            this.nudHeight = new NumericUpDown();
            this.nudWidth = new NumericUpDown();
            this.cbSource = new ComboBox();
            this.cbPaperSize = new ComboBox();
            this.lblSource = new Label();
            this.lblHeight = new Label();
            this.lblWidth = new Label();
            this.lblSize = new Label();
            this.gbPaper.SuspendLayout();
            ((ISupportInitialize)(this.nudHeight)).BeginInit();
            ((ISupportInitialize)(this.nudWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // gbPaper
            // 
            this.gbPaper.Controls.Add(this.lblHeightUnits);
            this.gbPaper.Controls.Add(this.lblWidthUnits);
            this.gbPaper.Controls.Add(this.nudHeight);
            this.gbPaper.Controls.Add(this.nudWidth);
            this.gbPaper.Controls.Add(this.cbSource);
            this.gbPaper.Controls.Add(this.cbPaperSize);
            this.gbPaper.Controls.Add(this.lblSource);
            this.gbPaper.Controls.Add(this.lblHeight);
            this.gbPaper.Controls.Add(this.lblWidth);
            this.gbPaper.Controls.Add(this.lblSize);
            resources.ApplyResources(this.gbPaper, "gbPaper");
            this.gbPaper.Name = "gbPaper";
            this.gbPaper.TabStop = false;
            // 
            // lblHeightUnits
            // 
            resources.ApplyResources(this.lblHeightUnits, "lblHeightUnits");
            this.lblHeightUnits.Name = "lblHeightUnits";
            // 
            // lblWidthUnits
            // 
            resources.ApplyResources(this.lblWidthUnits, "lblWidthUnits");
            this.lblWidthUnits.Name = "lblWidthUnits";
            // 
            // nudHeight
            // 
            this.nudHeight.DecimalPlaces = 2;
            resources.ApplyResources(this.nudHeight, "nudHeight");
            this.nudHeight.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nudHeight.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nudHeight.Name = "nudHeight";
            this.nudHeight.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // nudWidth
            // 
            this.nudWidth.DecimalPlaces = 2;
            resources.ApplyResources(this.nudWidth, "nudWidth");
            this.nudWidth.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nudWidth.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nudWidth.Name = "nudWidth";
            this.nudWidth.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // cbSource
            // 
            this.cbSource.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSource.FormattingEnabled = true;
            resources.ApplyResources(this.cbSource, "cbSource");
            this.cbSource.Name = "cbSource";
            // 
            // cbPaperSize
            // 
            this.cbPaperSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPaperSize.FormattingEnabled = true;
            resources.ApplyResources(this.cbPaperSize, "cbPaperSize");
            this.cbPaperSize.Name = "cbPaperSize";
            // 
            // lblSource
            // 
            resources.ApplyResources(this.lblSource, "lblSource");
            this.lblSource.Name = "lblSource";
            // 
            // lblHeight
            // 
            resources.ApplyResources(this.lblHeight, "lblHeight");
            this.lblHeight.Name = "lblHeight";
            // 
            // lblWidth
            // 
            resources.ApplyResources(this.lblWidth, "lblWidth");
            this.lblWidth.Name = "lblWidth";
            // 
            // lblSize
            // 
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.Name = "lblSize";
            // 
            // PaperControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbPaper);
            this.Name = "PaperControl";
            this.gbPaper.ResumeLayout(false);
            this.gbPaper.PerformLayout();
            ((ISupportInitialize)(this.nudHeight)).EndInit();
            ((ISupportInitialize)(this.nudWidth)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
