// Written for the build: edits an entry of a scale's service journal (ServiceJournal's Edit). It
// shows the entry beside the new-entry form's fields; after OK, journalEntry holds the edited
// person, summary and details, and it is null when the user cancels or changed nothing.
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class EditJournalEntry : FormEx
	{
		public SlpServiceJournalEntry journalEntry;

		private SlpServiceJournalEntry m_Source;
		private LabelTitleEx labelServicePerson;
		private LabelTitleEx labelDate;
		private LabelTitleEx labelSummary;
		private LabelTitleEx labelDetails;
		private LabelTitleEx labelEntryTime;
		private TextBox textBoxServicePerson;
		private TextBox textBoxSummary;
		private TextBox textBoxDetails;
		private ButtonEx buttonOK;
		private ButtonEx buttonCancel;

		public EditJournalEntry(ServiceJournal sj, SlpServiceJournalEntry entry)
		{
			m_Source = entry;
			labelServicePerson = new LabelTitleEx();
			labelDate = new LabelTitleEx();
			labelSummary = new LabelTitleEx();
			labelDetails = new LabelTitleEx();
			labelEntryTime = new LabelTitleEx();
			textBoxServicePerson = new TextBox();
			textBoxSummary = new TextBox();
			textBoxDetails = new TextBox();
			buttonOK = new ButtonEx();
			buttonCancel = new ButtonEx();
			SuspendLayout();
			Font bold = new Font("Tahoma", 9F, FontStyle.Bold);
			labelServicePerson.Font = bold;
			labelServicePerson.Location = new Point(8, 15);
			labelServicePerson.Size = new Size(142, 21);
			labelServicePerson.Text = ResourceManage.GetString("lblServicePerson");
			labelDate.Font = bold;
			labelDate.Location = new Point(8, 45);
			labelDate.Size = new Size(142, 21);
			labelDate.Text = ResourceManage.GetString("lblDate");
			labelSummary.Font = bold;
			labelSummary.Location = new Point(8, 74);
			labelSummary.Size = new Size(142, 21);
			labelSummary.Text = ResourceManage.GetString("lblSummary");
			labelDetails.Font = bold;
			labelDetails.Location = new Point(8, 104);
			labelDetails.Size = new Size(142, 21);
			labelDetails.Text = ResourceManage.GetString("lblDetails");
			labelEntryTime.Font = bold;
			labelEntryTime.Location = new Point(149, 45);
			labelEntryTime.Size = new Size(235, 20);
			textBoxServicePerson.Location = new Point(149, 15);
			textBoxServicePerson.Size = new Size(235, 22);
			textBoxSummary.Location = new Point(149, 74);
			textBoxSummary.Size = new Size(323, 22);
			textBoxDetails.Location = new Point(8, 125);
			textBoxDetails.Multiline = true;
			textBoxDetails.ScrollBars = ScrollBars.Vertical;
			textBoxDetails.Size = new Size(547, 148);
			buttonOK.Location = new Point(493, 12);
			buttonOK.Size = new Size(62, 30);
			buttonOK.Text = ResourceManage.GetString("btnOK");
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Location = new Point(493, 48);
			buttonCancel.Size = new Size(62, 30);
			buttonCancel.Text = ResourceManage.GetString("btnCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			CancelButton = buttonCancel;
			ClientSize = new Size(564, 284);
			Controls.AddRange(new Control[] { buttonCancel, buttonOK, textBoxDetails, textBoxSummary, textBoxServicePerson,
				labelEntryTime, labelDetails, labelSummary, labelDate, labelServicePerson });
			Font = new Font("Tahoma", 9F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Service Journal Entry");
			ResumeLayout(false);

			labelEntryTime.Text = entry.m_dtDateTime.ToString();
			textBoxServicePerson.Text = entry.ServicePerson;
			textBoxSummary.Text = entry.Summary;
			textBoxDetails.Text = entry.Details;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			bool bChanged = textBoxServicePerson.Text != (m_Source.ServicePerson ?? "")
				|| textBoxSummary.Text != (m_Source.Summary ?? "")
				|| textBoxDetails.Text != (m_Source.Details ?? "");
			if (bChanged)
			{
				journalEntry = new SlpServiceJournalEntry();
				journalEntry.m_dtDateTime = m_Source.m_dtDateTime;
				journalEntry.ServicePerson = textBoxServicePerson.Text;
				journalEntry.Summary = textBoxSummary.Text;
				journalEntry.Details = textBoxDetails.Text;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
