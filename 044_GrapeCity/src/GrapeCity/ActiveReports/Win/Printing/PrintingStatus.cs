using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Summary description for PrintingStatus.
	/// </summary>
	internal class PrintingStatus : Form
	{
		/// <summary>
		/// Set only by the three-argument constructor; the cancel click dereferences it, so a
		/// dialog built with the parameterless constructor has nothing to cancel.
		/// </summary>
		private ActiveReportPrintControllerWithStatusDialog.BackgroundThread backgroundThread;

		private int currentPage = 1;
		private int toPage = 1;
		private Button m_bnCancel;
		private Label m_lbStatus;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		static PrintingStatus()
		{
			// Runs once before the first instance, so the resource text read by LocalizeComponent
			// is in place when the constructor uses it.
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(PrintingResources));
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public PrintingStatus()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Localize any non-InitializeComponent dynamic text.
			LocalizeComponent();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="backgroundThread">status background thread</param>
		/// <param name="strDocName">document name</param>
		/// <param name="toPage">
		/// how many pages will be printed (not the max document pages
		/// because the user may have chosen a subset of the pages
		/// </param>
		public PrintingStatus(ActiveReportPrintControllerWithStatusDialog.BackgroundThread backgroundThread, string strDocName, int toPage) : this()
		{
			try
			{
				this.backgroundThread = backgroundThread;

				// A null document name throws here rather than being skipped; an empty name leaves
				// the localized title unchanged.
				if (strDocName.Length > 0)
					Text = Text + " - " + strDocName;
				this.toPage = toPage;
			}
			catch (System.Security.SecurityException exc)
			{
				MessageBox.Show(this, exc.Message, Text);
			}
		}

		/// <summary>
		/// The localization example given by fxcop
		/// </summary>
		private void LocalizeComponent()
		{
			// Overwrites the designer-applied title, so the document-name suffix must be appended
			// after this runs, as the chained constructor does.
			Text          = PrintingResources.PrintingStatus_Text;
			m_bnCancel.Text = PrintingResources.PrintingStatus_Cancel;
		}


		/// <summary>
		/// The current page being printed
		/// </summary>
		/// <param name="page"></param>
		public void CurrentPage(int page)
		{
			try
			{
				currentPage = page;
				
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				// Shows progress as "current/total", for example page 3 of a 10-page range reads
				// "3/10"; the total is the chosen range, not the document length.
				sb.AppendFormat("{0}/{1}", currentPage, toPage);
				m_lbStatus.Text = sb.ToString();

				Invalidate();
			}
			catch (System.Security.SecurityException exc)
			{
				MessageBox.Show(this, exc.Message, Text);
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintingStatus));
            this.m_bnCancel = new System.Windows.Forms.Button();
            this.m_lbStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_bnCancel
            // 
            this.m_bnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_bnCancel, "m_bnCancel");
            this.m_bnCancel.Name = "m_bnCancel";
            this.m_bnCancel.Click += new System.EventHandler(this.m_bnCancel_Click);
            // 
            // m_lbStatus
            // 
            resources.ApplyResources(this.m_lbStatus, "m_lbStatus");
            this.m_lbStatus.Name = "m_lbStatus";
            // 
            // PrintingStatus
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ControlBox = false;
            this.Controls.Add(this.m_bnCancel);
            this.Controls.Add(this.m_lbStatus);
            this.Name = "PrintingStatus";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
		#endregion

		private void m_bnCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Disabling first stops a second click, and the flag only asks the background
				// thread to stop, so the label says canceling rather than canceled.
				m_bnCancel.Enabled = false;
				m_lbStatus.Text = PrintingResources.CancelingStatus_Text;
				backgroundThread.Canceled = true;
			}
			catch (System.Security.SecurityException exc)
			{
				MessageBox.Show(this, exc.Message, Text);
			}
		}
	}
}
