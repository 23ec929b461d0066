/*
 * Edits a section report's margins, gutter and mirror-margins flag, keeping the working values in
 * a small page preview control rather than in the report itself. The constructor copies the
 * report's page settings into the preview and then into the spinners, scaling by the design-unit
 * factor when the designer works in metric. Each spinner or check box change writes back into the
 * preview, repaints it and marks the sheet dirty. Apply later builds a fresh PageSettings from the
 * preview plus the report's current paper and printer fields, and stores it on the report only
 * when something changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// Summary description for PageSettingsSheet.
	/// </summary>
	class PageSettingsSheet : System.Windows.Forms.UserControl
	{
		#region Class Members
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
		/// <summary>
		/// Working copy of the edited margins, gutter and mirror flag; Apply reads the final values
		/// from here, not from the spinners.
		/// </summary>
		private MiniPagePreview m_pagePreview;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private TableLayoutPanel tableLayoutPanel1;
		/// <summary>
		/// Read in the constructor and in Apply; only Apply writes to it.
		/// </summary>
		private SectionReport report;
		/// <summary>
		/// Set by every change handler and cleared at the end of the constructor; Apply does
		/// nothing while it is false.
		/// </summary>
		private bool m_bDirty;
		#endregion

		/// <summary>
		/// InitializeComponent must run first because every later step touches the controls it
		/// creates; the preview is added to the group box only after localization.
		/// </summary>
		public PageSettingsSheet( SectionReport a )
		{
			report = a;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			m_pagePreview = new MiniPagePreview();
			m_pagePreview.TabStop = false;
			m_gbPreview.Controls.AddRange( new System.Windows.Forms.Control[ ] { m_pagePreview } );
			m_pagePreview.Gutter = 0;
			m_pagePreview.Landscape = false;
			// Position and size are given at 96-DPI values and scaled to the current DPI so the
			// preview fits the group box.
			m_pagePreview.Location = GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi( new Point(8, 16) );
			m_pagePreview.MirrorMargins = false;
			m_pagePreview.Name = "m_pagePreview";
			m_pagePreview.PageHeight = report.PageSettings.PaperHeight;
			m_pagePreview.PageWidth = report.PageSettings.PaperWidth;
			m_pagePreview.Size = GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi( new Size(144, 138) );
			m_pagePreview.TabIndex = 12;
			m_pagePreview.Margins.Top = report.PageSettings.Margins.Top;
			m_pagePreview.Margins.Bottom = report.PageSettings.Margins.Bottom;
			m_pagePreview.Margins.Left = report.PageSettings.Margins.Left;
			m_pagePreview.Margins.Right= report.PageSettings.Margins.Right;
			// If the gutter assignment throws, the exception is swallowed and the preview keeps
			// the gutter of 0 set above.
			try
			{
				m_pagePreview.Gutter = report.PageSettings.Gutter;
			}
			catch
			{
			}
			m_pagePreview.MirrorMargins= report.PageSettings.MirrorMargins;
			// In metric mode the stored value is multiplied by CmToInch for display, and the
			// handlers divide by the same factor, so a stored 0.5 shows as 0.5 × CmToInch and is
			// read back as 0.5.
			bool bMetric = GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric;
			float v = m_pagePreview.Margins.Top;
			if(bMetric)
				v *= GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
			// Assigning Value raises ValueChanged, which runs the handler below and sets m_bDirty;
			// NumericUpDown throws if the value lies outside the spinner's Minimum and Maximum.
			spinTopMargin.Value = (decimal)v;
			v = m_pagePreview.Margins.Bottom;
			if(bMetric)
				v *= GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
			spinBottomMargin.Value = (decimal)v;
			v = m_pagePreview.Margins.Left;
			if(bMetric)
				v *= GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
			spinLeftMargin.Value = (decimal)v;
			v = m_pagePreview.Margins.Right;
			if(bMetric)
				v *= GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
			spinRightMargin.Value = (decimal)v;
			v = m_pagePreview.Gutter;
			if(bMetric)
				v *= GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
			spinGutter.Value = (decimal)v;
			checkMirror.Checked = m_pagePreview.MirrorMargins;

			// Undoes the dirty flag set by the ValueChanged and CheckedChanged events fired while
			// loading, so an unedited sheet is not applied.
			m_bDirty = false;
		}

		/// <summary>
		/// Replaces the designer-set texts with resource strings for the current culture.
		/// </summary>
		void LocalizeComponent()
		{
			lblTopMargin.Text = Resources.PageSettingsSheet_lblTopMarginText;
			lblBottomMargin.Text = Resources.PageSettingsSheet_lblBottomMarginText;
			lblLeftMargin.Text = Resources.PageSettingsSheet_lblLeftMarginText;
			lblRightMargin.Text = Resources.PageSettingsSheet_lblRightMarginText;
			lblGutter.Text = Resources.PageSettingsSheet_lblGutterText;
			checkMirror.Text = Resources.PageSettingsSheet_checkMirrorText;
			m_gbPreview.Text = Resources.PageSettingsSheet_m_gbPreviewText;
		}

		/// <summary>
		/// Lets other sheets of the settings dialog read this sheet's working page values.
		/// </summary>
		internal MiniPagePreview PagePreview
		{
			get { return m_pagePreview; }
		}

		protected override void Dispose( bool a )
		{
			if(a)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( a );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSettingsSheet));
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
		/// Also bound to Leave, so the value is pushed again when focus leaves the spinner; divides
		/// by CmToInch in metric mode, the inverse of the constructor.
		/// </summary>
		private void spinTopMargin_ValueChanged(object a, System.EventArgs b)
		{
			// update pageSettingsSheet's management of PageSettings
			try
			{
				if(GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric)
					m_pagePreview.Margins.Top = (float)spinTopMargin.Value / GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
				else
					m_pagePreview.Margins.Top = (float)spinTopMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch(Exception e)
			{
				// On failure the message is shown, and the preview and the dirty flag are left as
				// they were before this edit.
				MessageBox.Show( this, e.Message, Text );
			}
		}

		/// <summary>
		/// Same conversion and update as the top margin, for the bottom edge.
		/// </summary>
		private void spinBottomMargin_ValueChanged(object a, System.EventArgs b)
		{
			// update pageSettingsSheet's management of PageSettings
			try
			{
				if( GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Bottom = (float)spinBottomMargin.Value / GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
				else
					m_pagePreview.Margins.Bottom = (float)spinBottomMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch(Exception e)
			{
				MessageBox.Show( this, e.Message, Text );
			}
		}

		/// <summary>
		/// Same conversion and update as the top margin, for the left edge.
		/// </summary>
		private void spinLeftMargin_ValueChanged(object a, System.EventArgs b)
		{
			// update pageSettingsSheet's management of PageSettings
			try
			{
				if( GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Left = (float)spinLeftMargin.Value / GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
				else
					m_pagePreview.Margins.Left = (float)spinLeftMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch(Exception e)
			{
				MessageBox.Show( this, e.Message, Text );
			}
		}

		/// <summary>
		/// Same conversion and update as the top margin, for the right edge.
		/// </summary>
		private void spinRightMargin_ValueChanged(object a, System.EventArgs b)
		{
			// update pageSettingsSheet's management of PageSettings
			try
			{
				if( GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Right = (float)spinRightMargin.Value / GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
				else
					m_pagePreview.Margins.Right = (float)spinRightMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch(Exception e)
			{
				MessageBox.Show( this, e.Message, Text );
			}
		}

		/// <summary>
		/// Unlike the margin handlers, a rejected gutter shows no message: the spinner is reset to
		/// the preview's current gutter instead.
		/// </summary>
		private void spinGutter_ValueChanged(object a, System.EventArgs b)
		{
			// update pageSettingsSheet's management of PageSettings
			try
			{
				if( GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Gutter = (float)spinGutter.Value / GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch;
				else
					m_pagePreview.Gutter = (float)spinGutter.Value;
			}
			catch(Exception )
			{
				// Assigning the restored value raises ValueChanged again, this time with a value
				// the preview already holds.
				if (GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.DesignUnits == MeasurementUnits.Metric)
					spinGutter.Value = (decimal)(m_pagePreview.Gutter * GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.CmToInch);
				else
					spinGutter.Value = (decimal)m_pagePreview.Gutter;
			}
			// Runs whether or not the new gutter was accepted.
			m_bDirty = true;
		}

		/// <summary>
		/// The preview applies the mirror flag immediately; no conversion is needed.
		/// </summary>
		private void checkMirror_CheckedChanged(object a, System.EventArgs b)
		{
			// update pageSettingsSheet's management of PageSettings
			this. m_pagePreview.MirrorMargins = checkMirror.Checked;
			m_bDirty = true;
		}

		/// <returns>Returns 'true' if changes have been made and applied.</returns>
		public bool Apply( )
		{
			// Nothing was edited, so the report is left untouched and the caller is told so.
			if( !m_bDirty )
				return false;

			System.ComponentModel.PropertyDescriptor propPageSettings;
			// Setting through the type descriptor instead of assigning the property directly means
			// that, for a sited component, the designer's component-changing and changed
			// notifications are raised.
			propPageSettings = System.ComponentModel.TypeDescriptor.GetProperties(typeof(SectionReport))["PageSettings"]; 
			if(propPageSettings != null)
			{
				// A new object is built rather than the existing one being edited, so the whole
				// PageSettings value is replaced in a single set.
				PageSettings ps = new PageSettings();
				ps.Margins = new GrapeCity.ActiveReports.Document.Section.Margins(m_pagePreview.Margins.Left, m_pagePreview.Margins.Top, m_pagePreview.Margins.Right, m_pagePreview.Margins.Bottom);
				ps.MirrorMargins = m_pagePreview.MirrorMargins;
				ps.Gutter = m_pagePreview.Gutter;				
				// Fields this sheet does not edit are copied from the report as they stand now, so
				// paper and printer values come from the report rather than from the preview's
				// page size.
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
				propPageSettings.SetValue(report, ps);
			}			

			// Returns true whenever the sheet was dirty; the dirty flag itself is left set.
			return true;
		}

		private void PageSettingsSheet_VisibleChanged(object a, System.EventArgs b)
		{
			if(this.Visible)
			{
				// Assumes the sheet sits two levels under a ReportSettingsDlg; the page size comes
				// from the printer sheet's preview each time this sheet is shown, so paper changes
				// made there are reflected here.
				m_pagePreview.PageWidth = ((ReportSettingsDlg)Parent.Parent).PrinterSettingsSheet.PagePreview.PageWidth;
				m_pagePreview.PageHeight = ((ReportSettingsDlg)Parent.Parent).PrinterSettingsSheet.PagePreview.PageHeight;
			}
		}

		/// <summary>
		/// The internal setter lets the dialog clear or force the flag from outside this sheet.
		/// </summary>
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
	}
}
