/*
 * Lets a user edit a SectionReport's four margins, gutter and mirror-margins flag through spinners
 * and a check box, and shows the result on a small page preview. The constructor copies the
 * report's current page settings into the preview and then into the controls, converting to metric
 * when Globals.DesignUnits is Metric. Each control handler writes its value back into the preview
 * in stored units and marks the sheet dirty. The preview acts as the working copy. Apply builds a
 * new PageSettings from it, adds the report's unchanged paper and printer fields, and stores the
 * result on the report only if something was edited.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

using CalroRenamics;
using CalroRenamics.Globalization;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	/// <summary>
	/// The visibility handler relies on this sheet being hosted two levels below a
	/// ReportSettingsDialog.
	/// </summary>
	internal class PageSettingsSheetControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblTopMargin;
		private System.Windows.Forms.Label lblBottomMargin;
		private System.Windows.Forms.Label lblLeftMargin;
		private System.Windows.Forms.Label lblRightMargin;
		private System.Windows.Forms.NumericUpDown spinTopMargin;
		private System.Windows.Forms.NumericUpDown spinBottomMargin;
		private System.Windows.Forms.NumericUpDown spinLeftMargin;
		private System.Windows.Forms.NumericUpDown spinRightMargin;
        private System.Windows.Forms.Label lblGutter;
		private System.Windows.Forms.NumericUpDown spinGutter;
		private System.Windows.Forms.CheckBox checkMirror;
		private System.Windows.Forms.GroupBox m_gbPreview;
		private MiniPagePreviewControl m_pagePreview;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		/// <summary>
		/// The report whose page settings are read at construction and replaced in Apply.
		/// </summary>
		private SectionReport report ;
		/// <summary>
		/// Set by each edit handler and read by Apply. It is cleared at the end of the constructor
		/// and through the Dirty setter.
		/// </summary>
		private bool m_bDirty = false;

		public PageSettingsSheetControl( SectionReport report ) 
		{
			this.report = report;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

			// NOTE : do not localize strings directly.
			// localize strings by calling LocalizeComponent() method.
			LocalizeComponent();

			// The preview is created here instead of in InitializeComponent. Its location and size
			// are set later, scaled for DPI, in OnHandleCreated.
			m_pagePreview = new MiniPagePreviewControl();
			m_pagePreview.TabStop = false;
			m_gbPreview.Controls.AddRange(new Control[]{this.m_pagePreview});
			m_pagePreview.Gutter = 0;
			m_pagePreview.Landscape = false;
			m_pagePreview.MirrorMargins = false;
			m_pagePreview.Name = "m_pagePreview";
			m_pagePreview.PageHeight = this.report.PageSettings.PaperHeight;
			m_pagePreview.PageWidth = this.report.PageSettings.PaperWidth;
			m_pagePreview.TabIndex = 12;

			m_pagePreview.Margins.Top = this.report.PageSettings.Margins.Top;
			m_pagePreview.Margins.Bottom = this.report.PageSettings.Margins.Bottom;
			m_pagePreview.Margins.Left = this.report.PageSettings.Margins.Left;
			m_pagePreview.Margins.Right = this.report.PageSettings.Margins.Right;
			// If reading or applying the report's gutter throws, the preview keeps the gutter of 0
			// set above.
			try 
			{
				m_pagePreview.Gutter = this.report.PageSettings.Gutter;
			} 
			catch (Exception ) 
			{
			}
			m_pagePreview.MirrorMargins = this.report.PageSettings.MirrorMargins;

			// In metric, each value is shown as the stored value multiplied by Globals.CmToInch,
			// and the edit handlers divide by the same constant, so the two directions must stay
			// in step. Setting a spinner's Value fires its ValueChanged handler, which writes the
			// value back into the preview. A value outside the spinner's Minimum and Maximum makes
			// the Value setter throw.
			bool metric = Globals.DesignUnits == MeasurementUnits.Metric;

			float top = m_pagePreview.Margins.Top;
			if (metric)
				top *= Globals.CmToInch;
			spinTopMargin.Value = (decimal)top;
			float b = m_pagePreview.Margins.Bottom;
			if (metric)
				b *= Globals.CmToInch;
			spinBottomMargin.Value = (decimal)b;
			float left = m_pagePreview.Margins.Left;
			if (metric)
				left *= Globals.CmToInch;
			spinLeftMargin.Value = (decimal)left;
			float r = m_pagePreview.Margins.Right;
			if (metric)
				r *= Globals.CmToInch;
			spinRightMargin.Value = (decimal)r;
			float gutter = m_pagePreview.Gutter;
			if (metric)
				gutter *= Globals.CmToInch;
			spinGutter.Value = (decimal)gutter;
			checkMirror.Checked = m_pagePreview.MirrorMargins;

			// The spinner and check box assignments above ran the edit handlers, which set the
			// flag. Clearing it here means a freshly opened sheet does not count as changed.
			m_bDirty = false;
		}

		private void LocalizeComponent()
		{
			lblTopMargin.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_lblTopMarginText;
			lblBottomMargin.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_lblBottomMarginText;
			lblLeftMargin.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_lblLeftMarginText;
			lblRightMargin.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_lblRightMarginText;
			lblGutter.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_lblGutterText;
			checkMirror.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_checkMirrorText;
			m_gbPreview.Text = GrapeCity.ActiveReports.Design.Resources.PageSettingsSheet_m_gbPreviewText;
		}

		/// <summary>
		/// Remembers the handle last laid out for, so a repeated OnHandleCreated for the same
		/// handle does nothing, while a recreated handle is laid out again.
		/// </summary>
		IntPtr _lastHandle = IntPtr.Zero;
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (this.Handle == _lastHandle)
			{
				return;
			}
			_lastHandle = Handle;

			// Placement is skipped in the designer. At run time the fixed offset and size inside
			// the group box are scaled to the control's DPI.
			if (!DesignMode)
			{
				m_pagePreview.Location = DpiScaling.Scale(this, new System.Drawing.Point(8, 16));
				m_pagePreview.Size = DpiScaling.Scale(this, new System.Drawing.Size(144, 138));
			}
		}

		/// <summary>
		/// Exposes the working preview, whose margins, gutter and mirror flag are what Apply
		/// stores.
		/// </summary>
		internal MiniPagePreviewControl PagePreview
		{
			get { return m_pagePreview;}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSettingsSheetControl));
			this.lblTopMargin = new System.Windows.Forms.Label();
			this.lblBottomMargin = new System.Windows.Forms.Label();
			this.lblLeftMargin = new System.Windows.Forms.Label();
			this.lblRightMargin = new System.Windows.Forms.Label();
			this.spinTopMargin = new System.Windows.Forms.NumericUpDown();
			this.spinBottomMargin = new System.Windows.Forms.NumericUpDown();
			this.spinLeftMargin = new System.Windows.Forms.NumericUpDown();
			this.spinRightMargin = new System.Windows.Forms.NumericUpDown();
			this.lblGutter = new System.Windows.Forms.Label();
			this.spinGutter = new System.Windows.Forms.NumericUpDown();
			this.checkMirror = new System.Windows.Forms.CheckBox();
			this.m_gbPreview = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.spinTopMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinBottomMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinLeftMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinRightMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinGutter)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTopMargin
			// 
			resources.ApplyResources(this.lblTopMargin, "lblTopMargin");
			this.lblTopMargin.Name = "lblTopMargin";
			// 
			// lblBottomMargin
			// 
			resources.ApplyResources(this.lblBottomMargin, "lblBottomMargin");
			this.lblBottomMargin.Name = "lblBottomMargin";
			// 
			// lblLeftMargin
			// 
			resources.ApplyResources(this.lblLeftMargin, "lblLeftMargin");
			this.lblLeftMargin.Name = "lblLeftMargin";
			// 
			// lblRightMargin
			// 
			resources.ApplyResources(this.lblRightMargin, "lblRightMargin");
			this.lblRightMargin.Name = "lblRightMargin";
			// 
			// spinTopMargin
			// 
			this.spinTopMargin.DecimalPlaces = 2;
			resources.ApplyResources(this.spinTopMargin, "spinTopMargin");
			this.spinTopMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.spinTopMargin.Name = "spinTopMargin";
			this.spinTopMargin.ValueChanged += new System.EventHandler(this.spinTopMargin_ValueChanged);
			this.spinTopMargin.Leave += new System.EventHandler(this.spinTopMargin_ValueChanged);
			// 
			// spinBottomMargin
			// 
			this.spinBottomMargin.DecimalPlaces = 2;
			resources.ApplyResources(this.spinBottomMargin, "spinBottomMargin");
			this.spinBottomMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.spinBottomMargin.Name = "spinBottomMargin";
			this.spinBottomMargin.ValueChanged += new System.EventHandler(this.spinBottomMargin_ValueChanged);
			this.spinBottomMargin.Leave += new System.EventHandler(this.spinBottomMargin_ValueChanged);
			// 
			// spinLeftMargin
			// 
			this.spinLeftMargin.DecimalPlaces = 2;
			resources.ApplyResources(this.spinLeftMargin, "spinLeftMargin");
			this.spinLeftMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.spinLeftMargin.Name = "spinLeftMargin";
			this.spinLeftMargin.ValueChanged += new System.EventHandler(this.spinLeftMargin_ValueChanged);
			this.spinLeftMargin.Leave += new System.EventHandler(this.spinLeftMargin_ValueChanged);
			// 
			// spinRightMargin
			// 
			this.spinRightMargin.DecimalPlaces = 2;
			resources.ApplyResources(this.spinRightMargin, "spinRightMargin");
			this.spinRightMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.spinRightMargin.Name = "spinRightMargin";
			this.spinRightMargin.ValueChanged += new System.EventHandler(this.spinRightMargin_ValueChanged);
			this.spinRightMargin.Leave += new System.EventHandler(this.spinRightMargin_ValueChanged);
			// 
			// lblGutter
			// 
			resources.ApplyResources(this.lblGutter, "lblGutter");
			this.lblGutter.Name = "lblGutter";
			// 
			// spinGutter
			// 
			this.spinGutter.DecimalPlaces = 2;
			resources.ApplyResources(this.spinGutter, "spinGutter");
			this.spinGutter.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.spinGutter.Name = "spinGutter";
			this.spinGutter.ValueChanged += new System.EventHandler(this.spinGutter_ValueChanged);
			this.spinGutter.Leave += new System.EventHandler(this.spinGutter_ValueChanged);
			// 
			// checkMirror
			// 
			resources.ApplyResources(this.checkMirror, "checkMirror");
			this.tableLayoutPanel1.SetColumnSpan(this.checkMirror, 2);
			this.checkMirror.Name = "checkMirror";
			this.checkMirror.CheckedChanged += new System.EventHandler(this.checkMirror_CheckedChanged);
			// 
			// m_gbPreview
			// 
			resources.ApplyResources(this.m_gbPreview, "m_gbPreview");
			this.m_gbPreview.Name = "m_gbPreview";
			this.tableLayoutPanel1.SetRowSpan(this.m_gbPreview, 6);
			this.m_gbPreview.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.lblTopMargin, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_gbPreview, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.spinTopMargin, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.checkMirror, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.lblBottomMargin, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.spinGutter, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.spinBottomMargin, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblGutter, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.lblLeftMargin, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.spinRightMargin, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.spinLeftMargin, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblRightMargin, 0, 3);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// PageSettingsSheet
			//       
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "PageSettingsSheet";
			resources.ApplyResources(this, "$this");
			this.VisibleChanged += new System.EventHandler(this.PageSettingsSheet_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.spinTopMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinBottomMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinLeftMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinRightMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinGutter)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// This handler is also wired to the spinner's Leave event, so leaving the field re-applies
		/// its value and sets the dirty flag even when nothing changed. In metric the spinner value
		/// is divided by Globals.CmToInch to get the stored margin. An exception while setting the
		/// margin is shown in a message box and leaves the flag as it was.
		/// </summary>
		private void spinTopMargin_ValueChanged(object sender, EventArgs eArgs)
		{
            try
            {
                if (Globals.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Margins.Top = (float)(float)spinTopMargin.Value / Globals.CmToInch;
                else
                    m_pagePreview.Margins.Top = (float)(float)spinTopMargin.Value;

                // Redraws the preview so the new margin shows at once.
                m_pagePreview.Invalidate();
                m_bDirty = true;
            }
            catch( Exception e )
            {
                MessageBox.Show(this, e.Message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
		}

		/// <summary>
		/// Follows the same pattern as the top margin handler, for the bottom margin, and also runs
		/// on Leave.
		/// </summary>
		private void spinBottomMargin_ValueChanged(object sender, EventArgs eArgs)
		{
			try
			{
				if( Globals.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Bottom = (float)(float)spinBottomMargin.Value / Globals.CmToInch;
				else
					m_pagePreview.Margins.Bottom = (float)(float)spinBottomMargin.Value;

				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch ( Exception e )
			{
				MessageBox.Show(this, e.Message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Follows the same pattern as the top margin handler, for the left margin, and also runs
		/// on Leave.
		/// </summary>
		private void spinLeftMargin_ValueChanged(object sender, EventArgs eArgs)
		{
			try
			{
				if( Globals.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Left = (float)(float)spinLeftMargin.Value / Globals.CmToInch;
				else
					m_pagePreview.Margins.Left = (float)(float)spinLeftMargin.Value;
				

				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch( Exception e )
			{
				MessageBox.Show(this, e.Message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Follows the same pattern as the top margin handler, for the right margin, and also runs
		/// on Leave.
		/// </summary>
		private void spinRightMargin_ValueChanged(object sender, EventArgs eArgs)
		{
			try
			{
                if (Globals.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Margins.Right = (float)(float)spinRightMargin.Value / Globals.CmToInch;
                else
                    m_pagePreview.Margins.Right = (float)(float)spinRightMargin.Value;

                m_pagePreview.Invalidate();
                m_bDirty = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Unlike the margin handlers, a failure here is not reported. Instead the spinner is reset
        /// from the preview's current gutter, which raises ValueChanged again with a value the
        /// preview already holds. The preview is not invalidated in this handler.
        /// </summary>
        private void spinGutter_ValueChanged(object sender, EventArgs eArgs)
        {
            try
            {
                if (Globals.DesignUnits == MeasurementUnits.Metric)
                    m_pagePreview.Gutter = (float)(float)spinGutter.Value / Globals.CmToInch;
                else
                    m_pagePreview.Gutter = (float)(float)spinGutter.Value;

            }
            catch (Exception)
            {
                // NOTE : if some exception occurs, set spinner value equals Gutter property of PagePreview.
                if (Globals.DesignUnits == MeasurementUnits.Metric)
                    spinGutter.Value = (decimal)(m_pagePreview.Gutter * Globals.CmToInch);
                else
                    spinGutter.Value = (decimal)(m_pagePreview.Gutter);
            }
            // Reached on both success and failure, so any attempt to change the gutter marks the
            // sheet dirty.
            m_bDirty = true;
        }

		/// <summary>
		/// Only the preview's flag changes here; the preview is not explicitly invalidated.
		/// </summary>
		private void checkMirror_CheckedChanged(object sender, System.EventArgs e)
		{
			m_pagePreview.MirrorMargins = checkMirror.Checked;
			m_bDirty = true;
		}

		/// <summary>
		/// Returns false without touching the report when nothing was edited, and otherwise returns
		/// true whether or not the descriptor was found. The dirty flag is not cleared here; the
		/// Dirty setter is how it gets reset.
		/// </summary>
		public bool Apply()
		{
			if( !m_bDirty )
				return false;

			// The new settings go through the SectionReport type's PageSettings property
			// descriptor instead of a direct assignment, and they replace the whole PageSettings
			// object.
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(typeof(SectionReport))["PageSettings"];
			if (descriptor != null)
			{
                GrapeCity.ActiveReports.PageSettings ps = new GrapeCity.ActiveReports.PageSettings();
                ps.Margins = new Margins(m_pagePreview.Margins.Left, m_pagePreview.Margins.Top, m_pagePreview.Margins.Right, m_pagePreview.Margins.Bottom);
				ps.MirrorMargins = m_pagePreview.MirrorMargins;
				ps.Gutter = m_pagePreview.Gutter;

				// Everything other than margins, gutter and mirroring is copied unchanged from the
				// report, so replacing the object keeps the paper and printer choices.
				ps.Collate = report.PageSettings.Collate;
				ps.Duplex = report.PageSettings.Duplex;
				ps.DefaultPaperSource = report.PageSettings.DefaultPaperSource;
				ps.DefaultPaperSize = report.PageSettings.DefaultPaperSize;
				ps.Orientation = report.PageSettings.Orientation;
				ps.PaperWidth = report.PageSettings.PaperWidth;
				ps.PaperHeight = report.PageSettings.PaperHeight;
				ps.PaperKind = report.PageSettings.PaperKind;
				ps.PaperName = report.PageSettings.PaperName;
				ps.PaperSource = report.PageSettings.PaperSource;
				ps.PaperSourceName = report.PageSettings.PaperSourceName;
                descriptor.SetValue(report, ps);
			}
			return true;
		}

		/// <summary>
		/// Each time the sheet becomes visible, the preview takes its page size from the printer
		/// settings sheet's preview, so paper changes made there show here too. Parent.Parent must
		/// be a ReportSettingsDialog, or the cast throws.
		/// </summary>
		private void PageSettingsSheet_VisibleChanged(object sender, EventArgs e)
		{
			if(Visible)
			{
				m_pagePreview.PageWidth = ((ReportSettingsDialog)Parent.Parent).PrinterSettingsSheet.PagePreview.PageWidth;
				m_pagePreview.PageHeight = ((ReportSettingsDialog)Parent.Parent).PrinterSettingsSheet.PagePreview.PageHeight;
			}
		}

/// <summary>
/// Any caller can read whether there are unsaved edits, but only code in the same assembly can set
/// the flag, for instance to clear it after Apply.
/// </summary>
[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Visible )]
		public bool Dirty
		{
			get{return m_bDirty;}
            internal set{m_bDirty = value;}
		}
	}
}
