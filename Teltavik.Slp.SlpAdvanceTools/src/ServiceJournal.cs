/*
 * Shows per-scale service journals in a form. The left control lists scales either as icons or as
 * a list, and the right list view shows the journal entries of the one selected scale. Add, edit
 * and delete handlers change the entries held in SlpApp.theApp.theSetup in memory and set
 * m_bModified; the journal is sent back through m_SlpClient only when the form closes.
 * RefreshJournal is the common redraw path after every change and after each click on the scale
 * control, and it also prunes entries older than the configured keep-days. viewFlg selects which
 * of the scale control's two item sets every handler reads, and export writes text or CSV reports
 * chosen in a settings dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{

	/// <summary>
	/// Needs m_SlpClient set before the form loads, because the Load handler hands it to the scale
	/// control and reads the user's saved view mode from it.
	/// </summary>
	public class ServiceJournal : Teltavik.Slp.UI.WinControls.FormEx 
	{
		/// <summary>
		/// True when the scale control shows icons, so handlers read IconItems and
		/// IconSelectedIndices; false selects LstItems and LstSelectedIndices. It is loaded from
		/// and saved to the ServiceJournalViewFlg user property.
		/// </summary>
		public bool viewFlg;
		/// <summary>
		/// Column headers passed to the scale list; RefreshScaleLst appends the three aHead strings
		/// on each call.
		/// </summary>
		public ArrayList aColHead = new ArrayList();
		public string[] aHead = new string[3]{ResourceManage.GetString("columnHead0"), 
												  ResourceManage.GetString("columnHead1"),
												  ResourceManage.GetString("columnHead2")};
		/// <summary>
		/// Whether the client supports the service journal operation; set in the Load handler and
		/// used by RefreshJournal to decide whether Delete may be enabled.
		/// </summary>
		bool m_bAccess = true;
		public SlpClient m_SlpClient;
		/// <summary>
		/// Scale status records filled by the scale control's GetScaleList; RefreshScaleLst turns
		/// each one into a row.
		/// </summary>
		public SlpArrayList m_scaleStsList = new SlpArrayList();

		/// <summary>
		/// Export choices copied from the export dialog; m_sExportForScale is compared with "one"
		/// or "all" and m_sExportFormat with "txt" or "csv".
		/// </summary>
		public string m_sSaveFileName		=	"";
		public string m_sExportForScale		=	"";
		public string m_sExportFormat		=	"";
		public DateTime m_dtDateFrom;
		public DateTime m_dtDateTo;
		/// <summary>
		/// When true, exports keep only entries whose date falls between m_dtDateFrom and
		/// m_dtDateTo, both ends included.
		/// </summary>
		public bool m_bDateRange			=	false;

		/// <summary>
		/// Column switches read by GetJournalColWidths; a false value gives its column width zero,
		/// so InitJournalStatusList adds no header for it.
		/// </summary>
		public bool m_bShowScale			=	true;
		public bool m_bShowProgVersion		=	true;
		public bool m_bShowStatus			=	true;
		/// <summary>
		/// Set by any add, edit, delete or age pruning; UpdateSetupServiceJournal sends the journal
		/// to the client only when it is true.
		/// </summary>
		private bool m_bModified			=	false;
		#region Windows.Form.Designer generated code
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonAddJournal;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonEditJournal;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonExportJournal;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonDelJournal;
		private Teltavik.Slp.UI.WinControls.ListViewEx listViewJournal;
		private System.Windows.Forms.ImageList imageListScaleSts;
		private ScaleStatusControlIView listViewScale;
		private System.ComponentModel.IContainer components;

		public ServiceJournal()
		{
			InitializeComponent();
            // Runs after InitializeComponent so the controls it relabels already exist.
            ResourceManage.ChangeControlText(this.Controls);
		}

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

		/// <summary>
		/// Also wires the button, scale-control and form Load, Closed and Activated handlers that
		/// drive the rest of the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceJournal));
			this.buttonAddJournal = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.imageListScaleSts = new System.Windows.Forms.ImageList(this.components);
			this.buttonEditJournal = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonExportJournal = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.listViewJournal = new Teltavik.Slp.UI.WinControls.ListViewEx();
			this.listViewScale = new Teltavik.Slp.SlpAdvanceTools.ScaleStatusControlIView();
			this.buttonDelJournal = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.SuspendLayout();
			// 
			// buttonAddJournal
			// 
			this.buttonAddJournal.BackImage = null;
			this.buttonAddJournal.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.main;
			this.buttonAddJournal.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddJournal.Image")));
			this.buttonAddJournal.Location = new System.Drawing.Point(169, 421);
			this.buttonAddJournal.Name = "buttonAddJournal";
			this.buttonAddJournal.Size = new System.Drawing.Size(62, 30);
			this.buttonAddJournal.TabIndex = 2;
			this.buttonAddJournal.Text = "btnAddJournal";
			this.buttonAddJournal.UseVisualStyleBackColor = false;
			this.buttonAddJournal.Click += new System.EventHandler(this.buttonAddJournal_Click);
			// 
			// imageListScaleSts
			// 
			this.imageListScaleSts.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListScaleSts.ImageStream")));
			this.imageListScaleSts.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListScaleSts.Images.SetKeyName(0, "");
			this.imageListScaleSts.Images.SetKeyName(1, "");
			this.imageListScaleSts.Images.SetKeyName(2, "");
			this.imageListScaleSts.Images.SetKeyName(3, "");
			// 
			// buttonEditJournal
			// 
			this.buttonEditJournal.BackImage = null;
			this.buttonEditJournal.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.edit;
			this.buttonEditJournal.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditJournal.Image")));
			this.buttonEditJournal.Location = new System.Drawing.Point(523, 421);
			this.buttonEditJournal.Name = "buttonEditJournal";
			this.buttonEditJournal.Size = new System.Drawing.Size(62, 30);
			this.buttonEditJournal.TabIndex = 3;
			this.buttonEditJournal.Text = "btnEditJournal";
			this.buttonEditJournal.UseVisualStyleBackColor = false;
			this.buttonEditJournal.Click += new System.EventHandler(this.buttonEditJournal_Click);
			// 
			// buttonExportJournal
			// 
			this.buttonExportJournal.BackImage = null;
			this.buttonExportJournal.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.exportTo;
			this.buttonExportJournal.Image = ((System.Drawing.Image)(resources.GetObject("buttonExportJournal.Image")));
			this.buttonExportJournal.Location = new System.Drawing.Point(700, 421);
			this.buttonExportJournal.Name = "buttonExportJournal";
			this.buttonExportJournal.Size = new System.Drawing.Size(62, 30);
			this.buttonExportJournal.TabIndex = 4;
			this.buttonExportJournal.Text = "btnExportJournal";
			this.buttonExportJournal.UseVisualStyleBackColor = false;
			this.buttonExportJournal.Click += new System.EventHandler(this.buttonExportJournal_Click);
			// 
			// listViewJournal
			// 
			this.listViewJournal.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.listViewJournal.FullRowSelect = true;
			this.listViewJournal.Location = new System.Drawing.Point(496, 7);
			this.listViewJournal.Name = "listViewJournal";
			this.listViewJournal.Size = new System.Drawing.Size(435, 405);
			this.listViewJournal.Sorting = System.Windows.Forms.SortOrder.Descending;
			this.listViewJournal.TabIndex = 5;
			this.listViewJournal.UseCompatibleStateImageBehavior = false;
			this.listViewJournal.View = System.Windows.Forms.View.Details;
			// 
			// listViewScale
			// 
			this.listViewScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.listViewScale.Location = new System.Drawing.Point(14, 7);
			this.listViewScale.Name = "listViewScale";
			this.listViewScale.Size = new System.Drawing.Size(481, 405);
			this.listViewScale.TabIndex = 14;
			this.listViewScale.Click += new System.EventHandler(this.listViewScale_Click);
			// 
			// buttonDelJournal
			// 
			this.buttonDelJournal.BackImage = null;
			this.buttonDelJournal.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.delete;
			this.buttonDelJournal.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelJournal.Image")));
			this.buttonDelJournal.Location = new System.Drawing.Point(346, 421);
			this.buttonDelJournal.Name = "buttonDelJournal";
			this.buttonDelJournal.Size = new System.Drawing.Size(62, 30);
			this.buttonDelJournal.TabIndex = 15;
			this.buttonDelJournal.Text = "btnDelJournal";
			this.buttonDelJournal.UseVisualStyleBackColor = false;
			this.buttonDelJournal.Click += new System.EventHandler(this.buttonDelJournal_Click);
			// 
			// ServiceJournal
			// 
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(944, 463);
			this.Controls.Add(this.buttonDelJournal);
			this.Controls.Add(this.listViewScale);
			this.Controls.Add(this.listViewJournal);
			this.Controls.Add(this.buttonExportJournal);
			this.Controls.Add(this.buttonEditJournal);
			this.Controls.Add(this.buttonAddJournal);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(20, 80);
			this.MaximizeBox = false;
			this.Name = "ServiceJournal";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Service Journal";
			this.Load += new System.EventHandler(this.ServiceJournal_Load);
			this.Closed += new System.EventHandler(this.ServiceJournal_Closed);
			this.Activated += new System.EventHandler(this.ServiceJournal_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		#region EVENTS...

		/// <summary>
		/// Adds a new entry to the one selected scale's journal. With zero or several scales
		/// selected it returns before the dialog opens; a dialog that leaves ssJournalEntry null
		/// adds nothing, but the journal is still refreshed.
		/// </summary>
		private void buttonAddJournal_Click(object sender, System.EventArgs e)
		{
			if(this.viewFlg)
			{
				if(listViewScale.IconSelectedIndices.Count != 1)
				{
					return;
				}

				// The dialog is modal, so the entry is read only after it closes.
				ServiceJournalEntry dlg = new ServiceJournalEntry(this);
				dlg.ShowDialog();

				if(dlg.ssJournalEntry != null)
				{
					SlpServiceJournalEntry theServiceJournalEntry = 
						new SlpServiceJournalEntry();
					theServiceJournalEntry = dlg.ssJournalEntry;

					//gets the selected scale
					SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[listViewScale.IconSelectedIndices[0]];

					// The new id is the entry count before the add: a journal holding 3 entries
					// gives the new one id 3.
					theServiceJournalEntry.m_nJournalId = theScale.m_ServiceJournal.m_aJournalEntries.Count;
					theScale.m_ServiceJournal.m_aJournalEntries.Add(theServiceJournalEntry);

					m_bModified = true;

				}

				// Redraws the journal so the new entry appears at once; the change lives only in
				// memory until the form closes.
				RefreshJournal();
			}
			else
			{
				// Same steps as the icon branch, reading the list view's selection instead.
				if(listViewScale.LstSelectedIndices.Count != 1)
				{
					return;
				}

				ServiceJournalEntry dlg = new ServiceJournalEntry(this);
				dlg.ShowDialog();

				if(dlg.ssJournalEntry != null)
				{
					SlpServiceJournalEntry theServiceJournalEntry = 
						new SlpServiceJournalEntry();
					theServiceJournalEntry = dlg.ssJournalEntry;

					//gets the selected scale
					SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[listViewScale.LstSelectedIndices[0]];

					theServiceJournalEntry.m_nJournalId = theScale.m_ServiceJournal.m_aJournalEntries.Count;
					theScale.m_ServiceJournal.m_aJournalEntries.Add(theServiceJournalEntry);

					m_bModified = true;
				}

				RefreshJournal();
			}

		}

		/// <summary>
		/// Asks for export settings and dispatches to one of four writers by scale scope and
		/// format; when the dialog leaves m_bExport false nothing is written.
		/// </summary>
		private void buttonExportJournal_Click(object sender, System.EventArgs e)
		{
			ServiceJournalExportSetting expDlg = new ServiceJournalExportSetting(this);
            expDlg.ShowDialog();
			if(!expDlg.m_bExport)
			{
				return;
			}

			
			m_sSaveFileName = expDlg.m_sSaveFileName;
			m_sExportForScale = expDlg.m_sExportForScale;
			m_sExportFormat = expDlg.m_sExportFormat;

			// The dates are copied only when a range was chosen, so earlier values can remain in
			// the fields while m_bDateRange is false.
			if(expDlg.m_bDateRange)
			{
				m_bDateRange = true;
				m_dtDateFrom = expDlg.m_dtDateFrom;
				m_dtDateTo = expDlg.m_dtDateTo;
			}
			else
			{
				m_bDateRange = false;
			}

			// An empty file name skips the export. File.Create creates the file or truncates an
			// existing one, and it is closed at once so the writers below can open it; any scope
			// and format pair other than the four listed leaves that empty file.
			if(m_sSaveFileName != "")
			{
				System.IO.File.Create(m_sSaveFileName).Close();

				if(m_sExportForScale == "one" && m_sExportFormat == "txt")
				{
					ExportOneText(m_bDateRange);
				}

				if(m_sExportForScale == "all" && m_sExportFormat == "txt")
				{
					ExportAllText(m_bDateRange);
				}

				if(m_sExportForScale == "one" &&
					m_sExportFormat == "csv")
				{
					ExportOneCsv(m_bDateRange);
				}

				if(m_sExportForScale == "all" &&
					m_sExportFormat == "csv")
				{
					ExportAllCsv(m_bDateRange);
				}

			}

		}

		/// <summary>
		/// Writes a CSV with a title row from resources, then one row per journal entry of every
		/// scale. Each row has five double-quoted fields: entry time, scale name from the control's
		/// first column, service person, summary and details.
		/// </summary>
		private void ExportAllCsv(bool range)
		{
			// Passing false overwrites an existing file instead of appending to it.
			System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sSaveFileName,false);
			string sReport = "";

			sReport += ResourceManage.GetString("csvTitle")+ "\r\n";
			
			if(this.viewFlg)
			{
				if(this.listViewScale.IconItems.Count != 0)
				{
					// Row i of the control is used as index i into m_aScaleDefs, so the control
					// must list scales in the same order as the setup.
					for(int i = 0;i < this.listViewScale.IconItems.Count;i++)
					{
						SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
						// Without a range every entry is written; with one, an entry is kept only
						// if its date part lies between the two range dates.
						if(!range)
						{
							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
						
								sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
								sReport += "\"" + this.listViewScale.IconItems[i].SubItems[0].Text + "\",";
								sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
								sReport += "\"" + theServiceJournalEntry.Summary + "\",";
								sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
							}
						}
						else
						{
							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								// DTime.Date drops the time of day, so an entry at 17:30 on the To
								// day compares equal to that day's midnight and is kept.
								if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
								{
									if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
									{
										sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
										sReport += "\"" + this.listViewScale.IconItems[i].SubItems[0].Text + "\",";
										sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
										sReport += "\"" + theServiceJournalEntry.Summary + "\",";
										sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
									}
								}
							}
						}
					}
				}

				// WriteLine adds one more line break after the last row; with no scales the file
				// holds only the title.
				sw.WriteLine(sReport);
				
					sw.Close();
			}
			else
			{
				// List-view branch, identical except that rows come from LstItems.
				if(this.listViewScale.LstItems.Count != 0)
				{
					for(int i = 0;i < this.listViewScale.LstItems.Count;i++)
					{
						SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
						if(!range)
						{
							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								
								sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
								sReport += "\"" + this.listViewScale.LstItems[i].SubItems[0].Text + "\",";
								sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
								sReport += "\"" + theServiceJournalEntry.Summary + "\",";
								sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
							}
						}
						else
						{
							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
								{
									if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
									{
										sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
										sReport += "\"" + this.listViewScale.LstItems[i].SubItems[0].Text + "\",";
										sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
										sReport += "\"" + theServiceJournalEntry.Summary + "\",";
										sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
									}
								}
							}
						}
					}
				}
				sw.WriteLine(sReport);
				sw.Close();
			}
		}

		/// <summary>
		/// Writes the same CSV layout as ExportAllCsv, but for the first selected scale only,
		/// taking the scale-name column from the focused item.
		/// </summary>
		private void ExportOneCsv(bool range)
		{
			System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sSaveFileName,false);
			string sReport = "";

			sReport += ResourceManage.GetString("csvTitle")+ "\r\n";
			
			if(this.viewFlg)
			{
				if(this.listViewScale.IconSelectedIndices.Count != 0)
				{
					// With no scale selected, only the title is written.
					SlpScaleDef theScale =
						(SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.IconSelectedIndices[0]];

					if(!range)
					{
						foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
						{
							sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
							sReport += "\"" + this.listViewScale.IconFocusedItem.SubItems[0].Text + "\",";
							sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
							sReport += "\"" + theServiceJournalEntry.Summary + "\",";
							sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
						}
					}
					else
					{
						foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
						{
							if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
							{
								if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
								{
									sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
									sReport += "\"" + this.listViewScale.IconFocusedItem.SubItems[0].Text + "\",";
									sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
									sReport += "\"" + theServiceJournalEntry.Summary + "\",";
									sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
								}
							}
						}
					}
				}
				sw.WriteLine(sReport);
				sw.Close();
			}
			else
			{
				// With no list selection only the title row is written here too.
				if(this.listViewScale.LstSelectedIndices.Count != 0)
				{
					SlpScaleDef theScale =
						(SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.LstSelectedIndices[0]];
					if(!range)
					{
						foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
						{
							sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
							sReport += "\"" + this.listViewScale.LstFocusedItem.SubItems[0].Text + "\",";
							sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
							sReport += "\"" + theServiceJournalEntry.Summary + "\",";
							sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
						}
					}
					else
					{
						foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
						{
							if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
							{
								if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
								{
									sReport += "\"" + theServiceJournalEntry.DTime.ToString() + "\",";
									sReport += "\"" + this.listViewScale.LstFocusedItem.SubItems[0].Text + "\",";
									sReport += "\"" + theServiceJournalEntry.ServicePerson + "\",";
									sReport += "\"" + theServiceJournalEntry.Summary + "\",";
									sReport += "\"" + theServiceJournalEntry.Details + "\"" + "\r\n";
								}
							}
						}
					}
				}
				sw.WriteLine(sReport);

				sw.Close();
			}

		}

		/// <summary>
		/// Writes a plain text report for every scale: a heading, the scale name and a dashed line,
		/// then one block per entry with person, date, summary and, when not empty, details, each
		/// block closed by a dashed line. After writing it offers to open the file.
		/// </summary>
		private void ExportAllText(bool range)
		{
			if(this.viewFlg)
			{
				if(this.listViewScale.IconItems.Count != 0)
				{
					// The writer is opened only when there are scales; otherwise the file stays as
					// the empty one created by the click handler, and the open prompt still
					// appears.
					System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sSaveFileName,false);
					
					string sReport = "";

					for(int i = 0;i < this.listViewScale.IconItems.Count;i++)
					{
						SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];

						sReport +=  "                     " + 
							ResourceManage.GetString("txtServiceJournal") + "\r\n";
						sReport += "Scale:" + 
							this.listViewScale.IconItems[i].SubItems[0].Text + "\r\n\r\n";
						sReport += "------------------------------------------------------------" + "\r\n";
						if(!range)
						{

							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								sReport += ResourceManage.GetString("txtServiceBy") + theServiceJournalEntry.ServicePerson +
									ResourceManage.GetString("txtDate") + theServiceJournalEntry.DTime.ToString() +
									"\r\n" + ResourceManage.GetString("txtSummary") + theServiceJournalEntry.Summary;
								// An empty Details gets three line breaks in place of a details
								// section, so blocks keep similar spacing.
								if(theServiceJournalEntry.Details == "")
								{
									sReport += "\r\n\r\n\r\n";
								}
								else
								{
									sReport += "\r\n" + ResourceManage.GetString("txtDetails") + "\r\n" + theServiceJournalEntry.Details;
									sReport += "\r\n\r\n";
								}
								sReport += "------------------------------------------------------------" + "\r\n";
							}
						}
						else
						{
							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
								{
									if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
									{
										sReport += ResourceManage.GetString("txtServiceBy") + theServiceJournalEntry.ServicePerson +
											ResourceManage.GetString("txtDate") + theServiceJournalEntry.DTime.ToString() +
											"\r\n" + ResourceManage.GetString("txtSummary") + theServiceJournalEntry.Summary;
										if(theServiceJournalEntry.Details == "")
										{
											sReport += "\r\n\r\n\r\n";
										}
										else
										{
											sReport += "\r\n" + ResourceManage.GetString("txtDetails") + "\r\n" + theServiceJournalEntry.Details;
											sReport += "\r\n\r\n";
										}
										sReport += "------------------------------------------------------------" + "\r\n";
									}
								}
								
							}
						}

					}

					sw.WriteLine(sReport);
					
					sw.Close();
				}

				// OK starts a process whose file name is the saved path so the report opens
				// outside the form; Cancel just returns.
				if(System.Windows.Forms.MessageBox.Show(ResourceManage.GetString("MsgShowTxt"),ResourceManage.GetString("MsgCaption"),
					System.Windows.Forms.MessageBoxButtons.OKCancel,
					System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
				{
					System.Diagnostics.Process Proc = 
						new System.Diagnostics.Process();

					System.Diagnostics.ProcessStartInfo ProcStartInfo = 
						new System.Diagnostics.ProcessStartInfo();

					ProcStartInfo.FileName = m_sSaveFileName;

					Proc.StartInfo = ProcStartInfo;

					Proc.Start();
				}
			}
			else
			{
				// The list-view branch writes the same layout but with fixed English labels
				// instead of resource strings.
				if(this.listViewScale.LstItems.Count != 0)
				{
					System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sSaveFileName,false);
					
					string sReport = "";

					for(int i=0;i<this.listViewScale.LstItems.Count;i++)
					{
						SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];

						sReport +=  "                     Service Journal" + "\r\n";
						sReport += "Scale:" + 
							this.listViewScale.LstItems[i].SubItems[0].Text + "\r\n\r\n";
						sReport += "------------------------------------------------------------" + "\r\n";
						if(!range)
						{

							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								sReport += "Serviced by: " + theServiceJournalEntry.ServicePerson +
									"    Date: " + theServiceJournalEntry.DTime.ToString() +
									"\r\nSummary: " + theServiceJournalEntry.Summary;
								if(theServiceJournalEntry.Details == "")
								{
									sReport += "\r\n\r\n\r\n";
								}
								else
								{
									sReport += "\r\nDetails:\r\n" + theServiceJournalEntry.Details;
									sReport += "\r\n\r\n";
								}
								sReport += "------------------------------------------------------------" + "\r\n";
							}
						}
						else
						{
							foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
							{
								if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
								{
									if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
									{
										sReport += "Serviced by: " + theServiceJournalEntry.ServicePerson +
											"    Date: " + theServiceJournalEntry.DTime.ToString() +
											"\r\nSummary: " + theServiceJournalEntry.Summary;
										if(theServiceJournalEntry.Details == "")
										{
											sReport += "\r\n\r\n\r\n";
										}
										else
										{
											sReport += "\r\nDetails:\r\n" + theServiceJournalEntry.Details;
											sReport += "\r\n\r\n";
										}
										sReport += "------------------------------------------------------------" + "\r\n";
									}
								}
								
							}
						}

					}

					sw.WriteLine(sReport);
					
					sw.Close();
				}

				if(System.Windows.Forms.MessageBox.Show("Do you wish to view the file?",
					"iView",System.Windows.Forms.MessageBoxButtons.OKCancel,
					System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
				{
					System.Diagnostics.Process Proc = 
						new System.Diagnostics.Process();

					System.Diagnostics.ProcessStartInfo ProcStartInfo = 
						new System.Diagnostics.ProcessStartInfo();

					ProcStartInfo.FileName = m_sSaveFileName;

					Proc.StartInfo = ProcStartInfo;

					Proc.Start();
				}
			}
			
		}

		/// <summary>
		/// Writes the text report for exactly one selected scale and then offers to open it. The
		/// writer is opened first, so with zero or several scales selected it is closed at once and
		/// the file is left empty with no prompt.
		/// </summary>
		private void ExportOneText(bool range)
		{
			System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sSaveFileName,false);
			string sReport = "";
			
			sReport +=  "                     " + ResourceManage.GetString("txtServiceJournal") + "\r\n";
			if(this.viewFlg)
			{
				if(this.listViewScale.IconSelectedIndices.Count != 1)
				{
					sw.Close();
					return;
				}
				// The heading takes the scale name from the focused item, while the entries below
				// come from the first selected index.
				sReport += ResourceManage.GetString("txtScale") + 
					this.listViewScale.IconFocusedItem.SubItems[0].Text + "\r\n\r\n";
			}
			else
			{
				if(this.listViewScale.LstSelectedIndices.Count != 1)
				{
					sw.Close();
					return;
				}
				sReport += ResourceManage.GetString("txtScale") + 
					this.listViewScale.LstFocusedItem.SubItems[0].Text + "\r\n\r\n";
			}
			
			sReport += "------------------------------------------------------------" + "\r\n";
			// Chosen from the selection checked above, which holds exactly one index at this
			// point.
			SlpScaleDef theScale;
			if(this.viewFlg)
			{
				theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.IconSelectedIndices[0]];
			}
			else
			{
				theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.LstSelectedIndices[0]];
			}
			// Entry blocks use the same layout and date-range rule as ExportAllText.
			if(!range)
			{

				foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
				{
					sReport += ResourceManage.GetString("txtServiceBy") + theServiceJournalEntry.ServicePerson +
						ResourceManage.GetString("txtDate") + theServiceJournalEntry.DTime.ToString() +
						"\r\n" + ResourceManage.GetString("txtSummary") + theServiceJournalEntry.Summary;
					if(theServiceJournalEntry.Details == "")
					{
						sReport += "\r\n\r\n\r\n";
					}
					else
					{
						sReport += "\r\n" + ResourceManage.GetString("txtDetails") + "\r\n" + theServiceJournalEntry.Details;
						sReport += "\r\n\r\n";
					}
					sReport += "------------------------------------------------------------" + "\r\n";
				}
			}
			else
			{
				foreach(SlpServiceJournalEntry theServiceJournalEntry in theScale.m_ServiceJournal.m_aJournalEntries)
				{
					if(theServiceJournalEntry.DTime.Date >= m_dtDateFrom)
					{
						if(theServiceJournalEntry.DTime.Date <= m_dtDateTo)
						{
							sReport += ResourceManage.GetString("txtServiceBy") + theServiceJournalEntry.ServicePerson +
								ResourceManage.GetString("txtDate") + theServiceJournalEntry.DTime.ToString() +
								"\r\n" + ResourceManage.GetString("txtSummary") + theServiceJournalEntry.Summary;
							if(theServiceJournalEntry.Details == "")
							{
								sReport += "\r\n\r\n\r\n";
							}
							else
							{
								sReport += "\r\n" + ResourceManage.GetString("txtDetails") + "\r\n" + theServiceJournalEntry.Details;
								sReport += "\r\n\r\n";
							}
							sReport += "------------------------------------------------------------" + "\r\n";
						}
					}
				}
			}
			

			// The open prompt follows only a completed write.
			sw.WriteLine(sReport);
			
			sw.Close();

			if(System.Windows.Forms.MessageBox.Show(ResourceManage.GetString("MsgShowTxt"),ResourceManage.GetString("MsgCaption"),
				System.Windows.Forms.MessageBoxButtons.OKCancel,
				System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
			{
				System.Diagnostics.Process Proc = 
					new System.Diagnostics.Process();

				System.Diagnostics.ProcessStartInfo ProcStartInfo = 
					new System.Diagnostics.ProcessStartInfo();

				ProcStartInfo.FileName = m_sSaveFileName;

				Proc.StartInfo = ProcStartInfo;

				Proc.Start();
			}
		}

		/// <summary>
		/// Edits the entry focused in the journal list. Entries are matched by their time formatted
		/// to the second, the same string RefreshJournal stores in the hidden fourth subitem, so
		/// every entry sharing that second gets its own edit dialog in turn.
		/// </summary>
		private void buttonEditJournal_Click(object sender, System.EventArgs e)
		{
			if(viewFlg)
			{
				// Only the journal selection count is checked; the scale index below relies on a
				// scale still being selected.
				if(this.listViewJournal.SelectedIndices.Count != 1)
				{
					return;
				}

				SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.IconSelectedIndices[0]];
				SlpServiceJournal theJournal = theScale.m_ServiceJournal;

				foreach(SlpServiceJournalEntry theJournalEntry in theJournal.m_aJournalEntries)
				{
					if(theJournalEntry.m_dtDateTime.ToString("yyyy-M-d HH:mm:ss") == this.listViewJournal.FocusedItem.SubItems[3].Text.Trim())
					{
						EditJournalEntry dlg = new EditJournalEntry(this, theJournalEntry);
						dlg.ShowDialog();

						// A null journalEntry leaves the entry as it was and does not mark the
						// journal modified.
						if(dlg.journalEntry != null)
						{
							theJournalEntry.ServicePerson = dlg.journalEntry.ServicePerson;
							theJournalEntry.Summary = dlg.journalEntry.Summary;
							theJournalEntry.m_sDetails = dlg.journalEntry.Details;
						
							//dont want to update yet.
							m_bModified = true;
						}
					}

				}
				// Redraws to show the edited person and summary.
				RefreshJournal();

				
			}
			else
			{
				if(this.listViewJournal.SelectedIndices.Count != 1)
				{
					return;
				}

				SlpScaleDef theScale = 
					(SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.LstSelectedIndices[0]];

				SlpServiceJournal theJournal = theScale.m_ServiceJournal;

				foreach(SlpServiceJournalEntry theJournalEntry in theJournal.m_aJournalEntries)
				{
					if(theJournalEntry.m_dtDateTime.ToString("yyyy-M-d HH:mm:ss") == this.listViewJournal.FocusedItem.SubItems[3].Text.Trim())
					{
						EditJournalEntry dlg = new EditJournalEntry(this, theJournalEntry);
						dlg.ShowDialog();

						if(dlg.journalEntry != null)
						{
							theJournalEntry.ServicePerson = dlg.journalEntry.ServicePerson;
							theJournalEntry.Summary = dlg.journalEntry.Summary;
							theJournalEntry.m_sDetails = dlg.journalEntry.Details;
						
							//dont want to update yet.
							m_bModified = true;
						}
					}

				}
				RefreshJournal();
			}
		}
		#endregion

		#region METHODS...
		/// <summary>
		/// Switches the scale control to icon mode, sets viewFlg to match and focuses the first
		/// icon, if any; the loop stops after one item.
		/// </summary>
		public void RefreshScaleIcon()
		{
			this.listViewScale.RefreshScaleStatusIcon();
			viewFlg = true;

			foreach(ListViewItem lvi in this.listViewScale.IconItems)
			{
				lvi.Focused = true;
				break;
			}
		}
	
		/// <summary>
		/// Switches the scale control to list mode with three columns of widths 240, 115 and 110,
		/// and widens the control to their sum plus 4, which is 469. Each status record becomes a
		/// row of scale name, status id and program id, and viewFlg is set false.
		/// </summary>
		public void RefreshScaleLst()
		{
			this.listViewScale.GetScaleList(out m_scaleStsList);
	
			int nColCount = aHead.Length;
			foreach(string sHead in aHead)
			{
				aColHead.Add(sHead);
			}

			int Col0Width = 240;
			int Col1Width = 115;
			int Col2Width = 110;

			ArrayList aColWidth = new ArrayList() { Col0Width, Col1Width, Col2Width};

			this.listViewScale.SetColWidths( aColWidth );

			int nTotalWidth = 0;
			foreach(int i in aColWidth)
			{
				nTotalWidth = nTotalWidth + i;
			}

			this.listViewScale.Size = new System.Drawing.Size(nTotalWidth+4,this.listViewScale.Size.Height);

			// One row per status record and one column per header.
			string[,] smMachineSettings = 
				new string[((ArrayList)m_scaleStsList).Count , nColCount];
			
			for(int i=0;i < ((ArrayList)m_scaleStsList).Count ; i++)
			{
				// A record that throws here leaves its row cells null, and the loop goes on with
				// the next record.
				try
				{
					SlpScaleSts theStatus = (SlpScaleSts)m_scaleStsList[i];
					SlpScaleDef theScale =
						SlpClient.m_Setup.m_ScaleSettings.GetScaleDef(theStatus .m_nId);

					smMachineSettings[i,0] = theScale.m_sName;
					smMachineSettings[i,1] = theStatus.m_nStatusId.ToString();
					// A missing program id is shown as an empty cell.
					if(theStatus.m_ScaleInfo.m_sProgID == null) smMachineSettings[i,2] = "";
					else smMachineSettings[i,2] = theStatus.m_ScaleInfo.m_sProgID.ToString();

				}

				catch
				{
				}
			}
			


			this.listViewScale.RefreshScaleStatusLst(nColCount,
				aColHead,
				smMachineSettings,
				1,
				0
				);
			
			viewFlg = false;
			// Focuses only the first list item, if any.
			foreach(ListViewItem lvi in this.listViewScale.LstItems)
			{
				lvi.Focused = true;
				break;
			}
		}

		/// <summary>
		/// Returns the relative widths of the journal columns, zeroing any column switched off; the
		/// array is new on each call.
		/// </summary>
		private int[] GetJournalColWidths()
		{
			int[] aColWidth = new int[4] { 50, 50, 120, 100 };

			if(!m_bShowScale) aColWidth[1] = 0;
			if(!m_bShowStatus) aColWidth[2] = 0;
			if(!m_bShowProgVersion) aColWidth[3] = 0;

			return aColWidth;
		}

		/// <summary>
		/// Adds the date, serviced-by and summary columns to the journal list, sized in proportion
		/// to the first three relative widths. RefreshJournal calls it only while the list has no
		/// columns, so the headers are added once.
		/// </summary>
		private void InitJournalStatusList()
		{
			int[] aColWidth = 
				(int[]) GetJournalColWidths();
			int nColCount = 3;
			// Starting at 3 and adding 50, 50 and 120 gives 223; with a list width of 435, the
			// date column gets 435 * 50 / 223 = 97 after integer division, and the summary column
			// gets 234.
			int nSum = 3;

			//Calculate the total of width
			for(int i = 0;i < nColCount;i++)
			{
				nSum += aColWidth[i];
			}
			string sHeadName = "";
			
			for(int i = 0;i < nColCount;i++)
			{
				if(aColWidth[i] > 0)
				{
					switch(i)
					{
						case 0:
						{
							sHeadName = ResourceManage.GetString("chDateTime");
							break;
						}
						case 1:
						{
							sHeadName = ResourceManage.GetString("chServicedBy");
							break;
						}
						case 2:
						{
							sHeadName = ResourceManage.GetString("chSummary");
							break;
						}
					}

					int nWidth = (this.listViewJournal.Width * aColWidth[i])/nSum;

					this.listViewJournal.Columns.Add(sHeadName,nWidth, HorizontalAlignment.Left);
				}
			}
		}

		#endregion

		/// <summary>
		/// Order matters here: the client must reach the scale control before GetScaleList, and
		/// viewFlg must be read before RefreshScale picks icon or list mode and before
		/// RefreshJournal reads that mode's selection.
		/// </summary>
		private void ServiceJournal_Load(object sender, System.EventArgs e)
		{
			listViewScale.m_SlpClient =  m_SlpClient;
			listViewScale.GetScaleList(out m_scaleStsList);

			// Any stored value other than "Y" selects list mode.
			if(m_SlpClient.GetUserProperty("ServiceJournalViewFlg") == "Y")
			{
				this.viewFlg = true;
			}
			else
			{
				this.viewFlg = false;
			}

			this.RefreshScale();
			this.RefreshJournal();
			this.listViewScale.Focus();
			// The final check inside RefreshJournal already disables all four buttons when the
			// operation is unsupported, independent of this value.
			this.m_bAccess = m_SlpClient.IsOperationSupported(SlpOperationId.OPR_SERVICE_JOURNAL);

			if (!this.m_bAccess)
			{
				this.buttonDelJournal.Enabled = false;
				this.buttonExportJournal.Enabled = false;
			}
			else
			{
				this.buttonExportJournal.Enabled = true;
				this.buttonDelJournal.Enabled = true;
			}

			// Appends the client's database name to the caption.
			this.Text = this.Text + " - " + m_SlpClient.GetDBName;
		}

		/// <summary>
		/// Any click on the scale control redraws the journal for whatever scale is now selected.
		/// </summary>
		private void listViewScale_Click(object sender, System.EventArgs e)
		{
			RefreshJournal();
		}

		/// <summary>
		/// Redraws the journal list for the first selected scale, pruning old entries on the way,
		/// and sets the Edit and Delete buttons from the entry count and m_bAccess. With no scale
		/// selected the list is cleared and the method returns.
		/// </summary>
		private void RefreshJournal()
		{
			if(this.viewFlg)
			{
				// Columns are built on the first refresh only.
				if (this.listViewJournal.Columns.Count == 0)
				{
					InitJournalStatusList();
				}
				if(this.listViewScale.IconSelectedIndices.Count == 0)
				{
					this.listViewJournal.Items.Clear();
					return;
				}

				if(this.listViewScale.IconSelectedIndices.Count != 0)
				{
					SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.IconSelectedIndices[0]];
					if(theScale != null)
					{
						this.listViewJournal.Items.Clear();

						SlpServiceJournal theJournal = new SlpServiceJournal();
						theJournal = theScale.m_ServiceJournal;

						if(theJournal.m_aJournalEntries != null)
						{
							// Entries are pruned in place in the shared setup, so they stay
							// removed once the journal is saved.
							int nDays = SlpApp.theApp.theSetup.m_GeneralSettings.m_nServiceJournalKeepDays;

							// A keep-days of zero returns here with the list already cleared, so
							// no entries are shown and nothing is pruned.
							if(nDays == 0)
							{
								return;
							}
						
							for(int i = 0; i < theJournal.m_aJournalEntries.Count; ++ i)
							{
								// Removes an entry once its time plus nDays is before now: with
								// nDays 30, an entry 40 days old expired 10 days ago and goes.
								// Decrementing i after RemoveAt makes the loop revisit the slot
								// the next entry moved into.
								if(((SlpServiceJournalEntry)theJournal.m_aJournalEntries[i]).m_dtDateTime.AddDays(nDays) < System.DateTime.Now)
								{
									theJournal.m_aJournalEntries.RemoveAt(i);
									-- i;
									m_bModified = true;
								}
							}
						}								

						if(theJournal.m_aJournalEntries != null)
						{
							foreach( SlpServiceJournalEntry entry in theJournal.m_aJournalEntries)
							{
								// The first column shows the time to the minute; the fourth
								// subitem keeps it to the second and has no column, so it is not
								// displayed but is the key that edit and delete match on.
								System.Windows.Forms.ListViewItem lstItem = new System.Windows.Forms.ListViewItem(entry.m_dtDateTime.ToString("yyyy-M-d HH:mm"));
								lstItem.SubItems.Add(entry.m_sServicePerson);
								lstItem.SubItems.Add(entry.m_sSummary);
								lstItem.SubItems.Add(entry.m_dtDateTime.ToString("yyyy-M-d HH:mm:ss"));
								this.listViewJournal.Items.Add(lstItem);
							}

							// Without access, Delete stays as the Load handler set it, and only
							// Edit follows the entry count.
							if(this.m_bAccess)
							{
								if(theJournal.m_aJournalEntries.Count == 0)
								{
									this.buttonDelJournal.Enabled = false;
									this.buttonEditJournal.Enabled = false;
								}
								else
								{
									this.buttonEditJournal.Enabled = true;
									this.buttonDelJournal.Enabled = true;
								}
							}
							else
							{
								if (theJournal.m_aJournalEntries.Count == 0)
								{
									this.buttonEditJournal.Enabled = false;
								}
								else
								{
									this.buttonEditJournal.Enabled = true;
								}
							}
						}
					}
				}
			}
			else
			{
				// List-mode twin of the branch above, reading LstSelectedIndices.
				if (this.listViewJournal.Columns.Count == 0)
				{
					InitJournalStatusList();
				}
				if(this.listViewScale.LstSelectedIndices.Count == 0)
				{
					this.listViewJournal.Items.Clear();
					return;
				}
				if(this.listViewScale.LstSelectedIndices.Count != 0)
				{
					SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.LstSelectedIndices[0]];
					if(theScale != null)
					{
						this.listViewJournal.Items.Clear();

						SlpServiceJournal theJournal = new SlpServiceJournal();
						theJournal = theScale.m_ServiceJournal;
						
						if(theJournal.m_aJournalEntries != null)
						{
							int nDays = SlpApp.theApp.theSetup.m_GeneralSettings.m_nServiceJournalKeepDays;

							if(nDays == 0)
							{
								return;
							}
						
							for(int i = 0; i < theJournal.m_aJournalEntries.Count; ++ i)
							{
								if(((SlpServiceJournalEntry)theJournal.m_aJournalEntries[i]).m_dtDateTime.AddDays(nDays) < System.DateTime.Now)
								{
									theJournal.m_aJournalEntries.RemoveAt(i);
									-- i;
									m_bModified = true;
								}
							}
						}								

						if(theJournal.m_aJournalEntries != null)
						{
							foreach(SlpServiceJournalEntry entry in theJournal.m_aJournalEntries)
							{
								System.Windows.Forms.ListViewItem lstItem = new System.Windows.Forms.ListViewItem(entry.m_dtDateTime.ToString("yyyy-M-d HH:mm"));
								lstItem.SubItems.Add(entry.m_sServicePerson);
								lstItem.SubItems.Add(entry.m_sSummary);
								lstItem.SubItems.Add(entry.m_dtDateTime.ToString("yyyy-M-d HH:mm:ss"));
								this.listViewJournal.Items.Add(lstItem);
							}
					
							if(this.m_bAccess)
							{
								if(theJournal.m_aJournalEntries.Count == 0)
								{
									this.buttonDelJournal.Enabled = false;
									this.buttonEditJournal.Enabled = false;
								}
								else
								{
									this.buttonDelJournal.Enabled = true;
									this.buttonEditJournal.Enabled = true;
								}
							}
							else
							{
								if (theJournal.m_aJournalEntries.Count == 0)
								{
									this.buttonEditJournal.Enabled = false;
								}
								else
								{
									this.buttonEditJournal.Enabled = true;
								}
							}
						}
					}
				}
			}
			// Runs last, so it overrides any enabling above, but the early returns for no
			// selection or zero keep-days skip it.
			if(!m_SlpClient.IsOperationSupported(SlpOperationId.OPR_SERVICE_JOURNAL))
			{
				this.buttonAddJournal.Enabled = false;
				this.buttonEditJournal.Enabled = false;
				this.buttonDelJournal.Enabled = false;
				this.buttonExportJournal.Enabled = false;
			}
			
		}

		/// <summary>
		/// Reloads the scale list and redraws it in the mode viewFlg names; each refresh method
		/// then sets viewFlg again to the same value.
		/// </summary>
		public void RefreshScale()
		{
			listViewScale.GetScaleList(out m_scaleStsList);
			if(this.viewFlg)
			{
				
				RefreshScaleIcon();
				
			}
			else RefreshScaleLst();
		}

		/// <summary>
		/// Passes the current view mode to the parent ConfigManager's menu and toolbar; the form is
		/// cast to be hosted in one.
		/// </summary>
		private void ServiceJournal_Activated(object sender, System.EventArgs e)
		{
			ConfigManager parForm = (ConfigManager)ParentForm;
			ScaleStatusMonitor.DoActiveMenuToolBar(viewFlg, ref parForm, m_SlpClient);
		}

		/// <summary>
		/// Deletes the journal entry focused in the journal list from the selected scale, matching
		/// by time to the second as the edit handler does, then redraws. Exactly one scale and
		/// exactly one journal row must be selected.
		/// </summary>
		private void buttonDelJournal_Click(object sender, System.EventArgs e)
		{
			if(viewFlg)
			{
				if(this.listViewScale.IconSelectedIndices.Count != 1)
				{
					return;
				}

				SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.IconSelectedIndices[0]];

				if(this.listViewJournal.SelectedIndices.Count != 1)
				{
					return;
				}

				for(int i = 0;i < theScale.m_ServiceJournal.m_aJournalEntries.Count;i++)
				{
					if(((SlpServiceJournalEntry)theScale.m_ServiceJournal.m_aJournalEntries[i]).m_dtDateTime.ToString("yyyy-M-d HH:mm:ss") == this.listViewJournal.FocusedItem.SubItems[3].Text.Trim())
					{
						theScale.m_ServiceJournal.m_aJournalEntries.RemoveAt(i);
						m_bModified = true;
					}
				}
			
				this.RefreshJournal();
				
			}
			else
			{
				if(this.listViewScale.LstSelectedIndices.Count != 1)
				{
					return;
				}

				if(this.listViewJournal.SelectedIndices.Count != 1)
				{
					return;
				}

				SlpScaleDef theScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[this.listViewScale.LstSelectedIndices[0]];

				for(int i = 0;i < theScale.m_ServiceJournal.m_aJournalEntries.Count;i++)
				{
					if(((SlpServiceJournalEntry)theScale.m_ServiceJournal.m_aJournalEntries[i]).m_dtDateTime.ToString("yyyy-M-d HH:mm:ss") == this.listViewJournal.FocusedItem.SubItems[3].Text.Trim())
					{
						theScale.m_ServiceJournal.m_aJournalEntries.RemoveAt(i);
						m_bModified = true;
					}
				}
			
				this.RefreshJournal();

			}
		}

		/// <summary>
		/// Saves the view mode as "Y" or "N" for the next Load, then sends the journal if anything
		/// changed.
		/// </summary>
		private void ServiceJournal_Closed(object sender, System.EventArgs e)
		{
			if(this.viewFlg)
			{
				m_SlpClient.SetUserProperty("ServiceJournalViewFlg","Y");
			}
			else
			{
				m_SlpClient.SetUserProperty("ServiceJournalViewFlg","N");
			}
			UpdateSetupServiceJournal();
		}
		/// <summary>
		/// Only a modified journal is sent; a failed update shows the error code to the user, and
		/// the in-memory changes are kept as they are.
		/// </summary>
		private void UpdateSetupServiceJournal()
		{
			if (m_bModified)
			{
				SlpErrCode err = m_SlpClient.UpdateServiceJournal();
				if (err != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(err);
				}
			}
		}
	}
}
