/*
 * Lets the user edit a section report's margins, gutter and mirror-margin flag, with a
 * MiniPagePreview showing the result. The constructor copies the report's page settings into the
 * preview, then fills the spin boxes from the preview, scaling by DesignSettings.CmToInch when
 * design units are metric. Each spin or checkbox handler writes its value back into the preview in
 * the report's own units, repaints it and marks the sheet dirty. Apply, which acts only when
 * dirty, builds a new PageSettings from the preview plus the report's other page properties. When
 * the sheet becomes visible, it takes the paper size from the printer settings sheet's preview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal partial class PageSettingsSheet : UserControl
	{
		public PageSettingsSheet( SectionReport r )
		{
			report = r;

			InitializeComponent();
			// The font is set after InitializeComponent, so it replaces whatever font the
			// designer-generated code assigned.
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();

			// Create page preview control
			m_pagePreview = new MiniPagePreview();
			m_pagePreview.TabStop = false;
			this.m_gbPreview.Controls.AddRange( new Control[] { m_pagePreview } );
			m_pagePreview.Gutter = 0;
			m_pagePreview.Landscape = false;
			// Location and size are given in 96-DPI pixels and scaled, so the preview keeps its
			// place inside the group box on high-DPI screens.
			m_pagePreview.Location = new Point( 8, 16 ).ScaleToCurrentDpi();
			m_pagePreview.MirrorMargins = false;
			m_pagePreview.Name = "m_pagePreview";
			m_pagePreview.PageHeight = report.PageSettings.PaperHeight;
			m_pagePreview.PageWidth = report.PageSettings.PaperWidth;
			m_pagePreview.Size = new Size( 144, 138 ).ScaleToCurrentDpi();
			m_pagePreview.TabIndex = 12;
			m_pagePreview.Margins.Top = report.PageSettings.Margins.Top;
			m_pagePreview.Margins.Bottom = report.PageSettings.Margins.Bottom;
			m_pagePreview.Margins.Left = report.PageSettings.Margins.Left;
			m_pagePreview.Margins.Right = report.PageSettings.Margins.Right;
			try
			{
				// If the report's gutter is rejected, the exception is swallowed and the preview
				// keeps the gutter of 0 set above.
				m_pagePreview.Gutter = report.PageSettings.Gutter;
			}
			catch( Exception )
			{
			}
			m_pagePreview.MirrorMargins = report.PageSettings.MirrorMargins;


			// Setup margin spin controls
			bool bMetric = ( DesignSettings.DesignUnits == MeasurementUnits.Metric );

			// The spin boxes are filled from the preview rather than the report, so both show the
			// same numbers. A NumericUpDown throws if the converted value is outside its Minimum
			// and Maximum.
			float f = m_pagePreview.Margins.Top;
			if ( bMetric )
				f *= DesignSettings.CmToInch;
			spinTopMargin.Value = (decimal) f;

			f = m_pagePreview.Margins.Bottom;
			if ( bMetric )
				f *= DesignSettings.CmToInch;
			spinBottomMargin.Value = (decimal) f;

			f = m_pagePreview.Margins.Left;
			if ( bMetric )
				f *= DesignSettings.CmToInch;
			spinLeftMargin.Value = (decimal) f;

			f = m_pagePreview.Margins.Right;
			if ( bMetric )
				f *= DesignSettings.CmToInch;
			spinRightMargin.Value = (decimal) f;

			f = m_pagePreview.Gutter;
			if ( bMetric )
				f *= DesignSettings.CmToInch;
			spinGutter.Value = (decimal) f;

			checkMirror.Checked = m_pagePreview.MirrorMargins;
			// Clears any dirty flag raised while the spin values above were assigned, so an
			// untouched sheet has nothing to apply.
			m_bDirty = false;
		}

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
		/// Exposed so other sheets can read this preview's values, as this sheet does with the
		/// printer sheet's preview.
		/// </summary>
		internal MiniPagePreview PagePreview
		{
			get	{ return m_pagePreview; }
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void spinTopMargin_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				// The spin shows metric values scaled by CmToInch, so dividing turns them back
				// into the units the preview and report store.
				if ( DesignSettings.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Top = (float) spinTopMargin.Value / DesignSettings.CmToInch;
				else
					m_pagePreview.Margins.Top = (float) spinTopMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch ( Exception ex )
			{
				// Any error from the preview is shown with the sheet's Text as caption. The dirty
				// flag and repaint are then skipped.
				MessageBox.Show( this, ex.Message, this.Text );
			}
		}

		private void spinBottomMargin_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				if ( DesignSettings.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Bottom = (float) spinBottomMargin.Value / DesignSettings.CmToInch;
				else
					m_pagePreview.Margins.Bottom = (float) spinBottomMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch ( Exception ex )
			{
				MessageBox.Show( this, ex.Message, this.Text );
			}
		}

		private void spinLeftMargin_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				if ( DesignSettings.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Left = (float) spinLeftMargin.Value / DesignSettings.CmToInch;
				else
					m_pagePreview.Margins.Left = (float) spinLeftMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch ( Exception ex )
			{
				MessageBox.Show( this, ex.Message, this.Text );
			}
		}

		private void spinRightMargin_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				if ( DesignSettings.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Margins.Right = (float) spinRightMargin.Value / DesignSettings.CmToInch;
				else
					m_pagePreview.Margins.Right = (float) spinRightMargin.Value;
				m_pagePreview.Invalidate();
				m_bDirty = true;
			}
			catch ( Exception ex )
			{
				MessageBox.Show( this, ex.Message, this.Text );
			}		
		}

		private void spinGutter_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				// Unlike the margin handlers, a rejected gutter shows no message box. The spin is
				// reset to the preview's current gutter instead.
				if ( DesignSettings.DesignUnits == MeasurementUnits.Metric )
					m_pagePreview.Gutter = (float) spinGutter.Value / DesignSettings.CmToInch;
				else
					m_pagePreview.Gutter = (float) spinGutter.Value;
			}
			catch ( Exception )
			{
				// Setting spinGutter.Value here raises this handler again with a value the preview
				// already holds.
				if ( DesignSettings.DesignUnits == MeasurementUnits.Metric )
					spinGutter.Value = (decimal) ( m_pagePreview.Gutter * DesignSettings.CmToInch );
				else
					spinGutter.Value = (decimal) m_pagePreview.Gutter;
			}
			// The flag is set even when the new gutter was rejected and the spin was reset.
			m_bDirty = true;
		}

		private void checkMirror_CheckedChanged(object sender, EventArgs e)
		{
			m_pagePreview.MirrorMargins = checkMirror.Checked;
			m_bDirty = true;
		}

		public bool Apply()
		{
			// Returns false without touching the report when no control has changed since
			// construction or since Dirty was last cleared.
			if ( !m_bDirty )
				return false;
			// The value is assigned through the type's PropertyDescriptor, so the report is
			// changed via the component model rather than by writing the property directly.
			PropertyDescriptor pd = TypeDescriptor.GetProperties( typeof( SectionReport ) )["PageSettings"];
			if ( pd != null )
			{
				// A fresh PageSettings object is built. Only the margins, mirror flag and gutter
				// come from the preview. Every other listed property is copied from the report, so
				// it stays unchanged.
				PageSettings pageSettings = new PageSettings();
				pageSettings.Margins = new GrapeCity.ActiveReports.Document.Section.Margins( m_pagePreview.Margins.Left, m_pagePreview.Margins.Top, m_pagePreview.Margins.Right, m_pagePreview.Margins.Bottom );
				pageSettings.MirrorMargins = m_pagePreview.MirrorMargins;
				pageSettings.Gutter = m_pagePreview.Gutter;

				// copy other properties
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

				pd.SetValue( report, pageSettings );
			}
			// Returns true even when the descriptor was not found and nothing was assigned.
			return true;
		}

		private void PageSettingsSheet_VisibleChanged(object sender, EventArgs e)
		{
			if(Visible)
			{
				// Assumes the sheet sits two levels below a ReportSettingsDlg; otherwise the cast
				// throws InvalidCastException. This keeps the preview's paper size in step with
				// edits on the printer sheet.
				m_pagePreview.PageWidth = ((ReportSettingsDlg)Parent.Parent).PrinterSettingsSheet.PagePreview.PageWidth;
				m_pagePreview.PageHeight = ((ReportSettingsDlg)Parent.Parent).PrinterSettingsSheet.PagePreview.PageHeight;
			}
		}
		/// <summary>
		/// The setter is internal so the owning dialog can clear or set the flag, for example after
		/// Apply.
		/// </summary>
		public bool Dirty
		{
			get { return m_bDirty; }
			internal set { m_bDirty = value; }
		}
	}
}
