/*
 * A settings page that edits a section report's margins, gutter and mirror-margin flag. The
 * constructor copies the report's page settings into a MiniPagePreview and fills the spinners from
 * it, converting to the designer's measurement units. The change handlers write spinner edits back
 * into the preview, redraw it and set the dirty flag. Apply then builds a new PageSettings from
 * the preview plus the report's other settings. Each time the page becomes visible, it takes the
 * paper size from the printer settings page of the owning dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal partial class PageSettingsSheet : System.Windows.Forms.UserControl
    {
        #region constructor / destructor
        public PageSettingsSheet(GrapeCity.ActiveReports.SectionReport report)
        {
            this.report = report;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

			// Applied after InitializeComponent so the application default font replaces whatever
			// font the generated setup assigned.
			Font = DefaultFontFactory.ApplicationDefaultFont;
            LocalizeComponent();
            // set up preview picture
			m_pagePreview = new MiniPagePreview();
			m_pagePreview.TabStop = false;
            this.m_gbPreview.Controls.AddRange(new System.Windows.Forms.Control[] {this.m_pagePreview});

	        m_pagePreview.Gutter = 0.0F;
            m_pagePreview.Landscape = false;
			// Position and size are given at 96-DPI-style design values and scaled so the preview
			// fits the group box on high-DPI screens.
			m_pagePreview.Location = DpiScaler.ScaleToCurrentDpi(new Point(8, 16));
			m_pagePreview.MirrorMargins = false;
            m_pagePreview.Name = "m_pagePreview";
            m_pagePreview.PageHeight = this.report.PageSettings.PaperHeight;
            m_pagePreview.PageWidth = this.report.PageSettings.PaperWidth;
			m_pagePreview.Size = DpiScaler.ScaleToCurrentDpi(new Size(144, 138));
			m_pagePreview.TabIndex = 12;

            // The preview copies each margin value from the report and becomes the working copy
            // that the spinners edit and that Apply reads back.
            m_pagePreview.Margins.Top = this.report.PageSettings.Margins.Top;
            m_pagePreview.Margins.Bottom = this.report.PageSettings.Margins.Bottom;
            m_pagePreview.Margins.Left = this.report.PageSettings.Margins.Left;
            m_pagePreview.Margins.Right = this.report.PageSettings.Margins.Right;
            // If reading or assigning the report's gutter throws, the error is swallowed so
            // construction continues; the preview then keeps the zero gutter assigned earlier.
            try
            {
                m_pagePreview.Gutter = report.PageSettings.Gutter;
            }
            catch (Exception)
            {
            }
            m_pagePreview.MirrorMargins = report.PageSettings.MirrorMargins;
        
            // The preview holds values in the report's units; in metric mode each is multiplied by
            // CmToInch for display, and the handlers divide by it again. With a factor f, a margin
            // of 1.0 shows as f, and a spinner reading f is stored back as 1.0.
            bool bMetric = DesignerOptions.DesignUnits == MeasurementUnits.Metric;
            float val = m_pagePreview.Margins.Top;
            if (bMetric)
                val *= DesignerOptions.CmToInch;
            spinTopMargin.Value = (decimal) val;
            val = m_pagePreview.Margins.Bottom;
            if (bMetric)
                val *= DesignerOptions.CmToInch;
            spinBottomMargin.Value = (decimal) val;
            val = m_pagePreview.Margins.Left;
            if (bMetric)
                val *= DesignerOptions.CmToInch;
            spinLeftMargin.Value = (decimal) val;
            val = m_pagePreview.Margins.Right;
            if (bMetric)
                val *= DesignerOptions.CmToInch;
            spinRightMargin.Value = (decimal) val;
            val = m_pagePreview.Gutter;
            if (bMetric)
                val *= DesignerOptions.CmToInch;
            spinGutter.Value = (decimal) val;

            checkMirror.Checked = m_pagePreview.MirrorMargins;
            // Cleared last so that any change handlers raised while the spinners were being loaded
            // do not count as a user edit.
            m_bDirty = false;
        }

        private void LocalizeComponent()
        {
            // Overwrites the designer-generated captions with localized resource strings.
            lblTopMargin.Text = Resources.PageSettingsSheet_lblTopMarginText;
            lblBottomMargin.Text = Resources.PageSettingsSheet_lblBottomMarginText;
            lblLeftMargin.Text = Resources.PageSettingsSheet_lblLeftMarginText;
            lblRightMargin.Text = Resources.PageSettingsSheet_lblRightMarginText;
            lblGutter.Text = Resources.PageSettingsSheet_lblGutterText;
            checkMirror.Text = Resources.PageSettingsSheet_checkMirrorText;
            m_gbPreview.Text = Resources.PageSettingsSheet_m_gbPreviewText;
        }
        #endregion

        #region properties
        /// <summary>
        /// Exposes the working preview so other code can read the edited page geometry, the same
        /// way this page reads the printer settings page's preview.
        /// </summary>
        internal MiniPagePreview PagePreview
        {
            get
            {
                return m_pagePreview;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// The preview is a child of m_gbPreview, so it is disposed along with the control tree by
        /// the base class.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region event handlers
        // margin spin changed
        private void spinTopMargin_ValueChanged(object sender, System.EventArgs e)
        {
            // A rejected value is reported in a message box captioned with this control's Text;
            // the dirty flag is set only after a successful assignment and redraw.
            try
            {
                if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Margins.Top = (float)spinTopMargin.Value / DesignerOptions.CmToInch;
                else
                    m_pagePreview.Margins.Top = (float)spinTopMargin.Value;

                m_pagePreview.Invalidate();
                m_bDirty = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }

        /// <summary>
        /// Same conversion and error handling as the top margin handler, applied to the bottom
        /// margin.
        /// </summary>
        private void spinBottomMargin_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Margins.Bottom = (float)spinBottomMargin.Value / DesignerOptions.CmToInch;
                else
                    m_pagePreview.Margins.Bottom = (float)spinBottomMargin.Value;

                m_pagePreview.Invalidate();
                m_bDirty = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }

        /// <summary>
        /// Same conversion and error handling as the top margin handler, applied to the left
        /// margin.
        /// </summary>
        private void spinLeftMargin_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Margins.Left = (float)spinLeftMargin.Value / DesignerOptions.CmToInch;
                else
                    m_pagePreview.Margins.Left = (float)spinLeftMargin.Value;

                m_pagePreview.Invalidate();
                m_bDirty = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }

        /// <summary>
        /// Same conversion and error handling as the top margin handler, applied to the right
        /// margin.
        /// </summary>
        private void spinRightMargin_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Margins.Right = (float)spinRightMargin.Value / DesignerOptions.CmToInch;
                else
                    m_pagePreview.Margins.Right = (float)spinRightMargin.Value;

                m_pagePreview.Invalidate();
                m_bDirty = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }

        /// <summary>
        /// Unlike the margins, a rejected gutter is not reported. The spinner is reset to the
        /// preview's current gutter, converted to display units, which can raise this handler again
        /// with a value the preview accepts. The dirty flag is set in both cases.
        /// </summary>
        private void spinGutter_ValueChanged(object sender, System.EventArgs e)
        {
            bool bMetric = DesignerOptions.DesignUnits == MeasurementUnits.Metric;
            try
            {
                if (bMetric)
                    m_pagePreview.Gutter = (float)spinGutter.Value / DesignerOptions.CmToInch;
                else
                    m_pagePreview.Gutter = (float)spinGutter.Value;
            }
            catch (Exception)
            {
                if (bMetric)
                    spinGutter.Value = (decimal) (m_pagePreview.Gutter * DesignerOptions.CmToInch);
                else
                    spinGutter.Value = (decimal) m_pagePreview.Gutter;
            }
            m_bDirty = true;
        }

        /// <summary>
        /// Mirror margins only change how the preview lays out the margins; the value is written to
        /// the report in Apply.
        /// </summary>
        private void checkMirror_CheckedChanged(object sender, System.EventArgs e)
        {
            m_pagePreview.MirrorMargins = checkMirror.Checked;
            m_bDirty = true;
        }

        // apply
        public bool Apply()
        {
            // Returns false without touching the report when nothing was edited since construction
            // or since Dirty was last cleared.
            if (!m_bDirty)
                return false;
            // set the report margins and orientation
            PropertyDescriptor prop =
                TypeDescriptor.GetProperties(typeof (SectionReport))["PageSettings"];
            if (prop != null)
            {
                // A fresh PageSettings takes margins, mirror flag and gutter from the preview.
                // Every other field is copied from the report, so only these three values change.
                PageSettings pageSettings = new PageSettings();
                pageSettings.Margins = new GrapeCity.ActiveReports.Document.Section.Margins(
                    m_pagePreview.Margins.Left, m_pagePreview.Margins.Top,
                    m_pagePreview.Margins.Right, m_pagePreview.Margins.Bottom);
                pageSettings.MirrorMargins = m_pagePreview.MirrorMargins;
                pageSettings.Gutter = m_pagePreview.Gutter;
                pageSettings.Collate = report.PageSettings.Collate;
                pageSettings.Duplex = report.PageSettings.Duplex;
                pageSettings.DefaultPaperSource = report.PageSettings.DefaultPaperSource;
                pageSettings.DefaultPaperSize = report.PageSettings.DefaultPaperSize;
                pageSettings.Orientation = report.PageSettings.Orientation;
                pageSettings.PaperWidth = report.PageSettings.PaperWidth;
                pageSettings.PaperHeight = report.PageSettings.PaperHeight;
                pageSettings.PaperKind = report.PageSettings.PaperKind;
                pageSettings.PaperName = report.PageSettings.PaperName;
                pageSettings.PaperSource = report.PageSettings.PaperSource;
                pageSettings.PaperSourceName = report.PageSettings.PaperSourceName;
                prop.SetValue(report, pageSettings);
            }
            // Reports true whenever edits were pending, even if the property lookup found nothing
            // to set. The dirty flag is left unchanged.
            return true;
        }

        private void PageSettingsSheet_VisibleChanged(object sender, System.EventArgs e)
        {
            // On each show, the preview takes its page size from the printer settings page, so
            // margin edits are drawn against the paper chosen there. The cast assumes the
            // grandparent control is a ReportSettingsDlg.
            if (Visible)
            {
                m_pagePreview.PageWidth = ((ReportSettingsDlg) Parent.Parent).PrinterSettingsSheet.
                 PagePreview.PageWidth;
                m_pagePreview.PageHeight = ((ReportSettingsDlg) Parent.Parent).PrinterSettingsSheet.
                 PagePreview.PageHeight;
            }
        }
        #endregion
        #endregion

        #region internal properties representing editable values

        /// <summary>
        /// Lets the owning dialog read whether edits are pending and reset or force the flag
        /// through the internal setter.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.
         DesignerSerializationVisibility.Visible)]
        public bool Dirty
        {
            get
            {
                return m_bDirty;
            }
            internal set
            {
                m_bDirty = value;
            }
        }
		#endregion
    }
}
