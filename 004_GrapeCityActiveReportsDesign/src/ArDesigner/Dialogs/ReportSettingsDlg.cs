/*
 * Hosts four report-settings sheets in one dialog, switched through a shortcut bar whose button
 * order (page, printer, styles, grid) matches the indices ActivateSheet uses. A sheet is created
 * only when first shown, then docked into fillPanel and kept for reuse. OK applies every sheet
 * that was created within one designer transaction and records whether any of them changed
 * something. Callers read that result through SettingsChanged after the dialog closes.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using System.Drawing.Printing;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using SR = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using ShortCutBar = GrapeCity.ActiveReports.Design.ArDesigner.Controls.ShortCutBar;
	using ShortCutButton = GrapeCity.ActiveReports.Design.ArDesigner.Controls.ShortCutButton;

	internal partial class ReportSettingsDlg : Form
	{
		public ReportSettingsDlg( SectionReport report)
		{
			// -1 means no sheet is shown yet, so the first ActivateSheet call hides nothing.
			m_curSheet = -1;
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			// Scales the button height to the current vertical DPI.
			this.shortCutBar.ButtonHeight = DpiScaler.ScaleToCurrentDpiY(shortCutBar.ButtonHeight);
			this.shortCutBar.Buttons.Add(new ShortCutButton(CommonResources.PageSetup, CommonResources.PageSettings));
			this.shortCutBar.Buttons.Add(new ShortCutButton(CommonResources.PrinterSettings, CommonResources.PrinterSettings_image));
			this.shortCutBar.Buttons.Add(new ShortCutButton(CommonResources.Styles, CommonResources.StyleSettings));
			this.shortCutBar.Buttons.Add(new ShortCutButton(CommonResources.GlobalSettings, CommonResources.GridSettings));
			this.report = report;
		}
		private void LocalizeComponent()
		{
			this.btnOK.Text					= SR.ReportSettingsDlg_btnOkText;
			this.btnCancel.Text				= SR.ReportSettingsDlg_btnCancelText;

			this.Text						= SR.ReportSettingsDlg_Text;
		}
		private void ReportSettingsDlg_Load(object sender, EventArgs e)
		{
			// Showing the first sheet on load creates the page settings sheet.
			this.ActivateSheet(0);
		}
		/// <summary>
		/// Each sheet property creates its sheet on first access, hidden and docked to fill
		/// fillPanel; ActivateSheet then makes it visible.
		/// </summary>
		internal PageSettingsSheet PageSettingsSheet 
		{
			get
			{
				if (m_pageSettingsSheet == null )
				{
					this.m_pageSettingsSheet = new PageSettingsSheet(report);
					
					this.m_pageSettingsSheet.Location	= new System.Drawing.Point(0, 0);
					
					this.m_pageSettingsSheet.Dock	= System.Windows.Forms.DockStyle.Fill;

					this.m_pageSettingsSheet.TabIndex	= 0;
					this.m_pageSettingsSheet.Visible	= false;

					this.fillPanel.Controls.Add(this.m_pageSettingsSheet);
				}
				return m_pageSettingsSheet;
			}
		}
		internal GridSettingsSheet GridSettingsSheet
		{
			get 
			{
				if (m_gridSettingsSheet == null )
				{
					this.m_gridSettingsSheet = new GridSettingsSheet();
					this.m_gridSettingsSheet.Location	= new System.Drawing.Point(0, 0);
					
					this.m_gridSettingsSheet.Dock		= System.Windows.Forms.DockStyle.Fill;
					
					this.m_gridSettingsSheet.TabIndex	= 0;
					this.m_gridSettingsSheet.Visible	= false;

					this.fillPanel.Controls.Add(this.m_gridSettingsSheet);
				}
				return m_gridSettingsSheet;
			}
		}
		internal StyleSettingsSheet StyleSettingsSheet
		{
			get 
			{
                if (m_styleSettingsSheet == null)
                {
                    this.m_styleSettingsSheet = new StyleSettingsSheet(report);
                    
                    this.m_styleSettingsSheet.Location = new System.Drawing.Point(0, 0);
                    
                    this.m_styleSettingsSheet.Dock = System.Windows.Forms.DockStyle.Fill;
                    
                    this.m_styleSettingsSheet.TabIndex = 0;
                    this.m_styleSettingsSheet.Visible = false;
                    
                    this.fillPanel.Controls.Add(this.m_styleSettingsSheet);
                }
                return m_styleSettingsSheet;
			}
		}
		internal PrinterSettingsSheet PrinterSettingsSheet
		{
			get 
			{
				if (m_printerSettingsSheet == null)
				{
					this.m_printerSettingsSheet = new PrinterSettingsSheet(report);
					this.m_printerSettingsSheet.Location = new System.Drawing.Point(0, 0);
					
					this.m_printerSettingsSheet.Dock = System.Windows.Forms.DockStyle.Fill;
					
					this.m_printerSettingsSheet.TabIndex = 0;
					this.m_printerSettingsSheet.Visible = false;
					
					this.fillPanel.Controls.Add(this.m_printerSettingsSheet);
				}
				return m_printerSettingsSheet;
			}
		}
		private void OnSheetChanged(object sender, EventArgs e)
		{
			ActivateSheet(shortCutBar.SelectedIndex);
		}
		private void ActivateSheet(int sheet)
		{
			// Hiding goes through the fields rather than the properties, so a sheet that was never
			// created is not created just to be hidden.
			switch (m_curSheet )
			{
				case 0 : if (m_pageSettingsSheet != null)
							m_pageSettingsSheet.Visible = false;
					break;
				case 1 : if (m_printerSettingsSheet != null)
							m_printerSettingsSheet.Visible = false;
					break;
				case 2 : if (m_styleSettingsSheet != null)
							m_styleSettingsSheet.Visible = false;
						break;
				case 3 : if (m_gridSettingsSheet != null)
							m_gridSettingsSheet.Visible = false;
						break;
			}
			m_curSheet = sheet;
			// Showing goes through the properties, which create the sheet on first use. An index
			// outside 0 to 3 leaves no sheet visible.
			switch(sheet)
			{
				case 0 :
						PageSettingsSheet.Visible = true;
						break;
				case 1 :
						// An exception while creating or showing the printer sheet is ignored,
						// leaving no sheet visible while m_curSheet stays 1.
						try
						{
							PrinterSettingsSheet.Visible = true;
						}
						catch(Exception)
						{}
						break;
				case 3 :
						GridSettingsSheet.Visible = true;
						break;
				case 2 :
						StyleSettingsSheet.Visible = true;
						break;
			}
			// Layout lets the newly shown sheet take its docked size.
			fillPanel.PerformLayout();
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			_areSettingsChanged = false;
			// Without a site or designer host, the transaction and change service are null. The
			// using statement accepts null, and the sheets are then applied without an undo
			// transaction.
			IDesignerHost host = (report?.Site?.Container as IDesignerHost);
			IComponentChangeService ccs = host?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			using (var transaction = host?.CreateTransaction(CommonResources.UndoApplyReportSettings))
			{
				// Sheets that were never opened are skipped. Because |= does not short-circuit,
				// Apply runs on every created sheet even after one has reported a change.
				if (m_pageSettingsSheet != null)
					_areSettingsChanged |= m_pageSettingsSheet.Apply();
				if (m_gridSettingsSheet != null)
					_areSettingsChanged |= m_gridSettingsSheet.Apply();
				if (m_printerSettingsSheet != null)
					_areSettingsChanged |= m_printerSettingsSheet.Apply();
				if (m_styleSettingsSheet != null)
					_areSettingsChanged |= m_styleSettingsSheet.Apply(ccs);
				// Committing turns all sheet changes into one undo step; if any Apply throws, the
				// transaction is disposed without being committed.
				transaction?.Commit();
			}
		}
		/// <summary>
		/// False until OK has run and at least one sheet's Apply returned true.
		/// </summary>
		public bool SettingsChanged
		{
			get
			{
				return _areSettingsChanged;
			}
		}
	}
}
